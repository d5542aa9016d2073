/*
 * Runs the cover-sheet workflow from the console. It checks the database version and makes sure
 * the user exists, with their group and catalog setting in UserInfo. It then builds a
 * CaratulaExcel from the arguments. Once an empty window is shown, it validates and stores the
 * sheet, and sends it only if every article came out OK. The exit code is 1 on a wrong version or
 * any failure in those steps, and 0 otherwise.
 */
using Privenex.LibProcesoExcel;
using Privenex.ProcesoExcel;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Privenex.Ejemplo
{
    /// <summary>
    /// Does the caller's part: starts the library, registers the user, then validates, stores
    /// and sends a cover sheet built from the article rows on the command line, each as
    /// "article;NCM;declared unit;quantity;total".
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            AccesoDatos.set_myAppInfoToConnStr("Privenex.Ejemplo");
            if (!AccesoDatos.DBVersionOK(1))
            {
                Console.WriteLine("La base de datos no tiene la version esperada.");
                return 1;
            }
            var datos = new AccesoDatos();
            if (!datos.VerificarUsuario())
                datos.AltaUsuario();
            UserInfo.idGrupo = datos.ObtenerGrupoUsuario();
            UserInfo.AplicarGestionCatalogosUsuarios = datos.Get_GestionCatalogosUsuarios();
            Console.WriteLine("Usuario " + UserInfo.DomainUser + " en el grupo " + datos.ObtenerGrupoNameByID(UserInfo.idGrupo));

            // The number is EJ followed by the current time to the second, so two runs within the
            // same second get the same number.
            var caratula = new CaratulaExcel { InternoNro = "EJ" + DateTime.Now.ToString("yyyyMMddHHmmss") };
            int linea = 0;
            // Each argument needs at least five fields, and the numbers are parsed with the
            // invariant culture, so the decimal mark is a dot: "A1;8471.30.12;UN;2.5;100" gives
            // quantity 2.5 and total 100. A short or unparsable argument throws here, before the
            // window exists and outside the try below.
            foreach (var campos in args.Select(a => a.Split(';')))
            {
                caratula.Articulos.Add(new ArticuloExcel
                {
                    InternoNro = caratula.InternoNro,
                    LineaNro = ++linea,
                    ArticuloNro = campos[0],
                    NCM = campos[1],
                    UnidadDeclarada = campos[2],
                    CantidadDeclarada = decimal.Parse(campos[3], CultureInfo.InvariantCulture),
                    Total = decimal.Parse(campos[4], CultureInfo.InvariantCulture)
                });
            }

            int resultado = 0;
            var form = new Form { Text = "Privenex - " + caratula.InternoNro };
            // The work starts from Shown, so it runs inside the UI thread's message loop.
            // resultado is captured here and read only after form.Close ends Application.Run.
            form.Shown += async (s, e) =>
            {
                try
                {
                    await form.EjecutarConProgressDialog(dialogo =>
                    {
                        AccesoDatos.ValidarCaratula(false, null, caratula, dialogo);
                        AccesoDatos.CrearCaratulaExcelEnBaseDeDatos(caratula, dialogo);
                    });
                    Console.WriteLine("Interno " + caratula.InternoNro);
                    foreach (var a in caratula.Articulos)
                        Console.WriteLine("  {0} {1} NCM {2}, sufijos {3}, estado {4}", a.ArticuloNro, a.NCM, a.EstadoNCM, a.Sufijos, EstadoArticulo.ObtenerPorCodigoError(a.EstadoArticulo).Descripcion);
                    // All is true for an empty list, so with no arguments the empty cover sheet
                    // still goes on to be sent.
                    if (caratula.Articulos.All(a => a.EstadoArticulo == EstadoArticulo.OK.Codigo))
                    {
                        await form.EjecutarConProgressDialog(dialogo => AccesoDatos.EnviarCaratulaASintia(caratula.InternoNro, null, null, dialogo));
                        Console.WriteLine("Enviada a la aduana: " + AccesoDatos.CaratulaSintiaYaFueEnviada(caratula.InternoNro));
                    }
                    else
                        Console.WriteLine("No se envia: la caratula tiene articulos con errores.");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                    resultado = 1;
                }
                form.Close();
            };
            Application.Run(form);
            return resultado;
        }
    }
}
