using Privenex.Util;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace Privenex.LibProcesoExcel
{
   /// <summary>Tabla subitems</summary>
   public class subitems
   {
      /// <summary>id: PK, Primary Key</summary>
      public int id { get; set; }

      /// <summary>interno: Nvarchar 40</summary>
      [StringLength(40)]
      public string interno { get; set; }

      /// <summary>IdCatalogo: Nvarchar 40</summary>
      [StringLength(40)]
      public string IdCatalogo { get; set; }

      /// <summary>IDARTICULO: Nvarchar 80</summary>
      [StringLength(80)]
      public string IDARTICULO { get; set; }

      /// <summary>ncm: Nvarchar 15</summary>
      [StringLength(15)]
      public string ncm { get; set; }

      /// <summary>IdUnidad: Nvarchar 2</summary>
      [StringLength(2)]
      public string IdUnidad { get; set; }

      /// <summary>Cantidad: Real (Double)</summary>
      public double? Cantidad { get; set; }

      /// <summary>Preciounitario: Money</summary>
      [Column(TypeName = "money")]
      public decimal? Preciounitario { get; set; }

      /// <summary>Estadistica: Nvarchar 2</summary>
      [StringLength(2)]
      public string Estadistica { get; set; }

      /// <summary>valorrelacionestadistica: Real (Double)</summary>
      public double? valorrelacionestadistica { get; set; }

      /// <summary>IdPais: Nvarchar 3</summary>
      [StringLength(3)]
      public string IdPais { get; set; }

      /// <summary>EstadoMerc: Nvarchar 1</summary>
      [StringLength(1)]
      public string EstadoMerc { get; set; }

      /// <summary>descripcion: Nvarchar 4000</summary>
      [StringLength(4000)]
      public string descripcion { get; set; }

      /// <summary>Biendeuso: Nvarchar 1</summary>
      [StringLength(1)]
      public string Biendeuso { get; set; }

      /// <summary>codprorrateo: Nvarchar 30</summary>
      [StringLength(30)]
      public string codprorrateo { get; set; }

      /// <summary>insumostemp: Real (Double)</summary>
      public double? insumostemp { get; set; }

      /// <summary>insumosacons: Real (Double)</summary>
      public double? insumosacons { get; set; }

      /// <summary>cancelaciones: Nvarchar 20</summary>
      [StringLength(20)]
      public string cancelaciones { get; set; }


      /// <summary>cancCantidad: Nvarchar 10</summary>
      [StringLength(10)]
      public string cancCantidad { get; set; }

      /// <summary>cancnroitem: Nvarchar 15</summary>
      [StringLength(15)]
      public string cancnroitem { get; set; }

      /// <summary>cancnrosubitem: Nvarchar 15</summary>
      [StringLength(15)]
      public string cancnrosubitem { get; set; }

      /// <summary>deresp: Nvarchar 50</summary>
      [StringLength(50)]
      public string deresp { get; set; }

      /// <summary>valorderesp: Money</summary>
      [Column(TypeName = "money")]
      public decimal? valorderesp { get; set; }

      /// <summary>SUFIJOS: Nvarchar 255</summary>
      [StringLength(255)]
      public string SUFIJOS { get; set; }

      /// <summary>lapi: Nvarchar 1</summary>
      [StringLength(1)]
      public string lapi { get; set; }

      /// <summary>KGNETO: Real (Double)</summary>
      public double? KGNETO { get; set; }

      /// <summary>KGBRUTO: Real (Double)</summary>
      public double? KGBRUTO { get; set; }

      /// <summary>FOB: Real (Double)</summary>
      public double? FOB { get; set; }

      /// <summary>SBTREI: Real (Double)</summary>
      public double? SBTREI { get; set; }

      /// <summary>ITFILLER: Nvarchar 3972</summary>
      public string ITFILLER { get; set; }

      /// <summary>otros: Nvarchar 1000</summary>
      [StringLength(1000)]
      public string otros { get; set; }

      /// <summary>codigoean: Nvarchar 28</summary>
      [StringLength(28)]
      public string codigoean { get; set; }

      /// <summary>ONCCACategoria: Nvarchar 7</summary>
      [StringLength(7)]
      public string ONCCACategoria { get; set; }

      /// <summary>ONCCACortes: Nvarchar 7</summary>
      [StringLength(7)]
      public string ONCCACortes { get; set; }

      /// <summary>idext: Integer</summary>
      public int? idext { get; set; }

      /// <summary>certorig: Nvarchar 255</summary>
      [StringLength(255)]
      public string certorig { get; set; }

      /// <summary>ctit: Nvarchar 20</summary>
      [StringLength(20)]
      public string ctit { get; set; }

      /// <summary>tipoitem: Nvarchar 1</summary>
      [StringLength(1)]
      public string tipoitem { get; set; }

      /// <summary>idpaisproc: Nvarchar 4</summary>
      [StringLength(4)]
      public string idpaisproc { get; set; }

      /// <summary>idexportacion: Integer</summary>

      public int? idexportacion { get; set; }

      /// <summary>
      /// A nullable amount. Null means no value was given, which is not the same as zero.
      /// </summary>
      public double? ajusteincluir { get; set; }

      /// <summary>
      /// A nullable amount. Null means no value was given, which is not the same as zero.
      /// </summary>
      public double? ajustededucir { get; set; }

      /// <summary>naladisa: Nvarchar 10</summary>
      [StringLength(10)]
      public string naladisa { get; set; }

      /// <summary>Descripcion_Maria: Nvarchar 400</summary>
      [StringLength(400)]
      public string Descripcion_Maria { get; set; }

      /// <summary>factura_nro: Nvarchar 30</summary>
      [StringLength(30)]
      public string factura_nro { get; set; }

      /// <summary>itventajas: Nvarchar 1</summary>
      [StringLength(1)]
      public string itventajas { get; set; }

      /// <summary>Nro de Item Original</summary>
      [StringLength(4)]
      public string NROITEM { get; set; }

      /// <summary>Nro de SubItem Original</summary>

      [StringLength(4)]
      public string NROSUBITEM { get; set; }

      /// <summary>
      /// Nullable, so a sub-item may have no associated item.
      /// </summary>
      public int? item_asociado { get; set; }

      /// <summary>
      /// Limited to 50 characters, which is wider than the item and sub-item numbers above it.
      /// </summary>
      [StringLength(50)]
      public string CodArtAlternativo { get; set; }

      /// <summary>
      /// Referencia a las notas y decretos que aplican el codigo ncm en el DUA
      /// Hace referencia a los acuerdos comerciales
      /// </summary>
      [StringLength(10)]
      public string IDNormasOrigenNCM { get; set; }
      /// <summary>
      /// Referencia a las notas y decretos que aplican el codigo naladisa en el DUA
      /// Hace referencia a los acuerdos comerciales
      /// </summary>
      [StringLength(10)]
      public string IDNormasOrigenNALADISA { get; set; }
   }
}
