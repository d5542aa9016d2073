/*
 * Tests AccesoDatos's customs-sheet workflow from start to finish, using the positions and suffix
 * rules set up in the static constructor. It validates an in-memory CaratulaExcel, stores it,
 * queries its counts, edits lines, and sends it as a customs sheet, either alone or merged with
 * others. Each test builds its sheet with the Articulo and Caratula helpers. ValidarCaratula must
 * run before CrearCaratulaExcelEnBaseDeDatos, because the stored states and suffixes come from
 * validation. Results are read back through AccesoDatos queries or through raw SQL on the stored
 * tables.
 */
using System;
using System.Linq;
using Privenex.LibProcesoExcel;
using Xunit;

namespace Privenex.Tests
{
    public class CaratulaTests
    {
        /// <summary>
        /// Chapter 61: every position needs a brand (AA); 6109.10.00.100 also needs a model (AB),
        /// 6109.10.00.000 a fibre (AE) and an article (AI).
        /// Statistical unit 07; 6109.20.00.100 is counted in kilograms (01).
        /// </summary>
        static CaratulaTests()
        {
            Bd.Unidad("01");
            Bd.Unidad("07");
            Bd.Ncm("6109.10.00", "100", "A", "07");
            // 6109.20.00.100 gets no suffix rule of its own, so only the chapter brand AA applies
            // to it. The catalog test relies on this to get the single pair 'AA(NUEVA)-'.
            Bd.Ncm("6109.20.00", "100", "B", "01");
            Bd.Ncm("6109.10.00", "000", "A", "07");
            Bd.Sufijo("61  .  .  .   ", "AA00");
            Bd.Sufijo("6109.10.00.100", "AB00");
            Bd.Sufijo("6109.10.00.000", "AE00");
            Bd.Sufijo("6109.10.00.000", "AI00");
        }

        static ArticuloExcel Articulo(int linea, string ncm, string unidad = "07", decimal cantidad = 10, decimal total = 100, string marca = "ACME", string modelo = "X1")
        {
            return new ArticuloExcel { LineaNro = linea, ArticuloNro = "ART" + linea, NCM = ncm, UnidadDeclarada = unidad, CantidadDeclarada = cantidad, Total = total, Marca = marca, Modelo = modelo };
        }

        static CaratulaExcel Caratula(params ArticuloExcel[] articulos)
        {
            var caratula = new CaratulaExcel { InternoNro = Bd.Nuevo("IN") };
            foreach (var a in articulos)
            {
                // Each article is stamped with the sheet's number so stored rows link back to the
                // sheet. A test that changes InternoNro afterwards must change it on the articles
                // and the field too, as the unified test does.
                a.InternoNro = caratula.InternoNro;
                caratula.Articulos.Add(a);
            }
            // One mapped field, NCM at column 3, is always added. The storage test expects it back
            // as the only Campos entry, and a sheet built with no articles still carries it.
            caratula.Campos.Add(new CamposCaratulaExcel { InternoNro = caratula.InternoNro, Campo = "NCM", Columna = 3 });
            return caratula;
        }

