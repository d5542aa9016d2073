// Stand-in for the program's connection settings library (Privenex.DamNet), which can't be had here.
// It reads a plain DataAccessConfig file beside the running program, one "NAME=connection string"
// per line; a missing file or name throws.
using System;
using System.IO;
using System.Linq;

namespace Privenex.DamNet
{
    public class DatosConexion
    {
        public string ConnectionStringNet { get; set; }
    }

    public class DamNetMain
    {
        public DatosConexion getDatosConexion(string nombre)
        {
            var archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataAccessConfig");
            var linea = File.ReadAllLines(archivo)
                .Select(l => l.Split(new[] { '=' }, 2))
                .FirstOrDefault(p => p.Length == 2 && p[0].Trim() == nombre);
            if (linea == null)
                throw new InvalidOperationException("DataAccessConfig no define la conexion " + nombre);
            return new DatosConexion { ConnectionStringNet = linea[1].Trim() };
        }
    }
}
