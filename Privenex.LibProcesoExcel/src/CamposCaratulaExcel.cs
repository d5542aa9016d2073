/*
 * Maps one field name to a column number within a CaratulaExcel. Each row is tied to its header
 * through InternoNro.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    public class CamposCaratulaExcel
    {
        public int Id { get; set; }
        [ForeignKey("Caratula")]
        public string InternoNro { get; set; }
        public string Campo { get; set; }
        public int Columna { get; set; }
        public virtual CaratulaExcel Caratula { get; set; }
    }
}
