namespace Privenex.LibProcesoExcel
{
   /// <summary>
   /// The only state this class keeps is the folder number.
   /// </summary>
   public class SeguimientoOperaciones
   {
      ///<summary>
      ///Número de la carpeta
      /// </summary>
      public string Carpeta { get; set; }

   }
}
