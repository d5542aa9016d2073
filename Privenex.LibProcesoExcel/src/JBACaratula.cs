/*
 * Holds one row of the JBACaratula table: length limits and Required drive validation and column
 * size, DisplayName labels the two properties shown in bound UI, and Browsable(false) hides the
 * rest from grids and property editors.
 */
using Privenex.Util;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Privenex.LibProcesoExcel
{
    #region Propuestas 

    [Table("JBACaratula")]
    public class JBACaratula
    {
        [Browsable(false)]
        public int ID { get; set; }

        /// <summary>
        /// Required rejects null, empty or whitespace-only values by default, making this the only
        /// mandatory text.
        /// </summary>
        [StringLength(40)]
        [Required]
        [DisplayName("Nro. interno")]
        public string Interno { get; set; }

        [StringLength(15)]
        [Browsable(false)]
        public string GuiaMadre { get; set; }

        [StringLength(20)]
        [Browsable(false)]
        public string CuitImpoExpo { get; set; }

        [StringLength(50)]
        [Browsable(false)]
        public string NombreImpoExpo { get; set; }

        [StringLength(50)]
        [Browsable(false)]
        public string ETA { get; set; }

        [StringLength(4)]
        [Browsable(false)]
        public string PaisOrigen { get; set; }

        [StringLength(4)]
        [Browsable(false)]
        public string PaisDestino { get; set; }

        [StringLength(50)]
        [Browsable(false)]
        public string MedioTransporte { get; set; }

        [StringLength(50)]
        [Browsable(false)]
        public string GuiaHija { get; set; }

        [StringLength(1)]
        [Browsable(false)]
        public string TipoOperacion { get; set; }

        /// <summary>
        /// smalldatetime keeps minute precision within 1900-01-01 to 2079-06-06, so seconds are
        /// dropped and dates outside that range fail when saved.
        /// </summary>
        [Column(TypeName = "smalldatetime")]
        [DisplayName("Fecha creación")]
        public DateTime FechaCreacion { get; set; }

        /// <summary>
        /// Nullable, so a record not yet transferred stores NULL here.
        /// </summary>
        [Column(TypeName = "smalldatetime")]
        [Browsable(false)]
        public Nullable<DateTime> FechaTransferencia { get; set; }

        /// <summary>
        /// Nullable, so NULL stays distinct from any stored number, including zero.
        /// </summary>
        [Browsable(false)]
        public Nullable<int> Transferido { get; set; }
    }
    #endregion
}
