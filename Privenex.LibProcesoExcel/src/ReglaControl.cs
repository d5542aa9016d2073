/*
 * One rule read by ControlControles.AplicarReglas: CtrlName locates the control, Habilitado sets
 * Enabled, and CtrlType chooses how Valor is applied.
 */
using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{
    public class ReglaControl
    {
        public string Seccion { get; set; }
        public string CtrlName { get; set; }
        public string CtrlType { get; set; }
        public bool Habilitado { get; set; }
        public string Valor { get; set; }
    }

}
