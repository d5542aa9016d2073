using System;

namespace Privenex.LibProcesoExcel
{
   /// <summary>
   /// Estado en el que se encuentra el NCM declarado por el articulo.
   /// </summary>
   public class EstadoNCM
   {

      /// <summary>
      /// NCM tomado del archivo Excel.
      /// </summary>
      public static readonly EstadoNCM Archivo = new EstadoNCM("ARCHIVO");

      /// <summary>
      /// NCM tomado del articulo en el catalogo.
      /// </summary>
      public static readonly EstadoNCM Catalogo = new EstadoNCM("CATALOGO");

      /// <summary>
      /// NCM con datos erroneos.
      /// </summary>
      public static readonly EstadoNCM Error = new EstadoNCM("ERROR");

      /// <summary>
      /// Producto que revisa es TEXTIL. Hace falta calificar para validar su NCM.
      /// </summary>
      public static readonly EstadoNCM SinValidar = new EstadoNCM("SIN VALIDAR");

      /// <summary>
      /// The text that is stored and compared. Each of the four states has a different value, which
      /// keeps the conversion back to a state unambiguous.
      /// </summary>
      private string valor;
      private EstadoNCM(string valor)
      {
         this.valor = valor;
      }
      /// <summary>
      /// Lets a state be used wherever a string is expected. A null state throws
      /// NullReferenceException here instead of giving null.
      /// </summary>
      public static implicit operator string(EstadoNCM estado)
      {
         return estado.valor;
      }
      /// <summary>
      /// The reverse of the implicit conversion. Matching is exact, including case and the space in
      /// "SIN VALIDAR". Null or any other text throws ArgumentException.
      /// </summary>
      public static EstadoNCM StringAEstado(string estado)
      {
         if (estado == EstadoNCM.Archivo.valor)
         {
            return EstadoNCM.Archivo;
         }
         else if (estado == EstadoNCM.Catalogo.valor)
         {
            return EstadoNCM.Catalogo;
         }
         else if (estado == EstadoNCM.Error.valor)
         {
            return EstadoNCM.Error;
         }
         else if (estado == EstadoNCM.SinValidar.valor)
         {
            return EstadoNCM.SinValidar;
         }
         else
         {
            throw new ArgumentException("Estado desconocido");
         }
      }
   }
}
