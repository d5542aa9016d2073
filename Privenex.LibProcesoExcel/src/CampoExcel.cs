/*
 * Entity holding one Excel field name, which is its primary key, with an enabled flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    public class CampoExcel
    {
        [Key]
        public string Campo { get; set; }
        public bool Habilitado { get; set; }
    }
}
