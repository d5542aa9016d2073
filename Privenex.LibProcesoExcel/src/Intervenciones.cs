/*
 * Entity keyed by the integer GeneradorId, carrying a name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// Intervenciones/Generadores de documento
    /// </summary>
    public class Intervenciones
    {
        [Key]
        public int GeneradorId { get; set; }
        public string Nombre { get; set; }

    }
}
