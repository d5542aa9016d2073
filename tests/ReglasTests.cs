/*
 * Checks the rules the processing relies on: suffix strings validated against an NCM position, and
 * the values read from them. It also covers unit-of-measure compatibility and scale factors,
 * lookups from codes to EstadoArticulo and EstadoNCM instances, and the enum description helpers.
 * The static constructor seeds the database once for the whole class, so every test sees the same
 * position and suffix rules.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Privenex.LibProcesoExcel;
using Xunit;

namespace Privenex.Tests
{
    /// <summary>The rules the jobs rest on: suffixes, unit conversion, state codes and enum descriptions.</summary>
    public class ReglasTests
    {
        /// <summary>Chapter 63 needs a brand (AA); 6301.10.00.100 also a model (AB) and one of the coded DA12 or DA15.</summary>
        static ReglasTests()
        {
            Bd.Unidad("07");
            Bd.Ncm("6301.10.00", "100", "D", "07");
            // The chapter-wide rule is written as a full-width position with blanks after "63" and
            // the dots kept in place.
            Bd.Sufijo("63  .  .  .   ", "AA00");
            Bd.Sufijo("6301.10.00.100", "AB01");
            Bd.Sufijo("6301.10.00.100", "DA12");
            Bd.Sufijo("6301.10.00.100", "DA15");
        }

        [Fact]
        public void Sufijos_ValidarYLeerValores()
        {
            const string ncm = "6301.10.00.100D";
            // A free-text family is written as "XX(value)-" and a coded one as its four characters
            // plus "-"; every entry ends with a dash.
            Assert.True(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-DA12-", ncm));
            Assert.True(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-DA00-", ncm));      // a coded 00 only names its family
            Assert.False(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-DA13-", ncm));   // coded value not of this position
            Assert.False(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-", ncm));        // a family missing
            Assert.False(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-DA12-AE(Y)-", ncm)); // a family too many
            Assert.False(AccesoDatos.ValidarSufijos("AA( )-AB(X1)-DA12-", ncm));       // blank value
            Assert.False(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-DA12", ncm));     // no final dash
            Assert.False(AccesoDatos.ValidarSufijos("AA(AC-ME)-AB(X1)-DA12-", ncm));   // dash inside
            Assert.False(AccesoDatos.ValidarSufijos("AA(ACME)-AB(X1)-DA1-", ncm));     // coded entry not four long
            // A null suffix string is invalid, while an empty one passes for a position with no
            // seeded rules.
            Assert.False(AccesoDatos.ValidarSufijos(null, ncm));
            Assert.True(AccesoDatos.ValidarSufijos("", "9999.99.99.999Z"));

            // Two-letter lookups return the value in brackets and four-letter lookups the whole
            // code. An absent family gives an empty string, not null.
            Assert.Equal("X1", AccesoDatos.ObtenerValorSufijo2Letras("AB", "AA(S)-AB(X1)-"));
            Assert.Equal("", AccesoDatos.ObtenerValorSufijo2Letras("AC", "AA(S)-AB(X1)-"));
            Assert.Equal("DA12", AccesoDatos.ObtenerValorSufijo4Letras("DA", "AA(S)-DA12-"));
            Assert.Equal("", AccesoDatos.ObtenerValorSufijo4Letras("DB", "AA(S)-DA12-"));
            // "-", "(", ")", "@" and "=" each become a space while letters and digits stay, so
            // ")@" yields two spaces. Null yields an empty string.
            Assert.Equal("A B 1  x y", AccesoDatos.ReemplazarCaracteresInvalidosSufijos("A-B(1)@x=y"));
            Assert.Equal("", AccesoDatos.ReemplazarCaracteresInvalidosSufijos(null));
        }

        [Fact]
        public void ConversorUnidadMedida_FamiliasYEscalas()
        {
            Assert.True(ConversorUnidadMedida.SePuedeConvertir("08", "09"));
            Assert.True(ConversorUnidadMedida.SePuedeConvertir("29", "01"));
            Assert.True(ConversorUnidadMedida.SePuedeConvertir("17", "02"));
            Assert.True(ConversorUnidadMedida.SePuedeConvertir("32", "04"));
            // A code always converts to itself, even an unlisted one such as "ZZ".
            Assert.True(ConversorUnidadMedida.SePuedeConvertir("ZZ", "ZZ"));
            Assert.False(ConversorUnidadMedida.SePuedeConvertir("07", "01"));
            Assert.False(ConversorUnidadMedida.SePuedeConvertir("03", "04"));
            // Blank or null codes throw ArgumentException instead of returning false.
            Assert.Throws<ArgumentException>(() => ConversorUnidadMedida.SePuedeConvertir(" ", "01"));
            Assert.Throws<ArgumentException>(() => ConversorUnidadMedida.SePuedeConvertir("01", null));

            // The factor runs from the first unit to the second. Swapping a pair gives the
            // reciprocal: 14 to 01 is 1000, and 01 to 14 is 0.001.
            Assert.Equal(6m, ConversorUnidadMedida.ObtenerEscala("08", "09"));
            Assert.Equal(144m, ConversorUnidadMedida.ObtenerEscala("07", "54"));
            Assert.Equal(0.001m, ConversorUnidadMedida.ObtenerEscala("29", "01"));
            Assert.Equal(1000m, ConversorUnidadMedida.ObtenerEscala("02", "17"));
            Assert.Equal(1000m, ConversorUnidadMedida.ObtenerEscala("14", "01"));
            Assert.Equal(0.001m, ConversorUnidadMedida.ObtenerEscala("01", "14"));
            Assert.Equal(10m, ConversorUnidadMedida.ObtenerEscala("02", "20"));
            Assert.Equal(0.000001m, ConversorUnidadMedida.ObtenerEscala("04", "05"));
            Assert.Equal(1000m, ConversorUnidadMedida.ObtenerEscala("27", "04"));
            // Identical units scale by 1. A pair that SePuedeConvertir rejects throws a plain
            // Exception naming both codes in the order passed.
            Assert.Equal(1m, ConversorUnidadMedida.ObtenerEscala("ZZ", "ZZ"));
            var e = Assert.Throws<Exception>(() => ConversorUnidadMedida.ObtenerEscala("07", "01"));
            Assert.Equal("No hay conversion entre las unidades 07 y 01", e.Message);
            Assert.Throws<ArgumentException>(() => ConversorUnidadMedida.ObtenerEscala(null, "01"));
        }

        [Fact]
        public void EstadosYDescripciones_DeCodigoAInstancia()
        {
            // Every article state maps back from its Codigo to the very same instance, so states
            // are compared by reference.
            foreach (var estado in new[] { EstadoArticulo.OK, EstadoArticulo.ErrorNcm, EstadoArticulo.ErrorSufijos, EstadoArticulo.ErrorFaltaCantEst, EstadoArticulo.ErrorCantEstNoCoincide,
                EstadoArticulo.ErrorNoEstaEnCatalogo, EstadoArticulo.ErrorNcmInvalidoEnCatalogoYArticulo, EstadoArticulo.ErrorFaltaUnidadDeclarada })
                Assert.Same(estado, EstadoArticulo.ObtenerPorCodigoError(estado.Codigo));
            // Lower-case "ok" and null both fail with InvalidOperationException instead of
            // returning a default state.
            Assert.Throws<InvalidOperationException>(() => EstadoArticulo.ObtenerPorCodigoError("ok"));
            Assert.Throws<InvalidOperationException>(() => EstadoArticulo.ObtenerPorCodigoError(null));

            // Each NCM state round-trips to the same instance, while an unrecognised text such as
            // "archivo" throws ArgumentException.
            foreach (var estado in new[] { EstadoNCM.Archivo, EstadoNCM.Catalogo, EstadoNCM.Error, EstadoNCM.SinValidar })
                Assert.Same(estado, EstadoNCM.StringAEstado(estado));
            Assert.Equal("Estado desconocido", Assert.Throws<ArgumentException>(() => EstadoNCM.StringAEstado("archivo")).Message);

            // The description can differ from the member name, so InfoAd_Color gives
            // "InfAd_COLOR". ListSortDirection gives its plain member name, and a value with no
            // member gives its number, "7".
            Assert.Equal("InfAd_COLOR", EnumHelper.GetDescription(CamposSeleccionCargaMasiva.InfoAd_Color));
            Assert.Equal("Ascending", EnumHelper.GetDescription(ListSortDirection.Ascending));
            Assert.Equal("7", EnumHelper.GetDescription((ListSortDirection)7));
            Assert.Throws<ArgumentNullException>(() => EnumHelper.GetDescription(null));
            // GetEnumList has one entry per enum value, with Ninguno first and an empty text. A
            // non-enum type throws ArgumentException and null throws ArgumentNullException.
            var lista = EnumHelper.GetEnumList(typeof(CamposSeleccion));
            Assert.Equal(Enum.GetValues(typeof(CamposSeleccion)).Length, lista.Count);
            Assert.Equal(CamposSeleccion.Ninguno, lista.First().Key);
            Assert.Equal("", lista.First().Value);
            Assert.Throws<ArgumentException>(() => EnumHelper.GetEnumList(typeof(string)));
            Assert.Throws<ArgumentNullException>(() => EnumHelper.GetEnumList(null));
        }

    }
}
