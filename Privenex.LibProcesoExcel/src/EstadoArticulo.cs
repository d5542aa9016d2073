/*
 * Defines a closed set of article validation states, each pairing a short code with a readable
 * description, and turns a stored code back into its shared instance.
 */
using System;

namespace Privenex.LibProcesoExcel
{
   public class EstadoArticulo
   {

      /// <summary>
      /// Each state is created once here; because the constructor is private these are the only
      /// instances, so callers can compare states by reference.
      /// </summary>
      public readonly static EstadoArticulo OK = new EstadoArticulo("OK", "OK");
      public readonly static EstadoArticulo ErrorNcm = new EstadoArticulo("ErrorNcm", "NCM Invalido");
      public readonly static EstadoArticulo ErrorSufijos = new EstadoArticulo("ErrorSuf", "Sufijo invalido");
      public readonly static EstadoArticulo ErrorFaltaCantEst = new EstadoArticulo("ErrorFaltaCant", "Falta cantidad estadistica");
      public readonly static EstadoArticulo ErrorCantEstNoCoincide = new EstadoArticulo("ErrorCantNoCoincide", "Cantidad declarada y cantidad estadistica no coinciden");
      /// <summary>
      /// Codes don't follow the field names: this state uses "VACIO" and the next one "ERROR", and
      /// ObtenerPorCodigoError matches on these codes, not on the names.
      /// </summary>
      public readonly static EstadoArticulo ErrorNoEstaEnCatalogo = new EstadoArticulo("VACIO", "No existe en catalogo");
      public readonly static EstadoArticulo ErrorNcmInvalidoEnCatalogoYArticulo = new EstadoArticulo("ERROR", "NCM invalido tanto en catalogo como en articulo");
      public readonly static EstadoArticulo ErrorFaltaUnidadDeclarada = new EstadoArticulo("ErrorFaltaUnidadDecl", "Falta unidad declarada");

      public string Codigo { get; }
      public string Descripcion { get; }

      private EstadoArticulo(string codigo, string descripcion)
      {
         Codigo = codigo;
         Descripcion = descripcion;
      }

      /// <summary>
      /// Compares the argument with each code using ordinal, case-sensitive string equality; "ok",
      /// null or any unlisted code throws InvalidOperationException instead of returning a default.
      /// The codes are all distinct, so the order of the checks doesn't change the result.
      /// </summary>
      public static EstadoArticulo ObtenerPorCodigoError(string error)
      {
         if(error == OK.Codigo)
         {
            return OK;
         }
         else if (error == ErrorNcm.Codigo)
         {
            return ErrorNcm;
         }
         else if (error == ErrorSufijos.Codigo)
         {
            return ErrorSufijos;
         }
         else if (error == ErrorFaltaCantEst.Codigo)
         {
            return ErrorFaltaCantEst;
         }
         else if (error == ErrorCantEstNoCoincide.Codigo)
         {
            return ErrorCantEstNoCoincide;
         }
         else if (error == ErrorNoEstaEnCatalogo.Codigo)
         {
            return ErrorNoEstaEnCatalogo;
         }
         else if (error == ErrorNcmInvalidoEnCatalogoYArticulo.Codigo)
         {
            return ErrorNcmInvalidoEnCatalogoYArticulo;
         }
         else if (error == ErrorFaltaUnidadDeclarada.Codigo)
         {
            return ErrorFaltaUnidadDeclarada;
         }
         else
         {
            throw new InvalidOperationException("Codigo de error desconocido");
         }
      }
   }
}
