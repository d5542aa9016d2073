/*
 * Converts between customs unit-of-measure codes by grouping them into families (count, mass,
 * length, area, volume), each code carrying a factor relative to a base unit of its family.
 * Conversion is only possible between identical codes or two codes of the same family.
 * SePuedeConvertir answers whether a pair is convertible, and ObtenerEscala returns the ratio for
 * that pair but throws where SePuedeConvertir returns false, so callers that must avoid an
 * exception check first.
 */
using System;
using System.Collections.Generic;

namespace Privenex.LibProcesoExcel
{
    //https://www.drc.gob.ar/sites/default/files/Catalogo_Unidad_de_Medida_Anexo_VII_RC_4864-19.pdf
    public static class ConversorUnidadMedida
    {
        //Unidad
        private static readonly Dictionary<string, decimal> escalasUnidad = new Dictionary<string, decimal> {
            { "07", 1M }, //Unidad
            { "08", 2M }, //Par
            { "09", 12M }, //Docena
            { "54", 144M } //Centena de Docenas Gruesa
        };

        //Masa
        private static readonly Dictionary<string, decimal> escalasMasa = new Dictionary<string, decimal> {
            { "29", 1000M }, //Quilogramo Bruto - 1000 kg
            { "01", 1M }, //Kilogramo
            { "14", 0.001M }, //Gramo - 0.001 KG
            { "41", 0.000001M }, //Miligramo - 0.000001 KG
            { "33", 0.0002M }, //KILATE - (0.2 gramos) - 0.0002 KG
            { "34", 1000M }, //Tonelada Métrica - (1000 kg)
            { "35", 1016.05M }, //Tonelada Larga - (1016.05 kg)
        };

        //Longitud
        private static readonly Dictionary<string, decimal> escalasLongitud = new Dictionary<string, decimal> {
            { "17", 1000M }, //Metro Lineal - (1.000 mm)
            { "02", 1M }, //mm
            { "20", 10M }, //Centímetro - (10 mm)
            { "15", 1000000M }, //Kilómetro - (1.000.000 mm)
        };

        //Area
        private static readonly Dictionary<string, decimal> escalasArea = new Dictionary<string, decimal> {
            { "03", 1M }, //Metro Cuadrado
        };

        //Volumen
        private static readonly Dictionary<string, decimal> escalasVolumen = new Dictionary<string, decimal> {
            { "32", 1000000000M }, //Miriámetro Cúbico - (1.000.000.000 m3)
            { "31", 1000000M }, //Kilómetro Cúbico - (1.000.000 m3)
            { "30", 1000M }, //Hectómetro Cúbico - (1.000 m3)
            { "04", 1M }, //Metro Cúbico
            { "18", 0.001M }, //Decámetro Cúbico - (0.001 m3)
            { "05", 0.000001M }, //Centímetro Cúbico - (0.000001 m3)
            { "27", 0.001M }, //Litro A' Veinte Grados - (0.001 m3)
            { "47", 0M }, //Metros cúbicos por cien (m3/100)
            { "16", 0M }, //V.A.L.
        };

        /// <summary>
        /// Both codes are required; null, empty or whitespace throws ArgumentException. Codes
        /// compare exactly and case-sensitively, so "7" does not match "07" and spaces are not
        /// trimmed. Identical codes are convertible even when in no table, e.g. ("ZZ","ZZ") gives
        /// true; otherwise both must sit in the same table, and as no code appears in two tables
        /// the order of the checks does not change the result.
        /// </summary>
        public static bool SePuedeConvertir(string codigoDesde, string codigoHasta)
        {
            if (string.IsNullOrWhiteSpace(codigoDesde))
            {
                throw new ArgumentException("Codigo desde esta null o vacio", "codigoDesde");
            }

            if (string.IsNullOrWhiteSpace(codigoHasta))
            {
                throw new ArgumentException("Codigo hasta esta null o vacio", "codigoHasta");
            }

            if (codigoDesde == codigoHasta)
            {
                return true;
            }

            if (escalasUnidad.ContainsKey(codigoDesde) && escalasUnidad.ContainsKey(codigoHasta))
            {
                return true;
            }

            if (escalasMasa.ContainsKey(codigoDesde) && escalasMasa.ContainsKey(codigoHasta))
            {
                return true;
            }

            if (escalasLongitud.ContainsKey(codigoDesde) && escalasLongitud.ContainsKey(codigoHasta))
            {
                return true;
            }

            if (escalasArea.ContainsKey(codigoDesde) && escalasArea.ContainsKey(codigoHasta))
            {
                return true;
            }

            if (escalasVolumen.ContainsKey(codigoDesde) && escalasVolumen.ContainsKey(codigoHasta))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the factor of codigoHasta divided by the factor of codigoDesde within their
        /// shared family, e.g. ("07","09") gives 12 / 1 = 12 and ("09","07") gives 1 / 12; codes
        /// with equal factors, such as "29" and "34" at 1000 each, give 1.
        /// </summary>
        public static decimal ObtenerEscala(string codigoDesde, string codigoHasta)
        {
            if (string.IsNullOrWhiteSpace(codigoDesde))
            {
                throw new ArgumentException("Codigo desde esta null o vacio", "codigoDesde");
            }

            if (string.IsNullOrWhiteSpace(codigoHasta))
            {
                throw new ArgumentException("Codigo hasta esta null o vacio", "codigoHasta");
            }

            if (codigoDesde == codigoHasta)
            {
                return 1.0M;
            }

            decimal escalaDesde = 1M, escalaHasta = 1M;
            // The && short-circuits, so codigoHasta is only looked up in the family that holds
            // codigoDesde; each TryGetValue overwrites the out values, so the initial 1M values
            // never reach a result.
            if (escalasUnidad.TryGetValue(codigoDesde, out escalaDesde) && escalasUnidad.TryGetValue(codigoHasta, out escalaHasta))
            {
                return escalaHasta / escalaDesde;
            }

            if (escalasMasa.TryGetValue(codigoDesde, out escalaDesde) && escalasMasa.TryGetValue(codigoHasta, out escalaHasta))
            {
                return escalaHasta / escalaDesde;
            }

            if (escalasLongitud.TryGetValue(codigoDesde, out escalaDesde) && escalasLongitud.TryGetValue(codigoHasta, out escalaHasta))
            {
                return escalaHasta / escalaDesde;
            }

            if (escalasArea.TryGetValue(codigoDesde, out escalaDesde) && escalasArea.TryGetValue(codigoHasta, out escalaHasta))
            {
                return escalaHasta / escalaDesde;
            }

            if (escalasVolumen.TryGetValue(codigoDesde, out escalaDesde) && escalasVolumen.TryGetValue(codigoHasta, out escalaHasta))
            {
                return escalaHasta / escalaDesde;
            }

            // Reached for codes from different families or codes found in no table, e.g. "07" to
            // "01".
            throw new Exception("No hay conversion entre las unidades " + codigoDesde + " y " + codigoHasta);
        }
    }
}
