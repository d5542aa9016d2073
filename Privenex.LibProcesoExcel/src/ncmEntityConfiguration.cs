using System.Data.Entity.ModelConfiguration;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// Column details for ncm: its key columns are non-Unicode (varchar).
    /// </summary>
    public class ncmEntityConfiguration : EntityTypeConfiguration<ncm>
    {
        public ncmEntityConfiguration()
        {
            Property(e => e.C001).IsUnicode(false);
            Property(e => e.C002).IsUnicode(false);
            Property(e => e.C003).IsUnicode(false);
        }
    }
}
