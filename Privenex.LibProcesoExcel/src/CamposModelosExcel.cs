using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
   /// <summary>
   /// Representa un campo de un modelo de Excel
   /// </summary>
   public class CamposModelosExcel
   {

      /// <summary>
      /// ID del campo
      /// </summary>
      public int Id { get; set; }

      /// <summary>
      /// ID del Modelo
      /// </summary>
      [ForeignKey("Modelo")]
      public int IdModelo { get; set; }


      /// <summary>
      /// Nombre del campo en Sintia
      /// </summary>
      public string Campo { get; set; }

      /// <summary>
      /// Columna del campo
      /// </summary>
      public int Columna { get; set; }

      /// <summary>
      /// Modelo al que pertenece el campo.
      /// </summary>
      public virtual ModelosExcel Modelo { get; set; }
   }
}
