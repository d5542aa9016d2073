/*
 * Tests the catalog and configuration side of AccesoDatos. This covers bulk catalog loads with
 * their suffix building and extra information, Excel models and article types, users and groups,
 * per-group options and the rules they apply to form controls, and per-group catalog permissions.
 * Bulk rows come from the Fila helper and are validated with ValidarArticulosCargaMasiva before
 * ActualizarCatalogoCargaMasiva writes them. The user and option tests act on UserInfo.DomainUser
 * and on the static UserInfo.idGrupo, which the form test sets and always resets to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Privenex.LibProcesoExcel;
using Xunit;

namespace Privenex.Tests
{
    public class CatalogoYConfiguracionTests
    {
        /// <summary>Chapter 62 needs a brand (AA); 6209.10.00.100 also needs a fibre (AE).</summary>
        static CatalogoYConfiguracionTests()
        {
            Bd.Unidad("07");
            Bd.Ncm("6209.10.00", "100", "C", "07");
            Bd.Sufijo("62  .  .  .   ", "AA00");
            Bd.Sufijo("6209.10.00.100", "AE00");
            // Two interventions and two extra-information ids with their descriptions are
            // inserted. The bulk load test refers to them by name and id.
            Bd.Ejecutar("INSERT INTO Intervenciones (Nombre) VALUES (N'ANMAT'); INSERT INTO Intervenciones (Nombre) VALUES (N'SENASA')");
            Bd.Ejecutar("INSERT INTO informacion (Id, Descripcion) VALUES ('COLOR', N'Color'); INSERT INTO informacion (Id, Descripcion) VALUES ('COMPOSICION', N'Composicion')");
        }

        /// <summary>
        /// Every row gets the partial AE value ALG and the description 'Camisa' plus the article
        /// number. Color is stored under key COLOR only when it is not null, so an empty string
        /// still creates the key, which the second load uses to delete the value.
        /// </summary>
        static ArticuloCargaMasiva Fila(string articulo, string ncm, string marca = null, string sufijos = null, string color = null, params string[] intervenciones)
        {
            var info = new Dictionary<string, string>();
            if (color != null) info["COLOR"] = color;
            return new ArticuloCargaMasiva { ArticuloNro = articulo, NCM = ncm, Marca = marca, SufijoAE = "ALG", Sufijos = sufijos, Descripcion = "Camisa " + articulo, Intervenciones = intervenciones.ToList(), InformacionAdicional = info };
        }

        [Fact]
        public void CargaMasiva_ValidaArmaSufijosYActualizaElCatalogo()
        {
            var catalogo = Bd.Nuevo("CM");
            AccesoDatos.CrearCatalogo(catalogo, "Masiva", null);
            var campos = new[] { CamposSeleccionCargaMasiva.Descripcion, CamposSeleccionCargaMasiva.Marca, CamposSeleccionCargaMasiva.Intervenciones, CamposSeleccionCargaMasiva.InfoAd_Color };
            // A1 has an undotted valid position, brand M1, color Rojo and intervention ANMAT. A2
            // has an unknown position.
            var filas = new[] { Fila("A1", "62091000100", "M1", color: "Rojo", intervenciones: "ANMAT"), Fila("A2", "9999.99.99.999Z", "M2") };
            var progreso = new Progreso();
            AccesoDatos.ValidarArticulosCargaMasiva(true, filas, campos, progreso);

            // Without the full suffix column the families are stacked from the partial columns.
            Assert.Equal("6209.10.00.100C", filas[0].NCM);
            Assert.Equal("AA(M1)-AE(ALG)-", filas[0].Sufijos);
            Assert.Equal("OK", filas[0].EstadoArticulo);
            Assert.Equal(EstadoArticulo.ErrorNcm.Codigo, filas[1].EstadoArticulo);
            // Progress takes one step per row.
            Assert.Equal(2, progreso.Valor);

            // Only the valid row A1 is written.
            AccesoDatos.ActualizarCatalogoCargaMasiva(catalogo, true, filas.Take(1), campos, new Progreso());
            Assert.Equal("AA(M1)-AE(ALG)-", Bd.Valor("SELECT Sufijos FROM catarticulos WHERE IdCatalogo = @p0 AND IDARTICULO = 'A1'", catalogo));
            // The COLOR value is stored per catalog and article.
            Assert.Equal("Rojo", Bd.Valor("SELECT valor FROM articulo_informacion WHERE idcatalogo = @p0 AND idarticulo = 'A1' AND ID = 'COLOR'", catalogo));
            Assert.Equal(1L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM IntervencionesCatarticulos WHERE IdCatalogo = @p0", catalogo)));

            // A second load updates the article: a blank extra value deletes it, a new one takes its
            // description from informacion, interventions are only added.
            var otra = Fila("A1", "6209.10.00.100C", color: "", intervenciones: new[] { "ANMAT", "SENASA" });
            otra.Descripcion = "Camisa nueva";
            // COMPOSICION is added to the row, and InfoAd_Composicion is added to the selected
            // fields passed below.
            otra.InformacionAdicional["COMPOSICION"] = "Algodon";
            AccesoDatos.ActualizarCatalogoCargaMasiva(catalogo, false, new[] { otra }, campos.Append(CamposSeleccionCargaMasiva.InfoAd_Composicion), new Progreso());
            Assert.Equal("Camisa nueva", Bd.Valor("SELECT descripcion FROM catarticulos WHERE IdCatalogo = @p0 AND IDARTICULO = 'A1'", catalogo));
            // The COLOR row is gone, so the only row left for the catalog is COMPOSICION, with its
            // descripcion taken from informacion.
            Assert.Equal("Composicion", Bd.Valor("SELECT descripcion FROM articulo_informacion WHERE idcatalogo = @p0", catalogo));
            // ANMAT is already linked and SENASA is added, giving 2.
            Assert.Equal(2L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM IntervencionesCatarticulos WHERE IdCatalogo = @p0", catalogo)));
        }

        [Fact]
        public void CargaMasiva_ConColumnaDeSufijosCompleta_IntegraYOrdena()
        {
            // The full suffix column is selected together with Marca.
            var completa = new[] { CamposSeleccionCargaMasiva.Sufijos, CamposSeleccionCargaMasiva.Marca };
            var filas = new[] { Fila("B1", "6209.10.00.100C", "M3", sufijos: "AE(ALGODON)-") };
            var soloCompleta = new[] { Fila("B2", "6209.10.00.100C", sufijos: "AA(X)-") };
            AccesoDatos.ValidarArticulosCargaMasiva(true, filas, completa, new Progreso());
            // The given AE(ALGODON) gives way to Fila's partial AE value ALG, and Marca adds
            // AA(M3) ahead of it.
            Assert.Equal("AA(M3)-AE(ALG)-", filas[0].Sufijos);
            Assert.Equal("OK", filas[0].EstadoArticulo);
            // The full column alone is only checked: AE is missing.
            AccesoDatos.ValidarArticulosCargaMasiva(true, soloCompleta, new[] { CamposSeleccionCargaMasiva.Sufijos }, new Progreso());
            Assert.Equal(EstadoArticulo.ErrorSufijos.Codigo, soloCompleta[0].EstadoArticulo);
            // Without NCM validation nothing is checked.
            var sinValidar = new[] { Fila("B3", "no es un ncm") };
            // With false, NCM validation is skipped.
            AccesoDatos.ValidarArticulosCargaMasiva(false, sinValidar, completa, new Progreso());
            Assert.Equal((string)EstadoNCM.SinValidar, sinValidar[0].EstadoNCM);
            Assert.Equal("OK", sinValidar[0].EstadoArticulo);
            // The full Sufijos field is not among the partial suffix fields, while SufijosParcial
            // is.
            Assert.DoesNotContain(CamposSeleccionCargaMasiva.Sufijos, AccesoDatos.CamposParteSufijosCargaMasiva);
            Assert.Contains(CamposSeleccionCargaMasiva.SufijosParcial, AccesoDatos.CamposParteSufijosCargaMasiva);
        }

        [Fact]
        public void ModelosYTipos_SeGuardanBuscanYBorran()
        {
            var nombre = Bd.Nuevo("MOD");
            // A model holds a header row number and a list of field-to-column mappings.
            var modelo = new ModelosExcel { Nombre = nombre, NroFilaEncabezado = 2 };
            modelo.Campos.Add(new CamposModelosExcel { Campo = "NCM", Columna = 1 });
            modelo.Campos.Add(new CamposModelosExcel { Campo = "Marca", Columna = 2 });
            AccesoDatos.GuardarModeloExcel(modelo);
            Assert.True(AccesoDatos.ExisteModeloExcel(nombre));
            // Saving sets modelo.Id, which is then used to read the model back with both fields.
            Assert.Equal(2, AccesoDatos.BuscarModeloPorId(modelo.Id).Campos.Count);
            // Saving under the same name replaces the model.
            var nuevo = new ModelosExcel { Nombre = nombre, NroFilaEncabezado = 3 };
            nuevo.Campos.Add(new CamposModelosExcel { Campo = "NCM", Columna = 5 });
            // Saving a second model under the same name replaces the first: the listing holds one
            // model with that name, with header row 3.
            AccesoDatos.GuardarModeloExcel(nuevo);
            Assert.Equal(3, AccesoDatos.BuscarModelosExcel().Single(m => m.Nombre == nombre).NroFilaEncabezado);
            // Deleting by the new model's Id removes the name entirely.
            AccesoDatos.BorrarModelo(nuevo.Id);
            Assert.False(AccesoDatos.ExisteModeloExcel(nombre));

            var codigo = Bd.Nuevo("TIP");
            // Types are keyed by CodigoTipo, and modifying one changes its position and AColor.
            AccesoDatos.InsertarTipo(new TipoArticuloExcel { CodigoTipo = codigo, Ncm = "6109.10.00.100A", AColor = true });
            AccesoDatos.ModificarTipo(new TipoArticuloExcel { CodigoTipo = codigo, Ncm = "6209.10.00.100C", AColor = false });
            Assert.Equal("6209.10.00.100C", AccesoDatos.BuscarTipo(codigo).Ncm);
            Assert.Contains(AccesoDatos.BuscarTodosLosTipos(), t => t.CodigoTipo == codigo && t.AColor == false);
            AccesoDatos.EliminarTipo(codigo);
            // A deleted code yields null.
            Assert.Null(AccesoDatos.BuscarTipo(codigo));
        }

        [Fact]
        public void UsuariosYGrupos_AltaAsignacionYBajaDeGrupos()
        {
            var ad = new AccesoDatos();
            // The current user's row is deleted first, so the checks start from an unregistered
            // user: not verified, group -1.
            Bd.Ejecutar("DELETE FROM ConfigExcelUsuarios WHERE UserName = @p0", UserInfo.DomainUser);
            Assert.False(ad.VerificarUsuario());
            Assert.Equal(-1, ad.ObtenerGrupoUsuario());
            // AltaUsuario registers the user in group 2.
            Assert.True(ad.AltaUsuario());
            Assert.True(ad.VerificarUsuario());
            Assert.Equal(2, ad.ObtenerGrupoUsuario());
            // The user's id is taken from the group 2 listing for the assignment calls below.
            var idUsuario = ad.ObtenerUsuariosByIDGrupo(2).AsEnumerable().Single(r => r.Field<string>("UserName") == UserInfo.DomainUser).Field<int>("IDUsuario");

            var nombre = Bd.Nuevo("Ventas");
            Assert.True(ad.InsertarGrupo(nombre));
            // Group name lookups ignore case.
            Assert.True(ad.ExisteGrupo(nombre.ToUpper()));
            var idGrupo = ad.ObtenerIdGrupo(nombre.ToLower());
            // New groups get ids above 3.
            Assert.True(idGrupo > 3);
            // An unknown name gives id 0, and an unknown id gives the name INEXISTENTE.
            Assert.Equal(0, ad.ObtenerIdGrupo(Bd.Nuevo("Nadie")));
            Assert.Equal(nombre, ad.ObtenerGrupoNameByID(idGrupo));
            Assert.Equal("INEXISTENTE", ad.ObtenerGrupoNameByID(-5));
            Assert.Equal(new[] { "ADMINISTRADORES", "NUEVOS", "CONSULTA" }, ad.ObtenerGruposFijos());
            // ObtenerGrupos starts with group 1 and leaves out group 2, which ObtenerGruposFull
            // includes.
            var grupos = ad.ObtenerGrupos().AsEnumerable().Select(r => r.Field<int>("IdGrupo")).ToList();
            Assert.Equal(1, grupos[0]);
            Assert.DoesNotContain(2, grupos);
            Assert.Contains(idGrupo, grupos);
            Assert.Contains(2, ad.ObtenerGruposFull().AsEnumerable().Select(r => r.Field<int>("IdGrupo")));

            Assert.True(ad.GrabarGrupoUsuario(idGrupo, idUsuario, out string mensaje));
            Assert.Equal(idGrupo, ad.ObtenerGrupoUsuario());
            // An unknown user id, -7, changes nothing and reports so.
            Assert.False(ad.GrabarGrupoUsuario(idGrupo, -7, out mensaje));
            Assert.Equal("No se realizaron cambios.", mensaje);
            // A group with users cannot be deleted, and group 1 is refused as fixed.
            Assert.Equal("No se puede eliminar este grupo porque tiene usuarios asignados.", ad.EliminarGrupo(idGrupo));
            Assert.Equal("No se puede eliminar este grupo porque está marcado como fijo.", ad.EliminarGrupo(1));

            // Catalog management is granted only while the user is in group 1.
            Assert.False(ad.Get_GestionCatalogosUsuarios());
            ad.GrabarGrupoUsuario(1, idUsuario, out mensaje);
            Assert.True(ad.Get_GestionCatalogosUsuarios());
            // Moving the user back to group 2 empties the new group so it can be deleted. Deleting
            // it again reports that it does not exist.
            ad.GrabarGrupoUsuario(2, idUsuario, out mensaje);
            Assert.Equal("OK", ad.EliminarGrupo(idGrupo));
            Assert.Equal("El grupo no existe.", ad.EliminarGrupo(idGrupo));
        }

        [Fact]
        public void OpcionesYReglas_SeGrabanPropaganYAplicanEnUnFormulario()
        {
            var ad = new AccesoDatos();
            var seccion = Bd.Nuevo("S");
            // Four options for group 1 in one section, each naming a control and its type: a
            // checkbox, a text box, the configuration button, and a numeric box that is disabled.
            foreach (var o in new[] { new[] { "Cruzar", "S", "S", "chkCruzar", "CheckBox" }, new[] { "Marca", "S", "ACME", "txtMarca", "TextBox" }, new[] { "Config", "S", "", "botonConfiguracion", "Button" }, new[] { "Filas", "N", "7", "numFilas", "NumericUpDown" } })
                Bd.Ejecutar("INSERT INTO ConfigExcelOpciones (Seccion, Parametro, IDGrupo, Habilitado, Valor, CtrlName, CtrlType) VALUES (@p0, @p1, 1, @p2, @p3, @p4, @p5)", seccion, o[0], o[1], o[2], o[3], o[4]);
            // Options come back sorted by Parametro.
            Assert.Equal(new[] { "Config", "Cruzar", "Filas", "Marca" }, ad.ObtenerOpcionesGrupo(seccion, 1).AsEnumerable().Select(r => r.Field<string>("Parametro")));

            // Marca is changed to OTRA and disabled; Habilitado is given in lower case.
            ad.GrabarOpcionesGrupo(new List<ConfigExcelOpciones> { new ConfigExcelOpciones { Seccion = seccion, Parametro = "Marca", IdGrupo = 1, Valor = "OTRA", Habilitado = "n" } });
            var reglas = ad.ObtenerReglas(seccion, 1);
            var marca = reglas.Single(r => r.CtrlName == "txtMarca");
            Assert.Equal("OTRA", marca.Valor);
            Assert.False(marca.Habilitado);
            // ObtenerTodasLasReglas covers every section of the group.
            Assert.Contains(ad.ObtenerTodasLasReglas(1), r => r.Seccion == seccion && r.CtrlName == "chkCruzar" && r.Habilitado);

            var nombre = Bd.Nuevo("Grupo");
            ad.InsertarGrupo(nombre);
            var idGrupo = ad.ObtenerIdGrupo(nombre);
            // The first propagation reports changes and the second reports none. The new group
            // ends up with every option of the section disabled, and group 2 gets none.
            Assert.True(ad.PropagarConfiguraciones(out string mensaje));
            Assert.False(ad.PropagarConfiguraciones(out mensaje));
            Assert.All(ad.ObtenerReglas(seccion, idGrupo), r => Assert.False(r.Habilitado));
            Assert.Empty(ad.ObtenerReglas(seccion, 2));

            Ventanas.EnSta(() =>
            {
                using (var form = new Form())
                {
                    var panel = new Panel();
                    var chk = new CheckBox { Name = "chkCruzar" };
                    var txt = new TextBox { Name = "txtMarca" };
                    var boton = new Button { Name = "botonConfiguracion" };
                    var num = new NumericUpDown { Name = "numFilas" };
                    // Three controls sit inside a panel and the button sits on the form itself, so
                    // the rules have to reach nested controls.
                    panel.Controls.AddRange(new Control[] { chk, txt, num });
                    form.Controls.AddRange(new Control[] { panel, boton });
                    // UserInfo.idGrupo is static, so the finally block resets it to 0 for the
                    // other tests.
                    try
                    {
                        UserInfo.idGrupo = 1;
                        ControlControles.AplicarReglas(form, reglas);
                        // Value S checks the checkbox, the text box takes OTRA and is disabled,
                        // and the numeric box takes 7.
                        Assert.True(chk.Checked && chk.Enabled);
                        Assert.Equal("OTRA", txt.Text);
                        Assert.False(txt.Enabled);
                        Assert.Equal(7m, num.Value);
                        // Group 1 keeps the configuration button enabled.
                        Assert.True(boton.Enabled);
                        // New users' group never gets the configuration button.
                        UserInfo.idGrupo = 2;
                        ControlControles.AplicarReglas(form, reglas);
                        Assert.False(boton.Enabled);
                    }
                    finally
                    {
                        UserInfo.idGrupo = 0;
                    }
                }
            });
        }

        [Fact]
        public void PermisosDeCatalogos_PorGrupo()
        {
            var ad = new AccesoDatos();
            var catalogo = Bd.Nuevo("CP");
            AccesoDatos.CrearCatalogo(catalogo, "Permisos", null);
            var nombre = Bd.Nuevo("Grupo");
            ad.InsertarGrupo(nombre);
            var idGrupo = ad.ObtenerIdGrupo(nombre);

            // Admin catalog permissions are added once, and a second call finds nothing to add.
            Assert.True(ad.AgregarCatalogosAdmin(out string mensaje));
            Assert.False(ad.AgregarCatalogosAdmin(out mensaje));
            var admin = ad.ObtenerCatalogosByIDGrupo(1).AsEnumerable().Single(r => r.Field<string>("idCatalogo") == catalogo);
            // Group 1 can both see and edit the new catalog.
            Assert.True(admin.Field<bool>("Visible") && admin.Field<bool>("Editable"));

            Assert.True(ad.AgregarCatalogosUsuarios(out mensaje));
            var fila = ad.ObtenerCatalogosByIDGrupo(idGrupo).AsEnumerable().Single(r => r.Field<string>("idCatalogo") == catalogo);
            // Other groups get the catalog hidden, and group 2 gets no rows at all.
            Assert.False(fila.Field<bool>("Visible"));
            Assert.Empty(ad.ObtenerCatalogosByIDGrupo(2).Rows);

            // Sets Visible on and Editable off for the new group.
            ad.ActualizarPermisosCatalogo(idGrupo, catalogo, true, false);
            fila = ad.ObtenerCatalogosByIDGrupo(idGrupo).AsEnumerable().Single(r => r.Field<string>("idCatalogo") == catalogo);
            Assert.True(fila.Field<bool>("Visible"));
            Assert.False(fila.Field<bool>("Editable"));
        }
    }
}
