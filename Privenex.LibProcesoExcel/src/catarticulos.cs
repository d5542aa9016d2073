/*
 * Maps catalogue articles, keyed by catalogue id plus article id, with many descriptive and
 * numeric columns, and configures their link to IntervencionesCatarticulos.
 * catarticulosEntityConfiguration ties each intervention row to its article through the same two
 * key columns and deletes those rows when the article is deleted. It also stores several text
 * columns as non-Unicode. StringLength limits are checked by Entity Framework validation on save.
 */
namespace Privenex.LibProcesoExcel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    
    
    public class catarticulos
    {
        /// <summary>
        /// Column(Order) fixes the composite key order as IdCatalogo then IDARTICULO, and foreign
        /// keys pointing here must list their columns in that order.
        /// </summary>
        [Key, StringLength(20), Column(Order=0)]
        public string IdCatalogo { get; set; }
    
        [Key, StringLength(80), Column(Order = 1)]
        public string IDARTICULO { get; set; }
    
        /// <summary>
        /// ncm and ITFILLER have no StringLength, so EF maps them as unbounded nvarchar(max)
        /// columns.
        /// </summary>
        public string ncm { get; set; }
    
        [StringLength(2)]
        public string IdUnidad { get; set; }
    
        public Nullable<double> Cantidad { get; set; }
    
        public Nullable<double> Preciounitario { get; set; }
    
        [StringLength(2)]
        public string Estadistica { get; set; }
    
        public Nullable<double> valorrelacionestadistica { get; set; }
    
        [StringLength(3)]
        public string IdPais { get; set; }
    
        [StringLength(1)]
        public string EstadoMerc { get; set; }
    
        /// <summary>
        /// Sufijos here allows 255 characters, while ContextoDB limits ArticuloExcel.Sufijos to
        /// 200, so values copied across may not fit.
        /// </summary>
        [StringLength(255)]
        public string Sufijos { get; set; }
    
        [StringLength(4000)]
        public string descripcion { get; set; }
    
        [StringLength(1)]
        public string Biendeuso { get; set; }
    
        [StringLength(30)]
        public string codprorrateo { get; set; }
    
        [StringLength(20)]
        public string insumostemp { get; set; }
    
        [StringLength(20)]
        public string insumosacons { get; set; }
    
        [StringLength(20)]
        public string cancelaciones { get; set; }
    
        [StringLength(10)]
        public string cancCantidad { get; set; }
    
        [StringLength(15)]
        public string cancnroitem { get; set; }
    
        [StringLength(15)]
        public string cancnrosubitem { get; set; }
    
        [StringLength(50)]
        public string deresp { get; set; }
    
        [StringLength(50)]
        public string valorderesp { get; set; }
    
        [StringLength(1)]
        public string lapi { get; set; }
    
        public Nullable<double> KGNETO { get; set; }
    
        public Nullable<double> FOB { get; set; }
    
        public string ITFILLER { get; set; }
    
        [StringLength(1000)]
        public string otros { get; set; }
    
        [StringLength(14)]
        public string codigoean { get; set; }
    
        public Nullable<double> ArtKgUnitario { get; set; }
    
        [StringLength(7)]
        public string ONCCACategoria { get; set; }
    
        [StringLength(7)]
        public string ONCCACortes { get; set; }
    
        [StringLength(200)]
        public string usuario { get; set; }
    
        public Nullable<System.DateTime> fecha { get; set; }
    
        [StringLength(20)]
        public string estado { get; set; }
    
        [StringLength(4)]
        public string idpaisproc { get; set; }
    
        [StringLength(10)]
        public string naladisa { get; set; }
    
        [StringLength(400)]
        public string Descripcion_Maria { get; set; }
    
        [StringLength(4000)]
        public string observacion1 { get; set; }
    
        [StringLength(4000)]
        public string observacion2 { get; set; }
    
        [StringLength(4000)]
        public string observacion3 { get; set; }
    
        [StringLength(4000)]
        public string observacion4 { get; set; }
    
        [StringLength(4000)]
        public string observacion5 { get; set; }
    
        [StringLength(4000)]
        public string observacion6 { get; set; }
    
        [StringLength(4000)]
        public string observacion7 { get; set; }
    
        [StringLength(4000)]
        public string observacion8 { get; set; }
    
        [StringLength(4000)]
        public string observacion9 { get; set; }
    
        [StringLength(10)]
        public string IDNormasOrigenNCM { get; set; }
    
        [StringLength(10)]
        public string IDNormasOrigenNALADISA { get; set; }

        /// <summary>
        /// Filled from the rows whose IdCatalogo and IdArticulo match this article's key, per the
        /// configuration below.
        /// </summary>
        public virtual ICollection<IntervencionesCatarticulos> IntervencionesCatarticulos { get; set; }

        public virtual ICollection<InformacionAdicionalCatarticulos> InformacionAdicionalCatarticulos { get; set; }
       
    }

    /// <summary>
    /// Configuracion de entidad con opciones que actualizan el mapeo a la DB
    /// </summary>
    public class catarticulosEntityConfiguration : EntityTypeConfiguration<catarticulos>
    {
        /// <summary>
        /// These mapping rules apply when this configuration is added to a DbModelBuilder, and they
        /// take precedence over the data annotations above.
        /// </summary>
        public catarticulosEntityConfiguration()
        {
            // WithRequired makes every IntervencionesCatarticulos row need a parent article. The
            // anonymous key (IdCatalogo, IdArticulo) pairs with (IdCatalogo, IDARTICULO) by
            // position, and cascade delete removes an article's intervention rows along with it.
            HasMany(e => e.IntervencionesCatarticulos).WithRequired(i => i.catarticulos).HasForeignKey(i => new { i.IdCatalogo, i.IdArticulo }).WillCascadeOnDelete(true);

            // IsUnicode(false) maps these columns as varchar instead of nvarchar; for example,
            // ONCCACategoria becomes varchar(7). Characters outside the database code page are not
            // preserved.
            Property(e => e.ONCCACategoria).IsUnicode(false);

            Property(e => e.ONCCACortes).IsUnicode(false);

            Property(e => e.usuario).IsUnicode(false);

            Property(e => e.estado).IsUnicode(false);

            Property(e => e.idpaisproc).IsUnicode(false);

            Property(e => e.naladisa).IsUnicode(false);
        }
    }
}