        [Fact]
        public void ValidarCaratula_ArmaSufijosUnidadesYEstados()
        {
            // There are seven lines, one per case: an undotted valid position, an unknown
            // position, a missing declared unit, a missing brand, a kilogram declaration on a
            // unit-counted position, a null position, and a position whose suffixes come from the
            // full column.
            var caratula = Caratula(Articulo(1, "61091000100"), Articulo(2, "9999.99.99.999Z"), Articulo(3, "6109.10.00.100A", unidad: null), Articulo(4, "6109.10.00.100A", marca: null),
                Articulo(5, "6109.10.00.100A", unidad: "01", cantidad: 3), Articulo(6, null), Articulo(7, "6109.10.00.000A"));
            // Only the last line, position 6109.10.00.000A, has the full suffix column chosen. Its
            // AE and AI values are given directly, since brand and model cover only AA and AB.
            caratula.Articulos.Last().SufijosCompletoSeleccionado = true;
            caratula.Articulos.Last().SufijoAE = "VERDE";
            caratula.Articulos.Last().SufijoAI = "T401";
            var progreso = new Progreso();
            AccesoDatos.ValidarCaratula(false, null, caratula, progreso);

            // Keyed by line number, so each assertion names the case it checks.
            var a = caratula.Articulos.ToDictionary(x => x.LineaNro);
            // Dots inserted, trailing letter completed, suffixes stacked from brand and model.
            Assert.Equal("6109.10.00.100A", a[1].NCM);
            Assert.Equal((string)EstadoNCM.Archivo, a[1].EstadoNCM);
            Assert.Equal("AA(ACME)-AB(X1)-", a[1].Sufijos);
            // Declared unit 07 matches the position's statistical unit, so the declared quantity
            // of 10 is copied as the statistical quantity.
            Assert.Equal("07", a[1].UnidadEstadistica);
            Assert.Equal(10m, a[1].CantidadEstadistica);
            Assert.Equal("OK", a[1].EstadoArticulo);
            Assert.Equal((string)EstadoNCM.Error, a[2].EstadoNCM);
            Assert.Equal(EstadoArticulo.ErrorNcm.Codigo, a[2].EstadoArticulo);
            Assert.Equal(EstadoArticulo.ErrorFaltaUnidadDeclarada.Codigo, a[3].EstadoArticulo);
            // A null brand still produces an AA pair, just empty. The suffix text is built, but
            // the line fails with ErrorSufijos rather than an NCM error.
            Assert.Equal("AA()-AB(X1)-", a[4].Sufijos);
            Assert.Equal(EstadoArticulo.ErrorSufijos.Codigo, a[4].EstadoArticulo);
            // Declared in kilograms against a unit-counted position: no statistical quantity.
            Assert.Equal(3m, a[5].KgNeto);
            // With 01 declared, the 3 goes to KgNeto, and the position's unit 07 has no quantity
            // to take, hence ErrorFaltaCantEst.
            Assert.Equal(EstadoArticulo.ErrorFaltaCantEst.Codigo, a[5].EstadoArticulo);
            // A null position fails with the same code as an unknown one.
            Assert.Equal(EstadoArticulo.ErrorNcm.Codigo, a[6].EstadoArticulo);
            // With the full suffix column chosen, the partial columns fill the families in place.
            Assert.Equal("AA(ACME)-AE(VERDE)-AI(T401)-", a[7].Sufijos);
            Assert.Equal("OK", a[7].EstadoArticulo);
            // Progress takes one step per line, so seven lines give Maximo and Valor 7.
            Assert.Equal(7, progreso.Maximo);
            Assert.Equal(7, progreso.Valor);
        }

