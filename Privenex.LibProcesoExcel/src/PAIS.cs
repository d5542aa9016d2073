using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// Customs countries, keyed by their customs code.
    /// </summary>
    [Table("PAIS")]
    public class PAIS
    {
        [Key, StringLength(3)]
        public string id { get; set; }
    }
}
