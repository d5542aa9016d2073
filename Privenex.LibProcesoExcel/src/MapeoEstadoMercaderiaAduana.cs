using System.ComponentModel.DataAnnotations;

namespace Privenex.LibProcesoExcel
{

   /// <summary>
   /// Representa el mapeo entre el estado de mercadería aduanero Sintia y los códigos válidos para configurar en los artículos.
   /// Este mapeo es para que al exportar los códigos para documentos Excel puedan usar los valores soportados por el DNA para los códigos de estado de mercadería.
   /// </summary>
   public class MapeoEstadoMercaderiaAduana
   {

      /// <summary>
      /// Código de estado en Excel
      /// </summary>
      [Key]
      [StringLength(50)]
      public string CodigoEstadoExcel { get; set; }
      /// <summary>
      /// Código de estado en Sintía
      /// </summary>
      [Required]
      [StringLength(5)]
      public string CodigoEstadoSintia { get; set; }
   }
}
