/*
 * Entity Framework 6 fluent mapping for the caratula entity. It marks a set of text properties as
 * non-Unicode, so they map to varchar-style columns, and gives the monetary and factor decimals a
 * fixed precision of 19 digits with 4 decimals. The mapping takes effect only once a context
 * registers it through modelBuilder.Configurations.Add, as ContextoDBCatalogos does for
 * catarticulosEntityConfiguration.
 */
using System.Data.Entity.ModelConfiguration;

namespace Privenex.LibProcesoExcel
{
    public class caratulaEntityConfiguration : EntityTypeConfiguration<caratula>
    {
        public caratulaEntityConfiguration()
        {
            // IsUnicode(false) has to match the column type; mapped as Unicode, EF would send
            // nvarchar parameters for queries and updates on this property.
            this.Property(e => e.idvendedor)
                .IsUnicode(false);

            // Precision 19, scale 4 allows up to 15 digits before the decimal point and 4 after,
            // e.g. 123456789012345.1234 fits but a fifth decimal place does not.
            this.Property(e => e.fobdivisas)
                .HasPrecision(19, 4);

            this.Property(e => e.fletedivisas)
                .HasPrecision(19, 4);

            this.Property(e => e.segurodivisas)
                .HasPrecision(19, 4);

            this.Property(e => e.seguroporcentaje)
                .HasPrecision(19, 4);

            this.Property(e => e.valoraprorratear)
                .HasPrecision(19, 4);

            this.Property(e => e.ajusteincluir)
                .HasPrecision(19, 4);

            this.Property(e => e.ajustededucir)
                .HasPrecision(19, 4);

            this.Property(e => e.motivodestsuspensiva)
                .IsUnicode(false);

            this.Property(e => e.autorizdestsuspensiva)
                .IsUnicode(false);

            // The conversion factor uses the same 19,4 precision as the amounts, so it is held to
            // four decimal places.
            this.Property(e => e.factorconver)
                .HasPrecision(19, 4);

            // The ONCCA* and DJAI* groups that follow are all mapped as non-Unicode strings.
            this.Property(e => e.ONCCAAcuerdo)
                .IsUnicode(false);

            this.Property(e => e.ONCCAElaborador)
                .IsUnicode(false);

            this.Property(e => e.ONCCAEspecie)
                .IsUnicode(false);

            this.Property(e => e.ONCCAFaneador)
                .IsUnicode(false);

            this.Property(e => e.ONCCAMatadero)
                .IsUnicode(false);

            this.Property(e => e.ONCCAMeccoorgbio)
                .IsUnicode(false);

            this.Property(e => e.ONCCARes3106)
                .IsUnicode(false);

            this.Property(e => e.ONCCASisPro)
                .IsUnicode(false);

            this.Property(e => e.ONCCACategoria)
                .IsUnicode(false);

            this.Property(e => e.ONCCACortes)
                .IsUnicode(false);

            this.Property(e => e.ONCCAHabilitado)
                .IsUnicode(false);

            this.Property(e => e.OpcionesIVa)
                .IsUnicode(false);

            this.Property(e => e.OpcionesGanancias)
                .IsUnicode(false);

            this.Property(e => e.DATOCOMPRADOR)
                .IsUnicode(false);

            this.Property(e => e.NROTRANSINTER)
                .IsUnicode(false);

            this.Property(e => e.identificador_externo)
                .IsUnicode(false);

            this.Property(e => e.CUITTRANSPORT)
                .IsUnicode(false);

            this.Property(e => e.DJAI_FECHA_GIRO_DIV)
                .IsUnicode(false);

            this.Property(e => e.DJAI_OTRO_GIRDIV)
                .IsUnicode(false);

            this.Property(e => e.DJAI_PORCEN_GIRO)
                .IsUnicode(false);

            this.Property(e => e.DJAI_TERCEROCUIT)
                .IsUnicode(false);

            this.Property(e => e.MercaderiaImpresionCaratula)
                .IsUnicode(false);

            this.Property(e => e.idpaisfacturacion)
                .IsUnicode(false);
        }
    }
}
