/*
 * Lists the columns a bulk catalog load can read, each labeled through DescriptionAttribute. The
 * values count from 0 in declaration order, so the first member, Descripcion, is also the default;
 * there is no empty choice as in CamposSeleccion.
 */
using System.ComponentModel;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// The columns a bulk load can bring into a catalog. The InfoAd_ members fill extra
    /// information; their description is "InfAd_" followed by the informacion Id they fill.
    /// </summary>
    public enum CamposSeleccionCargaMasiva
    {
        [Description("Descripción")] Descripcion,
        [Description("Descripción María")] DescripcionMaria,
        /// <summary>
        /// Ncm here and PrecioUnitario below share their labels with CamposSeleccion.NCM and
        /// CamposSeleccion.Unitario but not their member names, so converting between the two enums
        /// by exact name fails for these two, while matching by description works.
        /// </summary>
        [Description("NCM")] Ncm,
        [Description("Sufijos")] Sufijos,
        [Description("Sufijos parcial")] SufijosParcial,
        [Description("Marca")] Marca,
        [Description("Modelo")] Modelo,
        [Description("Sufijo AB/AI")] SufijoABAI,
        [Description("Sufijo AI")] SufijoAI,
        [Description("Sufijo AS")] SufijoAS,
        [Description("Sufijo ZA")] SufijoZA,
        [Description("Sufijo ZB")] SufijoZB,
        [Description("Sufijo ZC")] SufijoZC,
        [Description("Unidad declarada")] UnidadDeclarada,
        [Description("País de origen")] PaisOrigen,
        [Description("Estado de mercadería")] EstadoMercaderia,
        [Description("Kg neto unitario")] KgNetoUnitario,
        [Description("Precio unitario")] PrecioUnitario,
        [Description("DJCP")] DJCP,
        [Description("Filler")] Filler,
        [Description("Otros")] Otros,
        [Description("Intervenciones")] Intervenciones,
        [Description("Observaciones 1")] Observaciones1,
        [Description("Observaciones 2")] Observaciones2,
        [Description("Observaciones 3")] Observaciones3,
        [Description("Observaciones 4")] Observaciones4,
        [Description("Observaciones 5")] Observaciones5,
        [Description("Observaciones 6")] Observaciones6,
        [Description("Observaciones 7")] Observaciones7,
        [Description("Observaciones 8")] Observaciones8,
        [Description("Observaciones 9")] Observaciones9,
        /// <summary>
        /// The label prefix is InfAd_ and the Id in it is upper case, unlike the member name, so
        /// the Id must be taken from the description: InfAd_TALLE gives TALLE.
        /// </summary>
        [Description("InfAd_COLOR")] InfoAd_Color,
        [Description("InfAd_TALLE")] InfoAd_Talle,
        [Description("InfAd_COMPOSICION")] InfoAd_Composicion
    }
}