        [Fact]
        public void ValidarCaratula_ConCatalogo_TomaNcmDescripcionUnidadYSufijosDelCatalogo()
        {
            var catalogo = Bd.Nuevo("CC");
            AccesoDatos.CrearCatalogo(catalogo, "Cruce", null);
            Bd.Ejecutar("INSERT INTO catarticulos (IdCatalogo, IDARTICULO, ncm, descripcion, IdUnidad, Sufijos, codigoean) VALUES (@p0, 'ART1', '6109.20.00.100B', N'Remera', '01', 'AA(VIEJA)-', 'EAN1')", catalogo);
            // T200 has an empty AI pair, which validation fills with the article number.
            Bd.Ejecutar("INSERT INTO catarticulos (IdCatalogo, IDARTICULO, ncm, IdUnidad, Sufijos) VALUES (@p0, 'T200', '6109.10.00.000A', '07', 'AE(AZUL)-AI()-')", catalogo);
            var caratula = Caratula(Articulo(1, null, unidad: null, cantidad: 4, marca: "NUEVA"), Articulo(2, "6109.20.00.100B"), Articulo(3, null, unidad: null));
            caratula.Articulos.Last().ArticuloNro = "T200";
            AccesoDatos.ValidarCaratula(true, catalogo, caratula, new Progreso());

            var a = caratula.Articulos.ToDictionary(x => x.LineaNro);
            Assert.Equal((string)EstadoNCM.Catalogo, a[1].EstadoNCM);
            Assert.Equal("6109.20.00.100B", a[1].NCMCatalogo);
            Assert.Equal("Remera", a[1].Descripcion);
            // The catalog's unit 01 becomes the declared unit and matches the kilogram-counted
            // position, so the declared quantity 4 passes through as the statistical quantity.
            Assert.Equal("01", a[1].UnidadDeclarada);
            // The catalog's codigoean value ends up in DJCP.
            Assert.Equal("EAN1", a[1].DJCP);
            // The sheet's brand wins over the catalog's AA(VIEJA).
            Assert.Equal("AA(NUEVA)-", a[1].Sufijos);
            Assert.Equal(4m, a[1].CantidadEstadistica);
            Assert.Equal("OK", a[1].EstadoArticulo);
            // A line with no catalog row still records the catalog number, but keeps Archivo as
            // the source of its position.
            Assert.Equal(catalogo, a[2].CatalogoNro);
            Assert.Equal((string)EstadoNCM.Archivo, a[2].EstadoNCM);
            // The catalog's empty AI pair is filled with the article number.
            Assert.Equal("AA(ACME)-AE(AZUL)-AI(T200)-", a[3].Sufijos);
            Assert.Equal("OK", a[3].EstadoArticulo);
        }

