// Stand-in for SQL Server, which can't be had on these machines. It listens on a loopback port,
// speaks the part of TDS 7.4 that SqlClient uses, and hands every statement on to PostgreSQL.
// Usage: SqlServerStandIn <settings.json> [more T-SQL scripts to load]
// At start it recreates the database: its own setup, the library's schema script and the extra
// scripts, all through the same T-SQL translation the clients' statements take.
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Npgsql;
using SqlServerStandIn;

var ajustes = JsonDocument.Parse(File.ReadAllText(args[0]), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;
var carpeta = Path.GetDirectoryName(Path.GetFullPath(args[0]));
var cadena = ajustes.GetProperty("Postgres").GetString();
var bases = ajustes.GetProperty("Bases").EnumerateArray().Select(b => b.GetString()).ToList();

using (var pg = new NpgsqlConnection(cadena))
{
    pg.Open();
    void Correr(string sql)
    {
        using var cmd = new NpgsqlCommand(sql, pg);
        cmd.ExecuteNonQuery();
    }
    foreach (var b in bases.Skip(1).Append("master").Append("public"))
        Correr("DROP SCHEMA IF EXISTS " + b.ToLowerInvariant() + " CASCADE");
    Correr("""
        CREATE SCHEMA public;
        -- SQL Server's bit takes 0 and 1: boolean compares with integers and takes them on assignment.
        UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;
        CREATE FUNCTION bool_int_eq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)';
        CREATE FUNCTION bool_int_ne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ($2 <> 0)';
        CREATE FUNCTION int_bool_eq(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ($1 <> 0) = $2';
        CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = bool_int_eq, COMMUTATOR = =);
        CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = int_bool_eq, COMMUTATOR = =);
        CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = bool_int_ne);
        -- string + string
        CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
        -- The other databases the library reads, as schemas, and master's list of databases.
        CREATE SCHEMA privenexseguimiento;
        CREATE TABLE privenexseguimiento.seguimientooperaciones (carpeta varchar(40) PRIMARY KEY);
        CREATE SCHEMA alphagenerica;
        CREATE TABLE alphagenerica.agentes (generadorid int PRIMARY KEY, nombre varchar(100));
        CREATE TABLE alphagenerica.empresas_autorizadas (id_agente int);
        CREATE SCHEMA master;
        CREATE TABLE master.sysdatabases (name varchar(128));
        """);
    foreach (var b in bases.Append("master"))
    {
        using var cmd = new NpgsqlCommand("INSERT INTO master.sysdatabases VALUES ($1)", pg);
        cmd.Parameters.Add(new NpgsqlParameter { Value = b });
        cmd.ExecuteNonQuery();
    }
    foreach (var script in args.Skip(1).Prepend(Path.Combine(carpeta, ajustes.GetProperty("Esquema").GetString())))
        foreach (var sentencia in TSql.Traducir(File.ReadAllText(script), [], out _))
            Correr(sentencia);
}

var escucha = new TcpListener(IPAddress.Loopback, ajustes.GetProperty("Puerto").GetInt32());
escucha.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + ajustes.GetProperty("Puerto").GetInt32());
while (true)
{
    var cliente = escucha.AcceptTcpClient();
    new Thread(new Sesion(cliente, cadena).Atender) { IsBackground = true }.Start();
}
