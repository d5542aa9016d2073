using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
   /// <summary>
   /// Representa un mapeo entre el código de país de Excel y el código de país de Aduana.
   /// Este mapeo es para que al exportar los códigos para documentos Excel puedan usar los valores soportados por el DNA.
   /// </summary>
   [Table("MapeoPaisAduana")]
   public class MapeoPaisAduana
   {
      /// <summary>
      /// Código de país en Excel
      /// </summary>
      [Key]
      [StringLength(50)]
      public string CodigoPaisExcel { get; set; }
      /// <summary>
      /// Código de país en Aduana
      /// </summary>
      [Required]
      [StringLength(5)]
      public string CodigoPaisAduana { get; set; }
   }
}
