using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.ComponentModel;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Privenex.DamNet;
using System.Data.Entity;
using Privenex.Util.Log;

namespace Privenex.LibProcesoExcel
{
    public partial class AccesoDatos
    {
        /// <summary>
        /// Connection to the main database. It backs every ContextoDB and most raw SqlClient
        /// commands here, including the ConfigExcel* group, user and option tables.
        /// </summary>
        private static string ConnectionString;
        /// <summary>
        /// Used only by BuscarSubregimenes, which reads the sta table through a plain
        /// SqlConnection.
        /// </summary>
        private static string ConnectionStringSystablas;
        /// <summary>
        /// Backs every ContextoDBNcm, so all NCM validation, unit lookups and SUFIDOS suffix
        /// queries go through it.
        /// </summary>
        private static string ConnectionStringNCM;
        /// <summary>
        /// Backs every ContextoDBCatalogos: the catalog list and the catarticulos rows that the
        /// send and bulk-load paths update.
        /// </summary>
        private static string ConnectionStringCatalogos;
        /// <summary>
        /// Text that AgregarAppNameaConnString appends as "Application Name". While it is null or
        /// empty, the connection strings are left as they are.
        /// </summary>
        private static string _myAppInfo;
        /// <summary>
        /// Tags all four connection strings with the given name. Any call to this method first
        /// triggers the static constructor, which runs with _myAppInfo still unset and stores
        /// untagged strings, so this call is what adds the name. A second call changes nothing,
        /// because each string already contains "Application Name".
        /// </summary>
        public static void set_myAppInfoToConnStr(string myAppInfo)
        {
            //agrego el app name username db info
            _myAppInfo = myAppInfo;
            ConnectionString = AgregarAppNameaConnString(ConnectionString);
            ConnectionStringSystablas = AgregarAppNameaConnString(ConnectionStringSystablas);
            ConnectionStringNCM = AgregarAppNameaConnString(ConnectionStringNCM);
            ConnectionStringCatalogos = AgregarAppNameaConnString(ConnectionStringCatalogos);
        }
        /// <summary>
        /// Appends the key only when none is present and a name is set. Example: "Data
        /// Source=S;Initial Catalog=D" with _myAppInfo "App1" becomes "Data Source=S;Initial
        /// Catalog=D;Application Name=App1;". The Contains check is ordinal and case-sensitive.
        /// cnnstr must not be null.
        /// </summary>
        private static string AgregarAppNameaConnString(string cnnstr)
        {
            if (!cnnstr.Contains("Application Name") && !(string.IsNullOrEmpty(_myAppInfo)))
            {
                // Adds the separator only when it is missing, so a string that already ends in ";"
                // does not get ";;".
                if (!cnnstr.EndsWith(";"))
                    return cnnstr + ";" + "Application Name=" + _myAppInfo + ";";
                return cnnstr + "Application Name=" + _myAppInfo + ";";
            }

            return cnnstr;
        }
        /// <summary>
        /// Type initializer. It runs once per process, before the first use of any member, and
        /// reads the named connections "INTERNOS", "SYSTABLAS", "NCM" and "CATALOGOS" from
        /// DamNetMain. A failure is logged as fatal and rethrown wrapped. Because it is a static
        /// constructor, callers receive a TypeInitializationException and every later use of the
        /// class fails the same way.
        /// </summary>
        static AccesoDatos()
        {
            try
            {
                // This must be here to ensure that the statically referenced assemblies are copied.
                // Otherwise, MSBuild might forget to copy these assmblies when building the
                // Client Setup project that depends on this project.
                                
                if (typeof(System.Data.Entity.SqlServer.SqlProviderServices) == null)
                {
                    throw new Exception("Do not remove, ensures static reference to System.Data.Entity.SqlServer");
                }

                // One DamNetMain instance serves all four lookups. At this point _myAppInfo has
                // not been assigned yet, so AgregarAppNameaConnString returns each string
                // unchanged.
                var operaciones = new DamNetMain();
                ConnectionString = AgregarAppNameaConnString(operaciones.getDatosConexion("INTERNOS").ConnectionStringNet);
                ConnectionStringSystablas = AgregarAppNameaConnString(operaciones.getDatosConexion("SYSTABLAS").ConnectionStringNet);
                ConnectionStringNCM = AgregarAppNameaConnString(operaciones.getDatosConexion("NCM").ConnectionStringNet);
                ConnectionStringCatalogos = AgregarAppNameaConnString(operaciones.getDatosConexion("CATALOGOS").ConnectionStringNet);

                // The bulk-load columns that each supply one piece of the suffix string. If any of
                // them is selected, ValidarArticulosCargaMasiva rebuilds Sufijos with
                // ArmarSufijosParcial. The whole-string column CamposSeleccionCargaMasiva.Sufijos
                // is deliberately absent, which keeps it distinguishable in the checks that test
                // this array.
                camposSufijosCargaMasiva = new[] { CamposSeleccionCargaMasiva.Marca, CamposSeleccionCargaMasiva.Modelo, CamposSeleccionCargaMasiva.SufijoABAI, CamposSeleccionCargaMasiva.SufijoZA, CamposSeleccionCargaMasiva.SufijoZB, CamposSeleccionCargaMasiva.SufijoZC, CamposSeleccionCargaMasiva.SufijoAS, CamposSeleccionCargaMasiva.SufijoAI, CamposSeleccionCargaMasiva.SufijosParcial };
            }
            catch (Exception ex)
            {
                // Logged before wrapping, so the root cause is recorded even if the caller only
                // shows the outer message.
                Logger.Fatal("Error de configuracion", ex);
                throw new Exception("No se pudo conectarse con la base de datos. Por favor, verifique que el archivo DataAccessConfig exista y esté correctamente configurado", ex);
            }
        }
        /// <summary>
        /// Assigned once in the static constructor and only read afterwards, both by the public
        /// property below and by the bulk-load validation and update code.
        /// </summary>
        private static readonly CamposSeleccionCargaMasiva[] camposSufijosCargaMasiva;
        /// <summary>
        /// A lazily built sequence over camposSufijosCargaMasiva without the whole-string Sufijos
        /// member. Except is a set operation, so each member is yielded once. Every read of the
        /// property creates a new sequence.
        /// </summary>
        public static IEnumerable<CamposSeleccionCargaMasiva> CamposParteSufijosCargaMasiva { get { return camposSufijosCargaMasiva.Except(new[] { CamposSeleccionCargaMasiva.Sufijos }); } }
        /// <summary>
        /// Translated to an EXISTS query, so the equality follows the database column collation
        /// rather than C# string rules.
        /// </summary>
        public static bool ExisteCatalogo(string codigo)
        {
            // The MyLog.Debug call at the start of each method only records which method was
            // entered. It has no effect on results.
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ExisteCatalogo");

            using (var ctx = new ContextoDBCatalogos(ConnectionStringCatalogos))
                return ctx.catalogo.Any(c => c.idcatalogo == codigo);
        }
        /// <summary>
        /// Computes five figures for one interno with five separate queries. The figures do not
        /// come from a single snapshot, so concurrent writes between queries can make them
        /// disagree.
        /// </summary>
        public static void CantidadArticulos(string interno, out int artsOK, out int artsConErrores, out int totalArts, out decimal montoTotal, out decimal kgNetoTotal)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CantidadArticulos");
            using (var ctx = new ContextoDB(ConnectionString))
            {
                totalArts = ctx.ArticulosExcel.Count(a => a.InternoNro == interno);
                artsOK = ctx.ArticulosExcel.Count(a => a.InternoNro == interno && a.EstadoArticulo == "OK");
                artsConErrores = ctx.ArticulosExcel.Count(a => a.InternoNro == interno && a.EstadoArticulo != "OK");
                // Casting to decimal? makes the SQL SUM return null instead of throwing when the
                // interno has no rows. The ?? 0 then turns that null into zero.
                montoTotal = ctx.ArticulosExcel.Where(a => a.InternoNro == interno).Sum(a => (decimal?)a.Total) ?? 0;
                kgNetoTotal = ctx.ArticulosExcel.Where(a => a.InternoNro == interno).Sum(a => (decimal?)a.KgNeto) ?? 0;
            }
        }
        /// <summary>
        /// Reads distinct non-null ids from the sta table of the systablas database, already sorted
        /// by SQL.
        /// </summary>
        public static List<string> BuscarSubregimenes()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarSubregimenes");

