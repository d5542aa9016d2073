using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Privenex.LibProcesoExcel
{
   /// <summary>
   /// Métodos de extensión para trabajar con enumeraciones y sus descripciones.
   /// </summary>
   public static class EnumHelper
   {
      /// <summary>
      /// Obtiene la descripción del valor según su <see cref="DescriptionAttribute"/>, o su nombre si no la tiene.
      /// </summary>
      public static string GetDescription(this Enum value)
      {
         // An Enum parameter is a reference type because it is boxed, so a null can reach this
         // method.
         if (value == null)
         {
            throw new ArgumentNullException("value");
         }
         // For a value with no named member, such as a combination of flags or an out-of-range
         // number, ToString returns no single field name. GetField then gives null and the text is
         // returned as it is.
         string descripcion = value.ToString();
         FieldInfo campo = value.GetType().GetField(descripcion);
         if (campo == null)
         {
            return descripcion;
         }
         // The false argument means inherited attributes are not read. If there are several, only
         // the first Description is used.
         DescriptionAttribute[] atributos = (DescriptionAttribute[])campo.GetCustomAttributes(typeof(DescriptionAttribute), false);
         if (atributos != null && atributos.Length != 0)
         {
            descripcion = atributos[0].Description;
         }
         return descripcion;
      }

      /// <summary>
      /// Obtiene la lista de valores de la enumeración junto con sus descripciones.
      /// </summary>
      public static IList<KeyValuePair<Enum, string>> GetEnumList(this Type type)
      {
         // Without this check, a null type would fail later inside Enum.GetValues with a less
         // clear message.
         if (type == null)
         {
            throw new ArgumentNullException("type");
         }
         List<KeyValuePair<Enum, string>> lista = new List<KeyValuePair<Enum, string>>();
         // Enum.GetValues throws an ArgumentException if the type is not an enum. Values come back
         // in the order of their underlying numbers. Members that share a number each appear, and
         // GetDescription resolves both to the same name.
         foreach (Enum valor in Enum.GetValues(type))
         {
            lista.Add(new KeyValuePair<Enum, string>(valor, GetDescription(valor)));
         }
         return lista;
      }
   }
}
