/*
 * Entity for one article line of an operation, persisted through Entity Framework and tied to its
 * header through the Caratula navigation. A row is identified by the pair InternoNro plus
 * LineaNro, and InternoNro is also the foreign key to the header, so all lines of one header share
 * InternoNro and differ by LineaNro. Properties marked NotMapped exist only in memory and are
 * never written to or read from the table.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Forms;

namespace Privenex.LibProcesoExcel
{
    public class ArticuloExcel
    {
        /// <summary>
        /// Column order 1 makes InternoNro the first part of the composite key; EF6 needs a
        /// Column(Order) on each Key property when a key has more than one.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [ForeignKey("Caratula")]
        public string InternoNro { get; set; }
        [Key]
        [Column(Order = 2)]
        public int LineaNro { get; set; }

        /// <summary>
        /// Limits ArticuloNro to 200 characters, which EF uses both for validation and for the
        /// mapped column length.
        /// </summary>
        [StringLength(200)]
        public string ArticuloNro { get; set; }
        public string CatalogoNro { get; set; }
        public string FacturaNro { get; set; }
        public string Descripcion { get; set; }
        public string UnidadDeclarada { get; set; }
        public string UnidadEstadistica { get; set; }
        public decimal Unitario { get; set; }
        public decimal Total { get; set; }
        public string PaisOrigen { get; set; }
        public string PaisProcedencia { get; set; }
        public decimal KgNeto { get; set; }
        public decimal? KgNetoUnitario { get; set; }
        public string NCM { get; set; }
        public string EstadoNCM { get; set; }
        public string NCMCatalogo { get; set; }
        public decimal CantidadDeclarada { get; set; }
        public decimal CantidadEstadistica { get; set; }
        public string UnidadEspecifica { get; set; }
        public decimal? CantidadEspecifica { get; set; }

        public string Sufijos { get; set; }
        /// <summary>
        /// Not persisted: SufijosParcial and SufijosCompletoSeleccionado hold values only while the
        /// object lives and are empty after reloading from the database, whereas Sufijos is stored.
        /// </summary>
        [NotMapped]
        public string SufijosParcial { get; set; }

        [NotMapped]
        public bool SufijosCompletoSeleccionado { get; set; }

        public string PaisOrigenMaria { get; set; }
        public string PaisProcedenciaMaria { get; set; }
        public string DescripcionMaria { get; set; }
        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string FechaVencimiento { get; set; }
        public string Presentacion { get; set; }
        public DateTime? FechaEmbarque { get; set; }
        public DateTime? FechaArribo { get; set; }
        public string EstadoMercaderia { get; set; }
        public string EstadoArticulo { get; set; }
        public string Filler { get; set; }
        public string DJCP { get; set; }
        public decimal? InsumosAConsumo { get; set; }
        public decimal? InsumosTemporales { get; set; }
        //chequeo de sufijos
        public string SufijoABAI { get; set; }
        public string SufijoAE { get; set; }
        public string SufijoAF { get; set; }
        public string SufijoAG { get; set; }
        public string SufijoAH { get; set; }
        public string SufijoAI { get; set; }
        public string SufijoAR { get; set; }
        public string SufijoAS { get; set; }
        public decimal? AjusteIncluir { get; set; }
        public decimal? AjusteDeducir { get; set; }
        public string Otros { get; set; }
        public string SufijoAC { get; set; }
        public int? SufijoZA { get; set; }
        public int? SufijoZB { get; set; }
        public int? SufijoZC { get; set; }
        public int? SufijoZD { get; set; }
        public int? SufijoZE { get; set; }
        public int? SufijoZF { get; set; }
        public int? SufijoZG { get; set; }
        [Browsable(false)]
        public virtual CaratulaExcel Caratula { get; set; }
    }
}
