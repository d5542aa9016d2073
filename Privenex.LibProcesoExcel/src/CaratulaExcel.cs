/*
 * Header entity for an Excel import, identified by InternoNro. It holds row bounds, a default
 * unit, brand, presentation and catalogue options, plus its article and field-to-column
 * collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privenex.LibProcesoExcel
{
    public class CaratulaExcel
    {
        /// <summary>
        /// Starting both collections empty lets a new header take items through Add without a null
        /// check.
        /// </summary>
        public CaratulaExcel()
        {
            Articulos = new List<ArticuloExcel>();
            Campos  = new List<CamposCaratulaExcel>();
        }
        /// <summary>
        /// InternoNro is the key and is capped at 50 characters; CamposCaratulaExcel rows refer to
        /// it through their own InternoNro.
        /// </summary>
        [Key, MaxLength(50)]
        public string InternoNro { get; set; }
        public string UsuarioCreacion { get; set; }
        public DateTime FechaCreacion { get; set; }

        public string Catalogo { get; set; }
        
        public Nullable<Int32> PrimeraFila { get; set; }

        public Nullable<Int32> UltimaFila { get; set; }

        public string UnidadPorDefecto { get; set; }

        public string Marca { get; set; }
        /// <summary>
        /// The Nullable&lt;bool&gt; options have three states, so readers must treat null
        /// separately from false.
        /// </summary>
        public Nullable<bool> ForzarMarca { get; set; }
        
        public Nullable<bool> DarFormatoNCM { get; set; }
        public Nullable<bool> EliminarGuionesNroArticulo { get; set; }
        public string Presentacion { get; set; }
        public Nullable<bool> ForzarPresentacion { get; set; }
        public Nullable<bool> MantenerSufijosExcel { get; set; }

        public Nullable<bool> AgregarArtsNuevosAlCatalogo { get; set; }
        public Nullable<bool> ActualizarArtsDelCatalogo { get; set; }
        public Nullable<bool> IncluirFillerDelCatalogo { get; set; }

        /// <summary>
        /// Hidden from components that honour BrowsableAttribute, such as property grids.
        /// </summary>
        [Browsable(false)]
        public virtual ICollection<ArticuloExcel> Articulos { get; set; }
        [Browsable(false)]
        public virtual ICollection<CamposCaratulaExcel> Campos { get; set; }
    }
}
