/*
 * Gives the tests their helpers. Bd runs parameterized SQL on a fresh connection per call and
 * inserts fixture rows. Progreso records the last values a job reports. Ventanas runs window code
 * on one shared STA thread. Parallel test runs are turned off because every test shares the
 * database and that thread.
 */
using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Threading;
using Privenex.DamNet;
using Privenex.LibProcesoExcel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Privenex.Tests
{
    /// <summary>Raw SQL against the stand-in database, for the data each test inserts itself.</summary>
    static class Bd
    {
        public static readonly string Cadena = new DamNetMain().getDatosConexion("INTERNOS").ConnectionStringNet;

        public static int Ejecutar(string sql, params object[] valores)
        {
            return (int)Correr(sql, valores, cmd => cmd.ExecuteNonQuery());
        }

        public static object Valor(string sql, params object[] valores)
        {
            return Correr(sql, valores, cmd => cmd.ExecuteScalar());
        }

        static object Correr(string sql, object[] valores, Func<SqlCommand, object> accion)
        {
            using (var cnn = new SqlConnection(Cadena))
            using (var cmd = new SqlCommand(sql, cnn))
            {
                // Values bind by position as @p0, @p1 and so on, so the SQL must name them in the
                // order the arguments are given.
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i]);
                cnn.Open();
                return accion(cmd);
            }
        }

        public static string Nuevo(string prefijo)
        {
            // Appends eight upper-case hex digits of a new Guid, so "ART" gives something like
            // "ART3F9A0C1B" and each test's keys differ from earlier runs'.
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        /// <summary>A tariff position with its statistical and specific units.</summary>
        public static void Ncm(string c001, string c002, string c003, string unidadEstadistica, string unidadEspecifica = null)
        {
            // The position is built as c001.c002c003, so 8471, 30 and 12 give 8471.3012. A null
            // specific unit is sent as DBNull, because a parameter whose value is null is not sent
            // at all.
            Ejecutar("INSERT INTO ncm ([001], [002], [003], [012], [020], POSICION_ARANCELARIA) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                c001, c002, c003, unidadEstadistica, (object)unidadEspecifica ?? DBNull.Value, c001 + "." + c002 + c003);
        }

        public static void Unidad(string id)
        {
            if ((int)Valor("SELECT COUNT(*) FROM unidades WHERE id = @p0", id) == 0)
                Ejecutar("INSERT INTO unidades (id) VALUES (@p0)", id);
        }

        public static void Sufijo(string posicion, string sufijo)
        {
            Ejecutar("INSERT INTO SUFIDOS (POSICION, SUFIJO) VALUES (@p0, @p1)", posicion, sufijo);
        }
    }

    /// <summary>Records what the library's long jobs report.</summary>
    class Progreso : IProgressDialog
    {
        /// <summary>
        /// Both start at -1, so a test can tell a value that was never reported from 0.
        /// </summary>
        public int Maximo = -1, Valor = -1;
        public string Texto;
        public void SetIndeterminado(bool indeterminado) { }
        public void SetTexto(string texto) { Texto = texto; }
        public void SetMaximo(int maximo) { Maximo = maximo; }
        public void ActualizarProgressBar(int valor) { Valor = valor; }
    }

    static class Ventanas
    {
        static readonly BlockingCollection<Action> pendientes = new BlockingCollection<Action>();

        /// <summary>
        /// Runs the action on the one STA thread that all the tests' windows share, as the
        /// program's windows share its UI thread, and rethrows its failure.
        /// </summary>
        public static void EnSta(Action accion)
        {
            Exception error = null;
            using (var hecho = new ManualResetEventSlim())
            {
                pendientes.Add(() => { try { accion(); } catch (Exception e) { error = e; } finally { hecho.Set(); } });
                // The caller blocks until the STA thread has run the action, so calling EnSta from
                // an action already running on that thread waits forever.
                hecho.Wait();
            }
            if (error != null)
                throw new Exception("Fallo en el hilo de ventanas", error);
        }

        static Ventanas()
        {
            var hilo = new Thread(() => { foreach (var a in pendientes.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            hilo.SetApartmentState(ApartmentState.STA);
            hilo.Start();
        }
    }
}
