using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{

   /// <summary>
   /// Indica la clase de información de artículo para NCM, es configurable y está definido por codigo alfanumerico 2.
   /// </summary>
   public class TipoArticuloExcel
   {
      #region Propiedades

      /// <summary>
      /// Código según el setup de artículos en el sistema Privenex. Por ejemplo 'TEXTIL'
      /// Según esa información se buscará el ncm en esta tabla para completar los ncm faltantes y clasificar los artículos.
      /// </summary>
      [Key]
      [DatabaseGenerated(DatabaseGeneratedOption.None)]
      public string CodigoTipo { get; set; }

      /// <summary>
      /// Ncm del TipoArticulo
      /// </summary>
      public string Ncm { get; set; }

      /// <summary>
      /// Marca si el artículo requiere verificación de color
      /// </summary>
      public bool? AColor { get; set; }
      #endregion
   }
}
