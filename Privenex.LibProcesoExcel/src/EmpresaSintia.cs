/*
 * Pairs a numeric generator id with a company name.
 */
using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{
    public class EmpresaSintia
    {
        public int Generadorid { get; set; }
        public string Nombre { get; set; }
    }
}
