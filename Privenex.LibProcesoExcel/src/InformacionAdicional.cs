/*
 * Maps table informacion: a string Id key with a description.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    [Table("informacion")]
    public class InformacionAdicional
    {
        [Key]
        public string Id { get; set; }
        public string Descripcion { get; set; }
    }
}