            using (var cnn = new SqlConnection(ConnectionStringSystablas))
            using (var cmd = new SqlCommand("select distinct id from sta order by id", cnn))
            {
                cnn.Open();
                using (var dr = cmd.ExecuteReader())
                {
                    var subregs = new List<string>();
                    // Rows whose id is DBNull are skipped rather than added as empty strings.
                    while (dr.Read())
                        if (!Convert.IsDBNull(dr["id"]))
                            subregs.Add(Convert.ToString(dr["id"]));
                    return subregs;
                }
            }
        }
        /// <summary>
        /// Returns the CamposSeleccion members, ordered by the pair Value that EnumHelper supplies,
        /// that have an enabled CamposExcel row. The member named "Ninguno" is always kept. Each
        /// member costs one Any query, so the number of round trips grows with the size of the
        /// enum.
        /// </summary>
        public static IList<KeyValuePair<Enum, string>> CamposHabilitados()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CamposHabilitados");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var setting = new List<KeyValuePair<Enum, string>>();
                foreach (var pair in EnumHelper.GetEnumList(typeof(CamposSeleccion)).OrderBy(c => c.Value))
                {
                    var nombreCampo = pair.Key.ToString();
                    // The match compares the enum member name (pair.Key.ToString()) with the Campo
                    // column. A member whose name has no enabled row is dropped.
                    if (nombreCampo != "Ninguno" && ctx.CamposExcel.Any(c => c.Habilitado && c.Campo == nombreCampo) == false)
                        continue;

                    setting.Add(pair);
                }

                return setting;
            }
        }
        /// <summary>
        /// Exact-match lookup on CodigoPaisExcel only, without lowercasing. Returns null when no
        /// row matches.
        /// </summary>
        public static MapeoPaisAduana BuscarMapeoPais2(string s)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarMapeoPais2");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.MapeoPaisAduana.FirstOrDefault(m => m.CodigoPaisExcel == s);
            }
        }
        /// <summary>
        /// Two-step, case-insensitive lookup. The spreadsheet code is tried first and the customs
        /// code second. Example: input "Ar" becomes "ar"; a row whose CodigoPaisExcel lowercases to
        /// "ar" wins over one whose CodigoPaisAduana does. s must not be null.
        /// </summary>
        public static MapeoPaisAduana BuscarMapeoPais(string s)
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarCodigoPais");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                // Lowercasing both the input and the column makes the comparison case-insensitive
                // whatever the column collation is.
                s = s.ToLower();
                var mapeo = ctx.MapeoPaisAduana.FirstOrDefault(m => m.CodigoPaisExcel.ToLower() == s);
                if (mapeo != null)
                    return mapeo;
                return ctx.MapeoPaisAduana.FirstOrDefault(m => m.CodigoPaisAduana.ToLower() == s);
            }
        }
        /// <summary>
        /// Checks CodigoUnidadSintia before CodigoUnidadExcel, which is the reverse of the order
        /// BuscarMapeoPais uses for countries.
        /// </summary>
        public static MapeoUnidadAduana BuscarMapeoUnidad(string s)
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarMapeoUnidad");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                int n;
                // Integer input is rewritten with at least two digits, so "1" and "01" both search
                // for "01", and "123" stays "123". Any other text is only lowercased. The numeric
                // branch needs no lowercasing because digits have no case.
                if (int.TryParse(s, out n))
                {
                    s = n.ToString("D2");
                }
                else
                {
                    s = s.ToLower();
                }
                var mapeo = ctx.MapeoUnidadAduana.FirstOrDefault(m => m.CodigoUnidadSintia.ToLower() == s);
                if (mapeo != null)
                    return mapeo;
                return ctx.MapeoUnidadAduana.FirstOrDefault(m => m.CodigoUnidadExcel.ToLower() == s);
            }
        }
        /// <summary>
        /// Tries CodigoEstadoExcel case-insensitively first. The fallback compares
        /// CodigoEstadoSintia with the lowercased input without lowercasing the column, so that
        /// match depends on the stored values and the column collation.
        /// </summary>
        public static MapeoEstadoMercaderiaAduana BuscarMapeoEstadoMercaderia(string s)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarMapeoEstadoMercaderia");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                s = s.ToLower();
                var mapeo = ctx.MapeoEstadoMercaderia.FirstOrDefault(m => m.CodigoEstadoExcel.ToLower() == s);
                if (mapeo != null)
                    return mapeo;
                return ctx.MapeoEstadoMercaderia.FirstOrDefault(m => m.CodigoEstadoSintia == s);
            }
        }
        /// <summary>
        /// Loads every mapping row. The context is disposed on return, so the entities come back
        /// detached.
        /// </summary>
        public static List<MapeoPaisAduana> BuscarTodosLosMapeosPais()
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodosLosMapeosPais");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.MapeoPaisAduana.ToList();
            }
        }
        /// <summary>
        /// Removes only the first row whose CodigoPaisExcel equals s exactly. A missing code does
        /// nothing, and the comparison is not lowercased as it is in BuscarMapeoPais.
        /// </summary>
        public static void BorrarMapeoPais(string s)
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BorrarMapeoPais");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var mapeo = ctx.MapeoPaisAduana.FirstOrDefault(m => m.CodigoPaisExcel == s);
                if (mapeo != null)
                {
                    ctx.MapeoPaisAduana.Remove(mapeo);
                    ctx.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Same pattern as BorrarMapeoPais, keyed on the exact CodigoUnidadExcel.
        /// </summary>
        public static void BorrarMapeoUnidad(string s)
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BorrarMapeoUnidad");
            using (var ctx = new ContextoDB(ConnectionString))
            {
                var mapeo = ctx.MapeoUnidadAduana.FirstOrDefault(m => m.CodigoUnidadExcel == s);
                if (mapeo != null)
                {
                    ctx.MapeoUnidadAduana.Remove(mapeo);
                    ctx.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Full load of the unit mappings, returned detached.
        /// </summary>
        public static List<MapeoUnidadAduana> BuscarTodosLosMapeosUnidad()
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodosLosMapeosUnidad");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.MapeoUnidadAduana.ToList();
            }
        }
        /// <summary>
        /// Full load of the goods-state mappings, returned detached.
        /// </summary>
        public static List<MapeoEstadoMercaderiaAduana> BuscarTodosLosMapeosEstadoMercaderia()
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodosLosMapeosEstadoMercaderia");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.MapeoEstadoMercaderia.ToList();
            }
        }
        /// <summary>
        /// Same pattern as BorrarMapeoPais, keyed on the exact CodigoEstadoExcel.
        /// </summary>
        public static void BorrarMapeoEstadoMercaderia(string s)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BorrarMapeoEstadoMercaderia");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var mapeo = ctx.MapeoEstadoMercaderia.FirstOrDefault(m => m.CodigoEstadoExcel == s);
                if (mapeo != null)
                {
                    ctx.MapeoEstadoMercaderia.Remove(mapeo);
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Prefix search over the NCM table. For each row, SQL concatenates C001 + "." + C002 +
        /// C003 and keeps the rows that start with s. Example: a row with C001 "1234.56.78", C002
        /// "901" and C003 "A" is compared as "1234.56.78.901A", so s "1234.56" finds it.
        /// </summary>
        public static IList<ncm> BuscarNCMComenzandoCon(string s)
        {

            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarNCMComenzandoCon");

            using (var ctx = new ContextoDBNcm(ConnectionStringNCM))
                return ctx.ncm.Where(n => (n.C001 + "." + n.C002 + n.C003).StartsWith(s)).ToList();
        }
        /// <summary>
        /// Loads one carátula together with its Campos and Articulos. First throws
        /// InvalidOperationException when the interno does not exist. The Include calls load both
        /// collections before the context is disposed, so the caller can read them afterwards.
        /// </summary>
        public static CaratulaExcel BuscarCaratulaExcelCompleta(string interno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarCaratulaExcelCompleta");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.CaratulasExcel.Include(c => c.Campos).Include(c => c.Articulos).First(c => c.InternoNro == interno);
        }
        /// <summary>
        /// Replaces any stored carátula with the same InternoNro by the given object inside one
        /// ReadCommitted transaction. The old header and its children are deleted and saved first,
        /// then the new graph is added and saved. If either SaveChanges throws, disposing the
        /// uncommitted transaction rolls both back, so the old data survives.
        /// </summary>
        public static void CrearCaratulaExcelEnBaseDeDatos(CaratulaExcel caratula, IProgressDialog progressDialog)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CrearCaratulaExcelEnBaseDeDatos");
            // The dialog stays indeterminate because no step count is reported. progressDialog
            // must not be null.
            progressDialog.SetIndeterminado(true);
            progressDialog.SetTexto("Guardando caratula...");

            using (var ctx = new ContextoDB(ConnectionString))
            using (var transaccion = ctx.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                // The old row is loaded with both child collections so that they can be removed
                // explicitly below.
                var vieja = ctx.CaratulasExcel.Where(c => c.InternoNro == caratula.InternoNro).Include(c => c.Articulos).Include(c => c.Campos).FirstOrDefault();
                if (vieja != null)
                {
                    // Children are removed before their header, and the deletion is saved before
                    // the Add, so the new graph with the same key is not mixed with the
                    // still-tracked old one.
                    ctx.CamposCaratulaExcel.RemoveRange(vieja.Campos);
                    ctx.ArticulosExcel.RemoveRange(vieja.Articulos);
                    ctx.CaratulasExcel.Remove(vieja);
                    ctx.SaveChanges();
                }
                // The creation date and user always overwrite whatever the caller put in these
                // fields.
                caratula.FechaCreacion = DateTime.Now;
                caratula.UsuarioCreacion = UserInfo.DomainUser;
                ctx.CaratulasExcel.Add(caratula);
                ctx.SaveChanges();
                transaccion.Commit();
            }
        }
        /// <summary>
        /// Removes fields, articles and header in one SaveChanges, without a transaction. A missing
        /// interno is ignored. The child collections are read from the loaded entity's navigation
        /// properties.
        /// </summary>
        public static void BorrarCaratulaExcel(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BorrarCaratulaExcel");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var caratula = ctx.CaratulasExcel.FirstOrDefault(c => c.InternoNro == nroInterno);
                if (caratula != null)
                {
                    ctx.CamposCaratulaExcel.RemoveRange(caratula.Campos);
                    ctx.ArticulosExcel.RemoveRange(caratula.Articulos);
                    ctx.CaratulasExcel.Remove(caratula);
                    ctx.SaveChanges();
                }
            }
        }
        /// <summary>
        /// True only when at least one article is OK and none is anything else. A carátula with no
        /// articles therefore gives false. Find returns null for an unknown key, so nroInterno must
        /// exist.
        /// </summary>
        public static bool CaratulaExcelSinErrores(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CaratulaExcelSinErrores");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var caratula = ctx.CaratulasExcel.Find(nroInterno);
                if (!caratula.Articulos.Any(a => a.EstadoArticulo == "OK"))
                    return false;

                return !caratula.Articulos.Any(a => a.EstadoArticulo != "OK");
            }
        }

        /// <summary>
        /// Both counts are taken in memory over the carátula's Articulos collection. nroInterno
        /// must exist.
        /// </summary>
        public static void CantidadOKErroresCaratulaExcel(string nroInterno, out int cantidadOK, out int cantidadErrores)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CantidadOKErroresCaratulaExcel");
            using (var ctx = new ContextoDB(ConnectionString))
            {
                var caratula = ctx.CaratulasExcel.Find(nroInterno);
                cantidadOK = caratula.Articulos.Count(a => a.EstadoArticulo == "OK");
                cantidadErrores = caratula.Articulos.Count(a => a.EstadoArticulo != "OK");
            }
        }
        /// <summary>
        /// True when any article of the carátula is OK. nroInterno must exist.
        /// </summary>
        public static bool CaratulaExcelConOK(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CaratulaExcelConOK");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var caratula = ctx.CaratulasExcel.Find(nroInterno);
                return caratula.Articulos.Any(a => a.EstadoArticulo == "OK");
            }
        }
        /// <summary>
        /// Existence test translated to EXISTS in SQL.
        /// </summary>
        public static bool CaratulaExcelExiste(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CaratulaExcelExiste");
            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.CaratulasExcel.Any(c => c.InternoNro == nroInterno);
        }
        /// <summary>
        /// Full load of the unit table, returned detached.
        /// </summary>
        public static IList<unidades> BuscarUnidades()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarUnidades");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.unidades.ToList();
        }
        /// <summary>
        /// Full load of the goods-state table, returned detached.
        /// </summary>
        public static IList<estadomercaderia> BuscarEstadosMercaderia()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarEstadosMercaderia");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.estadomercaderia.ToList();
        }
        /// <summary>
        /// Splits the code with ObtenerNCMDividido, finds its row in the NCM database, then returns
        /// the unit in the main database whose id equals that row's C012. A missing NCM row
        /// surfaces as the InvalidOperationException from First. Only a missing unit is rethrown
        /// with a message naming POSICION_ARANCELARIA.
        /// </summary>
        public static unidades ObtenerUnidadEstadisticaDeNCM(string ncm)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ObtenerUnidadEstadisticaDeNCM");

            // Two contexts are needed because the NCM row and the unit table live in different
            // databases. The C012 value read from the first is passed as a constant into the
            // second query.
            using (var ctx = new ContextoDB(ConnectionString))
            using (var ctxncm = new ContextoDBNcm(ConnectionStringNCM))
            {
                string ncm1, ncm2, ncm3;
                // The code must be dotted, with at least four segments. Otherwise the split throws
                // before any query runs.
                ObtenerNCMDividido(ncm, out ncm1, out ncm2, out ncm3);
                var registroNCM = ctxncm.ncm.First(n => n.C001 == ncm1 && n.C002 == ncm2 && n.C003 == ncm3);
                try
                {
                    return ctx.unidades.First(u => u.id == registroNCM.C012);
                }
                catch
                {
                    throw new Exception("\nError obteniendo UnidadEstadistica de la posicion [" + registroNCM.POSICION_ARANCELARIA + "]" + "\n\nNo se realizaran cambios en el interno.");
                }
            }
        }
        /// <summary>
        /// Inserts the catalog without checking for duplicates. ExisteCatalogo can be called first
        /// when that matters.
        /// </summary>
        public static void CrearCatalogo(string codigoCatalogo, string descripcion, string sufijoAA)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CrearCatalogo");

            using (var ctx = new ContextoDBCatalogos(ConnectionStringCatalogos))
            {
                ctx.catalogo.Add(new catalogo { idcatalogo = codigoCatalogo, descripcion = descripcion, sufijoAA = sufijoAA });
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Returns the catalogs sorted by idcatalogo. When UserInfo.AplicarGestionCatalogosUsuarios
        /// is true, only catalogs that ConfigExcelCatalogos marks Visible for UserInfo.idGrupo are
        /// kept. Example: rows (C1, visible) and (C2, hidden) for the group leave only C1. The
        /// visible ids are fetched first through SqlClient, and EF then sends them to SQL as an IN
        /// list via Contains.
        /// </summary>
        public static IList<catalogo> BuscarTodosLosCatalogos()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodosLosCatalogos");
            using (var ctx = new ContextoDBCatalogos(ConnectionStringCatalogos))
            {
                // LINQ expression to select and sort Catalogs
                var query = ctx.catalogo.AsQueryable();

                // check if  UserInfo.AplicarGestionCatalogosUsuarios 
                if (UserInfo.AplicarGestionCatalogosUsuarios == true)
                {
                    // get the catalogs from the AccesoDatos.ObtenerCatalogosByIDGrupo
                    var dataTable = new AccesoDatos().ObtenerCatalogosByIDGrupo(UserInfo.idGrupo);

                    // get ids visible
                    var idsVisibles = dataTable.AsEnumerable()
                        .Where(r => r.Field<bool>("Visible"))
                        .Select(r => r.Field<string>("idCatalogo"))
                        .ToList();

                    // Apply the filter
                    query = query.Where(c => idsVisibles.Contains(c.idcatalogo));
                }

                // return the query sorted by idcatalogo
                return query.OrderBy(c => c.idcatalogo).ToList();
            }
        }
        /// <summary>
        /// Gives group 1 a visible, editable ConfigExcelCatalogos row for every catalog it lacks.
        /// Returns true when at least one row was inserted, and false when nothing was missing or
        /// the command failed; on failure mensaje holds the error. The NOT EXISTS filter skips
        /// pairs already present, so repeated calls are harmless.
        /// </summary>
        public bool AgregarCatalogosAdmin(out string mensaje)
        {
            mensaje = "";
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(
                        @"INSERT INTO ConfigExcelCatalogos(idCatalogo, IDGrupo, Visible, Editable)
                                        SELECT 
                                            C.idcatalogo,
                                            1 AS IDGrupo,
                                            1 AS Visible,
                                            1 AS Editable
                                        FROM Catalogo c
                                        WHERE NOT EXISTS (
                                                SELECT 1 
                                                FROM ConfigExcelCatalogos ca
                                                WHERE ca.idcatalogo = c.idcatalogo
		                                        and ca.idGrupo = 1
                                        )", conn))
                    {
                        // ExecuteNonQuery returns the number of inserted rows, so zero means every
                        // catalog already had its group-1 row.
                        if (command.ExecuteNonQuery() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mensaje = "Error sincronizando catalogos(admin):/n" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// When the string passes ValidarParentesisGuiones, it is split on "-" and the pieces are
        /// re-emitted in the order given by the text SubstringUntilChar returns before "(", each
        /// followed by "-". The result is uppercased. Example: "ZA(000005)-AB(x)-AA(y)-" becomes
        /// "AA(Y)-AB(X)-ZA(000005)-". A string that fails the check is only uppercased.
        /// </summary>
        private static string OrdenarSufijos(string sufijos)
        {
            // ValidarParentesisGuiones treats null as "" and passes it, so the null test here is
            // what sends null to the else branch, which returns null.
            if (ValidarParentesisGuiones(sufijos) && sufijos != null)
            {
                var partesSufijos = sufijos.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                var resultado = new StringBuilder();

                // OrderBy is stable, so two pieces with the same sort key keep their input order.
                foreach (var part in partesSufijos.OrderBy(s => s.SubstringUntilChar(0, "(")))
                {
                    resultado.Append(part);
                    resultado.Append("-");
                }

                return resultado.ToString().ToUpperInvariant();
            }
            else
            {
                return sufijos?.ToUpperInvariant();
            }
        }
        /// <summary>
        /// Applies a user edit to one line of an interno. The statistical quantity is parsed with
        /// the current culture (blank gives 0), then ModificarYValidarArticulo writes the other
        /// fields and recomputes EstadoArticulo. With masivo, the same edit goes to every other
        /// line of the interno that shares the ArticuloNro. Everything is saved with a single
        /// SaveChanges, so a failure in any step stores nothing.
        /// </summary>
        public static void ActualizarArticuloExcel(string nroInterno, int nroLinea, string estadoNCM, string descripcion, string descMaria, string nuevoNCM, string nuevosSufijos, string nuevaCantidadEstadistica, string nuevaUnidadDeclarada, bool masivo = false)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ActualizarArticuloExcel");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var articulo = ctx.ArticulosExcel.First(a => a.InternoNro == nroInterno && a.LineaNro == nroLinea);
                // Example: under a culture whose decimal separator is ",", "1.234,5" parses to
                // 1234.5. Text that does not parse throws FormatException before anything is
                // changed.
                if (string.IsNullOrWhiteSpace(nuevaCantidadEstadistica))
                    articulo.CantidadEstadistica = 0;
                else
                    articulo.CantidadEstadistica = decimal.Parse(nuevaCantidadEstadistica, NumberStyles.Number, CultureInfo.CurrentCulture);
                ModificarYValidarArticulo(descripcion, descMaria, estadoNCM, nuevoNCM, nuevosSufijos, nuevaUnidadDeclarada, articulo);
                if (masivo)
                {
                    // The other lines keep their own CantidadEstadistica, because only the edited
                    // line received the parsed value. ModificarYValidarArticulo may still
                    // recompute it from their own declared quantity.
                    var listaArticulosMismaClave = ctx.ArticulosExcel.Where(a => a.InternoNro == nroInterno && a.ArticuloNro == articulo.ArticuloNro && a.LineaNro != nroLinea).ToList();
                    foreach (var articuloMismaClave in listaArticulosMismaClave)
                    {
                        ModificarYValidarArticulo(descripcion, descMaria, estadoNCM, nuevoNCM, nuevosSufijos, nuevaUnidadDeclarada, articuloMismaClave);
                    }
                }
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Writes an edit into one tracked article and derives its state. Descriptions are cut to
        /// 200 characters. The NCM goes into NCMCatalogo or NCM according to estadoNCM. A valid
        /// code refreshes the statistical and specific units from the NCM tables. EstadoArticulo is
        /// then set by the first failing check: invalid NCM, suffixes, missing declared unit,
        /// statistical quantity, quantity mismatch; otherwise OK. Nothing is saved here.
        /// </summary>
        private static void ModificarYValidarArticulo(string descripcion, string descMaria, string estadoNCM, string nuevoNCM, string nuevosSufijos, string nuevaUnidadDeclarada, ArticuloExcel articulo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ModificarYValidarArticulo");

            nuevosSufijos = nuevosSufijos?.ToUpperInvariant();
            articulo.Descripcion = descripcion != null ? descripcion.Truncate(200) : null;
            articulo.DescripcionMaria = descMaria != null ? descMaria.Truncate(200) : null;
            // This uses the units stored before the edit. The statistical and specific units are
            // refreshed only further down.
            if (articulo.UnidadEstadistica == articulo.UnidadEspecifica)
            {
                articulo.CantidadEspecifica = articulo.CantidadEstadistica;
            }
            // ValidarNCM can append the row letter (C003) to a code given without it, so the
            // completed form is what gets stored. Example: "1234.56.78.901" may come back as
            // "1234.56.78.901A".
            var ncmValido = ValidarNCM(ref nuevoNCM);
            // The code is stored even when it is invalid. The catalog code is replaced only when
            // the article is in Catalogo state.
            if (estadoNCM == EstadoNCM.Catalogo)
            {
                articulo.NCMCatalogo = nuevoNCM;
            }
            else
            {
                articulo.NCM = nuevoNCM;
            }
            unidades unidadEstadistica = null;
         
            if (ncmValido)
            {
                // An article that was in error, or had no state, becomes file-sourced. Catalogo
                // and Archivo keep their state.
                if (estadoNCM == EstadoNCM.Error || String.IsNullOrEmpty(estadoNCM))
                {
                    articulo.EstadoNCM = EstadoNCM.Archivo;
                }
                // Throws when the NCM row's C012 has no unit. The caller's SaveChanges is then
                // never reached, so the edit is lost.
                unidadEstadistica = ObtenerUnidadEstadisticaDeNCM(nuevoNCM);
                articulo.UnidadEstadistica = unidadEstadistica.id;

                // UnidadDeclarada still holds its old value here, because the new one is assigned
                // below. When it equals the statistical unit, the declared quantity overrides the
                // parsed statistical quantity.
                if (articulo.UnidadEstadistica == articulo.UnidadDeclarada)
                {
                    articulo.CantidadEstadistica = articulo.CantidadDeclarada;
                }

                unidades unidadEspecifica = ObtenerUnidadEspecificaDeNCM(nuevoNCM);
                // An NCM whose C020 matches no unit leaves UnidadEspecifica as it was.
                if (unidadEspecifica != null)
                {
                    articulo.UnidadEspecifica = unidadEspecifica.id;
                }
            }
            // The suffixes and the declared unit are stored even when the code is invalid. The
            // caller's input is therefore kept while the state reports the error.
            articulo.Sufijos = nuevosSufijos;
            articulo.UnidadDeclarada = nuevaUnidadDeclarada;
            // An invalid code ends validation here, and the suffix and quantity checks are
            // skipped.
            if (!ncmValido)
            {
                articulo.EstadoArticulo = EstadoArticulo.ErrorNcm.Codigo;
                return;
            }
            // The code checked is nuevoNCM, the same value just written to NCM or NCMCatalogo.
            if (!ValidarSufijos(nuevosSufijos, nuevoNCM))
            {
                articulo.EstadoArticulo = EstadoArticulo.ErrorSufijos.Codigo;
            }
            else if (string.IsNullOrWhiteSpace(articulo.UnidadDeclarada))
            {
                // A blank declared unit only becomes the state when the suffixes passed.
                articulo.EstadoArticulo = EstadoArticulo.ErrorFaltaUnidadDeclarada.Codigo;
            }
            else if (articulo.CantidadEstadistica < 0 || (articulo.CantidadEstadistica == 0 && unidadEstadistica.id != "01"))
            {
                // Negative quantities always fail. Zero is accepted only when the statistical unit
                // id is "01". unidadEstadistica is non-null here because this point is reached
                // only with a valid code.
                articulo.EstadoArticulo = EstadoArticulo.ErrorFaltaCantEst.Codigo;
            }
            else if (articulo.UnidadDeclarada == articulo.UnidadEstadistica && articulo.CantidadEstadistica != articulo.CantidadDeclarada)
            {
                // With equal declared and statistical units the quantities must match. Example:
                // declared 10 and statistical 8 gives ErrorCantEstNoCoincide.
                articulo.EstadoArticulo = EstadoArticulo.ErrorCantEstNoCoincide.Codigo;
            }
            else
            {
                articulo.EstadoArticulo = EstadoArticulo.OK.Codigo;
            }
        }
        /// <summary>
        /// Same lookup as ObtenerUnidadEstadisticaDeNCM but on column C020. It returns null instead
        /// of throwing when no unit matches. A missing NCM row still throws from First.
        /// </summary>
        public static unidades ObtenerUnidadEspecificaDeNCM(string ncm)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ObtenerUnidadEspecificaDeNCM");

            using (var ctx = new ContextoDB(ConnectionString))
            using (var ctxncm = new ContextoDBNcm(ConnectionStringNCM))
            {
                string ncm1, ncm2, ncm3;
                ObtenerNCMDividido(ncm, out ncm1, out ncm2, out ncm3);
                var registroNCM = ctxncm.ncm.First(n => n.C001 == ncm1 && n.C002 == ncm2 && n.C003 == ncm3);
                return ctx.unidades.FirstOrDefault(u => u.id == registroNCM.C020);
            }
        }
        /// <summary>
        /// Insert-or-update keyed on the exact CodigoPaisExcel. An existing mapping gets the new
        /// customs code; otherwise a row is added. Both cases end in one SaveChanges.
        /// </summary>
        public static void AgregarMapeoPaisAduana(string s, string paisAduana)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("AgregarMapeoPaisAduana");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var mapeo = ctx.MapeoPaisAduana.FirstOrDefault(m => m.CodigoPaisExcel == s);
                if (mapeo != null)
                {
                    mapeo.CodigoPaisAduana = paisAduana;
                }
                else
                {
                    mapeo = new MapeoPaisAduana { CodigoPaisExcel = s, CodigoPaisAduana = paisAduana };
                    ctx.MapeoPaisAduana.Add(mapeo);
                }
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Insert-or-update keyed on the exact CodigoUnidadExcel, changing only CodigoUnidadSintia
        /// on an existing row.
        /// </summary>
        public static void AgregarMapeoUnidad(string s, string unidad)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("AgregarMapeoUnidad");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var mapeo = ctx.MapeoUnidadAduana.FirstOrDefault(m => m.CodigoUnidadExcel == s);
                if (mapeo != null)
                {
                    mapeo.CodigoUnidadSintia = unidad;
                }
                else
                {
                    mapeo = new MapeoUnidadAduana { CodigoUnidadExcel = s, CodigoUnidadSintia = unidad };
                    ctx.MapeoUnidadAduana.Add(mapeo);
                }
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Insert-or-update keyed on the exact CodigoEstadoExcel, changing only CodigoEstadoSintia
        /// on an existing row.
        /// </summary>
        public static void AgregarMapeoEstadoMerc(string s, string estado)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("AgregarMapeoEstadoMerc");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var mapeo = ctx.MapeoEstadoMercaderia.FirstOrDefault(m => m.CodigoEstadoExcel == s);
                if (mapeo != null)
                {
                    mapeo.CodigoEstadoSintia = estado;
                }
                else
                {
                    mapeo = new MapeoEstadoMercaderiaAduana { CodigoEstadoExcel = s, CodigoEstadoSintia = estado };
                    ctx.MapeoEstadoMercaderia.Add(mapeo);
                }
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Reconciles KgNeto, the declared quantity and the statistical quantity, and sets
        /// UnidadEstadistica from the NCM. The rules are chosen by the unit ids: the declared unit
        /// "01" couples the declared quantity with KgNeto, and the statistical unit "01" couples
        /// the statistical quantity with KgNeto. Example: declared unit "05", KgNeto 12.5, NCM unit
        /// "01" gives CantidadEstadistica 12.5.
        /// </summary>
        private static void ValidarUnidadesArticulo(ArticuloExcel articulo, string ncm, out unidades unidadEstadistica)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ValidarUnidadesArticulo");

            // A positive declared quantity wins over KgNeto; otherwise a positive KgNeto fills the
            // declared quantity. Example: declared 0 and KgNeto 7 gives declared 7.
            if (articulo.UnidadDeclarada == "01")
            {
                if (articulo.CantidadDeclarada > 0)
                    articulo.KgNeto = articulo.CantidadDeclarada;
                else if (articulo.KgNeto > 0)
                    articulo.CantidadDeclarada = articulo.KgNeto;
            }
            // ncm must be a valid, complete code; an unknown statistical unit throws from
            // ObtenerUnidadEstadisticaDeNCM.
            unidadEstadistica = ObtenerUnidadEstadisticaDeNCM(ncm);

            articulo.UnidadEstadistica = unidadEstadistica.id;
            // Priority order: declared quantity (only when the declared unit is also "01" and the
            // quantity is positive), then KgNeto, then the existing statistical quantity copied
            // into KgNeto.
            if (unidadEstadistica.id == "01")
            {
                if (articulo.UnidadDeclarada == "01" && articulo.CantidadDeclarada > 0)
                {
                    articulo.CantidadEstadistica = articulo.CantidadDeclarada;
                    articulo.KgNeto = articulo.CantidadDeclarada;
                }
                else if (articulo.KgNeto > 0)
                {
                    articulo.CantidadEstadistica = articulo.KgNeto;
                }
                else if (articulo.CantidadEstadistica > 0)
                {
                    articulo.KgNeto = articulo.CantidadEstadistica;
                }
            }
            else
            {
                // For other units the declared quantity is copied only when the declared unit
                // equals the statistical one.
                if (articulo.UnidadDeclarada == unidadEstadistica.id)
                {
                    articulo.CantidadEstadistica = articulo.CantidadDeclarada;
                }
            }
        }
        /// <summary>
        /// Builds the suffix string for a bulk-load row in one of two modes. When the row has no
        /// whole Sufijos and that column was not selected, pieces are generated in a fixed order
        /// for each family the NCM requires, and the corrected SufijosParcial is appended after
        /// them. Otherwise Sufijos is the base, and each field fills or adds its family through
        /// IngresarValorDeSufijo2LetrasEnSufijos before the result is corrected and sorted. Both
        /// results are uppercased.
        /// </summary>
        private static string ArmarSufijosParcial(ArticuloCargaMasiva articulo,bool sufijosCompletoSeleccionado)
        {
            if (string.IsNullOrWhiteSpace(articulo.Sufijos) && sufijosCompletoSeleccionado==false)
            {
                // The families required by the NCM. The list is empty for a blank or short code,
                // and the loop then adds nothing.
                var sufijosDistintos = BuscarSufijosDistintos(articulo.NCM);

                // The generated pieces come out in the order of this array.
                string[] sufijos = { "AA", "AB", "AI", "AE", "AF", "AG", "AH", "AJ", "AR", "AS", "ZA", "ZB", "ZC" };
                
                var valorSufijosActual = articulo.SufijosParcial ?? "";
                var nuevosSufijos = "";
              
                //necesito que los sufijos me vayan quedando en este orden.
                foreach (var sufijo in sufijos)
                {
                    // A family already present in SufijosParcial with a non-empty value is
                    // skipped. An empty "AB()" does not count, because ".+?" needs at least one
                    // character.
                    if (sufijosDistintos.Contains(sufijo) && !Regex.IsMatch(valorSufijosActual, sufijo + @"\(.+?\)"))
                    {
                        var valor = "";
                        switch (sufijo)
                        {
                            case "AA":
                                //los sufijos por ejemplo reciben el modelo sobre strings de 20 caracteres. por eso es el truncado ACA tambien
                                valor = articulo.Marca;
                                break;
                            case "AB":
                                // AB prefers SufijoABAI, then Modelo. When AI is also required,
                                // Modelo is taken even when it is null, which yields "AB()" and
                                // leaves ArticuloNro for AI. Otherwise the order is Modelo and
                                // then ArticuloNro. Example: required AB and AI, Modelo "M1",
                                // ArticuloNro "X9", no SufijoABAI gives AB(M1) and AI(X9).
                                if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                                    valor = articulo.SufijoABAI.Truncate(20);
                                else if (sufijosDistintos.Contains("AI"))
                                    valor = articulo.Modelo?.Truncate(20);
                                else if (!string.IsNullOrWhiteSpace(articulo.Modelo))
                                    valor = articulo.Modelo.Truncate(20);
                                else
                                    valor = articulo.ArticuloNro.Truncate(20);
                                break;
                            case "AI":
                                // AI prefers SufijoAI, then SufijoABAI. ArticuloNro is used when
                                // AB is also required or when it is not blank, and Modelo is the
                                // last resort. Each value is cut to 20 characters.
                                if (!string.IsNullOrWhiteSpace(articulo.SufijoAI))
                                    valor = articulo.SufijoAI.Truncate(20);
                                else if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                                    valor = articulo.SufijoABAI.Truncate(20);
                                else if (sufijosDistintos.Contains("AB"))
                                {

                                    valor = articulo.ArticuloNro.Truncate(20);
                                }
                                else if (!string.IsNullOrWhiteSpace(articulo.ArticuloNro))
                                    valor = articulo.ArticuloNro.Truncate(20);
                                else
                                    valor = articulo.Modelo.Truncate(20);
                                break;
                            case "AE":
                                valor = articulo.SufijoAE;
                                break;
                            case "AF":
                                valor = articulo.SufijoAF;
                                break;
                            case "AG":
                                valor = articulo.SufijoAG;
                                break;
                            case "AH":
                                valor = articulo.SufijoAH;
                                break;
                            case "AJ":
                                valor = articulo.Presentacion;
                                break;
                            case "AR":
                                valor = articulo.SufijoAR;
                                break;
                            case "AS":
                                valor = articulo.SufijoAS;
                                break;
                            case "ZA":
                                // Numeric Z values are padded to six digits on the left. Example:
                                // 42 becomes "000042".
                                if (articulo.SufijoZA.HasValue)
                                    valor = articulo.SufijoZA.ToString().PadLeft(6, '0');
                                break;
                            case "ZB":
                                if (articulo.SufijoZB.HasValue)
                                    valor = articulo.SufijoZB.ToString().PadLeft(6, '0');
                                break;
                            case "ZC":
                                if (articulo.SufijoZC.HasValue)
                                    valor = articulo.SufijoZC.ToString().PadLeft(6, '0');
                                break;
                            case "ZD":
                                if (articulo.SufijoZD.HasValue)
                                    valor = articulo.SufijoZD.ToString().PadLeft(6, '0');
                                break;
                            case "ZE":
                                if (articulo.SufijoZE.HasValue)
                                    valor = articulo.SufijoZE.ToString().PadLeft(6, '0');
                                break;
                            case "ZF":
                                if (articulo.SufijoZF.HasValue)
                                    valor = articulo.SufijoZF.ToString().PadLeft(6, '0');
                                break;
                            case "ZG":
                                if (articulo.SufijoZG.HasValue)
                                    valor = articulo.SufijoZG.ToString().PadLeft(6, '0');
                                break;
                        }
                        // Each piece has the form "XX(value)-". Delimiter characters inside the
                        // value become spaces, and a null value gives "XX()-". Example: Marca
                        // "A-B" yields "AA(A B)-".
                        nuevosSufijos += sufijo + "(" + ReemplazarCaracteresInvalidosSufijos(valor) + ")-";
                    }
                }
                
                // The generated pieces come first and the corrected SufijosParcial follows. This
                // branch does not sort. Example: "AA(M1)-" plus "ae(x)" gives "AA(M1)-AE(X)-".
                return (nuevosSufijos + CorregirSufijos(valorSufijosActual)).ToUpperInvariant();
            }
            else
            {
                // Second mode: the row's whole Sufijos string is the base. Each call below
                // replaces an existing "XX(...)" value, or appends the family only when the NCM
                // requires it.
                var sufijosDistintos = BuscarSufijosDistintos(articulo.NCM);
                var valorSufijosActual = articulo.Sufijos;
                // Marca updates AA whenever the base already holds an AA piece, even if the NCM
                // does not require AA.
                if (!string.IsNullOrWhiteSpace(articulo.Marca))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AA", articulo.Marca, valorSufijosActual, sufijosDistintos);
                // AB: SufijoABAI, else Modelo, else ArticuloNro, the last only when AI is not
                // required, so that ArticuloNro stays with AI.
                if (sufijosDistintos.Contains("AB"))
                {
                    if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.SufijoABAI.Truncate(20), valorSufijosActual, sufijosDistintos);
                    else if (!string.IsNullOrWhiteSpace(articulo.Modelo))
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.Modelo.Truncate(20), valorSufijosActual, sufijosDistintos);
                    else if (!sufijosDistintos.Contains("AI"))
                    {

                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.ArticuloNro.Truncate(20), valorSufijosActual,
                            sufijosDistintos);
                    }
                }
                // AI: SufijoAI, else SufijoABAI, else ArticuloNro. Each value is cut to 20
                // characters.
                if (sufijosDistintos.Contains("AI"))
                {
                    if (!string.IsNullOrWhiteSpace(articulo.SufijoAI))
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.SufijoAI.Truncate(20), valorSufijosActual, sufijosDistintos);
                    else if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                    {
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.SufijoABAI.Truncate(20), valorSufijosActual, sufijosDistintos);
                    }
                    else
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.ArticuloNro.Truncate(20), valorSufijosActual, sufijosDistintos);

                }
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAE))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AE", articulo.SufijoAE, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAF))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AF", articulo.SufijoAF, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAG))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AG", articulo.SufijoAG, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAH))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AH", articulo.SufijoAH, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.Presentacion))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AJ", articulo.Presentacion, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAR))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AR", articulo.SufijoAR, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAS))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AS", articulo.SufijoAS, valorSufijosActual, sufijosDistintos);
                // Only ZA to ZC are written in this mode, each padded to six digits.
                if (articulo.SufijoZA.HasValue)
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("ZA", articulo.SufijoZA.ToString().PadLeft(6, '0'), valorSufijosActual, sufijosDistintos);
                if (articulo.SufijoZB.HasValue)
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("ZB", articulo.SufijoZB.ToString().PadLeft(6,'0'), valorSufijosActual, sufijosDistintos);
                if (articulo.SufijoZC.HasValue)
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("ZC", articulo.SufijoZC.ToString().PadLeft(6, '0'), valorSufijosActual, sufijosDistintos);
                // CorregirSufijos pads Z values and adds the trailing "-", then OrdenarSufijos
                // sorts by family, giving one canonical form.
                return OrdenarSufijos(CorregirSufijos(valorSufijosActual)).ToUpperInvariant();
            }
        }
        /// <summary>
        /// The same two modes for a stored article. Differences from the bulk-load version: the NCM
        /// is NCMCatalogo when EstadoNCM is Catalogo; the mode test uses the article's own
        /// SufijosCompletoSeleccionado flag; generation also covers AC and ZD to ZG; and Z values
        /// are formatted with the "000000" pattern.
        /// </summary>
        private static string ArmarSufijosParcial(ArticuloExcel articulo)
        {
            // The families looked up below are those of whichever code the article actually uses.
            var ncm = articulo.EstadoNCM == EstadoNCM.Catalogo ? articulo.NCMCatalogo : articulo.NCM;
            if (string.IsNullOrWhiteSpace(articulo.Sufijos) && articulo.SufijosCompletoSeleccionado==false)
            {
                var sufijosDistintos = BuscarSufijosDistintos(ncm);


                // The order of this array fixes the order of the generated pieces.
                string[] sufijos = { "AA", "AB", "AC", "AI", "AE", "AF", "AG", "AH", "AJ", "AR", "AS", "ZA", "ZB", "ZC", "ZD", "ZE", "ZF", "ZG" };
                var valorSufijosActual = articulo.SufijosParcial ?? "";
                var nuevosSufijos = "";

                
                //necesito que los sufijos me vayan quedando en este orden.
                foreach (var sufijo in sufijos)
                {
                    // The same skip rule as the bulk version: only a family already holding a
                    // non-empty value in SufijosParcial is left alone.
                    if (sufijosDistintos.Contains(sufijo) && !Regex.IsMatch(valorSufijosActual, sufijo + @"\(.+?\)"))
                    {
                        var valor = "";
                        switch (sufijo)
                        {
                            case "AA":
                                //los sufijos por ejemplo reciben el modelo sobre strings de 20 caracteres. por eso es el truncado ACA tambien
                                valor = articulo.Marca;
                                break;
                            case "AB":
                                if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                                    valor = articulo.SufijoABAI.Truncate(20);
                                else if (sufijosDistintos.Contains("AI"))
                                    valor = articulo.Modelo?.Truncate(20);
                                else if (!string.IsNullOrWhiteSpace(articulo.Modelo))
                                    valor = articulo.Modelo.Truncate(20);
                                else
                                    valor = articulo.ArticuloNro.Truncate(20);
                                break;
                            case "AC":
                                if (!string.IsNullOrWhiteSpace(articulo.SufijoAC))
                                    valor = articulo.SufijoAC.Truncate(20);
                                break;
                            case "AI":
                                if (!string.IsNullOrWhiteSpace(articulo.SufijoAI))
                                    valor = articulo.SufijoAI.Truncate(20);
                                else if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                                    valor = articulo.SufijoABAI.Truncate(20);
                                else if (sufijosDistintos.Contains("AB"))
                                {

                                    valor = articulo.ArticuloNro.Truncate(20);
                                }
                                else if (!string.IsNullOrWhiteSpace(articulo.ArticuloNro))
                                    valor = articulo.ArticuloNro.Truncate(20);
                                else
                                    valor = articulo.Modelo.Truncate(20);
                                break;
                            case "AE":
                                valor = articulo.SufijoAE;
                                break;
                            case "AF":
                                valor = articulo.SufijoAF;
                                break;
                            case "AG":
                                valor = articulo.SufijoAG;
                                break;
                            case "AH":
                                valor = articulo.SufijoAH;
                                break;
                            case "AJ":
                                valor = articulo.Presentacion;
                                break;
                            case "AR":
                                valor = articulo.SufijoAR;
                                break;
                            case "AS":
                                valor = articulo.SufijoAS;
                                break;
                            case "ZA":
                                if (articulo.SufijoZA.HasValue)
                                    valor = articulo.SufijoZA.Value.ToString("000000").Truncate(6);
                                break;
                            case "ZB":
                                if (articulo.SufijoZB.HasValue)
                                    valor = articulo.SufijoZB.Value.ToString("000000").Truncate(6);
                                break;
                            case "ZC":
                                if (articulo.SufijoZC.HasValue)
                                    valor = articulo.SufijoZC.Value.ToString("000000").Truncate(6);
                                break;
                            case "ZD":
                                if (articulo.SufijoZD.HasValue)
                                    valor = articulo.SufijoZD.Value.ToString("000000").Truncate(6);
                                break;
                            case "ZE":
                                if (articulo.SufijoZE.HasValue)
                                    valor = articulo.SufijoZE.Value.ToString("000000").Truncate(6);
                                break;
                            case "ZF":
                                if (articulo.SufijoZF.HasValue)
                                    valor = articulo.SufijoZF.Value.ToString("000000").Truncate(6);
                                break;
                            case "ZG":
                                if (articulo.SufijoZG.HasValue)
                                    valor = articulo.SufijoZG.Value.ToString("000000").Truncate(6);
                                break;
                        }
                        nuevosSufijos += sufijo + "(" + ReemplazarCaracteresInvalidosSufijos(valor) + ")-";
                    }
                }

                return (nuevosSufijos + CorregirSufijos(valorSufijosActual)).ToUpperInvariant();
            }
            else
            {
                // Second mode for stored articles. No Z family is written here, so Z values come
                // only from the base string.
                var sufijosDistintos = BuscarSufijosDistintos(ncm);
                var valorSufijosActual = articulo.Sufijos;
                if (!string.IsNullOrWhiteSpace(articulo.Marca))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AA", articulo.Marca, valorSufijosActual, sufijosDistintos);
                if (sufijosDistintos.Contains("AB"))
                {
                    if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.SufijoABAI.Truncate(20), valorSufijosActual, sufijosDistintos);
                    else if (!string.IsNullOrWhiteSpace(articulo.Modelo))
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.Modelo.Truncate(20), valorSufijosActual, sufijosDistintos);
                    else if (!sufijosDistintos.Contains("AI"))
                    {

                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.ArticuloNro.Truncate(20), valorSufijosActual, sufijosDistintos);
                    }
                }
                if (sufijosDistintos.Contains("AI"))
                {
                    if (!string.IsNullOrWhiteSpace(articulo.SufijoAI))
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.SufijoAI.Truncate(20), valorSufijosActual, sufijosDistintos);
                    else if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                    {
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.SufijoABAI.Truncate(20), valorSufijosActual, sufijosDistintos);
                    }
                    else
                        valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.ArticuloNro.Truncate(20), valorSufijosActual, sufijosDistintos);
                }
                // SufijoAC is applied only in this overload. Bulk-load rows have no AC handling.
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAC))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AC", articulo.SufijoAC, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAE))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AE", articulo.SufijoAE, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAF))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AF", articulo.SufijoAF, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAG))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AG", articulo.SufijoAG, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAH))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AH", articulo.SufijoAH, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.Presentacion))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AJ", articulo.Presentacion, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAR))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AR", articulo.SufijoAR, valorSufijosActual, sufijosDistintos);
                if (!string.IsNullOrWhiteSpace(articulo.SufijoAS))
                    valorSufijosActual = IngresarValorDeSufijo2LetrasEnSufijos("AS", articulo.SufijoAS, valorSufijosActual, sufijosDistintos);
                // Corrected, sorted and uppercased, like the bulk version.
                return OrdenarSufijos(CorregirSufijos(valorSufijosActual)).ToUpperInvariant();
            }
        }
        /// <summary>
        /// Validates every article of a carátula in memory. For each article it trims and cuts the
        /// text fields, sets CatalogoNro, normalizes and completes the NCM, and optionally finds
        /// the catalog article (IdCatalogo, IDARTICULO) to fill blanks. It then chooses EstadoNCM,
        /// builds Sufijos, reconciles quantities and sets EstadoArticulo. Nothing is saved to the
        /// database here; only the passed objects change.
        /// </summary>
        public static void ValidarCaratula(bool cruzarConCatalogo, string nroCatalogo, CaratulaExcel caratula, IProgressDialog dialogo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ValidarCaratula");
            using (var ctx = new ContextoDB(ConnectionString))
            using (var ctxc = new ContextoDBCatalogos(ConnectionStringCatalogos))
            {
                int progreso = 0;
                // The progress bar advances once per article, including articles that stop early
                // with an NCM error.
                int total = caratula.Articulos.Count();
                dialogo.SetIndeterminado(false);
                dialogo.SetMaximo(total);
                dialogo.ActualizarProgressBar(0);

                dialogo.SetTexto("Creando interno...");

                foreach (var articulo in caratula.Articulos)
                {
                    // Trimmed and cut to 20 characters, the size the suffix values use. Null
                    // fields stay null.
                    articulo.Marca = articulo.Marca?.Trim().Truncate(20);
                    articulo.Modelo = articulo.Modelo?.Trim().Truncate(20);
                    articulo.Presentacion = articulo.Presentacion?.Trim().Truncate(20);
                    articulo.SufijoABAI = articulo.SufijoABAI?.Trim().Truncate(20);
                    articulo.SufijoAC = articulo.SufijoAC?.Trim().Truncate(20);
                    articulo.SufijoAE = articulo.SufijoAE?.Trim().Truncate(20);
                    articulo.SufijoAF = articulo.SufijoAF?.Trim().Truncate(20);
                    articulo.SufijoAG = articulo.SufijoAG?.Trim().Truncate(20);
                    articulo.SufijoAH = articulo.SufijoAH?.Trim().Truncate(20);
                    articulo.SufijoAI = articulo.SufijoAI?.Trim().Truncate(20);
                    articulo.SufijoAS = articulo.SufijoAS?.Trim().Truncate(20);

                    articulo.CatalogoNro = nroCatalogo;
                    if (articulo.NCM != null)
                    {
                        // Codes written with commas are accepted by turning each comma into a dot.
                        articulo.NCM = articulo.NCM.Replace(",", ".");

                        // An 11 or 12 character code gets dots at 4, 7 and 10, each index counting
                        // the dots already inserted. Example: "12345678901A" becomes
                        // "1234.5678901A", then "1234.56.78901A", then "1234.56.78.901A".
                        if (articulo.NCM.Length == 11 || articulo.NCM.Length == 12)
                        {
                            var sinPuntos = articulo.NCM.Insert(4, ".");
                            sinPuntos = sinPuntos.Insert(7, ".");
                            sinPuntos = sinPuntos.Insert(10, ".");
                            articulo.NCM = sinPuntos;
                        }
                    }
                    var ncm = articulo.NCM;
                    // ValidarNCM may append the row letter, and the completed code is written back
                    // to the article.
                    var ncmValido = ValidarNCM(ref ncm);
                    articulo.NCM = ncm;
                    // The catalog is only searched when crossing is requested, by exact catalog
                    // number and ArticuloNro.
                    var articuloCatalogo = cruzarConCatalogo ? ctxc.catarticulos.FirstOrDefault(c => c.IdCatalogo == nroCatalogo && c.IDARTICULO == articulo.ArticuloNro) : null;
                    if (cruzarConCatalogo && articuloCatalogo == null)
                    {
                        // A missing catalog article still records whether the file code is valid.
                        articulo.EstadoNCM = ncmValido ? EstadoNCM.Archivo : EstadoNCM.Error;
                        articulo.EstadoArticulo = EstadoArticulo.ErrorNoEstaEnCatalogo.Codigo;
                    }
                    else
                    {
                        var ncmCatalogoValido = false;
                        if (articuloCatalogo != null)
                        {
                            // The catalog code is uppercased and validated (and possibly
                            // completed), then stored in NCMCatalogo whether or not it is valid.
                            var ncmCatalogo = articuloCatalogo.ncm?.ToUpperInvariant();
                            ncmCatalogoValido = ValidarNCM(ref ncmCatalogo);
                            articulo.NCMCatalogo = ncmCatalogo;
                            // Catalog data only fills what the file left blank. The exception is
                            // Filler, which is replaced whenever IncluirFillerDelCatalogo is true
                            // and the catalog has one.
                            if (string.IsNullOrWhiteSpace(articulo.Descripcion))
                            {
                                articulo.Descripcion = articuloCatalogo.descripcion;
                            }
                            if (string.IsNullOrWhiteSpace(articulo.DescripcionMaria))
                            {
                                articulo.DescripcionMaria = articuloCatalogo.Descripcion_Maria;
                            }
                            if ((caratula.IncluirFillerDelCatalogo == true) && !string.IsNullOrWhiteSpace(articuloCatalogo.ITFILLER))
                            {
                                articulo.Filler = articuloCatalogo.ITFILLER;
                            }
                            if (string.IsNullOrWhiteSpace(articulo.PaisOrigen))
                                articulo.PaisOrigen = articuloCatalogo.IdPais;
                            if (string.IsNullOrWhiteSpace(articulo.PaisProcedencia))
                                articulo.PaisProcedencia = articuloCatalogo.idpaisproc;
                        }
                        // A valid file code always wins. The catalog code is used only when the
                        // file code is blank and the catalog code is valid. Example: blank file
                        // code with a valid catalog code gives Catalogo; invalid file code "9999"
                        // with a valid catalog code gives Error.
                        if (ncmValido && ncmCatalogoValido)
                        {
                            articulo.EstadoNCM = EstadoNCM.Archivo;
                        }
                        else if (ncmValido)
                        {
                            articulo.EstadoNCM = EstadoNCM.Archivo;
                        }
                        else if (!string.IsNullOrWhiteSpace(articulo.NCM))
                        {
                            articulo.EstadoNCM = EstadoNCM.Error;
                        }
                        else if (ncmCatalogoValido)
                        {
                            articulo.EstadoNCM = EstadoNCM.Catalogo;
                        }
                        else
                        {
                            articulo.EstadoNCM = EstadoNCM.Error;
                        }
                    }
                    if (cruzarConCatalogo && articuloCatalogo != null)
                    {
                        // The families required by the code in use. The array stays empty when
                        // EstadoNCM is Error.
                        var nuevosSufijosAB = new string[0];

                        if (articulo.EstadoNCM == EstadoNCM.Archivo)
                        {
                            nuevosSufijosAB = BuscarSufijosDistintos(articulo.NCM);
                        }
                        else if (articulo.EstadoNCM == EstadoNCM.Catalogo)
                        {
                            nuevosSufijosAB = BuscarSufijosDistintos(articulo.NCMCatalogo);
                        }
                        // The declared unit comes from the catalog only when the file had none. A
                        // non-blank codigoean always replaces DJCP.
                        if (!string.IsNullOrWhiteSpace(articuloCatalogo.IdUnidad) && string.IsNullOrWhiteSpace(articulo.UnidadDeclarada))
                        {
                            articulo.UnidadDeclarada = articuloCatalogo.IdUnidad;
                        }
                        if (!string.IsNullOrWhiteSpace(articuloCatalogo.codigoean))
                        {
                            articulo.DJCP = articuloCatalogo.codigoean;
                        }
                        string valorSufijos;
                        // With MantenerSufijosExcel, the file's suffixes are used, or generated
                        // ones when the file had none. Without it, the catalog article's suffixes
                        // are used after correction.
                        if ((caratula.MantenerSufijosExcel == true))
                        {
                            if (!string.IsNullOrWhiteSpace(articulo.Sufijos))
                            {
                                valorSufijos = articulo.Sufijos; //Carga sufijos del archivo
                            }
                            else
                            {
                                valorSufijos = ArmarSufijosParcial(articulo); //Apila sufijos
                            }

                        }
                        else
                        {
                            valorSufijos = CorregirSufijos(articuloCatalogo.Sufijos);
                        }
                        // Individual columns then override values in the chosen base, adding a
                        // family only when it is required.
                        if (!string.IsNullOrWhiteSpace(articulo.Marca))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AA", articulo.Marca, valorSufijos, nuevosSufijosAB);
                        // AB prefers SufijoABAI, then Modelo. ArticuloNro only fills an empty
                        // "AB()" and only when AI is not required.
                        if (nuevosSufijosAB.Contains("AB"))
                        {
                            if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                                valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.SufijoABAI.Truncate(20), valorSufijos, nuevosSufijosAB);
                            else if (!string.IsNullOrWhiteSpace(articulo.Modelo))
                                valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.Modelo.Truncate(20), valorSufijos, nuevosSufijosAB);
                            else if (!nuevosSufijosAB.Contains("AI") && valorSufijos.Contains("AB()"))
                                valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AB", articulo.ArticuloNro.Truncate(20), valorSufijos, nuevosSufijosAB);
                        }
                        // AI prefers SufijoAI, then SufijoABAI. ArticuloNro only fills an empty
                        // "AI()" already present.
                        if (nuevosSufijosAB.Contains("AI"))
                        {
                            if (!string.IsNullOrWhiteSpace(articulo.SufijoAI))
                                valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.SufijoAI.Truncate(20), valorSufijos, nuevosSufijosAB);
                            else if (!string.IsNullOrWhiteSpace(articulo.SufijoABAI))
                                valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.SufijoABAI.Truncate(20), valorSufijos, nuevosSufijosAB);
                            else if (valorSufijos.Contains("AI()"))
                                valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AI", articulo.ArticuloNro.Truncate(20), valorSufijos, nuevosSufijosAB);
                        }
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAC))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AC", articulo.SufijoAC, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAE))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AE", articulo.SufijoAE, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAF))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AF", articulo.SufijoAF, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAG))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AG", articulo.SufijoAG, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAH))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AH", articulo.SufijoAH, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAR))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AR", articulo.SufijoAR, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.SufijoAS))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AS", articulo.SufijoAS, valorSufijos, nuevosSufijosAB);
                        if (!string.IsNullOrWhiteSpace(articulo.Presentacion))
                            valorSufijos = IngresarValorDeSufijo2LetrasEnSufijos("AJ", articulo.Presentacion, valorSufijos, nuevosSufijosAB);

                        // Only sorted and uppercased here, with no further correction.
                        articulo.Sufijos = OrdenarSufijos(valorSufijos);

                    }
                    else if (articulo.EstadoNCM != EstadoNCM.Error && String.IsNullOrWhiteSpace(articulo.Sufijos))
                        //Aplica si la carátula viene sin haber cruzado catalogo y sin sufijos excel, apilar sufijos
                    {
                        articulo.Sufijos = ArmarSufijosParcial(articulo);
                    }
                    string ncmValidoBuscarUnidad;
                    // Chooses the code for unit reconciliation and suffix validation from
                    // EstadoNCM. An error state only updates AC, sets ErrorNcm and moves on to the
                    // next article.
                    if (articulo.EstadoNCM == EstadoNCM.Archivo)
                    {
                        ncmValidoBuscarUnidad = articulo.NCM;
                    }
                    else if (articulo.EstadoNCM == EstadoNCM.Catalogo)
                    {
                        ncmValidoBuscarUnidad = articulo.NCMCatalogo;
                    }
                    else
                    {
                        // BuscarSufijos still queries an invalid code of 8 or more characters by
                        // its prefix keys, so AC can be found and written.
                        var nuevosSufijosAC = BuscarSufijosDistintos(articulo.NCM);
                        if (nuevosSufijosAC.Contains("AC"))
                        {
                            if (!string.IsNullOrWhiteSpace(articulo.SufijoAC))
                                articulo.Sufijos = IngresarValorDeSufijo2LetrasEnSufijos("AC", articulo.SufijoAC, articulo.Sufijos, nuevosSufijosAC);
                        }
                        articulo.EstadoArticulo = EstadoArticulo.ErrorNcm.Codigo;
                        progreso++;
                        dialogo.ActualizarProgressBar(progreso);
                        continue;
                    }
                    unidades unidadEstadistica;
                    // Throws when the code's statistical unit does not exist, which stops
                    // validation of the remaining articles.
                    ValidarUnidadesArticulo(articulo, ncmValidoBuscarUnidad, out unidadEstadistica);
                    // The first failing check decides the state. There is no
                    // declared-versus-statistical mismatch check here, unlike in
                    // ModificarYValidarArticulo.
                    if (!ValidarSufijos(articulo.Sufijos, ncmValidoBuscarUnidad))
                    {
                        articulo.EstadoArticulo = EstadoArticulo.ErrorSufijos.Codigo;
                    }
                    else if (string.IsNullOrWhiteSpace(articulo.UnidadDeclarada))
                    {
                        articulo.EstadoArticulo = EstadoArticulo.ErrorFaltaUnidadDeclarada.Codigo;
                    }
                    else if (articulo.CantidadEstadistica < 0 || (unidadEstadistica.id != "01" && articulo.CantidadEstadistica == 0))
                    {
                        // Zero is accepted only for statistical unit "01"; negatives never.
                        articulo.EstadoArticulo = EstadoArticulo.ErrorFaltaCantEst.Codigo;
                    }
                    else
                    {
                        articulo.EstadoArticulo = EstadoArticulo.OK.Codigo;
                    }

                    progreso++;
                    dialogo.ActualizarProgressBar(progreso);
                }
            }
        }
        /// <summary>
        /// Validates bulk-load rows in memory before ActualizarCatalogoCargaMasiva stores them. NCM
        /// normalization and validation happen only when validarNcm is true. With a valid code and
        /// any piecewise suffix column selected, Sufijos is regenerated and then checked; with only
        /// the whole Sufijos column selected, it is checked as given. An NCM error gives ErrorNcm,
        /// and every other row is OK, including all rows when validarNcm is false.
        /// </summary>
        public static void ValidarArticulosCargaMasiva(bool validarNcm, IEnumerable<ArticuloCargaMasiva> articulos, IEnumerable<CamposSeleccionCargaMasiva> camposSeleccionados, IProgressDialog dialogo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ValidarArticulosCargaMasiva");

            int i = 0;
            int total = articulos.Count();
            dialogo.SetIndeterminado(false);
            dialogo.SetMaximo(total);
            dialogo.ActualizarProgressBar(0);
            dialogo.SetTexto("Validando articulos...");
            // Both flags can be true at once. ArmarSufijosParcial then uses the given Sufijos as
            // its base instead of generating from scratch.
            bool sufijosParcialSeleccionado = camposSeleccionados.Intersect(camposSufijosCargaMasiva).Any();
            bool sufijosCompletoSeleccionado = camposSeleccionados.Contains(CamposSeleccionCargaMasiva.Sufijos);
            foreach (var articulo in articulos)
            {
                articulo.Marca = articulo.Marca?.Trim().Truncate(20);
                articulo.Modelo = articulo.Modelo?.Trim().Truncate(20);
                articulo.Presentacion = articulo.Presentacion?.Trim().Truncate(20);
                articulo.SufijoABAI = articulo.SufijoABAI?.Trim().Truncate(20);
                articulo.SufijoAE = articulo.SufijoAE?.Trim().Truncate(20);
                articulo.SufijoAF = articulo.SufijoAF?.Trim().Truncate(20);
                articulo.SufijoAG = articulo.SufijoAG?.Trim().Truncate(20);
                articulo.SufijoAH = articulo.SufijoAH?.Trim().Truncate(20);
                articulo.SufijoAI = articulo.SufijoAI?.Trim().Truncate(20);
                articulo.SufijoAS = articulo.SufijoAS?.Trim().Truncate(20);

                // Normalization happens only when validation is requested. Otherwise the code is
                // kept exactly as typed.
                if (validarNcm && articulo.NCM != null)
                {
                    articulo.NCM = articulo.NCM.Replace(",", ".");

                    if (articulo.NCM.Length == 11 || articulo.NCM.Length == 12)
                    {
                        var sinPuntos = articulo.NCM.Insert(4, ".");
                        sinPuntos = sinPuntos.Insert(7, ".");
                        sinPuntos = sinPuntos.Insert(10, ".");
                        articulo.NCM = sinPuntos;
                    }
                }

                // Without validation, EstadoNCM is SinValidar, so every row falls through to OK
                // below.
                var ncmValido = false;
                if (validarNcm)
                {
                    var ncm = articulo.NCM;
                    ncmValido = ValidarNCM(ref ncm);
                    articulo.NCM = ncm;
                    articulo.EstadoNCM = ncmValido ? EstadoNCM.Archivo : EstadoNCM.Error;
                }
                else
                {
                    articulo.EstadoNCM = EstadoNCM.SinValidar;
                }
                // The non-short-circuit & evaluates both operands, and for these bool values the
                // result equals &&.
                if (articulo.EstadoNCM == EstadoNCM.Archivo & sufijosParcialSeleccionado)
                {
                    articulo.Sufijos = ArmarSufijosParcial(articulo, sufijosCompletoSeleccionado);
                    if (ValidarSufijos(articulo.Sufijos, articulo.NCM))
                        articulo.EstadoArticulo = EstadoArticulo.OK.Codigo;
                    else
                        articulo.EstadoArticulo = EstadoArticulo.ErrorSufijos.Codigo;
                }
                else if (articulo.EstadoNCM == EstadoNCM.Archivo & sufijosCompletoSeleccionado)//se seleccionan sufijos completo y posibles parciales de cols extra de ncm
                {
                    // Only the whole Sufijos column was chosen, so the row's string is validated
                    // as given.
                    if (ValidarSufijos(articulo.Sufijos, articulo.NCM))
                        articulo.EstadoArticulo = EstadoArticulo.OK.Codigo;
                    else
                        articulo.EstadoArticulo = EstadoArticulo.ErrorSufijos.Codigo;
                }
                else if (articulo.EstadoNCM == EstadoNCM.Error)
                {
                    // A row with an invalid code gets no suffix processing at all.
                    articulo.EstadoArticulo = EstadoArticulo.ErrorNcm.Codigo;
                }
                else
                {
                    articulo.EstadoArticulo = EstadoArticulo.OK.Codigo;
                }
                i++;
                dialogo.ActualizarProgressBar(i);
            }
        }
        private IEnumerable<ObjectStateEntry> GetStateEntries()
        {
            return new List<ObjectStateEntry>();
        }
        /// <summary>
        /// Writes bulk rows into catarticulos for one catalog inside one ReadCommitted transaction.
        /// Each ArticuloNro is looked up once and repeats reuse the same entity. New articles
        /// receive every field; existing ones only selected, non-blank fields plus a new date and
        /// user. Intervention and additional-info links for new articles are added after the
        /// articles are saved, in a second SaveChanges under the same transaction. Any failure
        /// throws with a detailed message, and the transaction is disposed uncommitted.
        /// </summary>
        public static void ActualizarCatalogoCargaMasiva(string nroCatalogo, bool ncmFueValidado, IEnumerable<ArticuloCargaMasiva> articulos, IEnumerable<CamposSeleccionCargaMasiva> camposSeleccionados, IProgressDialog dialogo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ActualizarCatalogoCargaMasiva");

            dialogo.SetTexto("Actualizando articulos de catalogo...");
            using (var ctx = new ContextoDBCatalogos(ConnectionStringCatalogos))
            using (var transaccion = ctx.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                int progreso = 0;
                int total = articulos.Count();
                dialogo.SetIndeterminado(false);
                dialogo.SetMaximo(total);
                dialogo.ActualizarProgressBar(0);

                // A HashSet gives constant-time Contains for the many per-field tests in
                // ActualizarArticulo.
                var hashsetCamposSeleccionados = new HashSet<CamposSeleccionCargaMasiva>(camposSeleccionados);
                // Case-insensitive keys: "ab1" and "AB1" in the same load map to one catalog
                // article, and the first occurrence decides between creating and updating.
                var catarticulosCreados = new Dictionary<string, catarticulos>(StringComparer.OrdinalIgnoreCase);
                // The supplied equality comparers decide which link rows count as duplicates, so a
                // repeated link is queued once.
                var intervencionesCatarticulosNuevas = new HashSet<IntervencionesCatarticulos>(new IntervencionesCatarticulosEqualityComparer());
                // Both reference tables are loaded once and joined in memory for every row.
                var intervenciones = ctx.Intervenciones.ToList();
                var informacionAdicionalCatarticulosNuevas = new HashSet<InformacionAdicionalCatarticulos>(new InformacionAdicionalCatarticulosEqualityComparer());
                var informacionAdicional = ctx.InformacionAdicional.ToList();
                foreach (var articulo in articulos)
                {
                    catarticulos articuloCatalogo;
                    // A repeat of an article handled earlier in this run only goes through
                    // ActualizarArticulo. Its date and user are not set again.
                    if (catarticulosCreados.TryGetValue(articulo.ArticuloNro, out articuloCatalogo))
                    {
                        ActualizarArticulo(hashsetCamposSeleccionados, intervenciones, intervencionesCatarticulosNuevas, articulo, articuloCatalogo, informacionAdicionalCatarticulosNuevas, informacionAdicional);
                    }
                    else
                    {
                        // Both child collections are loaded eagerly so that ActualizarArticulo can
                        // compare the new links with those already stored.
                        articuloCatalogo = ctx.catarticulos.Include(c => c.IntervencionesCatarticulos).Include(c => c.InformacionAdicionalCatarticulos).FirstOrDefault(c => c.IdCatalogo == nroCatalogo && c.IDARTICULO == articulo.ArticuloNro);
                        if (articuloCatalogo == null)
                        {
                            // A new article copies every field, blanks included, whatever columns
                            // were selected. Decimal values become double?.
                            articuloCatalogo = new catarticulos
                            {
                                IdCatalogo = nroCatalogo,
                                IDARTICULO = articulo.ArticuloNro,
                                descripcion = articulo.Descripcion,
                                Descripcion_Maria = articulo.DescripcionMaria,
                                otros = articulo.Otros,
                                ncm = articulo.NCM,
                                Sufijos = articulo.Sufijos?.ToUpperInvariant(),
                                IdUnidad = articulo.UnidadDeclarada,
                                IdPais = articulo.PaisOrigen,
                                EstadoMerc = articulo.EstadoMercaderia,
                                ArtKgUnitario = (double?)articulo.KgNetoUnitario,
                                codigoean = articulo.DJCP,
                                ITFILLER = articulo.ITFiller,
                                Preciounitario = (double?)articulo.Unitario,
                                observacion1 = articulo.Observaciones1,
                                observacion2 = articulo.Observaciones2,
                                observacion3 = articulo.Observaciones3,
                                observacion4 = articulo.Observaciones4,
                                observacion5 = articulo.Observaciones5,
                                observacion6 = articulo.Observaciones6,
                                observacion7 = articulo.Observaciones7,
                                observacion8 = articulo.Observaciones8,
                                observacion9 = articulo.Observaciones9,
                                usuario = WindowsIdentity.GetCurrent().Name,
                                fecha = DateTime.Now
                            };
                            //intervenciones
                            foreach (var intervencionId in articulo.Intervenciones.Join(intervenciones, i => i, i2 => i2.Nombre, (_, i2) => i2.GeneradorId))
                            {
                                // Intervention names are joined with Intervenciones by Nombre;
                                // names with no match are dropped, and each match becomes a link
                                // by GeneradorId.
                                intervencionesCatarticulosNuevas.Add(new IntervencionesCatarticulos
                                {
                                    IdCatalogo = articuloCatalogo.IdCatalogo,
                                    IdArticulo = articuloCatalogo.IDARTICULO,
                                    IdIntervencion = intervencionId
                                });
                            }
                            //informacion adicional
                            var informacionAdicionalParaAgregar = articulo.InformacionAdicional.Join(informacionAdicional, kvp => kvp.Key, info => info.Id, (kvp, info) => new { info.Id, kvp.Value, info.Descripcion });
                            // Additional-info keys are joined with InformacionAdicional.Id, and
                            // unknown keys are dropped. The description is copied from the
                            // reference row.
                            foreach (var infoAd in informacionAdicionalParaAgregar)
                            {
                                informacionAdicionalCatarticulosNuevas.Add(new InformacionAdicionalCatarticulos()
                                {
                                    IdCatalogo = articuloCatalogo.IdCatalogo,
                                    IdArticulo = articuloCatalogo.IDARTICULO,
                                    IdInformacionAdicional = infoAd.Id,
                                    Valor = infoAd.Value,
                                    DescripcionInformacionAdicional = infoAd.Descripcion
                                });
                            }
                            // Only added to the context here. The article is written by the first
                            // SaveChanges below.
                            ctx.catarticulos.Add(articuloCatalogo);
                        }
                        else
                        {
                            ActualizarArticulo(hashsetCamposSeleccionados, intervenciones, intervencionesCatarticulosNuevas, articulo, articuloCatalogo, informacionAdicionalCatarticulosNuevas, informacionAdicional);
                            
                            //importante colocar la fecha luego de validaciones, para que solo se actualice la fecha si hay cambios
                            articuloCatalogo.fecha = DateTime.Now;
                            // The Windows account name of the running process is recorded as the
                            // editing user.
                            articuloCatalogo.usuario = WindowsIdentity.GetCurrent().Name;
                            // Marking the entity Modified makes EF update every mapped column,
                            // even those ActualizarArticulo left unchanged.
                            ctx.Entry(articuloCatalogo).State = System.Data.Entity.EntityState.Modified;
                        }
                        // Registered so that later rows with the same number reuse this entity
                        // instead of querying again.
                        catarticulosCreados.Add(articulo.ArticuloNro, articuloCatalogo);
                    }

                    progreso++;
                    dialogo.ActualizarProgressBar(progreso);
                }
                try
                {
                    MyLog.Debug("articulos procesados :" + progreso);
                    // The first save writes the articles; the second writes the queued link rows.
                    // Both are inside the same transaction, so a failure in either leaves the
                    // catalog unchanged.
                    ctx.SaveChanges();
                    MyLog.Debug("articulos guardados c ");
                    ctx.IntervencionesCatarticulos.AddRange(intervencionesCatarticulosNuevas);
                    MyLog.Debug("intervenciones catarticulos " + progreso);
                    ctx.InformacionAdicionalCatarticulos.AddRange(informacionAdicionalCatarticulosNuevas);
                    MyLog.Debug("informacion adicional catarticulos " + informacionAdicionalCatarticulosNuevas.Count);
                    ctx.SaveChanges();
                    MyLog.Debug("articulos guardados i");
                    transaccion.Commit();
                    MyLog.Debug("Commit");
                }
                catch (Exception ex)
                {
                    string message = "\n";
                    // Lists each validation error as "IDARTICULO: x, Error: msg". The id is read
                    // by reflection, so entities without an IDARTICULO property show it blank.
                    if ((ex is DbEntityValidationException validationException) && validationException.EntityValidationErrors.Any())
                    {
                        var errors = validationException.EntityValidationErrors
                        .SelectMany(x => x.ValidationErrors.Select(e => new
                        {
                            MensajeError = e.ErrorMessage,
                            IdArticulo = x.Entry.Entity
                                .GetType()
                                .GetProperty("IDARTICULO")?
                                .GetValue(x.Entry.Entity, null)
                        }));

                        // Construir el mensaje concatenado
                        message += string.Join("", errors.Select(e => $"IDARTICULO: {e.IdArticulo}, Error: {e.MensajeError}\n"));
                    }



                    // The message two levels down is appended when present.
                    if (ex.InnerException?.InnerException?.Message != null)
                    {
                        message += ex.InnerException.InnerException.Message + "\n";
                    }

                  
                    // The inner message also goes to the console, besides being part of the thrown
                    // message.
                    if (ex.InnerException != null)
                    {
                        Console.WriteLine("Inner Exception: " + ex.InnerException.Message);

                        // For an UpdateException, the first state entry that has an entity adds
                        // its non-null column values as "[NAME]:value" lines, and the method
                        // throws right away.
                        if (ex.InnerException is UpdateException updateException)
                        {
                            var stateEntries = updateException.StateEntries;
                            Console.WriteLine("State Entries: " + stateEntries);

                            foreach (var stateEntry in stateEntries)
                            {
                                if (stateEntry.Entity != null)
                                {
                                    var currentValues = stateEntry.CurrentValues;
                                    message += "Datos de la fila donde se produjo el error: \n";
                                    for (int i = 0; i < currentValues.FieldCount; i++)
                                    {
                                        var name = currentValues.GetName(i);
                                        var value = currentValues[i];
                                        if (!currentValues.IsDBNull(i))
                                        {
                                            message += "[" + name.ToUpper() + "]:" + (value?.ToString()) + "\n";
                                        }
                                    }
                                    // Throwing inside the loop means the remaining state entries
                                    // are not listed.
                                    throw new Exception(message, ex);
                                }
                            }
                        }
                    }
                    // The failure is always rethrown wrapped with the collected message, and the
                    // using block disposes the uncommitted transaction.
                    throw new Exception(message, ex);
                }
            }

            // Copies each selected field only when the row's value is not blank (for numbers, when
            // it has a value), so a blank cell never clears catalog data. Sufijos is also copied
            // when the code was validated and piecewise suffix columns were chosen, because
            // Sufijos then holds the regenerated string. Then it syncs the selected
            // additional-info columns, where a blank value deletes, and queues missing
            // intervention links; existing links are never removed.
            void ActualizarArticulo(HashSet<CamposSeleccionCargaMasiva> camposElegidos, IEnumerable<Intervenciones> listaIntervenciones, HashSet<IntervencionesCatarticulos> nuevasIntervenciones, ArticuloCargaMasiva articuloMasivo, catarticulos catArticulo, HashSet<InformacionAdicionalCatarticulos> nuevaInformacionAdicional, IEnumerable<InformacionAdicional> listaInformacionAdicional)
            {
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Descripcion) && !string.IsNullOrWhiteSpace(articuloMasivo.Descripcion))
                    catArticulo.descripcion = articuloMasivo.Descripcion;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.DescripcionMaria) && !string.IsNullOrWhiteSpace(articuloMasivo.DescripcionMaria))
                    catArticulo.Descripcion_Maria = articuloMasivo.DescripcionMaria;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Otros) && !string.IsNullOrWhiteSpace(articuloMasivo.Otros))
                    catArticulo.otros = articuloMasivo.Otros;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Filler) && !string.IsNullOrWhiteSpace(articuloMasivo.ITFiller))
                    catArticulo.ITFILLER = articuloMasivo.ITFiller;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Ncm) && !string.IsNullOrWhiteSpace(articuloMasivo.NCM))
                    catArticulo.ncm = articuloMasivo.NCM;
                // The whole suffix string is stored uppercased.
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Sufijos) && !string.IsNullOrWhiteSpace(articuloMasivo.Sufijos))
                    catArticulo.Sufijos = articuloMasivo.Sufijos?.ToUpperInvariant();
                // With piecewise suffix columns and a validated code, the regenerated Sufijos from
                // ValidarArticulosCargaMasiva is written as well.
                if (ncmFueValidado && camposElegidos.Intersect(camposSufijosCargaMasiva).Any() && !string.IsNullOrWhiteSpace(articuloMasivo.Sufijos))
                    catArticulo.Sufijos = articuloMasivo.Sufijos?.ToUpperInvariant();
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.UnidadDeclarada) && !string.IsNullOrWhiteSpace(articuloMasivo.UnidadDeclarada))
                    catArticulo.IdUnidad = articuloMasivo.UnidadDeclarada;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.PaisOrigen) && !string.IsNullOrWhiteSpace(articuloMasivo.PaisOrigen))
                    catArticulo.IdPais = articuloMasivo.PaisOrigen;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.EstadoMercaderia) && !string.IsNullOrWhiteSpace(articuloMasivo.EstadoMercaderia))
                    catArticulo.EstadoMerc = articuloMasivo.EstadoMercaderia;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.KgNetoUnitario) && articuloMasivo.KgNetoUnitario.HasValue)
                    catArticulo.ArtKgUnitario = (double?)articuloMasivo.KgNetoUnitario;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.DJCP) && !string.IsNullOrWhiteSpace(articuloMasivo.DJCP))
                    catArticulo.codigoean = articuloMasivo.DJCP;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.PrecioUnitario) && articuloMasivo.Unitario.HasValue)
                    catArticulo.Preciounitario = (double?)articuloMasivo.Unitario;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones1) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones1))
                    catArticulo.observacion1 = articuloMasivo.Observaciones1;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones2) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones2))
                    catArticulo.observacion2 = articuloMasivo.Observaciones2;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones3) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones3))
                    catArticulo.observacion3 = articuloMasivo.Observaciones3;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones4) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones4))
                    catArticulo.observacion4 = articuloMasivo.Observaciones4;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones5) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones5))
                    catArticulo.observacion5 = articuloMasivo.Observaciones5;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones6) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones6))
                    catArticulo.observacion6 = articuloMasivo.Observaciones6;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones7) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones7))
                    catArticulo.observacion7 = articuloMasivo.Observaciones7;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones8) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones8))
                    catArticulo.observacion8 = articuloMasivo.Observaciones8;
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Observaciones9) && !string.IsNullOrWhiteSpace(articuloMasivo.Observaciones9))
                    catArticulo.observacion9 = articuloMasivo.Observaciones9;

                foreach (var campo in camposElegidos.Where(c => c.ToString().StartsWith("InfoAd_")))
                {
                    // Drops the first six characters ("InfAd_".Length) of the enum member's
                    // description and uses the rest as the InformacionAdicional id.
                    var nombreInfoAd = EnumHelper.GetDescription(campo).Substring("InfAd_".Length);
                    string valorInfoAd;
                    // A missing key leaves valorInfoAd null, which counts as blank and deletes any
                    // stored value.
                    articuloMasivo.InformacionAdicional.TryGetValue(nombreInfoAd, out valorInfoAd);
                    var borrarInfoAd = string.IsNullOrWhiteSpace(valorInfoAd);
                    // A null collection ends the whole local function, so the intervention links
                    // below are not processed for this article either.
                    if (catArticulo.InformacionAdicionalCatarticulos == null)
                        return;
                    // The existing entry is matched on catalog, article and info id.
                    var infoExistente = catArticulo.InformacionAdicionalCatarticulos.FirstOrDefault(x => x.IdCatalogo == catArticulo.IdCatalogo && x.IdArticulo == catArticulo.IDARTICULO && x.IdInformacionAdicional == nombreInfoAd);
                    if (borrarInfoAd)
                    {
                        if (infoExistente != null)
                            catArticulo.InformacionAdicionalCatarticulos.Remove(infoExistente);
                    }
                    else if (infoExistente != null)
                    {
                        infoExistente.Valor = valorInfoAd;
                    }
                    else
                    {
                        catArticulo.InformacionAdicionalCatarticulos.Add(new InformacionAdicionalCatarticulos
                        {
                            IdCatalogo = catArticulo.IdCatalogo,
                            IdArticulo = catArticulo.IDARTICULO,
                            IdInformacionAdicional = nombreInfoAd,
                            DescripcionInformacionAdicional = listaInformacionAdicional.FirstOrDefault(i => i.Id == nombreInfoAd)?.Descripcion,
                            Valor = valorInfoAd
                        });
                    }
                }

                // Only links not already present on the article are queued, and stored links are
                // never removed.
                if (camposElegidos.Contains(CamposSeleccionCargaMasiva.Intervenciones))
                {
                    var idsIntervenciones = articuloMasivo.Intervenciones.Join(listaIntervenciones, i => i, i2 => i2.Nombre, (_, i2) => i2.GeneradorId);
                    if (catArticulo.IntervencionesCatarticulos != null)
                    {
                        foreach (var idIntervencion in idsIntervenciones.Except(catArticulo.IntervencionesCatarticulos.Select(i => i.IdIntervencion)))
                        {
                            nuevasIntervenciones.Add(new IntervencionesCatarticulos { IdCatalogo = catArticulo.IdCatalogo, IdArticulo = catArticulo.IDARTICULO, IdIntervencion = idIntervencion });
                        }
                    }
                    else
                    {
                        foreach (var idIntervencion in idsIntervenciones)
                        {
                            nuevasIntervenciones.Add(new IntervencionesCatarticulos { IdCatalogo = catArticulo.IdCatalogo, IdArticulo = catArticulo.IDARTICULO, IdIntervencion = idIntervencion });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each of '-', '(', ')', '@', the fullwidth hyphen '－' and '=' with a space, so
        /// that a value cannot break the "XX(value)-" syntax. Null becomes "". Example: "A(B)-C"
        /// gives "A B  C".
        /// </summary>
        public static string ReemplazarCaracteresInvalidosSufijos(string str)
        {
            str = str ?? "";
            var txt = new StringBuilder();
            char[] caracteresInvalidosSufijos = { '-', '(', ')', '@', '－', '=' };
            for (int i = 0; i < str.Length; ++i)
            {
                if (caracteresInvalidosSufijos.Contains(str[i]))
                {
                    txt.Append(" ");
                }
                else
                {
                    txt.Append(str[i]);
                }
            }
            return txt.ToString();
        }
        private static string IngresarValorDeSufijo2LetrasEnSufijos(string sufijo, string valor, string sufijosActual, IEnumerable<string> sufijosDistintos)
        {
            // A null base is treated as empty. If the family is absent and not required, the
            // string comes back unchanged.
            if (sufijosActual == null)
                sufijosActual = "";

            // An existing pair "XX(...)", empty or not, is filled in place: only the text between
            // the parentheses of the first match is swapped. For example, AB with "Z9" turns
            // "AA(S)-AB(X1)-" into "AA(S)-AB(Z9)-".
            var valorMatch = Regex.Match(sufijosActual, sufijo + @"\(([^)]*)\)");
            // Group 1 brackets the old value, so an empty "AB()" is filled as well.
            if (valorMatch.Success)
            {
                var inicio = valorMatch.Groups[1].Index;
                var fin = valorMatch.Groups[1].Index + valorMatch.Groups[1].Length;
                return sufijosActual.Substring(0, inicio) + ReemplazarCaracteresInvalidosSufijos(valor) + sufijosActual.Substring(fin, sufijosActual.Length - fin);
            }
            else if (sufijosDistintos != null && sufijosDistintos.Contains(sufijo))
            {
                // A base that does not end in "-" gets one first. An empty base therefore becomes
                // "-AE(v)-"; the leading empty piece is dropped later by Split with
                // RemoveEmptyEntries.
                if (!sufijosActual.EndsWith("-"))
                    sufijosActual += "-";
                sufijosActual += sufijo + "(" + ReemplazarCaracteresInvalidosSufijos(valor) + ")-";
            }
            return sufijosActual;
        }
        /// <summary>
        /// Rewrites each "XX(value)" with a non-empty value: Z families are padded on the left to
        /// six zeros and delimiter characters become spaces. A trailing "-" is added when missing.
        /// Null gives "". Example: "ZA(42)-AB(x)" becomes "ZA(000042)-AB(x)-". Lowercase families
        /// are not matched by [A-Z]{2} and stay as they are.
        /// </summary>
        private static string CorregirSufijos(string sufijos)
        {
            sufijos = sufijos ?? "";
            foreach (var matchSufijo in
                    Regex.Matches(sufijos, @"([A-Z]{2})\(([^)]+)\)")
                    .Cast<Match>()
                    .Where(m => m.Success)
                    .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value)).ToList())
            {
                // The family is searched again in the current string because earlier replacements
                // can change its length and shift positions.
                var valorMatch = Regex.Match(sufijos, matchSufijo.Key + @"\(([^)]+)\)");
                var inicio = valorMatch.Groups[1].Index;
                var fin = valorMatch.Groups[1].Index + valorMatch.Groups[1].Length;
                var valor = matchSufijo.Value;
                if (matchSufijo.Key.StartsWith("Z"))
                    valor = valor.PadLeft(6, '0');
                sufijos = sufijos.Substring(0, inicio) + ReemplazarCaracteresInvalidosSufijos(valor) + sufijos.Substring(fin, sufijos.Length - fin);
            }
            // Only non-blank strings get the trailing "-", so an empty input stays "".
            if (!string.IsNullOrWhiteSpace(sufijos) && !sufijos.EndsWith("-"))
            {
                sufijos += "-";
            }
            return sufijos;
        }
        /// <summary>
        /// Lines of the interno whose EstadoArticulo is exactly "OK".
        /// </summary>
        public static List<ArticuloExcel> BuscarArticulosLNOK(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarArticulosLNOK");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.ArticulosExcel.Where(a => a.InternoNro == nroInterno && a.EstadoArticulo == "OK").ToList();
        }
        /// <summary>
        /// Lines of the interno in any state other than "OK".
        /// </summary>
        public static List<ArticuloExcel> BuscarArticulosLNConErrores(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarArticulosLNConErrores");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.ArticulosExcel.Where(a => a.InternoNro == nroInterno && a.EstadoArticulo != "OK").ToList();
        }
        /// <summary>
        /// Loads the carátula with Campos but without Articulos. First throws when the interno does
        /// not exist.
        /// </summary>
        public static CaratulaExcel BuscarCaratulaExcelConCampos(string interno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarCaratulaExcelConCampos");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.CaratulasExcel.Include(c => c.Campos).First(c => c.InternoNro == interno);
        }
        /// <summary>
        /// Headers only, newest FechaCreacion first.
        /// </summary>
        public static List<CaratulaExcel> BuscarTodasLasCaratulasLN()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodasLasCaratulasLN");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.CaratulasExcel.OrderByDescending(c => c.FechaCreacion).ToList();
        }
        /// <summary>
        /// Returns null when no country has that id.
        /// </summary>
        public static PAIS BuscarPais(string codigoPaisAduana)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarPais");
            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.PAIS.FirstOrDefault(m => m.id == codigoPaisAduana);
            }
        }
        public static IList<PAIS> BuscarPaises()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarPaises");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.PAIS.ToList();
        }
        /// <summary>
        /// Existence test on the unit id.
        /// </summary>
        public static bool ExisteUnidad(string id)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ExisteUnidad");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.unidades.Any(u => u.id == id);
        }
        /// <summary>
        /// Find checks the context first and then the database by primary key, returning null when
        /// absent.
        /// </summary>
        public static unidades BuscarUnidad(string id)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarUnidad");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.unidades.Find(id);
        }
        /// <summary>
        /// Splits a dotted code into the three parts used as keys in the NCM table. Example:
        /// "1234.56.78.901A" gives "1234.56.78", "901" and "A"; "1234.56.78.901" gives "" as the
        /// letter. Fewer than four segments, or a fourth segment shorter than three characters,
        /// throws ArgumentOutOfRangeException or IndexOutOfRangeException, which ValidarNCM turns
        /// into false.
        /// </summary>
        private static void ObtenerNCMDividido(string ncm, out string ncm1, out string ncm2, out string ncm3)
        {
            string[] ncmSegmented = ncm.Split('.');
            ncm1 = string.Join(".", ncmSegmented, 0, 3);
            ncm2 = ncmSegmented[3].Substring(0, 3);
            if (ncmSegmented[3].Length == 4)
            {
                ncm3 = ncmSegmented[3][3].ToString();
            }
            else
            {
                ncm3 = "";
            }
        }
        /// <summary>
        /// Structural check of a suffix string. Non-blank strings must end in "-". Parentheses
        /// cannot nest or close without opening, and "(", "-" and "@" are not allowed inside them.
        /// An unclosed "(" fails because the final "-" would then lie inside it. Blank or null
        /// passes. Example: "AA(x)-BC01-" passes; "AA(x-y)-" fails.
        /// </summary>
        private static bool ValidarParentesisGuiones(string sufijos)
        {
            sufijos = sufijos ?? "";
            if (!string.IsNullOrWhiteSpace(sufijos) && !sufijos.EndsWith("-"))
            {
                return false;
            }
            var abierto = false;
            for (int i = 0; i < sufijos.Length; ++i)
            {
                if (!abierto)
                {
                    if (sufijos[i] == '(')
                    {
                        abierto = true;
                    }
                    else if (sufijos[i] == ')')
                    {
                        return false;
                    }
                }
                else
                {
                    if (sufijos[i] == '(' || sufijos[i] == '-' || sufijos[i] == '@')
                    {
                        return false;
                    }
                    if (sufijos[i] == ')')
                    {
                        abierto = false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Builds the four POSICION keys from a code of at least 8 characters, padded with spaces
        /// and dots to fixed width. Example: "1234.56.78.901A" gives "12  .  .  .   ", "1234.  .  .
        /// ", "1234.56.  .   " and "1234.56.78.901". The last key drops only the final character of
        /// the code.
        /// </summary>
        private static string[] ObtenerListaStringConsultaSufijos(string ncm)
        {
            return new[]
            {
                ncm.Substring(0, 2) + "  .  .  .   ",
                ncm.Substring(0, 5) + "  .  .   ",
                ncm.Substring(0, 8) + "  .   ",
                ncm.Substring(0, ncm.Length - 1)
            };
        }
        /// <summary>
        /// The SUFIDOS rows that apply to a code: those of its chapter, heading, subheading and
        /// position, looked up with the four keys of ObtenerListaStringConsultaSufijos. A blank
        /// or too short code has none.
        /// </summary>
        public static List<SUFIDOS> BuscarSufijos(string ncm)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarSufijos");

            if (string.IsNullOrWhiteSpace(ncm) || ncm.Length < 8)
                return new List<SUFIDOS>();
            // The local array is sent to SQL as an IN list of the four keys.
            var claves = ObtenerListaStringConsultaSufijos(ncm);
            using (var ctx = new ContextoDBNcm(ConnectionStringNCM))
                return ctx.SUFIDOS.Where(s => claves.Contains(s.POSICION)).ToList();
        }
        /// <summary>
        /// The distinct two-letter families the code requires. For example, AA00, AB01 and AB02
        /// give ["AA","AB"].
        /// </summary>
        public static string[] BuscarSufijosDistintos(string ncm)
        {
            return BuscarSufijos(ncm).Select(s => s.SUFIJO.Substring(0, 2)).Distinct().ToArray();
        }
        /// <summary>
        /// Returns the text inside the first "XX(...)" with a non-empty value, or "" when the
        /// family is missing or empty. Example: "AA(S)-AB(X1)-" with "AB" gives "X1".
        /// valorSufijoActual must not be null.
        /// </summary>
        public static string ObtenerValorSufijo2Letras(string sufijo, string valorSufijoActual)
        {
            var valor = Regex.Match(valorSufijoActual, sufijo + @"\(([^)]+)\)");
            if (valor.Success)
            {
                return valor.Groups[1].Value;
            }
            return "";
        }
        /// <summary>
        /// Returns the first four-character code of the family followed by "-". Example:
        /// "AA(S)-BC01-" with "BC" gives "BC01". Without the trailing "-" nothing matches.
        /// </summary>
        public static string ObtenerValorSufijo4Letras(string primeras2LetrasSufijo, string valorSufijoActual)
        {
            var valor = Regex.Match(valorSufijoActual, primeras2LetrasSufijo + @"[0-9]{2}-");
            if (valor.Success)
            {
                return valor.Value.Substring(0, 4);
            }
            return "";
        }
        /// <summary>
        /// Checks a suffix string against the SUFIDOS rows of the code. It fails on a blank string
        /// when families are required, and on bad structure. Pieces starting with 'A' or 'Z' need a
        /// non-blank value in parentheses; other pieces must be four characters long. The families
        /// used must equal the required ones exactly, and any four-character code not ending in
        /// "00" must be one of the code's SUFIJO values. Example: rows AA00, BC01, BC02 accept
        /// "AA(S)-BC01-" and reject "AA(S)-BC03-".
        /// </summary>
        public static bool ValidarSufijos(string sufijos, string ncm)
        {
            sufijos = sufijos ?? "";
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ValidarSufijos");

            var sufijosNCM = BuscarSufijos(ncm);
            var sufijosNecesarios = sufijosNCM.OrderBy(s => s.SUFIJO.Substring(0, 2)).Select(s => s.SUFIJO.Substring(0, 2)).Distinct().ToArray();

            // A blank string passes when the code requires no family, because both family lists
            // are then empty.
            if (((string.IsNullOrWhiteSpace(sufijos)) && sufijosNecesarios.Length > 0) || !ValidarParentesisGuiones(sufijos))
            {
                return false;
            }
            var claves = sufijos.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            var sufijosMulti = new List<string>();
            for (int i = 0; i < claves.Length; ++i)
            {
                // Empty entries were removed by Split, so every piece has at least one character
                // to test.
                if (claves[i][0] == 'A' || claves[i][0] == 'Z')
                {
                    var valor = Regex.Match(claves[i], @"\(([^)]+)\)");
                    if (!valor.Success || string.IsNullOrWhiteSpace(valor.Groups[1].Value))
                    {
                        return false;
                    }
                }
                else
                {
                    if (claves[i].Length != 4)
                    {
                        return false;
                    }
                    if (!claves[i].EndsWith("00"))
                    {
                        sufijosMulti.Add(claves[i]);
                    }
                }
                // After its check, each piece is reduced to its family for the comparison with the
                // required set.
                claves[i] = claves[i].Substring(0, 2);
            }
            // Duplicates collapse, so "AA(x)-AA(y)-" counts AA only once.
            claves = claves.Distinct().ToArray();

            if (claves.Length != sufijosNecesarios.Length)
            {
                return false;
            }
            // Both lists are sorted with the same comparer so that they can be compared position
            // by position.
            Array.Sort(claves, StringComparer.InvariantCulture);
            Array.Sort(sufijosNecesarios, StringComparer.InvariantCulture);
            for (int i = 0; i < claves.Length; ++i)
            {
                if (claves[i] != sufijosNecesarios[i])
                {
                    return false;
                }

            }
            // Four-character codes ending in "00" are accepted without a lookup. All others must
            // appear among the code's four-character SUFIJO values.
            if (sufijosMulti.Except(sufijosNCM.Where(s => s.SUFIJO.Length == 4).Select(s => s.SUFIJO)).Any())
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// Reads the folder list from the PrivenexSeguimiento database on the same server. Only
        /// Carpeta is filled in each result.
        /// </summary>
        public static List<SeguimientoOperaciones> BuscarTodosLosInternosJBADisponibles(ListSortDirection direccion)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodosLosInternosJBADisponibles");

            using (var cnn = new SqlConnection(ConnectionString))
            {
                cnn.Open();
                // The three-part name reads another database on the same server through the main
                // connection.
                using (var cmd = new SqlCommand("SELECT Carpeta FROM PrivenexSeguimiento.dbo.SeguimientoOperaciones", cnn))
                {
                    var ops = new List<SeguimientoOperaciones>();
                    using (var dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var inter = new SeguimientoOperaciones();
                            inter.Carpeta = Convert.ToString(dr["Carpeta"]);
                            ops.Add(inter);
                        }
                        // Sorting happens in memory with the default string comparer, in the
                        // requested direction.
                        return direccion == ListSortDirection.Descending ? ops.OrderByDescending(o => o.Carpeta).ToList() : ops.OrderBy(o => o.Carpeta).ToList();
                    }
                }
            }
        }//Buscar si idem caratula ya se envia
        /// <summary>
        /// True when any subitems row already carries this interno.
        /// </summary>
        public static bool CaratulaSintiaYaFueEnviada(string nroInterno)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CaratulaSintiaYaFueEnviada");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.subitems.Any(s => s.interno == nroInterno);
        }
        /// <summary>
        /// Merges the articles of several internos into one caratula and subitems set under
        /// nroInternoSintia, inside one transaction. Articles are read ordered by interno and line;
        /// existing rows for the target are deleted; the header takes its dates from the first
        /// article; each article becomes a subitem; the FOB total is stored. After the commit,
        /// AgregarArticulosACatalogo updates the catalogs, and a failure there does not undo the
        /// committed send.
        /// </summary>
        public static void EnviarCaratulaUnificadaASintia(string nroInternoSintia, string subregimen, int? empresa, List<string> nrosInternos, IProgressDialog dialogo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("EnviarCaratulaUnificadaASintia");

            List<ArticuloExcel> articulos;
            using (var ctx = new ContextoDB(ConnectionString))
            using (var transaccion = ctx.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                // Including Caratula lets AgregarArticulosACatalogo read the carátula's catalog
                // flags after this context is disposed.
                articulos = ctx.ArticulosExcel.Include(a => a.Caratula).Where(a => nrosInternos.Contains(a.Caratula.InternoNro)).OrderBy(a => a.InternoNro).ThenBy(a => a.LineaNro).ToList();
                int progreso = 0;
                int total = articulos.Count();
                dialogo.SetMaximo(total);

                /*Borrar carpeta si ya existe*/
                var subitemsCaratulaVieja = ctx.caratula.Find(nroInternoSintia);
                // Subitems are deleted and saved before their header, each in its own SaveChanges,
                // all within the transaction.
                if (subitemsCaratulaVieja != null)
                {
                    ctx.subitems.RemoveRange(ctx.subitems.Where(s => s.interno == nroInternoSintia));
                    ctx.SaveChanges();
                    ctx.caratula.Remove(subitemsCaratulaVieja);
                    ctx.SaveChanges();
                }

                int numeroFiller = 1;

                // With no articles, First throws here, and the deletions above roll back because
                // the transaction is never committed.
                var caratula = new caratula() { interno = nroInternoSintia, fechaembarque = articulos.First().FechaEmbarque?.ToString("dd/MM/yyyy"), DJAI_FECHA_ARRIB_APROX = articulos.First().FechaArribo, fechaalta = DateTime.Now };
                if (!string.IsNullOrWhiteSpace(subregimen))
                    caratula.idsubreg = subregimen;
                // A given company is used as is, and a value that is still 0 afterwards becomes 1.
                if (empresa.HasValue)
                {
                    caratula.idempresa = empresa.Value;
                }
                if (caratula.idempresa == 0)
                {
                    caratula.idempresa = 1;
                }

                decimal fobtotal = 0;
                foreach (var articulo in articulos)
                {
                    var item = CrearSubitemSintia(nroInternoSintia, articulo);
                    // Blank fillers are numbered 1, 2, 3… in article order across all the merged
                    // internos; articles with a filler keep theirs and use no number. Example:
                    // fillers "", "X", "" give "1", "X", "2".
                    if (string.IsNullOrWhiteSpace(articulo.Filler))
                    {
                        item.ITFILLER = numeroFiller.ToString();
                        numeroFiller++;
                    }

                    // The subitem's FOB, a double, is accumulated as decimal.
                    fobtotal += (decimal?)item.FOB ?? 0.0m;
                    ctx.subitems.Add(item);
                    progreso++;
                    dialogo.ActualizarProgressBar(progreso);
                }

                caratula.fobdivisas = fobtotal;

                ctx.caratula.Add(caratula);
                ctx.SaveChanges();
                transaccion.Commit();
            }

            // Runs after the transaction is committed and disposed, with its own context.
            AgregarArticulosACatalogo(articulos);
        }
        /// <summary>
        /// Writes sent articles back to their catalogs. An article with a catalog number is matched
        /// case-insensitively. A missing article is created only when its carátula allows new
        /// articles. A stored one that differs is updated only when the carátula allows updates.
        /// New entities are added after the loop, and one SaveChanges writes everything, without a
        /// transaction.
        /// </summary>
        private static void AgregarArticulosACatalogo(IEnumerable<ArticuloExcel> articulos)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("AgregarArticulosACatalogo");

            using (var ctxc = new ContextoDBCatalogos(ConnectionStringCatalogos))
            {
                List<catarticulos> articulosAgregados = new List<catarticulos>();
                foreach (var articulo in articulos.Where(a => !string.IsNullOrWhiteSpace(a.CatalogoNro)))
                {
                    // Lowercasing both sides makes the match case-insensitive whatever the
                    // collation. This costs one query per article.
                    var articuloCatalogo = ctxc.catarticulos.FirstOrDefault(c => c.IdCatalogo.ToLower() == articulo.CatalogoNro.ToLower() && c.IDARTICULO.ToLower() == articulo.ArticuloNro.ToLower());

                    if (articuloCatalogo == null)
                    {
                        // Articles not yet in the database are kept in articulosAgregados, because
                        // unsaved additions would not be found by the query above. A repeat within
                        // the batch then updates the pending entity, compared with
                        // Unicode-normalized lowercase ids.
                        if (articulo.Caratula.AgregarArtsNuevosAlCatalogo == true)
                        {
                            // si el catalogo no existe en la base, me fijo en la lista articulosAgregados
                            articuloCatalogo = articulosAgregados.FirstOrDefault(c => c.IdCatalogo.ToLower() == articulo.CatalogoNro.ToLower()
                                && c.IDARTICULO.ToLower().Normalize() == articulo.ArticuloNro.ToLower().Normalize());
                            // si es nullo, lo agrego a la lista articulosAgregados

                            if (articuloCatalogo == null)
                            {
                                // New entries take the countries from the PaisOrigenMaria and
                                // PaisProcedenciaMaria fields.
                                articuloCatalogo = new catarticulos
                                {
                                    IdCatalogo = articulo.CatalogoNro,
                                    IDARTICULO = articulo.ArticuloNro,
                                    ncm = articulo.NCM,
                                    Sufijos = articulo.Sufijos,
                                    ArtKgUnitario = (double?)articulo.KgNetoUnitario,
                                    descripcion = articulo.Descripcion,
                                    Descripcion_Maria = articulo.DescripcionMaria,
                                    IdUnidad = articulo.UnidadDeclarada,
                                    ITFILLER = articulo.Filler,
                                    IdPais = articulo.PaisOrigenMaria,
                                    idpaisproc = articulo.PaisProcedenciaMaria,

                                };
                                articulosAgregados.Add(articuloCatalogo);
                            }
                            else // si existe el catalogo en la lista articulosAgregados, actualizo sus datos
                            {
                                // For a repeat in the same batch, the later article's values win,
                                // except that a blank Filler keeps the earlier one.
                                articuloCatalogo.ncm = articulo.NCM;
                                articuloCatalogo.Sufijos = articulo.Sufijos;
                                articuloCatalogo.ArtKgUnitario = (double?)articulo.KgNetoUnitario;
                                articuloCatalogo.descripcion = articulo.Descripcion;
                                articuloCatalogo.Descripcion_Maria = articulo.DescripcionMaria;
                                articuloCatalogo.IdUnidad = articulo.UnidadDeclarada;
                                if (!string.IsNullOrWhiteSpace(articulo.Filler))
                                {
                                    articuloCatalogo.ITFILLER = articulo.Filler;
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unchanged article is skipped. The countries are not part of this
                        // comparison.
                        if (articuloCatalogo.ncm == articulo.NCM && articuloCatalogo.Sufijos == articulo.Sufijos &&
                            articuloCatalogo.ArtKgUnitario == (double?)articulo.KgNetoUnitario &&
                            articuloCatalogo.descripcion == articulo.Descripcion && articuloCatalogo.Descripcion_Maria == articulo.DescripcionMaria &&
                            articuloCatalogo.IdUnidad == articulo.UnidadDeclarada && articuloCatalogo.ITFILLER == articulo.Filler)
                            continue;

                        // The NCM is overwritten only when the article used the file's code.
                        // Filler and countries are replaced only by non-blank values, and the
                        // entity is marked Modified so every column is written.
                        if (articulo.Caratula.ActualizarArtsDelCatalogo == true)
                        {
                            if (articulo.EstadoNCM == EstadoNCM.Archivo)
                            {
                                articuloCatalogo.ncm = articulo.NCM;
                            }
                            articuloCatalogo.Sufijos = articulo.Sufijos;
                            articuloCatalogo.ArtKgUnitario = (double?)articulo.KgNetoUnitario;
                            articuloCatalogo.descripcion = articulo.Descripcion;
                            articuloCatalogo.Descripcion_Maria = articulo.DescripcionMaria;
                            articuloCatalogo.IdUnidad = articulo.UnidadDeclarada;
                            if (!string.IsNullOrWhiteSpace(articulo.Filler))
                            {
                                articuloCatalogo.ITFILLER = articulo.Filler;
                            }
                            if (!string.IsNullOrWhiteSpace(articulo.PaisOrigenMaria))
                            {
                                articuloCatalogo.IdPais= articulo.PaisOrigenMaria;
                            }
                            if (!string.IsNullOrWhiteSpace(articulo.PaisProcedenciaMaria))
                            {
                                articuloCatalogo.idpaisproc = articulo.PaisProcedenciaMaria;
                            }
                            ctxc.Entry(articuloCatalogo).State = System.Data.Entity.EntityState.Modified;
                        }
                       
                    }
                }
                // New entities are added only now, after every article has been checked, so
                // repeats were merged first.
                foreach (catarticulos articulo in articulosAgregados)
                {
                    MyLog.Debug(articulo.IDARTICULO);
                    ctxc.catarticulos.Add(articulo);
                }
                ctxc.SaveChanges();
            }
        }
        /// <summary>
        /// Maps one article to a subitems row. It throws InvalidOperationException when the article
        /// is not OK or its EstadoNCM is neither Archivo nor Catalogo; inside the send methods this
        /// aborts the whole transaction.
        /// </summary>
        private static subitems CrearSubitemSintia(string internoCaratula, ArticuloExcel articulo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("CrearSubitemSintia");

            if (articulo.EstadoArticulo != "OK")
            {
                throw new InvalidOperationException("La carátula tiene artículos con errores");
            }

            var subitem = new subitems { interno = internoCaratula, IdCatalogo = articulo.CatalogoNro, IDARTICULO = articulo.ArticuloNro };
            // The NCM is taken from the source that EstadoNCM names, trimmed.
            if (articulo.EstadoNCM == EstadoNCM.Archivo)
                subitem.ncm = articulo.NCM.Trim();
            else if (articulo.EstadoNCM == EstadoNCM.Catalogo)
                subitem.ncm = articulo.NCMCatalogo.Trim();
            else
                throw new InvalidOperationException("La carátula tiene un artículo con ncm inválido");
            subitem.IdUnidad = articulo.UnidadDeclarada;
            subitem.Cantidad = (double)articulo.CantidadDeclarada;
            // A positive Unitario is used as the unit price; otherwise Total / CantidadDeclarada,
            // rounded to 5 places. Example: Total 100 and quantity 3 give 33.33333.
            // CantidadDeclarada must then be nonzero.
            if (articulo.Unitario > 0)
                subitem.Preciounitario = articulo.Unitario;
            else
                subitem.Preciounitario = decimal.Round(articulo.Total / articulo.CantidadDeclarada, 5);//cuando la cantidad es mayor a 9999, puede sumarme un peso de diferencia en el parcial, por eso el round a 5 y no 4
            subitem.Descripcion_Maria = articulo.DescripcionMaria;
            subitem.FOB = (double)articulo.Total;
            subitem.Estadistica = articulo.UnidadEstadistica;
            subitem.valorrelacionestadistica = (double)articulo.CantidadEstadistica;
            // ?? only replaces null, so an empty PaisOrigenMaria still wins over PaisOrigen.
            subitem.IdPais = articulo.PaisOrigenMaria ?? articulo.PaisOrigen;
            subitem.codigoean = articulo.DJCP;
            // A blank EstadoMercaderia is derived from PaisOrigenMaria: a two-character code or
            // "200" gives "1", and any other or missing value gives "2". Example: "XX" gives "1",
            // "310" gives "2".
            if (string.IsNullOrWhiteSpace(articulo.EstadoMercaderia))
            {
                if (!string.IsNullOrWhiteSpace(articulo.PaisOrigenMaria))
                {
                    if (articulo.PaisOrigenMaria.Length == 2 || articulo.PaisOrigenMaria == "200")
                    {
                        subitem.EstadoMerc = "1";//A fabricantes
                    }
                    else
                    {
                        subitem.EstadoMerc = "2";//a importador
                    }
                }
                else
                {
                    subitem.EstadoMerc = "2";//a importador
                }
            }
            else
            {
                subitem.EstadoMerc = articulo.EstadoMercaderia;
            }

            // Same null-only fallback for the country of provenance.
            subitem.idpaisproc = articulo.PaisProcedenciaMaria ?? articulo.PaisProcedencia;
            subitem.descripcion = articulo.Descripcion;
            subitem.deresp = articulo.UnidadEspecifica;
            subitem.valorderesp = articulo.CantidadEspecifica;
            subitem.SUFIJOS = articulo.Sufijos;

            subitem.KGNETO = (double)articulo.KgNeto;
            // idext keeps the spreadsheet line, and every row is written with tipoitem "N".
            subitem.idext = articulo.LineaNro;
            subitem.tipoitem = "N";
            subitem.ITFILLER = articulo.Filler;
            subitem.insumosacons = (double?)articulo.InsumosAConsumo;
            subitem.insumostemp = (double?)articulo.InsumosTemporales;
            subitem.ajusteincluir = (double?)articulo.AjusteIncluir;
            subitem.ajustededucir = (double?)articulo.AjusteDeducir;
            subitem.otros = articulo.Otros;
            return subitem;
        }
        /// <summary>
        /// Full load of the spreadsheet models, without their Campos.
        /// </summary>
        public static List<ModelosExcel> BuscarModelosExcel()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarModelosExcel");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.ModelosExcel.ToList();
        }
        /// <summary>
        /// Campos are included for use after the context is disposed. First throws for an unknown
        /// Id.
        /// </summary>
        public static ModelosExcel BuscarModeloPorId(int Id)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarModeloPorId");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.ModelosExcel.Where(m => m.Id == Id).Include(m => m.Campos).First();
        }
        /// <summary>
        /// The model's fields are removed before the model itself, in one SaveChanges. An unknown
        /// Id does nothing.
        /// </summary>
        public static void BorrarModelo(int Id)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BorrarModelo");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var modelo = ctx.ModelosExcel.FirstOrDefault(m => m.Id == Id);
                if (modelo != null)
                {
                    ctx.CamposModelosExcel.RemoveRange(modelo.Campos);
                    ctx.ModelosExcel.Remove(modelo);
                    ctx.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Exact name comparison, following the column collation.
        /// </summary>
        public static bool ExisteModeloExcel(string nombre)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ExisteModeloExcel");

            using (var ctx = new ContextoDB(ConnectionString))
                return ctx.ModelosExcel.Any(m => m.Nombre == nombre);
        }
        /// <summary>
        /// Replaces a model by name: the old row is removed and the new one added in one
        /// SaveChanges.
        /// </summary>
        public static void GuardarModeloExcel(ModelosExcel modelo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("GuardarModeloExcel");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                var modeloViejo = ctx.ModelosExcel.FirstOrDefault(m => m.Nombre == modelo.Nombre);
                if (modeloViejo != null)
                {
                    ctx.ModelosExcel.Remove(modeloViejo);
                }
                ctx.ModelosExcel.Add(modelo);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// Sends one carátula: its articles, ordered by line, become subitems under the carátula's
        /// own interno inside a transaction, and the catalogs are updated afterwards. Unlike the
        /// unified send, it throws when there are no articles and does not number blank fillers.
        /// </summary>
        public static void EnviarCaratulaASintia(string nroInterno, string subregimen, int? empresa, IProgressDialog dialogo)
        {
            CaratulaExcel car;
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("EnviarCaratulaASintia");

            using (var ctx = new ContextoDB(ConnectionString))
            using (var transaccion = ctx.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                car = ctx.CaratulasExcel.Where(c => c.InternoNro == nroInterno).Include("Articulos").First();
                // Sorting fixes both the subitem order and which article supplies the header
                // dates. The sorted list replaces the navigation collection in memory.
                car.Articulos = car.Articulos.OrderBy(a => a.LineaNro).ToList();
                // The empty check runs before any deletion, so an empty carátula leaves the stored
                // rows untouched.
                if (!car.Articulos.Any())
                    throw new System.InvalidOperationException("No hay artículos en la carátula");

                int progreso = 0;

                // Earlier rows for this interno are cleared first, subitems before header.
                var subitemsCaratulaVieja = ctx.caratula.Find(car.InternoNro);
                if (subitemsCaratulaVieja != null)
                {
                    ctx.subitems.RemoveRange(ctx.subitems.Where(s => s.interno == car.InternoNro));
                    ctx.SaveChanges();
                    ctx.caratula.Remove(subitemsCaratulaVieja);
                    ctx.SaveChanges();
                }

                int total = car.Articulos.Count();
                dialogo.SetMaximo(total);
                // The header dates come from the lowest line.
                var caratula = new caratula() { interno = car.InternoNro, fechaembarque = car.Articulos.First().FechaEmbarque?.ToString("dd/MM/yyyy"), DJAI_FECHA_ARRIB_APROX = car.Articulos.First().FechaArribo, fechaalta = DateTime.Now };
                if (empresa.HasValue)
                {
                    caratula.idempresa = empresa.Value;
                }
                if (caratula.idempresa == 0)
                {
                    caratula.idempresa = 1;
                }
                if (!string.IsNullOrWhiteSpace(subregimen))
                {
                    caratula.idsubreg = subregimen;
                }

                decimal fobtotal = 0;
                foreach (var articulo in car.Articulos)
                {
                    var item = CrearSubitemSintia(car.InternoNro, articulo);
                    ctx.subitems.Add(item);
                    fobtotal += (decimal?)item.FOB ?? 0.0m;
                    progreso++;
                    dialogo.ActualizarProgressBar(progreso);
                }
                caratula.fobdivisas = fobtotal;
                ctx.caratula.Add(caratula);
                ctx.SaveChanges();
                transaccion.Commit();
            }
            // Uses the carátula loaded inside the committed transaction, with its sorted articles.
            AgregarArticulosACatalogo(car.Articulos);
        }
        /// <summary>
        /// True when the code's row exists in the NCM table. Blank codes, or codes longer than 15
        /// characters, fail. A code with a letter must match all three parts. A code without one
        /// matches on the first two parts, and the matched row's letter is appended to ncm through
        /// ref. Example: "1234.56.78.901" may become "1234.56.78.901A". When several letters match,
        /// which row comes first is up to the database.
        /// </summary>
        public static bool ValidarNCM(ref string ncm)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ValidarNCM");

            using (var ctx = new ContextoDBNcm(ConnectionStringNCM))
                try
                {
                    if (string.IsNullOrWhiteSpace(ncm) || ncm.Length > 15)
                        return false;
                    string ncm1, ncm2, letra;
                    ObtenerNCMDividido(ncm, out ncm1, out ncm2, out letra);
                    // letter == "" is evaluated in SQL as a constant test, so the letter filter
                    // applies only when a letter was given.
                    var match = ctx.ncm.FirstOrDefault(n => n.C001 == ncm1 && n.C002 == ncm2 && (letra == "" || n.C003 == letra));
                    if (match != null)
                    {
                        // Completion happens only when no letter was given. A given letter is
                        // never changed.
                        if (letra == "")
                        {
                            ncm += match.C003;
                        }
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    // Split errors from a malformed code mean "invalid". Any other exception, such
                    // as a database error, propagates.
                    if (ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
                        return false;
                    throw;
                }
        }
        /// <summary>
        /// Lists agents that have an authorized company, ordered by name. An empty list is returned
        /// when the external database is not present on the server.
        /// </summary>
        public static List<EmpresaSintia> BuscarEmpresas()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarEmpresas");

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                //comprobar que exista la base de datos
                using (var cmd = conn.CreateCommand())
                {
                    // Checking sysdatabases first keeps the three-part query below from failing on
                    // servers without that database.
                    cmd.CommandText = "SELECT * FROM master.dbo.sysdatabases WHERE [name]='ALPHAGENERICA'";
                    using (var r = cmd.ExecuteReader())
                        if (r.Read() == false)
                            return new List<EmpresaSintia>();
                }
                using (var cmd = conn.CreateCommand())
                {
                    // DISTINCT keeps one entry per agent, even when the join yields several
                    // authorized companies.
                    cmd.CommandText = @"SELECT DISTINCT a.Generadorid, a.Nombre from ALPHAGENERICA.dbo.Agentes as a INNER JOIN 
                        ALPHAGENERICA.dbo.Empresas_Autorizadas as e ON (a.Generadorid = e.Id_Agente) ORDER BY a.Nombre";
                    using (var r = cmd.ExecuteReader())
                    {
                        var lista = new List<EmpresaSintia>();
                        while (r.Read())
                        {
                            var e = new EmpresaSintia();
                            e.Generadorid = Convert.ToInt32(r["Generadorid"]);
                            e.Nombre = Convert.ToString(r["Nombre"]);
                            lista.Add(e);
                        }
                        return lista;
                    }
                }
            }
        }
        /// <summary>
        /// Inserts without checking for an existing CodigoTipo.
        /// </summary>
        public static void InsertarTipo(TipoArticuloExcel tipo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("InsertarTipo");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                ctx.TiposArticuloExcel.Add(tipo);
                ctx.SaveChanges();
            }
        }
        public static void ModificarTipo(TipoArticuloExcel tipo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("ModificarTipo");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                // The detached object is attached as Modified, so every column is updated from it.
                // If the row no longer exists, SaveChanges throws a concurrency exception.
                ctx.Entry(tipo).State = System.Data.Entity.EntityState.Modified;
                ctx.SaveChanges();
            }
        }
        public static void EliminarTipo(string codigo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("EliminarTipo");

            using (var ctx = new ContextoDB(ConnectionString))
            {
                // Deletes the first type with that exact code. An unknown code does nothing.
                var tipo = ctx.TiposArticuloExcel.FirstOrDefault(t => t.CodigoTipo == codigo);
                if (tipo != null)
                {
                    ctx.TiposArticuloExcel.Remove(tipo);
                    ctx.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Full load of the article types.
        /// </summary>
        public static List<TipoArticuloExcel> BuscarTodosLosTipos()
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTodosLosTipos");
            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.TiposArticuloExcel.ToList();
            }
        }
        /// <summary>
        /// Returns null when the code is unknown.
        /// </summary>
        public static TipoArticuloExcel BuscarTipo(string Codigo)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("BuscarTipo");
            using (var ctx = new ContextoDB(ConnectionString))
            {
                return ctx.TiposArticuloExcel.FirstOrDefault(t => t.CodigoTipo == Codigo);
            }
        }

        /// <summary>
        /// Reads a bit column, treating DBNull as false.
        /// </summary>
        private static bool GetBoolSafe(SqlDataReader dr, string column)
        {
            int ordinal = dr.GetOrdinal(column);
            return !dr.IsDBNull(ordinal) && dr.GetBoolean(ordinal);
        }
        /// <summary>
        /// The IDGrupo of the group with that name, compared as ExisteGrupo compares names. An
        /// unknown name gives 0.
        /// </summary>
        public int ObtenerIdGrupo(string NombreGrupo)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand("SELECT IDGrupo FROM ConfigExcelGrupos WHERE UPPER(Nombre) = UPPER(@Nombre)", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@Nombre", NombreGrupo);
                object result = cmd.ExecuteScalar();
                // ExecuteScalar returns null when no row matches, which is turned into 0.
                return result == null ? 0 : Convert.ToInt32(result);
            }
        }
        //Configuracion grupos usuarios
        public DataTable ObtenerOpcionesGrupo(string seccion, int idGrupo)
        {
            // Returns the options of one section for one group, sorted by Parametro.
            string query = @"
        SELECT Parametro, Habilitado, Valor
        FROM ConfigExcelOpciones
        WHERE Seccion = @seccion AND IDGrupo = @idGrupo
        ORDER BY Parametro
    ";

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@seccion", seccion);
                cmd.Parameters.AddWithValue("@idGrupo", idGrupo);

                // The adapter opens the closed connection itself and closes it again after Fill.
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                return dt;
            }
        }
        /// <summary>
        /// Moves a user to another group. Returns true when a row was updated, and false with
        /// mensaje set when the id is unknown or the command fails.
        /// </summary>
        public bool GrabarGrupoUsuario(int idGrupo, int idUsuario, out string mensaje)
        {
            mensaje = "";
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    string query = @"UPDATE ConfigExcelUsuarios
                           SET IDGrupo = @IDGrupo
                           WHERE IDUsuario = @IDUsuario
                           ";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@IDGrupo", idGrupo);
                        cmd.Parameters.AddWithValue("@IDUsuario", idUsuario);

                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            mensaje = "No se realizaron cambios.";
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mensaje = "No se realizaron cambios debido al siguiente error:/n" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Runs one UPDATE per change over a single open connection, without a transaction. A
        /// failure midway leaves the earlier rows updated and the exception propagates. A change
        /// matching no row is silently ignored.
        /// </summary>
        public void GrabarOpcionesGrupo(List<ConfigExcelOpciones> cambios)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                foreach (var op in cambios)
                {
                    string query = @"UPDATE ConfigExcelOpciones
                           SET Valor = @Valor,
                               Habilitado = @Habilitado
                           WHERE Seccion = @Seccion
                           AND Parametro = @Parametro
                           AND IDGrupo = @IDGrupo";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@Valor", op.Valor);
                        cmd.Parameters.AddWithValue("@Habilitado", op.Habilitado);
                        cmd.Parameters.AddWithValue("@Seccion", op.Seccion);
                        cmd.Parameters.AddWithValue("@Parametro", op.Parametro);
                        cmd.Parameters.AddWithValue("@IDGrupo", op.IdGrupo);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        public DataTable ObtenerGrupos()
        {
            // Hides groups 2 and 3 and lists fixed groups first, then by name.
            string query = "SELECT Nombre, Descripcion, IdGrupo FROM ConfigExcelGrupos WHERE IdGrupo not in (2,3)  ORDER BY GrupoFijo DESC ,Nombre";

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                return dt;
            }
        }
        /// <summary>
        /// Users of one group, sorted by UserName and Nombre.
        /// </summary>
        public DataTable ObtenerUsuariosByIDGrupo(int idGrupo)
        {
            string query = "SELECT Nombre, UserName, IdGrupo, IDUsuario FROM ConfigExcelUsuarios WHERE IdGrupo = @IdGrupo ORDER BY UserName, Nombre";

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                cmd.Parameters.AddWithValue("@idGrupo", idGrupo);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                return dt;
            }
        }
        /// <summary>
        /// Same as ObtenerGrupos but including every group.
        /// </summary>
        public DataTable ObtenerGruposFull()
        {
            string query = "SELECT Nombre, Descripcion, IdGrupo FROM ConfigExcelGrupos ORDER BY GrupoFijo DESC ,Nombre";

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(query, conn))
            {
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                return dt;
            }
        }
        /// <summary>
        /// Copies each option row of group 1 to every group other than 1, 2 and 3 that lacks it,
        /// disabled ('N'), with Valor '0' for ChkBox controls and '' otherwise. Returns true when
        /// anything was inserted, and false when nothing was missing or the command failed, with
        /// mensaje set on failure. NOT EXISTS makes repeated calls harmless.
        /// </summary>
        public bool PropagarConfiguraciones(out string mensaje)
        {
            mensaje = "";
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(
                        @"INSERT INTO ConfigExcelOpciones (
                                        Seccion,
                                        Parametro,
                                        IDGrupo,
                                        Habilitado,
                                        Valor,
                                        CtrlName,
                                        CtrlType
                                    )
                                    SELECT
                                        m.Seccion,
                                        m.Parametro,
                                        g.IDGrupo,
                                        'N' AS Habilitado,
                                        CASE WHEN m.CtrlType = 'ChkBox' THEN '0' ELSE '' END AS Valor,
                                        m.CtrlName,
                                        m.CtrlType
                                    FROM ConfigExcelOpciones m
                                    CROSS JOIN ConfigExcelGrupos g
                                    WHERE m.IDGrupo = 1                     -- tomar solo los del grupo plantilla
                                      AND g.IDGrupo NOT IN (1, 2, 3)        -- excluir estos grupos destino
                                      AND NOT EXISTS (
                                            SELECT 1
                                            FROM ConfigExcelOpciones mm
                                            WHERE mm.Seccion   = m.Seccion
                                              AND mm.Parametro = m.Parametro
                                              AND mm.IDGrupo   = g.IDGrupo   -- verificar si ya existe para ese grupo
                                        )", conn))
                    {
                        if (command.ExecuteNonQuery() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mensaje = "Error sincronizando catalogos(admin):/n" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// For each catalog that group 1 has in ConfigExcelCatalogos, gives every group other than
        /// 1, 2 and 3 a hidden, non-editable row if it lacks one. Because the source is group 1's
        /// rows, AgregarCatalogosAdmin should run first so that group 1 covers all catalogs.
        /// Repeated calls are harmless.
        /// </summary>
        public bool AgregarCatalogosUsuarios(out string mensaje)
        {
            mensaje = "";
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand command = new SqlCommand(
                        @"INSERT INTO ConfigExcelCatalogos (IDCatalogo, IDGrupo, Visible, Editable)
                                        SELECT 
                                            c.IDCatalogo,
                                            g.IDGrupo,
                                            0 AS Visible,
                                            0 AS Editable
                                        FROM ConfigExcelCatalogos c
                                        CROSS JOIN ConfigExcelGrupos g
                                        WHERE c.IDGrupo = 1
                                            AND g.IDGrupo NOT IN (1,2,3)
                                            AND NOT EXISTS (
                                                SELECT 1 
                                                FROM ConfigExcelCatalogos cc
                                                WHERE cc.IDCatalogo = c.IDCatalogo
                                                    AND cc.IDGrupo = g.IDGrupo
                                            )", conn))
                    {
                        if (command.ExecuteNonQuery() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mensaje = "Error sincronizando catalogos(usuarios):/n" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Visibility and edit rights of every catalog for one group. BuscarTodosLosCatalogos
        /// filters on the Visible column of this table. Errors are wrapped with the cause kept.
        /// </summary>
        public DataTable ObtenerCatalogosByIDGrupo(int idGrupo)
        {
            DataTable dt = new DataTable();

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(
               @"SELECT idCatalogo, Visible, Editable 
          FROM ConfigExcelCatalogos
          WHERE IDGrupo = @IDGrupo", conn))
            {
                cmd.Parameters.AddWithValue("@IDGrupo", idGrupo);

                try
                {
                    conn.Open();
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Error al obtener los catálogos del grupo: " + ex.Message, ex);
                }
            }

            return dt;
        }
        /// <summary>
        /// Updates one group/catalog pair. A pair without a row is not created and raises no error.
        /// </summary>
        public void ActualizarPermisosCatalogo(int idGrupo, string idCatalogo, bool visible, bool editable)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(@"
            UPDATE ConfigExcelCatalogos
            SET Visible = @Visible,
                Editable = @Editable
            WHERE IDGrupo = @IDGrupo
              AND idCatalogo = @IdCatalogo", conn))
                {
                    cmd.Parameters.AddWithValue("@IDGrupo", idGrupo);
                    cmd.Parameters.AddWithValue("@IdCatalogo", idCatalogo);
                    cmd.Parameters.AddWithValue("@Visible", visible);
                    cmd.Parameters.AddWithValue("@Editable", editable);

                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Deletes a group and returns "OK", or a message explaining why it did not: the group does
        /// not exist, is fixed, or still has users. The checks and the delete run as separate
        /// commands without a transaction.
        /// </summary>
        public string EliminarGrupo(int idGrupo)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                // Verificar si el grupo existe y es fijo
                using (SqlCommand checkCmd = new SqlCommand(@"
            SELECT GrupoFijo FROM ConfigExcelGrupos 
            WHERE IDGrupo = @IDGrupo", conn))
                {
                    checkCmd.Parameters.AddWithValue("@IDGrupo", idGrupo);

                    // ExecuteScalar gives null when no row matches, which here means the group
                    // does not exist.
                    object result = checkCmd.ExecuteScalar();
                    if (result == null)
                    {
                        return "El grupo no existe.";
                    }
                    else if (Convert.ToBoolean(result) == true)
                    {
                        return "No se puede eliminar este grupo porque está marcado como fijo.";
                    }
                }

                // Verificar si hay usuarios asignados
                using (SqlCommand checkUsuariosCmd = new SqlCommand(@"
            SELECT COUNT(*) 
            FROM ConfigExcelUsuarios 
            WHERE IDGrupo = @IDGrupo", conn))
                {
                    checkUsuariosCmd.Parameters.AddWithValue("@IDGrupo", idGrupo);
                    // COUNT(*) returns an int, so the direct cast holds.
                    int usuarios = (int)checkUsuariosCmd.ExecuteScalar();

                    if (usuarios > 0)
                    {
                        return "No se puede eliminar este grupo porque tiene usuarios asignados.";
                    }
                }

                // Eliminar el grupo
                using (SqlCommand deleteCmd = new SqlCommand(@"
            DELETE FROM ConfigExcelGrupos 
            WHERE IDGrupo = @IDGrupo", conn))
                {
                    deleteCmd.Parameters.AddWithValue("@IDGrupo", idGrupo);
                    deleteCmd.ExecuteNonQuery();
                }
                return "OK";
            }
        }
        /// <summary>
        /// UPPER on both sides makes the name comparison case-insensitive.
        /// </summary>
        public bool ExisteGrupo(string nombre)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = @"
            SELECT COUNT(*) 
            FROM ConfigExcelGrupos
            WHERE UPPER(Nombre) = UPPER(@Nombre)";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@Nombre", nombre);
                    int count = (int)cmd.ExecuteScalar();

                    return count > 0;
                }
            }
        }
        /// <summary>
        /// Names of all groups with GrupoFijo = 1.
        /// </summary>
        public List<string> ObtenerGruposFijos()
        {
            List<string> nombresGrupos = new List<string>();

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = @"
            SELECT Nombre
            FROM ConfigExcelGrupos
            WHERE GrupoFijo = 1";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        nombresGrupos.Add(reader.GetString(0));
                    }
                }
            }

            return nombresGrupos;
        }
        /// <summary>
        /// Inserts a non-fixed group without checking for duplicates. ExisteGrupo can be called
        /// first.
        /// </summary>
        public bool InsertarGrupo(string nombre)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = @"
            INSERT INTO ConfigExcelGrupos (Nombre, GrupoFijo)
            VALUES (@Nombre, 0)";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@Nombre", nombre);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
        }
        /// <summary>
        /// True when ConfigExcelUsuarios has a row whose UserName equals the current DomainUser.
        /// Null or empty user information gives false without querying.
        /// </summary>
        public bool VerificarUsuario()
        {
            string Nombre = UserInfo.UserName;
            string Usuario = UserInfo.DomainUser;
            if (Usuario == null || Nombre == null)
                return false;


            if (!string.IsNullOrEmpty(Usuario) && !string.IsNullOrEmpty(Nombre))
            {

                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {

                    conn.Open();

                    string query = @"SELECT UserName
                             FROM ConfigExcelUsuarios
                             WHERE UserName = @UserName";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@UserName", Usuario);

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            return reader.HasRows;
                        }
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// Inserts the current user into group 2 without checking for an existing row, so it is
        /// meant to follow a VerificarUsuario that returned false. Only null user values are
        /// rejected; empty strings are inserted.
        /// </summary>
        public bool AltaUsuario()
        {
            string Nombre = UserInfo.UserName;
            string Usuario = UserInfo.DomainUser;
            if (Usuario == null || Nombre == null)
                return false;


            if (Usuario != null && Nombre != null)
            {

                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    string query = @"
            INSERT INTO ConfigExcelUsuarios (Nombre, UserName,IDGrupo)
            VALUES (@Nombre,@UserName , 2)"; // El usuario nuevo del sistema ira al grupo limitado admin

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@Nombre", Nombre);
                        cmd.Parameters.AddWithValue("@UserName", Usuario);


                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the current user's IDGrupo, or a sentinel: -2 when user information is missing,
        /// -1 when the user has no row, and -9999 when the query fails (logged). Callers must tell
        /// these negative values apart from real ids.
        /// </summary>
        public int ObtenerGrupoUsuario()
        {
            string Nombre = UserInfo.UserName;
            string Usuario = UserInfo.DomainUser;

            if (string.IsNullOrEmpty(Usuario) || string.IsNullOrEmpty(Nombre))
            {
                return -2;
            }

            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();

                    string query = @"
            SELECT IDGrupo
            FROM ConfigExcelUsuarios
            WHERE UserName = @UserName";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@UserName", Usuario);

                        object result = cmd.ExecuteScalar();
                        // No row means the user is not registered.
                        if (result == null)
                        {
                            return -1;
                        }

                        return Convert.ToInt32(result);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a missing table, is logged and turned into -9999
                // instead of propagating.
                Logger.Error("No se puede determinar la existencia de la tabla ConfigExcelUsuarios, se desactiva las restricciones del sistema", ex);
                return -9999; // si hay un error dejar pasar a los usuarios igual
            }

        }
        /// <summary>
        /// Returns "INEXISTENTE" when the id has no row.
        /// </summary>
        public string ObtenerGrupoNameByID(int idGrupo)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = @"
            SELECT Nombre
            FROM ConfigExcelGrupos
            WHERE IDGrupo = @IDGrupo";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@IDGrupo", idGrupo);

                    object result = cmd.ExecuteScalar();
                    if (result == null)
                    {
                        return "INEXISTENTE";
                    }

                    return result.ToString();
                }
            }
        }
        /// <summary>
        /// True when at least one user belongs to group 1.
        /// </summary>
        public bool Get_GestionCatalogosUsuarios()
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = "SELECT COUNT(*) FROM ConfigExcelUsuarios WHERE IDGrupo = 1";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }
        /// <summary>
        /// Loads every option of a group as ReglaControl. Habilitado is true only for 'S' after
        /// trimming and uppercasing, so " s " counts and NULL or "N" do not. Other columns read
        /// DBNull as "".
        /// </summary>
        public List<ReglaControl> ObtenerTodasLasReglas(int idGrupo)
        {
            var lista = new List<ReglaControl>();

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = @"
                SELECT CtrlName,
                       CtrlType,
                       Habilitado,
                       Valor,
                       Seccion
                FROM ConfigExcelOpciones
                WHERE IDGrupo = @IDGrupo";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@IDGrupo", idGrupo);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lista.Add(new ReglaControl
                            {
                                Seccion = reader["Seccion"].ToString(),
                                CtrlName = reader["CtrlName"].ToString(),
                                CtrlType = reader["CtrlType"].ToString(),
                                Habilitado = reader["Habilitado"] != DBNull.Value &&
                                             reader["Habilitado"].ToString().Trim().ToUpper() == "S",
                                Valor = reader["Valor"].ToString()
                            });
                        }
                    }
                }
            }

            return lista;
        }
        /// <summary>
        /// Same mapping as ObtenerTodasLasReglas, limited to one section and without filling
        /// Seccion.
        /// </summary>
        public List<ReglaControl> ObtenerReglas(string seccion, int idGrupo)
        {
            var lista = new List<ReglaControl>();

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                string query = @"
                SELECT CtrlName,
                       CtrlType,
                       Habilitado,
                       Valor
                FROM ConfigExcelOpciones
                WHERE IDGrupo = @IDGrupo
                  AND Seccion = @Seccion";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@IDGrupo", idGrupo);
                    cmd.Parameters.AddWithValue("@Seccion", seccion);

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lista.Add(new ReglaControl
                            {
                                CtrlName = reader["CtrlName"].ToString(),
                                CtrlType = reader["CtrlType"].ToString(),
                                Habilitado = reader["Habilitado"] != DBNull.Value &&
                                             reader["Habilitado"].ToString().Trim().ToUpper() == "S",
                                Valor = reader["Valor"].ToString()
                            });
                        }
                    }
                }
            }

            return lista;
        }
        /// <summary>
        /// True only when the version row with propiedad 'procExcel' holds an integer of at least
        /// minvalorDb. Example: stored "12" with minimum 10 gives true; "abc" or a missing row
        /// gives false. A minimum of 0 and connection errors also give false, and errors are
        /// logged.
        /// </summary>
        public static bool DBVersionOK(int minvalorDb)
        {
            var MyLog = Privenex.Util.Log.MyLog.getLog();
            MyLog.Debug("DBVersionOK?");

            if (minvalorDb == 0)
                return false;
            try
            {
                using (var conn = new SqlConnection(ConnectionString))
                using (var cmd = new SqlCommand("Select valor from version where propiedad = 'procExcel'", conn))
                {
                    conn.Open();

                    using (var dr = cmd.ExecuteReader())
                    {
                        // Only the first row is read, even if several match.
                        if (dr.HasRows == true)
                        {
                            dr.Read();
                            int valor;
                            if (Convert.IsDBNull(dr["valor"]) == false && int.TryParse(dr["valor"].ToString(), out valor))
                                return valor >= minvalorDb;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("Error al conectar a la base de datos , no se pudo determinar la version de la misma", ex);
            }


            return false;

        }
    }
}
