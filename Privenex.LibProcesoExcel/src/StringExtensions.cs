namespace Privenex.LibProcesoExcel
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the text to at most longitudMaxima characters. A null text stays null.
        /// </summary>
        public static string Truncate(this string valor, int longitudMaxima)
        {
            if (valor == null || valor.Length <= longitudMaxima)
                return valor;
            return valor.Substring(0, longitudMaxima);
        }

        /// <summary>
        /// The text from inicio up to, not including, the first of the given characters. For
        /// example, "AB(X1)" from 0 until "(" gives "AB". Without any of them it gives the rest.
        /// </summary>
        public static string SubstringUntilChar(this string valor, int inicio, string caracteres)
        {
            var fin = valor.IndexOfAny(caracteres.ToCharArray(), inicio);
            return fin < 0 ? valor.Substring(inicio) : valor.Substring(inicio, fin - inicio);
        }
    }
}
