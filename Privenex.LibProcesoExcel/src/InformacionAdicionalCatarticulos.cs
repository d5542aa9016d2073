using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{

   /// <summary>
   /// Representa la información adicional de un artículo importado desde un documento (Packing List, ONCCA, etc.).
   /// </summary>
   [Table("articulo_informacion")]
   public class InformacionAdicionalCatarticulos
   {
      #region Clave Primaria

      /// <summary>
      /// Obtiene o establece el identificador del catálogo.
      /// </summary>
      [Key, Column("idcatalogo", Order = 0)]
      public string IdCatalogo { get; set; }

      /// <summary>
      /// Obtiene o establece el identificador del artículo.
      /// </summary>
      [Key, Column("idarticulo", Order = 1)]
      public string IdArticulo { get; set; }

      /// <summary>
      /// Obtiene o establece el identificador de la información adicional.
      /// </summary>
      [Key, Column("ID", Order = 2)]
      public string IdInformacionAdicional { get; set; }

      #endregion

      #region Propiedades

      /// <summary>
      /// Obtiene o establece la descripción de la información adicional.
      /// </summary>
      [Column("descripcion")]
      public string DescripcionInformacionAdicional { get; set; }

      /// <summary>
      /// Obtiene o establece el valor de la información adicional.
      /// </summary>
      [Column("valor")]
      public string Valor { get; set; }

      #endregion

      #region Navegación

      /// <summary>
      /// Artículo catálogo asociado a esta información adicional.
      /// </summary>
      public virtual catarticulos catarticulos { get; set; }

      #endregion
   }
}
