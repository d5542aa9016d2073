/*
 * Lists the article fields of a cover sheet, each paired through DescriptionAttribute with the
 * Spanish label to show for it. The values are implicit and count from 0 in declaration order, so
 * inserting or removing a member anywhere but at the end changes the number of every member after
 * it.
 */
using System.ComponentModel;

namespace Privenex.LibProcesoExcel
{
    /// <summary>
    /// The article fields a cover-sheet column can fill. CamposHabilitados keeps those enabled in
    /// CampoExcel by member name; "Ninguno" has an empty description so it sorts first.
    /// </summary>
    public enum CamposSeleccion
    {
        /// <summary>
        /// Ninguno is value 0, which is the enum's default, so a field or array slot of this type
        /// that was never set reads as Ninguno.
        /// </summary>
        [Description("")] Ninguno,
        [Description("Nro. de artículo")] ArticuloNro,
        [Description("Nro. de factura")] FacturaNro,
        [Description("Descripción")] Descripcion,
        [Description("Descripción María")] DescripcionMaria,
        [Description("NCM")] NCM,
        [Description("Sufijos")] Sufijos,
        [Description("Sufijos parcial")] SufijosParcial,
        [Description("Unidad declarada")] UnidadDeclarada,
        [Description("Cantidad declarada")] CantidadDeclarada,
        [Description("Precio unitario")] Unitario,
        [Description("Total")] Total,
        [Description("Kg neto")] KgNeto,
        [Description("Kg neto unitario")] KgNetoUnitario,
        [Description("País de origen")] PaisOrigen,
        [Description("País de procedencia")] PaisProcedencia,
        [Description("Estado de mercadería")] EstadoMercaderia,
        [Description("Marca")] Marca,
        [Description("Modelo")] Modelo,
        [Description("Presentación")] Presentacion,
        [Description("Fecha de vencimiento")] FechaVencimiento,
        [Description("Fecha de embarque")] FechaEmbarque,
        [Description("Fecha de arribo")] FechaArribo,
        [Description("Filler")] Filler,
        [Description("DJCP")] DJCP,
        [Description("Otros")] Otros,
        [Description("Insumos a consumo")] InsumosAConsumo,
        [Description("Insumos temporales")] InsumosTemporales,
        [Description("Ajuste a incluir")] AjusteIncluir,
        [Description("Ajuste a deducir")] AjusteDeducir,
        /// <summary>
        /// SufijoABAI and SufijoAI are distinct values with distinct labels, even though the first
        /// label also names AI, so a check for one never matches the other.
        /// </summary>
        [Description("Sufijo AB/AI")] SufijoABAI,
        [Description("Sufijo AC")] SufijoAC,
        [Description("Sufijo AE")] SufijoAE,
        [Description("Sufijo AF")] SufijoAF,
        [Description("Sufijo AG")] SufijoAG,
        [Description("Sufijo AH")] SufijoAH,
        [Description("Sufijo AI")] SufijoAI,
        [Description("Sufijo AR")] SufijoAR,
        [Description("Sufijo AS")] SufijoAS,
        [Description("Sufijo ZA")] SufijoZA,
        [Description("Sufijo ZB")] SufijoZB,
        [Description("Sufijo ZC")] SufijoZC,
        [Description("Sufijo ZD")] SufijoZD,
        [Description("Sufijo ZE")] SufijoZE,
        [Description("Sufijo ZF")] SufijoZF,
        /// <summary>
        /// Every label here is distinct, so looking a member up by its description finds at most
        /// one.
        /// </summary>
        [Description("Sufijo ZG")] SufijoZG
    }
}
