/*
 * Maps the caratula table, a wide header row keyed by the string interno rather than by its first
 * column. Amounts use the SQL Server money type, exchange rates and weights are doubles, and dates
 * are either smalldatetime or left to the context's configuration. StringLength values set column
 * sizes and are checked by Entity Framework validation on save, so an over-long value makes
 * ContextoDB.SaveChanges log and rethrow. The context registers caratulaEntityConfiguration, which
 * can adjust this mapping further.
 */
namespace Privenex.LibProcesoExcel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    /// <summary>
    /// [Table] fixes the table name explicitly; since ContextoDB turns off pluralizing, the class
    /// name alone would map to the same table.
    /// </summary>
    [Table("caratula")]
    public class caratula
    {
        [StringLength(10)]
        public string idsubreg { get; set; }
    
        [StringLength(4)]
        public string idaduana { get; set; }
    
        [StringLength(4)]
        public string idaduanasal { get; set; }
    
        [StringLength(11)]
        public string cuitcliente { get; set; }
    
        [StringLength(11)]
        public string cuitdespaduana { get; set; }
    
        [StringLength(50)]
        public string idvendedor { get; set; }
    
        /// <summary>
        /// The money column type keeps four decimal places; fletedivisas, segurodivisas and the
        /// adjustments below share it.
        /// </summary>
        [Column(TypeName="money")]
        public Nullable<decimal> fobdivisas { get; set; }
    
        [StringLength(3)]
        public string fobcoddivisas { get; set; }
    
        /// <summary>
        /// Exchange rates are doubles while the amounts they pair with are decimals, so combining
        /// them in C# needs an explicit cast.
        /// </summary>
        public Nullable<double> fobdivcambio { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> fletedivisas { get; set; }
    
        [StringLength(3)]
        public string fletecoddivisas { get; set; }
    
        public Nullable<double> fletedivcambio { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> segurodivisas { get; set; }
    
        [StringLength(3)]
        public string segurocoddivisas { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> seguroporcentaje { get; set; }
    
        public Nullable<double> segurodivcambio { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> valoraprorratear { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> ajusteincluir { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> ajustededucir { get; set; }
    
        [StringLength(3)]
        public string idcondiciondeventa { get; set; }
    
        [StringLength(5)]
        public string idpaisdestino { get; set; }
    
        [StringLength(11)]
        public string motivodestsuspensiva { get; set; }
    
        [StringLength(11)]
        public string autorizdestsuspensiva { get; set; }
    
        [StringLength(15)]
        public string plazoautorizacion { get; set; }
    
        /// <summary>
        /// smalldatetime keeps only minute precision and a narrower range than DateTime, so seconds
        /// are dropped and dates outside its range are rejected by the database.
        /// </summary>
        [Column(TypeName="smalldatetime")]
        public Nullable<System.DateTime> cierreventa { get; set; }
    
        [StringLength(20)]
        public string facilidadpago { get; set; }
    
        /// <summary>
        /// Length-1 strings such as facturas and via hold a single character code.
        /// </summary>
        [StringLength(1)]
        public string facturas { get; set; }
    
        /// <summary>
        /// factura1 to factura10 are ten separate columns of up to 90 characters each rather than a
        /// child table.
        /// </summary>
        [StringLength(90)]
        public string factura1 { get; set; }
    
        [StringLength(90)]
        public string factura2 { get; set; }
    
        [StringLength(90)]
        public string factura3 { get; set; }
    
        [StringLength(90)]
        public string factura4 { get; set; }
    
        [StringLength(90)]
        public string factura5 { get; set; }
    
        [StringLength(90)]
        public string factura6 { get; set; }
    
        [StringLength(90)]
        public string factura7 { get; set; }
    
        [StringLength(90)]
        public string factura8 { get; set; }
    
        [StringLength(90)]
        public string factura9 { get; set; }
    
        [StringLength(90)]
        public string factura10 { get; set; }
    
        [Column(TypeName="smalldatetime")]
        public Nullable<System.DateTime> fecha { get; set; }
    
        [Column(TypeName="money")]
        public Nullable<decimal> factorconver { get; set; }
    
        [StringLength(1)]
        public string via { get; set; }
    
        [StringLength(20)]
        public string cuittrans { get; set; }
    
        [StringLength(80)]
        public string trans { get; set; }
    
        [StringLength(80)]
        public string venemb { get; set; }
    
        [StringLength(3)]
        public string bandera { get; set; }
    
        [StringLength(60)]
        public string puertoemb { get; set; }
    
        /// <summary>
        /// interno is the sole primary key, so each row needs a distinct non-null value of at most
        /// 40 characters.
        /// </summary>
        [Key]
        [StringLength(40)]
        public string interno { get; set; }
    
        [StringLength(40)]
        public string MARCABUL { get; set; }
    
        [StringLength(255)]
        public string BULNRO { get; set; }
    
        [StringLength(2)]
        public string BULCOD { get; set; }
    
        [StringLength(1)]
        public string BULTIP { get; set; }
    
        public Nullable<double> BULPES { get; set; }
    
        [StringLength(255)]
        public string BULDES { get; set; }
    
        /// <summary>
        /// The DC flags are single-character strings, not bools, so any code comparing them must
        /// agree on the characters stored.
        /// </summary>
        [StringLength(1)]
        public string DCEstMerc { get; set; }
    
        [StringLength(1)]
        public string DCforzarEstMerc { get; set; }
    
        /// <summary>
        /// DCPaisOrigen and DCPaisDestino take 3 characters while idpaisdestino and
        /// idpaisfacturacion take 5, so a value from the 5-character fields may not fit these.
        /// </summary>
        [StringLength(3)]
        public string DCPaisOrigen { get; set; }
    
        [StringLength(1)]
        public string DCForzarPaisOrigen { get; set; }
    
        [StringLength(3)]
        public string DCPaisDestino { get; set; }
    
        [StringLength(1)]
        public string DCStandard { get; set; }
    
        [StringLength(1)]
        public string DCRegalias { get; set; }
    
        public Nullable<double> DCKgNeto { get; set; }
    
        public Nullable<double> DCComExt { get; set; }
    
        [StringLength(10)]
        public string DCBancos { get; set; }
    
        /// <summary>
        /// fechaembarque is stored as text of up to 10 characters, not as a date type, so no date
        /// validation applies to it.
        /// </summary>
        [StringLength(10)]
        public string fechaembarque { get; set; }
    
        [StringLength(7)]
        public string ONCCAAcuerdo { get; set; }
    
        [StringLength(7)]
        public string ONCCAElaborador { get; set; }
    
        [StringLength(7)]
        public string ONCCAEspecie { get; set; }
    
        [StringLength(7)]
        public string ONCCAFaneador { get; set; }
    
        [StringLength(7)]
        public string ONCCAMatadero { get; set; }
    
        [StringLength(7)]
        public string ONCCAMeccoorgbio { get; set; }
    
        [StringLength(7)]
        public string ONCCARes3106 { get; set; }
    
        [StringLength(7)]
        public string ONCCASisPro { get; set; }

        [StringLength(7)]
        public string ONCCACategoria { get; set; }
    
        [StringLength(7)]
        public string ONCCACortes { get; set; }
    
        [StringLength(1)]
        public string ONCCAHabilitado { get; set; }

        /// <summary>
        /// fechaalta and the DJAI dates have no TypeName here, so their column type comes from the
        /// context's configuration.
        /// </summary>
        public Nullable<System.DateTime> fechaalta { get; set; }
    
        [StringLength(10)]
        public string OpcionesIVa { get; set; }
    
        [StringLength(10)]
        public string OpcionesGanancias { get; set; }
    
        [StringLength(50)]
        public string Anexo_Vendedor { get; set; }
    
        [StringLength(40)]
        public string DATOCOMPRADOR { get; set; }
    
        [StringLength(30)]
        public string NROTRANSINTER { get; set; }
    
        public Nullable<double> gastos_anteriores_fob { get; set; }
    
        public Nullable<double> gastos_posteriores_fob { get; set; }
    
        public Nullable<System.DateTime> DJAI_FECHA_EMB_APROX { get; set; }
    
        public Nullable<System.DateTime> DJAI_FECHA_ARRIB_APROX { get; set; }
    
        [StringLength(1)]
        public string DC_DJAI_ForzarDescripcionMercaderia { get; set; }
    
        /// <summary>
        /// DC_DJAI_DescripcionMercaderia allows 400 characters, and longer text fails validation on
        /// save.
        /// </summary>
        [StringLength(400)]
        public string DC_DJAI_DescripcionMercaderia { get; set; }
    
        [StringLength(50)]
        public string identificador_externo { get; set; }
    
        [StringLength(11)]
        public string CUITTRANSPORT { get; set; }
    
        /// <summary>
        /// These four DJAI fields are plain strings of up to 25 characters; no numeric or date
        /// typing is applied to them.
        /// </summary>
        [StringLength(25)]
        public string DJAI_FECHA_GIRO_DIV { get; set; }
    
        [StringLength(25)]
        public string DJAI_OTRO_GIRDIV { get; set; }
    
        [StringLength(25)]
        public string DJAI_PORCEN_GIRO { get; set; }
    
        [StringLength(25)]
        public string DJAI_TERCEROCUIT { get; set; }
    
        /// <summary>
        /// idempresa is a non-nullable int, so an unset value is saved as 0.
        /// </summary>
        public int idempresa { get; set; }
    
        [StringLength(200)]
        public string MercaderiaImpresionCaratula { get; set; }
    
        [StringLength(5)]
        public string idpaisfacturacion { get; set; }
    }
}