        [Fact]
        public void Caratula_SeGuardaConsultaReemplazaYBorra()
        {
            var caratula = Caratula(Articulo(1, "6109.10.00.100A"), Articulo(2, "9999.99.99.999Z", total: 50));
            AccesoDatos.ValidarCaratula(false, null, caratula, new Progreso());
            AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(caratula, new Progreso());
            var interno = caratula.InternoNro;

            Assert.True(AccesoDatos.CaratulaExcelExiste(interno));
            var completa = AccesoDatos.BuscarCaratulaExcelCompleta(interno);
            Assert.Equal(2, completa.Articulos.Count);
            Assert.Single(completa.Campos);
            // The creating user is recorded as UserInfo.DomainUser.
            Assert.Equal(UserInfo.DomainUser, completa.UsuarioCreacion);
            Assert.Single(AccesoDatos.BuscarCaratulaExcelConCampos(interno).Campos);
            // The newly stored sheet is expected as the first entry of the full listing.
            Assert.Equal(interno, AccesoDatos.BuscarTodasLasCaratulasLN().First().InternoNro);
            Assert.Equal(1, AccesoDatos.BuscarArticulosLNOK(interno).Single().LineaNro);
            Assert.Equal(2, AccesoDatos.BuscarArticulosLNConErrores(interno).Single().LineaNro);
            // One failing line makes CaratulaExcelSinErrores false, while one OK line makes
            // CaratulaExcelConOK true.
            Assert.False(AccesoDatos.CaratulaExcelSinErrores(interno));
            Assert.True(AccesoDatos.CaratulaExcelConOK(interno));
            AccesoDatos.CantidadOKErroresCaratulaExcel(interno, out int ok, out int errores);
            Assert.Equal(new[] { 1, 1 }, new[] { ok, errores });
            // The amount sums Total over both lines whatever their state: 100 plus 50 = 150.
            AccesoDatos.CantidadArticulos(interno, out int artsOK, out int artsErr, out int total, out decimal monto, out decimal kg);
            Assert.Equal(new[] { 1, 1, 2 }, new[] { artsOK, artsErr, total });
            Assert.Equal(150m, monto);
            // A number with no articles totals zero.
            AccesoDatos.CantidadArticulos("SIN" + interno, out artsOK, out artsErr, out total, out monto, out kg);
            Assert.Equal(new[] { 0m, 0m }, new[] { monto, kg });

            // Storing a sheet with the same number replaces the old one and its articles.
            var nueva = Caratula(Articulo(1, "6109.10.00.100A"));
            // The replacement reuses the stored number on the sheet and on its only article, and
            // drops the NCM field, so the checks below can tell the new sheet from the old one.
            nueva.InternoNro = interno;
            nueva.Articulos.Single().InternoNro = interno;
            nueva.Campos.Clear();
            AccesoDatos.ValidarCaratula(false, null, nueva, new Progreso());
            AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(nueva, new Progreso());
            Assert.True(AccesoDatos.CaratulaExcelSinErrores(interno));
            Assert.Empty(AccesoDatos.BuscarCaratulaExcelCompleta(interno).Campos);

            AccesoDatos.BorrarCaratulaExcel(interno);
            Assert.False(AccesoDatos.CaratulaExcelExiste(interno));
            // Deleting the sheet removes its articles too, which is checked directly with a row
            // count.
            Assert.Equal(0L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM ArticuloExcel WHERE InternoNro = @p0", interno)));
        }

        [Fact]
        public void ActualizarArticuloExcel_UnaLineaOTodasLasDelMismoArticulo()
        {
            var caratula = Caratula(Articulo(1, "9999.99.99.999Z"), Articulo(2, "9999.99.99.999Z"), Articulo(3, "9999.99.99.999Z"));
            caratula.Articulos.Last().ArticuloNro = "OTRO";
            caratula.Articulos.First().ArticuloNro = "ART2";
            AccesoDatos.ValidarCaratula(false, null, caratula, new Progreso());
            AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(caratula, new Progreso());
            var interno = caratula.InternoNro;

            AccesoDatos.ActualizarArticuloExcel(interno, 2, EstadoNCM.Error, "Remera", null, "6109.10.00.100", "aa(acme)-ab(x1)-", "", "07", masivo: true);
            var lineas = AccesoDatos.BuscarCaratulaExcelCompleta(interno).Articulos.ToDictionary(x => x.LineaNro);
            foreach (var linea in new[] { 1, 2 })
            {
                Assert.Equal("6109.10.00.100A", lineas[linea].NCM);
                Assert.Equal((string)EstadoNCM.Archivo, lineas[linea].EstadoNCM);
                Assert.Equal("AA(ACME)-AB(X1)-", lineas[linea].Sufijos);
                Assert.Equal("OK", lineas[linea].EstadoArticulo);
            }
            Assert.Equal(EstadoArticulo.ErrorNcm.Codigo, lineas[3].EstadoArticulo);

            // Without masivo only the edited line changes; a wrong suffix is reported.
            AccesoDatos.ActualizarArticuloExcel(interno, 1, EstadoNCM.Archivo, "Remera", null, "6109.10.00.100A", "AA(ACME)-", "10", "07");
            lineas = AccesoDatos.BuscarCaratulaExcelCompleta(interno).Articulos.ToDictionary(x => x.LineaNro);
            Assert.Equal(EstadoArticulo.ErrorSufijos.Codigo, lineas[1].EstadoArticulo);
            Assert.Equal("OK", lineas[2].EstadoArticulo);
        }

        [Fact]
        public void EnviarCaratulaASintia_CreaLaCaratulaAduaneraYActualizaElCatalogo()
        {
            var catalogo = Bd.Nuevo("CE");
            AccesoDatos.CrearCatalogo(catalogo, "Envio", null);
            // The catalog holds only ART2, so sending must add ART1 and update ART2.
            Bd.Ejecutar("INSERT INTO catarticulos (IdCatalogo, IDARTICULO, ncm, descripcion) VALUES (@p0, 'ART2', '6109.10.00.100A', N'Vieja')", catalogo);
            var caratula = Caratula(Articulo(1, "6109.10.00.100A", total: 100), Articulo(2, "6109.10.00.100A", cantidad: 3, total: 10));
            caratula.AgregarArtsNuevosAlCatalogo = true;
            caratula.ActualizarArtsDelCatalogo = true;
            foreach (var a in caratula.Articulos) a.Descripcion = "Nueva";
            // Only the first line carries a shipment date, and the sheet's date is read from it.
            caratula.Articulos.First().FechaEmbarque = new DateTime(2024, 3, 15);
            AccesoDatos.ValidarCaratula(false, catalogo, caratula, new Progreso());
            AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(caratula, new Progreso());
            var interno = caratula.InternoNro;
            Assert.False(AccesoDatos.CaratulaSintiaYaFueEnviada(interno));

            var progreso = new Progreso();
            // Progress advances once per line and ends at 2.
            AccesoDatos.EnviarCaratulaASintia(interno, "IC04", null, progreso);
            Assert.True(AccesoDatos.CaratulaSintiaYaFueEnviada(interno));
            Assert.Equal(2, progreso.Valor);
            Assert.Equal(110m, Convert.ToDecimal(Bd.Valor("SELECT fobdivisas FROM caratula WHERE interno = @p0", interno)));
            // The first sending passes no company number and idempresa is expected to be 1; the
            // second passes 5, and the stored value follows it.
            Assert.Equal(1, Convert.ToInt32(Bd.Valor("SELECT idempresa FROM caratula WHERE interno = @p0", interno)));
            // The shipment date is stored as day/month/year text.
            Assert.Equal("15/03/2024", Bd.Valor("SELECT fechaembarque FROM caratula WHERE interno = @p0", interno));
            Assert.Equal(3.3333m, Convert.ToDecimal(Bd.Valor("SELECT Preciounitario FROM subitems WHERE interno = @p0 AND IDARTICULO = 'ART2'", interno)));
            Assert.Equal("AA(ACME)-AB(X1)-", Bd.Valor("SELECT SUFIJOS FROM subitems WHERE interno = @p0 AND IDARTICULO = 'ART1'", interno));
            // New article added to the catalog, the existing one updated.
            Assert.Equal("Nueva", Bd.Valor("SELECT descripcion FROM catarticulos WHERE IdCatalogo = @p0 AND IDARTICULO = 'ART1'", catalogo));
            Assert.Equal("Nueva", Bd.Valor("SELECT descripcion FROM catarticulos WHERE IdCatalogo = @p0 AND IDARTICULO = 'ART2'", catalogo));

            // Sending again replaces the previous customs sheet.
            AccesoDatos.EnviarCaratulaASintia(interno, null, 5, new Progreso());
            Assert.Equal(2L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM subitems WHERE interno = @p0", interno)));
            Assert.Equal(5, Convert.ToInt32(Bd.Valor("SELECT idempresa FROM caratula WHERE interno = @p0", interno)));
        }

        [Fact]
        public void EnviarCaratula_RechazaHojasConErroresOVacias()
        {
            var caratula = Caratula(Articulo(1, "6109.10.00.100A"), Articulo(2, "6109.10.00.100A"));
            AccesoDatos.ValidarCaratula(false, null, caratula, new Progreso());
            AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(caratula, new Progreso());
            // The first sending succeeds and leaves two subitems.
            AccesoDatos.EnviarCaratulaASintia(caratula.InternoNro, null, null, new Progreso());
            // An article edited into an error: the new sending is refused and the sent sheet stays.
            AccesoDatos.ActualizarArticuloExcel(caratula.InternoNro, 2, EstadoNCM.Archivo, null, null, "9999.99.99.999Z", null, "10", "07");
            var e = Assert.Throws<InvalidOperationException>(() => AccesoDatos.EnviarCaratulaASintia(caratula.InternoNro, null, null, new Progreso()));
            Assert.Equal("La carátula tiene artículos con errores", e.Message);
            // The refusal leaves the earlier sending in place, so its two subitems remain.
            Assert.Equal(2L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM subitems WHERE interno = @p0", caratula.InternoNro)));

            // A sheet with no articles, stored without validation, is refused with a different
            // message.
            var vacia = Caratula();
            AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(vacia, new Progreso());
            e = Assert.Throws<InvalidOperationException>(() => AccesoDatos.EnviarCaratulaASintia(vacia.InternoNro, null, null, new Progreso()));
            Assert.Equal("No hay artículos en la carátula", e.Message);
        }

        [Fact]
        public void EnviarCaratulaUnificadaASintia_UneHojasNumeraFillersYAgregaAlCatalogo()
        {
            var catalogo = Bd.Nuevo("CU");
            AccesoDatos.CrearCatalogo(catalogo, "Unificada", null);
            Bd.Ejecutar("INSERT INTO catarticulos (IdCatalogo, IDARTICULO, ncm, descripcion) VALUES (@p0, 'ART1', '6109.10.00.100A', N'Vieja')", catalogo);
            // The catalog holds only ART1. ART2 from the first sheet and ART9 from the second are
            // new.
            var primera = Caratula(Articulo(1, "6109.10.00.100A"), Articulo(2, "6109.10.00.100A"));
            var segunda = Caratula(Articulo(1, "6109.10.00.100A"));
            // The second sheet's only line has its own filler, F9, and the article number ART9.
            segunda.Articulos.Single().Filler = "F9";
            segunda.Articulos.Single().ArticuloNro = "ART9";
            // Sheet numbers in the order of their key.
            segunda.InternoNro = segunda.Articulos.Single().InternoNro = segunda.Campos.Single().InternoNro = primera.InternoNro + "B";
            // Shipment and arrival dates are set only on the first sheet's first line, and the
            // merged sheet reads them from there.
            primera.Articulos.First().FechaEmbarque = new DateTime(2024, 3, 15);
            primera.Articulos.First().FechaArribo = new DateTime(2024, 4, 1);
            foreach (var c in new[] { primera, segunda })
            {
                c.AgregarArtsNuevosAlCatalogo = true;
                c.ActualizarArtsDelCatalogo = true;
                c.Articulos.First().Descripcion = "Nueva";
                // Each sheet is validated and stored on its own before the merge.
                AccesoDatos.ValidarCaratula(false, catalogo, c, new Progreso());
                AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(c, new Progreso());
            }
            var interno = Bd.Nuevo("SU");
            // The two sheets are merged under a new number taken with the prefix SU.
            AccesoDatos.EnviarCaratulaUnificadaASintia(interno, null, null, new[] { primera.InternoNro, segunda.InternoNro }.ToList(), new Progreso());

            Assert.True(AccesoDatos.CaratulaSintiaYaFueEnviada(interno));
            // Three subitems: two from the first sheet and one from the second.
            Assert.Equal(3L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM subitems WHERE interno = @p0", interno)));
            // A line with its own filler keeps it.
            Assert.Equal("F9", Bd.Valor("SELECT ITFILLER FROM subitems WHERE interno = @p0 AND IDARTICULO = 'ART9'", interno));
            // Dates and filler numbers follow the sheets' line order.
            Assert.Equal("15/03/2024", Bd.Valor("SELECT fechaembarque FROM caratula WHERE interno = @p0", interno));
            Assert.Equal(new DateTime(2024, 4, 1), Bd.Valor("SELECT DJAI_FECHA_ARRIB_APROX FROM caratula WHERE interno = @p0", interno));
            // Lines without a filler are numbered from 1 in merged line order, so ART1 and ART2 of
            // the first sheet get 1 and 2.
            Assert.Equal("1", Bd.Valor("SELECT ITFILLER FROM subitems WHERE interno = @p0 AND IDARTICULO = 'ART1'", interno));
            Assert.Equal("2", Bd.Valor("SELECT ITFILLER FROM subitems WHERE interno = @p0 AND IDARTICULO = 'ART2'", interno));
            // ART1 already existed, and ART2 and ART9 are added, giving three catalog rows.
            Assert.Equal(3L, Convert.ToInt64(Bd.Valor("SELECT COUNT(*) FROM catarticulos WHERE IdCatalogo = @p0", catalogo)));
            Assert.Equal("Nueva", Bd.Valor("SELECT descripcion FROM catarticulos WHERE IdCatalogo = @p0 AND IDARTICULO = 'ART1'", catalogo));
        }
    }
}
