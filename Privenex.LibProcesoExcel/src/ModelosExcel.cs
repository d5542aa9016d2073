using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{
   /// <summary>
   /// Clase que almacena la estructura de un modelo de archivo Excel.
   /// En el sistema se encuentra configurado el archivo Nº 90 para modelos de archivos Excel,
   /// pero esa información se recoge de esta clase.
   /// </summary>
   public class ModelosExcel
   {

      /// <summary>
      /// ID del modelo de Excel.
      /// </summary>
      public int Id { get; set; }


      /// <summary>
      /// Nombre del modelo Excel.
      /// </summary>
      public string Nombre { get; set; }


      /// <summary>
      /// Fila donde se encuentra la fila de encabezado.
      /// </summary>
      public int NroFilaEncabezado { get; set; }


      /// <summary>
      /// Listado de campos del modelo Excel.
      /// </summary>
      public virtual ICollection<CamposModelosExcel> Campos { get; set; }

      /// <summary>
      /// Constructor por defecto de la clase <see cref="ModelosExcel"/>.
      /// </summary>
      public ModelosExcel()
      {
         // Starts with an empty list so code can add fields or loop over them at once on a new
         // model. When the model is loaded through Entity Framework, the virtual collection may be
         // swapped for a lazy proxy.
         this.Campos = new List<CamposModelosExcel>();
      }
   }
}
