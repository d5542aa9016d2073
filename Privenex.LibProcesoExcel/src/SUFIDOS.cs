using System.Data.Entity.ModelConfiguration;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// One suffix of a tariff position. POSICION holds the position in the padded layout that
    /// ObtenerListaStringConsultaSufijos builds, such as "84  .  .  .   " for a whole chapter or
    /// "8471.30.12.100" for one position; SUFIJO is the four-character suffix, such as "AA00".
    /// </summary>
    public class SUFIDOS
    {
        public string POSICION { get; set; }
        public string SUFIJO { get; set; }
    }

    /// <summary>
    /// Column details for the suffix table.
    /// </summary>
    public class subitemsEntityConfiguration : EntityTypeConfiguration<SUFIDOS>
    {
        public subitemsEntityConfiguration()
        {
            ToTable("SUFIDOS");
            HasKey(e => new { e.POSICION, e.SUFIJO });
            Property(e => e.POSICION).HasMaxLength(15).IsUnicode(false);
            Property(e => e.SUFIJO).HasMaxLength(4).IsUnicode(false);
        }
    }
}
