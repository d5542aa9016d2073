/*
 * Entity Framework 6 context for the catalogue database: the article catalogue, the catalogue
 * header, interventions and additional information, plus the link tables joining those to
 * articles. SaveChanges is wrapped so validation failures are logged per article before the
 * exception is passed on.
 */
using Privenex.Util;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Privenex.LibProcesoExcel
{
    public class ContextoDBCatalogos : DbContext
    {
        /// <summary>
        /// Resolves the connection string named ContextoDBCatalogos from the application config;
        /// the null initializer stops EF from creating or checking the schema, so the tables must
        /// already exist.
        /// </summary>
        public ContextoDBCatalogos()
            : base("name=ContextoDBCatalogos")
        {
            Database.SetInitializer<ContextoDBCatalogos>(null);
        }

        public ContextoDBCatalogos(string connectionString)
            : base(connectionString)
        {
            Database.SetInitializer<ContextoDBCatalogos>(null);
        }

        public virtual DbSet<catarticulos> catarticulos { get; set; }
        public virtual DbSet<catalogo> catalogo { get; set; }
        public virtual DbSet<Intervenciones> Intervenciones { get; set; }
        public virtual DbSet<IntervencionesCatarticulos> IntervencionesCatarticulos { get; set; }
        public virtual DbSet<InformacionAdicional> InformacionAdicional { get; set; }
        public virtual DbSet<InformacionAdicionalCatarticulos> InformacionAdicionalCatarticulos { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without pluralization the tables map to the class names as written, e.g.
            // catarticulos; every DateTime property is forced to the datetime column type.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            modelBuilder.Properties<DateTime>().Configure(c => c.HasColumnType("datetime"));

            modelBuilder.Entity<catalogo>()
                .Property(e => e.sufijoAA)
                .IsUnicode(false);

            modelBuilder.Configurations.Add(new catarticulosEntityConfiguration());

            base.OnModelCreating(modelBuilder);
        }


        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Collects each validation error together with the IDARTICULO value read by
                // reflection; entities without that property yield null, which formats as an empty
                // id.
                var sb = ex.EntityValidationErrors.SelectMany(x => x.ValidationErrors.Select(e => new { e.ErrorMessage, IdArticulo = x.Entry.Entity.GetType().GetProperty("IDARTICULO")?.GetValue(x.Entry.Entity, null) }));
                Util.Log.Logger.Fatal(string.Join("", sb.Select(e => string.Format("IDARTICULO: {0}, Error: {1}\n", e.IdArticulo, e.ErrorMessage))));
                // Rethrows the same exception after logging, so callers still see the failure with
                // its original stack.
                throw;
            }
        }
    }
}
