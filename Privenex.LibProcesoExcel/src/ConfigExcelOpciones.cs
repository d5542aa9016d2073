/*
 * Holds one configurable option: a parameter and its value within a section for a user group, with
 * the enabled flag kept as text.
 */
using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{
    public class ConfigExcelOpciones
    {
        public string Seccion { get; set; }
        public string Parametro { get; set; }
        public int IdGrupo { get; set; }
        public string Valor { get; set; }
        public string Habilitado { get; set; }
    }
}
