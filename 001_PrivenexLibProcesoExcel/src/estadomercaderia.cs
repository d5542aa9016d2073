using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{
    public class estadomercaderia
    {
        public string id { get; set; }
        public string Descripcion { get; set; }
        
        /// <summary>
        /// Shows the description first and the id second, the reverse order of
        /// catalogo.descripcionConId.
        /// </summary>
        public string idConDescripcion
        {
            get { return this.Descripcion + " - " + this.id; }
        }
    }
}
