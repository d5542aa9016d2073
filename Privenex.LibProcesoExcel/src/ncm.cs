/*
 * Maps the ncm table as an Entity Framework entity whose columns carry three-digit names from 001
 * to 076, plus POSICION_ARANCELARIA; each numbered column appears as a string property with a C
 * prefix, since a C# identifier can't begin with a digit. The first three columns form a composite
 * primary key, and PosicionCompleta joins them into one text. Every mapped column is a string
 * capped by StringLength, so values described as numeric are held as text and keep any leading
 * zeros. PosicionCompleta has only a getter, so Entity Framework leaves it unmapped and computes
 * it on each read.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{


   /// <summary>
   /// Tabla Ncm
   /// </summary>
   [Table("ncm")]
   public class ncm
   {
      /// <summary>
      /// First key part, up to 10 characters; Column Order 0 to 2 fixes the sequence of the three
      /// key columns, which Entity Framework needs for a composite key declared by attributes and
      /// which is the order key values must be given in, for example to DbSet.Find. Together with
      /// C002 and C003 it feeds PosicionCompleta: C001 "8471", C002 "300" and C003 "1" give
      /// "8471.3001", and a null part renders as nothing, so a null C003 gives "8471.300".
      /// </summary>
      [StringLength(10)]
      [Key, Column("001", Order = 0)]
      public string C001 { get; set; }
      /// <summary>Numerico01</summary> 
      [StringLength(3)]
      [Key, Column("002", Order = 1)]
      public string C002 { get; set; }
      /// <summary>Numerico01</summary> 
      [StringLength(1)]
      [Key, Column("003", Order = 2)]
      public string C003 { get; set; }
      /// <summary>Nombre de la posición arancelaria expresado en cuatro renglones de 63 caracteres cada uno.</summary>
      [StringLength(254)]
      [Column("004")]
      public string C004 { get; set; }
      /// <summary>Alfanumerico63</summary> 
      [StringLength(254)]
      [Column("005")]
      public string C005 { get; set; }

      /// <summary>Alfanumerico63</summary> 
      [StringLength(254)]
      [Column("006")]
      public string C006 { get; set; }

      /// <summary>Alfanumerico63</summary> 
      [StringLength(254)]
      [Column("007")]
      public string C007 { get; set; }
      /// <summary>Alfanumerico63</summary> 
      [StringLength(254)]
      [Column("008")]
      public string C008 { get; set; }

      /// <summary>Alfanumerico63</summary> 
      [StringLength(254)]
      [Column("009")]
      public string C009 { get; set; }

      /// <summary>Alfanumerico63</summary> 
      [StringLength(254)]
      [Column("010")]
      public string C010 { get; set; }
      /// <summary>
      /// C011 holds at most one character; DataAnnotations validation rejects a longer value, so
      /// source data must be reduced to a single-character code before it is assigned.
      /// </summary>
      [StringLength(1)]
      [Column("011")]
      public string C011 { get; set; }

      /// <summary>Numérico 02</summary> 
      [StringLength(2)]
      [Column("012")]
      public string C012 { get; set; }
      /// <summary>
      /// C013 is an undescribed one-character column; its width of 1 is the only rule the code
      /// places on it.
      /// </summary>
      [StringLength(1)]
      [Column("013")]
      public string C013 { get; set; }
      [StringLength(1)]
      [Column("014")]
      public string C014 { get; set; }
      /// <summary>
      /// C015 starts the run of five-character columns that continues through C026 with the
      /// Campo521 entries, C020 being the one ten-character exception, so it shares their width
      /// limit.
      /// </summary>
      [StringLength(5)]
      [Column("015")]
      public string C015 { get; set; }
      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("016")]
      public string C016 { get; set; }

      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("017")]
      public string C017 { get; set; }

      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("018")]
      public string C018 { get; set; }
      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("019")]
      public string C019 { get; set; }
      /// <summary>Numerico02</summary> 
      [StringLength(10)]
      [Column("020")]
      public string C020 { get; set; }

      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("021")]
      public string C021 { get; set; }

      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("022")]
      public string C022 { get; set; }
      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("023")]
      public string C023 { get; set; }
      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("024")]
      public string C024 { get; set; }

      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("025")]
      public string C025 { get; set; }

      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("026")]
      public string C026 { get; set; }
      /// <summary>
      /// C027 takes a single character, like C028 after it, while C029 that follows widens to three
      /// characters.
      /// </summary>
      [StringLength(1)]
      [Column("027")]
      public string C027 { get; set; }
      /// <summary>Anotación</summary> 
      [StringLength(1)]
      [Column("028")]
      public string C028 { get; set; }
      /// <summary>Numerico03</summary> 
      [StringLength(3)]
      [Column("029")]
      public string C029 { get; set; }
      /// <summary>
      /// C030 opens nine consecutive 18-character columns, C030 through C038, the later eight of
      /// which are marked Campo641; a value longer than 18 characters fails validation.
      /// </summary>
      [StringLength(18)]
      [Column("030")]
      public string C030 { get; set; }

      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("031")]
      public string C031 { get; set; }

      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("032")]
      public string C032 { get; set; }
      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("033")]
      public string C033 { get; set; }
      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("034")]
      public string C034 { get; set; }

      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("035")]
      public string C035 { get; set; }

      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("036")]
      public string C036 { get; set; }
      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("037")]
      public string C037 { get; set; }
      /// <summary>Campo641</summary> 
      [StringLength(18)]
      [Column("038")]
      public string C038 { get; set; }

      /// <summary>
      /// C039 allows 36 characters, twice the width of each column in the preceding 18-character
      /// block.
      /// </summary>
      [StringLength(36)]
      [Column("039")]
      public string C039 { get; set; }
      /// <summary>
      /// C040 to C044 are undescribed one-character columns that lead into the Campo465 block of
      /// single-character columns running from C045 through C062.
      /// </summary>
      [StringLength(1)]
      [Column("040")]
      public string C040 { get; set; }
      [StringLength(1)]
      [Column("041")]
      public string C041 { get; set; }
      [StringLength(1)]
      [Column("042")]
      public string C042 { get; set; }
      [StringLength(1)]
      [Column("043")]
      public string C043 { get; set; }
      /// <summary>
      /// C044 is the last undescribed one-character column before the Campo465 run, with the same
      /// one-character limit.
      /// </summary>
      [StringLength(1)]
      [Column("044")]
      public string C044 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("045")]
      public string C045 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("046")]
      public string C046 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("047")]
      public string C047 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("048")]
      public string C048 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("049")]
      public string C049 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("050")]
      public string C050 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("051")]
      public string C051 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("052")]
      public string C052 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("053")]
      public string C053 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("054")]
      public string C054 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("055")]
      public string C055 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("056")]
      public string C056 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("057")]
      public string C057 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("058")]
      public string C058 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("059")]
      public string C059 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("060")]
      public string C060 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("061")]
      public string C061 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("062")]
      public string C062 { get; set; }
      /// <summary>Alfanumerico06</summary> 
      [StringLength(6)]
      [Column("063")]
      public string C063 { get; set; }
      /// <summary>
      /// C064 accepts at most one character; it sits right after C063, the only six-character
      /// column in the table.
      /// </summary>
      [StringLength(1)]
      [Column("064")]
      public string C064 { get; set; }
      /// <summary>
      /// C065 allows up to 11 characters, the only column of that width in the table.
      /// </summary>
      [StringLength(11)]
      [Column("065")]
      public string C065 { get; set; }
      /// <summary>
      /// C066 has the same five-character limit as the Campo521 columns, including C067 right after
      /// it; C068 through C076 then return to one-character Campo465 columns.
      /// </summary>
      [StringLength(5)]
      [Column("066")]
      public string C066 { get; set; }
      /// <summary>Campo521</summary> 
      [StringLength(5)]
      [Column("067")]
      public string C067 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("068")]
      public string C068 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("069")]
      public string C069 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("070")]
      public string C070 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("071")]
      public string C071 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("072")]
      public string C072 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("073")]
      public string C073 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("074")]
      public string C074 { get; set; }

      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("075")]
      public string C075 { get; set; }
      /// <summary>Campo465</summary> 
      [StringLength(1)]
      [Column("076")]
      public string C076 { get; set; }

      /// <summary>NCM con punto</summary> 
      [StringLength(15)]
      public string POSICION_ARANCELARIA { get; set; }


      /// <summary>Posicion Completa</summary>
      public string PosicionCompleta => $"{C001}.{C002}{C003}";
   }
}
