using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{

   /// <summary>
   /// Representa el mapeo entre la unidad aduanera Sintia y los códigos válidos para configurar en los artículos.
   /// Este mapeo es para que al exportar los códigos para documentos Excel puedan usar los valores soportados por el DNA para los códigos de unidad.
   /// </summary>
   public class MapeoUnidadAduana
   {

      /// <summary>
      /// Código de unidad en Excel
      /// </summary>
      [Key]
      [StringLength(50)]
      public string CodigoUnidadExcel { get; set; }
      /// <summary>
      /// Código de unidad en Sintía
      /// </summary>
      [Required]
      [StringLength(5)]
      public string CodigoUnidadSintia { get; set; }
   }
}
