/*
 * Entity Framework 6 context for the NCM database, exposing the ncm and SUFIDOS sets with the same
 * conventions as ContextoDBCatalogos: no initializer, unpluralized table names and DateTime mapped
 * as datetime.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace Privenex.LibProcesoExcel
{
    public class ContextoDBNcm : DbContext
    {
        /// <summary>
        /// Uses the connection string named ContextoDBNcm from the config file; the other
        /// constructor takes a connection string or name directly.
        /// </summary>
        public ContextoDBNcm()
            : base("name=ContextoDBNcm")
        {
            Database.SetInitializer<ContextoDBNcm>(null);
        }

        public ContextoDBNcm(string connectionString)
            : base(connectionString)
        {
            Database.SetInitializer<ContextoDBNcm>(null);
        }

        public virtual DbSet<ncm> ncm { get; set; }
        public virtual DbSet<SUFIDOS> SUFIDOS { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            modelBuilder.Properties<DateTime>().Configure(c => c.HasColumnType("datetime"));          

            modelBuilder.Configurations.Add(new ncmEntityConfiguration());            
            modelBuilder.Configurations.Add(new subitemsEntityConfiguration());           

            base.OnModelCreating(modelBuilder);
        }

    }
}
