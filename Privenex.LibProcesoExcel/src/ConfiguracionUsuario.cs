/*
 * Per-user settings record keyed by Usuario, holding saved states for the Excel process screens:
 * boolean properties hold on/off choices and string properties hold text or a selected value.
 */
namespace Privenex.LibProcesoExcel
{
    public class ConfiguracionUsuario
    {
        public string Usuario { get; set; }
        public bool ProcesoExcel_CreOp_Chk_CruzarConCatalogo { get; set; }
        public bool ProcesoExcel_CreOp_Cmd_NuevoCatalogo { get; set; }
        public string ProcesoExcel_CreOp_Txt_Marca { get; set; }
        public bool ProcesoExcel_CreOp_Chk_MarcaForzar { get; set; }
        public string ProcesoExcel_CreOp_Txt_Presentacion { get; set; }
        public bool ProcesoExcel_CreOp_Chk_PresentacionForzar { get; set; }
        public string ProcesoExcel_CreOp_Cmb_UnidadDeclaradaPorDefecto { get; set; }
        public bool ProcesoExcel_CreOp_Chk_DarFormatoANcm { get; set; }
        public bool ProcesoExcel_CreOp_Chk_ReemplazarGuionesDeCodArtxEspacio { get; set; }
        public bool ProcesoExcel_CreOp_Chk_MantenerSufijosDelExcel { get; set; }
        public bool ProcesoExcel_CreOp_Chk_AgregarArtsNuevosAlCatalogo { get; set; }
        public bool ProcesoExcel_CreOp_Chk_IncluirFillerDelCatalogo { get; set; }
        public bool ProcesoExcel_CreOp_Chk_ActualizarArtsExistentesEnElCatalogo { get; set; }
        /// <summary>
        /// Stored as a string, unlike the neighbouring flags, so it can carry a value rather than
        /// only on or off.
        /// </summary>
        public string ProcesoExcel_CreOp_Tab_Opciones { get; set; }
        public bool ProcesoExcel_Main_Cmd_CargaMasiva { get; set; }
        public bool ProcesoExcel_Main_Cmd_Configuracion { get; set; }
    }
}
