using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// Customs units of measure, keyed by their two-digit code such as "01" (kilogram).
    /// </summary>
    [Table("unidades")]
    public class unidades
    {
        [Key, StringLength(2)]
        public string id { get; set; }
    }
}
