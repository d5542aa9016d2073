/*
 * Holds string constants that name the validation errors, as short codes and as readable Spanish
 * descriptions.
 */
namespace Privenex.LibProcesoExcel
{
    public class Constantes
    {
        //Codigos
        public const string CodigoErrorNcm = "ErrorNcm";
        public const string CodigoErrorSufijos = "ErrorSuf";
        public const string CodigoErrorCantEst = "ErrorFaltaCant";
        public const string CodigoErrorCantEstNoCoincide = "ErrorCantNoCoincide";
        /// <summary>
        /// Unlike the codes above, this one and the next do not begin with the Error prefix.
        /// </summary>
        public const string CodigoErrorNoEstaEnCatalogo = "VACIO";
        public const string CodigoErrorNcmInvalidoEnCatalogoYArticulo = "ERROR";

        //Descripciones
        public const string DescErrorNcm = "NCM Invalido";
        /// <summary>
        /// Each description shares its name suffix with a code above, such as DescErrorSufijos with
        /// CodigoErrorSufijos.
        /// </summary>
        public const string DescErrorSufijos = "Sufijo invalido";
        public const string DescErrorCantEst = "Falta cantidad estadistica";
        public const string DescErrorCantEstNoCoincide = "Cantidad declarada y cantidad estadistica no coinciden";
        public const string DescErrorNoEstaEnCatalogo = "No existe en catalogo";
        public const string DescErrorNcmInvalidoEnCatalogoYArticulo = "NCM invalido tanto en catalogo como en articulo";
    }
}
