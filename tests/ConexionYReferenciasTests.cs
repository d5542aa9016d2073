/*
 * Exercises the data-access layer against a live test database. It covers the connection setup and
 * version check, the Excel-to-customs mapping tables for country, unit and goods state, the
 * reference lists, NCM validation and catalogue listing by user group. Rows are seeded through the
 * Bd helper, and Bd.Nuevo turns a prefix into a key for each test's own rows. Two tests change
 * shared state: a row in master.dbo.sysdatabases, and the static UserInfo flags. Each restores
 * that state in a finally block, so later tests see the original setup even when an assertion
 * fails.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Privenex.LibProcesoExcel;
using Xunit;

namespace Privenex.Tests
{
    public class ConexionYReferenciasTests
    {
        [Fact]
        public void Conexion_LeeDataAccessConfigAgregaNombreDeAplicacionYVerificaVersion()
        {
            // The application name is set before any connection this test opens, so the
            // pg_stat_activity count below can find connections tagged with it.
            AccesoDatos.set_myAppInfoToConnStr("PrivenexTests");
            // Only the version 1 is accepted. Both a higher and a lower number fail, so this is a
            // match check rather than a minimum version.
            Assert.True(AccesoDatos.DBVersionOK(1));
            Assert.False(AccesoDatos.DBVersionOK(2));
            Assert.False(AccesoDatos.DBVersionOK(0));
            // The connections opened since then reach the database under the application's name.
            Assert.True((int)Bd.Valor("SELECT COUNT(*) FROM pg_stat_activity WHERE application_name = @p0", "PrivenexTests") > 0);
        }

        [Fact]
        public void Conexion_SinDataAccessConfig_NoSePuedeConectar()
        {
            // A program folder without DataAccessConfig, in its own application domain.
            var carpeta = Path.Combine(Path.GetTempPath(), Bd.Nuevo("SinConfig"));
            // Only the assemblies are copied, so the new domain can load the library while the
            // DataAccessConfig file is left behind, which is the condition under test.
            Directory.CreateDirectory(carpeta);
            foreach (var dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(carpeta, Path.GetFileName(dll)));
            // ApplicationBase makes the copy the new domain's base directory, and static state is
            // per domain, so AccesoDatos initialises there from scratch instead of reusing this
            // domain's already initialised type.
            var dominio = AppDomain.CreateDomain("SinConfig", null, new AppDomainSetup { ApplicationBase = carpeta });
            try
            {
                // DoCallBack returns nothing, so BuscarCatalogo leaves the message in the domain's
                // "error" data slot, which is read back across the boundary here.
                dominio.DoCallBack(BuscarCatalogo);
                Assert.Equal("No se pudo conectarse con la base de datos. Por favor, verifique que el archivo DataAccessConfig exista y esté correctamente configurado", dominio.GetData("error"));
            }
            finally
            {
                // The domain is unloaded before the folder is deleted, because its loaded
                // assemblies still hold the copied files.
                AppDomain.Unload(dominio);
                Directory.Delete(carpeta, true);
            }
        }

        /// <summary>
        /// Runs inside the isolated domain, where ExisteCatalogo is only a trigger. The failure is
        /// expected as a TypeInitializationException whose inner exception holds the user-facing
        /// message. If nothing throws, "error" stays unset and the caller's assertion fails.
        /// </summary>
        static void BuscarCatalogo()
        {
            try
            {
                AccesoDatos.ExisteCatalogo("X");
            }
            catch (TypeInitializationException e)
            {
                AppDomain.CurrentDomain.SetData("error", e.InnerException.Message);
            }
        }

        [Fact]
        public void Mapeos_PaisUnidadYEstado_SeAgreganBuscanYBorran()
        {
            var pais = Bd.Nuevo("P");
            // Adding the same Excel code twice replaces the customs code: the lookup afterwards
            // returns the second value, 200.
            AccesoDatos.AgregarMapeoPaisAduana(pais, "999");
            AccesoDatos.AgregarMapeoPaisAduana(pais, "200");
            // BuscarMapeoPais finds the lower-cased key, while BuscarMapeoPais2 does not, so only
            // the first ignores case.
            Assert.Equal("200", AccesoDatos.BuscarMapeoPais(pais.ToLower()).CodigoPaisAduana);
            Assert.Null(AccesoDatos.BuscarMapeoPais2(pais.ToLower()));
            Assert.Equal(pais, AccesoDatos.BuscarMapeoPais2(pais).CodigoPaisExcel);
            Assert.Contains(AccesoDatos.BuscarTodosLosMapeosPais(), m => m.CodigoPaisExcel == pais);
            AccesoDatos.BorrarMapeoPais(pais);
            // After deletion the lookup returns null rather than throwing.
            Assert.Null(AccesoDatos.BuscarMapeoPais(pais));

            var unidad = Bd.Nuevo("U");
            AccesoDatos.AgregarMapeoUnidad(unidad, "77");
            // A numeric code is padded to two digits and tried as the customs code first.
            Assert.Equal(unidad, AccesoDatos.BuscarMapeoUnidad("77").CodigoUnidadExcel);
            // The Excel-code lookup also ignores case and returns the mapped code in
            // CodigoUnidadSintia.
            Assert.Equal("77", AccesoDatos.BuscarMapeoUnidad(unidad.ToLower()).CodigoUnidadSintia);
            Assert.Contains(AccesoDatos.BuscarTodosLosMapeosUnidad(), m => m.CodigoUnidadExcel == unidad);
            AccesoDatos.BorrarMapeoUnidad(unidad);
            Assert.Null(AccesoDatos.BuscarMapeoUnidad(unidad));

            var estado = Bd.Nuevo("E");
            AccesoDatos.AgregarMapeoEstadoMerc(estado, "x");
            Assert.Equal("x", AccesoDatos.BuscarMapeoEstadoMercaderia(estado).CodigoEstadoSintia);
            // The same lookup also finds the mapping by its stored code, so "x" is found when
            // written as "X".
            Assert.Equal(estado, AccesoDatos.BuscarMapeoEstadoMercaderia("X").CodigoEstadoExcel);
            Assert.Contains(AccesoDatos.BuscarTodosLosMapeosEstadoMercaderia(), m => m.CodigoEstadoExcel == estado);
            AccesoDatos.BorrarMapeoEstadoMercaderia(estado);
            Assert.Null(AccesoDatos.BuscarMapeoEstadoMercaderia(estado));
        }

        [Fact]
        public void ListasDeReferencia_DevuelvenLasFilasDeLaBase()
        {
            Bd.Unidad("07");
            // These rows feed the lists checked below, including tables in the ALPHAGENERICA and
            // PrivenexSeguimiento databases, which back the company and folder lists.
            Bd.Ejecutar("INSERT INTO PAIS (id) VALUES (@p0)", "9X");
            Bd.Ejecutar("INSERT INTO estadomercaderia (id, Descripcion) VALUES (@p0, @p1)", "9", "Usado");
            Bd.Ejecutar("INSERT INTO sta (id) VALUES ('IC04'); INSERT INTO sta (id) VALUES ('EC01')");
            Bd.Ejecutar("INSERT INTO ALPHAGENERICA.dbo.Agentes (Generadorid, Nombre) VALUES (7, N'Zeta SA'); INSERT INTO ALPHAGENERICA.dbo.Agentes (Generadorid, Nombre) VALUES (8, N'Alfa SA'); INSERT INTO ALPHAGENERICA.dbo.Agentes (Generadorid, Nombre) VALUES (9, N'Sin autorizar')");
            // Agent 8 is authorised twice and agent 9 not at all. The company list must therefore
            // drop unauthorised agents, list each authorised one once, and sort by name.
            Bd.Ejecutar("INSERT INTO ALPHAGENERICA.dbo.Empresas_Autorizadas (Id_Agente) VALUES (7); INSERT INTO ALPHAGENERICA.dbo.Empresas_Autorizadas (Id_Agente) VALUES (8); INSERT INTO ALPHAGENERICA.dbo.Empresas_Autorizadas (Id_Agente) VALUES (8)");
            // The folders are inserted out of order, so both sort directions are really exercised.
            foreach (var carpeta in new[] { "JBA-3", "JBA-1", "JBA-2" })
                Bd.Ejecutar("INSERT INTO PrivenexSeguimiento.dbo.SeguimientoOperaciones (Carpeta) VALUES (@p0)", carpeta);
            // NCM is enabled and Marca is disabled; the CamposHabilitados check at the end relies
            // on this.
            Bd.Ejecutar("INSERT INTO CampoExcel (Campo, Habilitado) VALUES ('NCM', 1); INSERT INTO CampoExcel (Campo, Habilitado) VALUES ('Marca', 0)");

            Assert.Contains(AccesoDatos.BuscarUnidades(), u => u.id == "07");
            Assert.Equal("07", AccesoDatos.BuscarUnidad("07").id);
            Assert.True(AccesoDatos.ExisteUnidad("07"));
            Assert.False(AccesoDatos.ExisteUnidad("ZZ"));
            Assert.Contains(AccesoDatos.BuscarPaises(), p => p.id == "9X");
            Assert.Equal("9X", AccesoDatos.BuscarPais("9X").id);
            // idConDescripcion joins id and description with " - ", so "9" and "Usado" give "9 -
            // Usado".
            Assert.Equal("9 - Usado", AccesoDatos.BuscarEstadosMercaderia().Single(e => e.id == "9").idConDescripcion);
            // The subregimes come back sorted, EC01 before IC04, although they were inserted the
            // other way round.
            Assert.Equal(new[] { "EC01", "IC04" }, AccesoDatos.BuscarSubregimenes());
            Assert.Equal(new[] { "Alfa SA", "Zeta SA" }, AccesoDatos.BuscarEmpresas().Select(e => e.Nombre));
            // Without the ALPHAGENERICA database there are no companies.
            Bd.Ejecutar("DELETE FROM master.dbo.sysdatabases WHERE [name] = 'ALPHAGENERICA'");
            // The finally puts the ALPHAGENERICA row back even if the assertion fails, because
            // every later company lookup depends on it.
            try
            {
                Assert.Empty(AccesoDatos.BuscarEmpresas());
            }
            finally
            {
                Bd.Ejecutar("INSERT INTO master.dbo.sysdatabases ([name]) VALUES ('ALPHAGENERICA')");
            }
            Assert.Equal(new[] { "JBA-1", "JBA-2", "JBA-3" }, AccesoDatos.BuscarTodosLosInternosJBADisponibles(ListSortDirection.Ascending).Select(o => o.Carpeta));
            // Descending order reverses the list exactly, from JBA-3 down to JBA-1.
            Assert.Equal(new[] { "JBA-3", "JBA-2", "JBA-1" }, AccesoDatos.BuscarTodosLosInternosJBADisponibles(ListSortDirection.Descending).Select(o => o.Carpeta));
            // Only enabled fields, plus the empty choice first.
            var campos = AccesoDatos.CamposHabilitados().Select(c => c.Key).ToList();
            Assert.Equal(new Enum[] { CamposSeleccion.Ninguno, CamposSeleccion.NCM }, campos);
        }

        [Fact]
        public void Ncm_ValidarCompletaLaLetraYDaSusUnidades()
        {
            Bd.Unidad("01");
            Bd.Unidad("07");
            // The position is seeded with extension 100, letter W, statistical unit 07 and
            // specific unit 01, as the two unit lookups at the end confirm.
            Bd.Ncm("8471.30.12", "100", "W", "07", "01");
            var ncm = "8471.30.12.100";
            // ValidarNCM takes the code by ref, and a code without its letter is completed in
            // place: "8471.30.12.100" becomes "8471.30.12.100W".
            Assert.True(AccesoDatos.ValidarNCM(ref ncm));
            Assert.Equal("8471.30.12.100W", ncm);
            var conLetra = "8471.30.12.100W";
            // A code that already carries the right letter is accepted and left unchanged.
            Assert.True(AccesoDatos.ValidarNCM(ref conLetra));
            Assert.Equal("8471.30.12.100W", conLetra);
            // The search matches on the start of the complete position.
            Assert.Contains(AccesoDatos.BuscarNCMComenzandoCon("8471.30"), n => n.PosicionCompleta == "8471.30.12.100W");
            Assert.Equal("07", AccesoDatos.ObtenerUnidadEstadisticaDeNCM("8471.30.12.100W").id);
            Assert.Equal("01", AccesoDatos.ObtenerUnidadEspecificaDeNCM("8471.30.12.100W").id);
        }

        [Fact]
        public void Ncm_CodigosInvalidos()
        {
            var desconocido = "9999.99.99.999Z";
            // An unknown position, blank text and a trailing extra character all return false
            // rather than throwing.
            Assert.False(AccesoDatos.ValidarNCM(ref desconocido));
            string vacio = "  ";
            Assert.False(AccesoDatos.ValidarNCM(ref vacio));
            var largo = "8471.30.12.100WX";
            Assert.False(AccesoDatos.ValidarNCM(ref largo));
            // Too few segments: the split's failure counts as an invalid code.
            var corto = "8471.30";
            Assert.False(AccesoDatos.ValidarNCM(ref corto));
            // A position without a known statistical unit names the position.
            Bd.Ncm("8471.30.19", "100", "Q", "55");
            var e = Assert.Throws<Exception>(() => AccesoDatos.ObtenerUnidadEstadisticaDeNCM("8471.30.19.100Q"));
            Assert.Contains("8471.30.19.100Q", e.Message);
            // The missing specific unit gives null, unlike the statistical unit, which throws.
            Assert.Null(AccesoDatos.ObtenerUnidadEspecificaDeNCM("8471.30.19.100Q"));
        }

        [Fact]
        public void Catalogos_SeCreanYSeListanSegunElGrupo()
        {
            var visible = Bd.Nuevo("CV");
            var oculto = Bd.Nuevo("CO");
            AccesoDatos.CrearCatalogo(visible, "Visible", "MARCA");
            // One catalogue gets a third argument and the other gets null; both must be created
            // and found.
            AccesoDatos.CrearCatalogo(oculto, "Oculto", null);
            Assert.True(AccesoDatos.ExisteCatalogo(visible));
            Assert.False(AccesoDatos.ExisteCatalogo(Bd.Nuevo("NO")));
            try
            {
                // With group management off, every catalogue is listed, whatever
                // ConfigExcelCatalogos holds.
                UserInfo.AplicarGestionCatalogosUsuarios = false;
                var todos = AccesoDatos.BuscarTodosLosCatalogos().Select(c => c.idcatalogo).ToList();
                Assert.Contains(visible, todos);
                Assert.Contains(oculto, todos);
                // The list must already be in ordinal order of idcatalogo.
                Assert.Equal(todos.OrderBy(c => c, StringComparer.Ordinal), todos);

                // Group 40 gets the first catalogue with Visible = 1 and the second with Visible =
                // 0.
                Bd.Ejecutar("INSERT INTO ConfigExcelCatalogos (IDCatalogo, IDGrupo, Visible, Editable) VALUES (@p0, 40, 1, 0)", visible);
                Bd.Ejecutar("INSERT INTO ConfigExcelCatalogos (IDCatalogo, IDGrupo, Visible, Editable) VALUES (@p0, 40, 0, 0)", oculto);
                UserInfo.AplicarGestionCatalogosUsuarios = true;
                UserInfo.idGrupo = 40;
                // With group management on, only catalogues marked visible for UserInfo.idGrupo
                // are listed.
                Assert.Equal(new[] { visible }, AccesoDatos.BuscarTodosLosCatalogos().Select(c => c.idcatalogo));
                UserInfo.idGrupo = 41;
                // Group 41 has no configuration rows, so nothing is listed, rather than falling
                // back to all catalogues.
                Assert.Empty(AccesoDatos.BuscarTodosLosCatalogos());
            }
            finally
            {
                // UserInfo is static, so both values are reset even on failure, keeping later
                // tests off group 40.
                UserInfo.AplicarGestionCatalogosUsuarios = false;
                UserInfo.idGrupo = 0;
            }
        }
    }
}
