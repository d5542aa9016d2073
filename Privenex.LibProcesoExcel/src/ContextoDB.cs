/*
 * Entity Framework context over an existing database, where both constructors turn off schema
 * initialization. SaveChanges joins every entity validation message into one line for Logger.Fatal
 * and rethrows. OnModelCreating keeps table names singular, types DateTime properties as datetime,
 * caps ArticuloExcel.Sufijos at 200 and adds caratulaEntityConfiguration before the base call.
 */
using System.Data.Entity;
using System.Linq;
using Privenex.Util.Log;

namespace Privenex.LibProcesoExcel
{
    public class ContextoDB : DbContext
    {
        /// <summary>
        /// The "name=" form requires a connection string called ContextoDB in the application
        /// configuration; EF throws if none is found.
        /// </summary>
        public ContextoDB()
            : base("name=ContextoDB")
        {
            // A null initializer stops EF from creating or checking the schema, so the tables must
            // already match the model.
            Database.SetInitializer<ContextoDB>(null);
        }

        public ContextoDB(string connectionString)
            : base(connectionString)
        {
            Database.SetInitializer<ContextoDB>(null);
        }

        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Flattens the errors of all entities: two failing properties with messages "X is
                // required" and "Y is too long" become "X is required; Y is too long".
                var errores =  from x in ex.EntityValidationErrors
                        from e in x.ValidationErrors
                        select e.ErrorMessage;

                Logger.Fatal(string.Join("; ",errores));
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
            
        }

        public virtual DbSet<CamposCaratulaExcel> CamposCaratulaExcel { get; set; }
        public virtual DbSet<ArticuloExcel> ArticulosExcel { get; set; }
        public virtual DbSet<CaratulaExcel> CaratulasExcel { get; set; }
        public virtual DbSet<unidades> unidades { get; set; }
        public virtual DbSet<PAIS> PAIS { get; set; }
        public virtual DbSet<MapeoPaisAduana> MapeoPaisAduana { get; set; }
        public virtual DbSet<MapeoUnidadAduana> MapeoUnidadAduana { get; set; }
        
        public virtual DbSet<caratula> caratula { get; set; }
        public virtual DbSet<subitems> subitems { get; set; }
        public virtual DbSet<CamposModelosExcel> CamposModelosExcel { get; set; }
        public virtual DbSet<CampoExcel> CamposExcel { get; set; }
        public virtual DbSet<ModelosExcel> ModelosExcel { get; set; }
        public virtual DbSet<MapeoEstadoMercaderiaAduana> MapeoEstadoMercaderia { get; set; }
        public virtual DbSet<estadomercaderia> estadomercaderia { get; set; }
        public virtual DbSet<TipoArticuloExcel> TiposArticuloExcel { get; set; }
        



        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF would map CaratulaExcel to a pluralized table name instead of
            // CaratulaExcel.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            modelBuilder.Properties<System.DateTime>().Configure(c =>
            {
                c.HasColumnType("datetime");
            });

            modelBuilder.Entity<ArticuloExcel>().Property(p => p.Sufijos).HasMaxLength(200);
            
            
            modelBuilder.Configurations.Add(new caratulaEntityConfiguration());
            base.OnModelCreating(modelBuilder);
        }
    }
}
