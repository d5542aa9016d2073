using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{
    public class estadomercaderia
    {
        public string id { get; set; }
        public string Descripcion { get; set; }
        
        /// <summary>
        /// Shows the id first and the description second, the same order as
        /// catalogo.descripcionConId.
        /// </summary>
        public string idConDescripcion
        {
            get { return this.id + " - " + this.Descripcion; }
        }
    }
}
