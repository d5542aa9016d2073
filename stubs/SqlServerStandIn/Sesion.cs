// Part of the SQL Server stand-in: one client connection speaking the part of TDS 7.4 that
// SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction
// manager requests, attention). Every statement is handed on to PostgreSQL.
using System.Buffers.Binary;
using System.Data;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

class Sesion(TcpClient cliente, string cadenaPostgres)
{
    static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static int ultimoSpid = 50;
    readonly int spid = Interlocked.Increment(ref ultimoSpid);
    readonly NetworkStream red = cliente.GetStream();
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long descriptor;
    int tamPaquete = 4096;

    public void Atender()
    {
        try
        {
            while (LeerMensaje() is var (tipo, estado, datos) && datos != null)
            {
                var s = new Salida();
                if ((estado & 0x08) != 0)
                {
                    tx?.Rollback();
                    tx = null;
                    s.EnvChange(18, [0], [0]);
                }
                var r = new Lector(datos);
                switch (tipo)
                {
                    case 18: PreLogin(s); break;
                    case 16: Login(r, s); break;
                    case 1: r.SaltarEncabezados(); Ejecutar(r.Resto(), [], [], [], false, s); break;
                    case 3: Rpc(r, s); break;
                    case 14: Transaccion(r, s); break;
                    case 6: s.Done(0xFD, 0x20, 0, 0); break;
                }
                Enviar(s.ToArray());
            }
        }
        catch (Exception e) when (e is not (IOException or SocketException or ObjectDisposedException))
        {
            Console.Error.WriteLine("Session " + spid + " closed: " + e);
        }
        catch (Exception) { }
        finally
        {
            pg?.Dispose();
            cliente.Dispose();
        }
    }

    (byte, byte, byte[]) LeerMensaje()
    {
        var datos = new MemoryStream();
        var h = new byte[8];
        byte tipo = 0, estado = 0;
        do
        {
            if (!Leer(h)) return (0, 0, null);
            tipo = datos.Length == 0 ? h[0] : tipo;
            estado |= h[1];
            var cuerpo = new byte[BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8];
            if (!Leer(cuerpo)) return (0, 0, null);
            datos.Write(cuerpo);
        } while ((h[1] & 0x01) == 0);
        return (tipo, estado, datos.ToArray());
    }

    bool Leer(byte[] b)
    {
        for (int n = 0, k; n < b.Length; n += k)
            if ((k = red.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    void Enviar(byte[] datos)
    {
        int max = tamPaquete - 8, id = 1;
        for (int i = 0; i < datos.Length || i == 0; i += max)
        {
            int n = Math.Min(max, datos.Length - i);
            var h = new byte[8];
            h[0] = 4;
            h[1] = (byte)(i + n >= datos.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(h.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(h.AsSpan(4), (ushort)spid);
            h[6] = (byte)id++;
            red.Write(h);
            red.Write(datos, i, n);
        }
    }

    void PreLogin(Salida s)
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then the values.
        byte[][] valores = [[13, 0, 0x0F, 0xA1, 0, 0], [2], [0], [0, 0, 0, 0], [0]];
        int desplazamiento = valores.Length * 5 + 1;
        for (int i = 0; i < valores.Length; i++)
        {
            s.B((byte)i);
            s.UShortBE(desplazamiento);
            s.UShortBE(valores[i].Length);
            desplazamiento += valores[i].Length;
        }
        s.B(0xFF);
        foreach (var v in valores) s.Bytes(v);
    }

    /// <summary>
    /// Login never reads the user name or password; it accepts any login whose PostgreSQL
    /// connection opens, unlike SQL Server, which checks the credentials. The database named in the
    /// login is only echoed back, while the data always comes from the database in cadenaPostgres.
    /// </summary>
    void Login(Lector r, Salida s)
    {
        var d = r.Datos;
        int paquete = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
        if (paquete >= 512) tamPaquete = Math.Min(paquete, 32767);
        string Campo(int pos) => Encoding.Unicode.GetString(d, BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(pos)), BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(pos + 2)) * 2);
        var baseDatos = Campo(68);
        var aplicacion = Campo(48);
        try
        {
            var cadena = new NpgsqlConnectionStringBuilder(cadenaPostgres) { ApplicationName = aplicacion.Length > 0 ? aplicacion : null };
            pg = new NpgsqlConnection(cadena.ConnectionString);
            pg.Open();
        }
        catch (Exception e)
        {
            s.Error(18456, e.Message);
            s.Done(0xFD, 0x02, 0, 0);
            return;
        }
        s.EnvChange(1, Salida.BVarchar(baseDatos), Salida.BVarchar("master"));
        s.EnvChange(7, [5, .. collation], [0]);
        s.EnvChange(2, Salida.BVarchar("us_english"), Salida.BVarchar(""));
        var ack = new Salida();
        ack.B(1);
        ack.Bytes([0x74, 0, 0, 4]);
        ack.Bytes(Salida.BVarchar("Microsoft SQL Server"));
        ack.Bytes([13, 0, 0x0F, 0xA1]);
        s.Token(0xAD, ack.ToArray());
        s.EnvChange(4, Salida.BVarchar(tamPaquete.ToString()), Salida.BVarchar("4096"));
        s.Done(0xFD, 0, 0, 0);
    }

    void Transaccion(Lector r, Salida s)
    {
        r.SaltarEncabezados();
        int pedido = r.UShort();
        var desc = new byte[8];
        if (pedido == 5)
        {
            var nivel = r.Byte() switch
            {
                1 => IsolationLevel.ReadUncommitted,
                3 => IsolationLevel.RepeatableRead,
                4 or 5 => IsolationLevel.Serializable,
                _ => IsolationLevel.ReadCommitted,
            };
            tx = pg.BeginTransaction(nivel);
            BinaryPrimitives.WriteInt64LittleEndian(desc, ++descriptor);
            s.EnvChange(8, [8, .. desc], [0]);
        }
        else if (pedido == 7 || pedido == 8)
        {
            BinaryPrimitives.WriteInt64LittleEndian(desc, descriptor);
            try
            {
                if (pedido == 7) tx?.Commit(); else tx?.Rollback();
            }
            catch (Exception e)
            {
                s.Error(3902, e.Message);
            }
            tx = null;
            s.EnvChange(pedido == 7 ? (byte)9 : (byte)10, [0], [8, .. desc]);
        }
        s.Done(0xFD, 0, 0, 0);
    }

    void Rpc(Lector r, Salida s)
    {
        r.SaltarEncabezados();
        int largo = r.UShort();
        string proc = largo == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Texto(largo);
        r.UShort();
        var nombres = new List<string>();
        var tipos = new List<NpgsqlDbType>();
        var valores = new List<object>();
        while (!r.Fin)
        {
            var nombre = r.Texto(r.Byte());
            r.Byte();
            var (tipo, valor) = r.Valor();
            nombres.Add(nombre);
            tipos.Add(tipo);
            valores.Add(valor);
        }
        // Only sp_executesql runs here; any other procedure name gets error 2812, whereas SQL
        // Server would execute the stored procedure.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || valores.Count == 0)
        {
            s.Error(2812, "Could not find stored procedure '" + proc + "'.");
            s.Done(0xFE, 0x02, 0, 0);
            return;
        }
        int desde = Math.Min(2, valores.Count);
        Ejecutar((string)valores[0], nombres[desde..], tipos[desde..], valores[desde..], true, s);
    }

    void Ejecutar(string sql, List<string> nombres, List<NpgsqlDbType> tipos, List<object> valores, bool rpc, Salida s)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        bool error = false;
        try
        {
            foreach (var sentencia in TSql.Traducir(sql, nombres, out var originales))
            {
                using var cmd = new NpgsqlCommand(sentencia, pg, tx);
                for (int i = 0; i < valores.Count; i++)
                    cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = tipos[i], Value = valores[i] ?? DBNull.Value });
                using var rd = cmd.ExecuteReader();
                do
                {
                    if (rd.FieldCount > 0)
                        s.Done(done, 0x11, 0xC1, EscribirFilas(rd, originales, s));
                    else
                    {
                        var verbo = sentencia.TrimStart().Split(' ', '\n', '\r', '\t')[0].ToUpperInvariant();
                        int cmdActual = verbo switch { "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
                        s.Done(done, cmdActual == 0 ? (ushort)0x01 : (ushort)0x11, cmdActual, Math.Max(0, rd.RecordsAffected));
                    }
                } while (rd.NextResult());
            }
        }
        catch (Exception e)
        {
            // Every failure is reported as error 50000 with PostgreSQL's message text, not the
            // error number SQL Server would give for the same fault.
            s.Error(50000, e is PostgresException p ? p.MessageText : e.Message);
            error = true;
        }
        if (rpc)
        {
            s.Token(0x79, [0, 0, 0, 0], false);
            s.Done(0xFE, error ? (ushort)0x02 : (ushort)0, 0, 0);
        }
        else
            s.Done(0xFD, error ? (ushort)0x02 : (ushort)0, 0, 0);
    }

    static long EscribirFilas(NpgsqlDataReader rd, Dictionary<string, string> originales, Salida s)
    {
        int n = rd.FieldCount;
        var filas = new List<object[]>();
        while (rd.Read())
        {
            var f = new object[n];
            rd.GetValues(f);
            filas.Add(f);
        }
        s.B(0x81);
        s.UShort(n);
        var clases = new Type[n];
        var escalas = new int[n];
        for (int i = 0; i < n; i++)
        {
            var t = clases[i] = rd.GetFieldType(i);
            s.Bytes([0, 0, 0, 0, 1, 0]);
            if (t == typeof(int) || t == typeof(long) || t == typeof(short))
            {
                // A bigint column whose values all fit in int is described as int, unlike SQL
                // Server, which reports the declared type. An empty bigint result is also sent as
                // int, since All holds when there are no rows.
                if (t == typeof(long) && filas.All(f => f[i] is not long v || v is >= int.MinValue and <= int.MaxValue))
                    clases[i] = typeof(int);
                s.Bytes([0x26, (byte)(clases[i] == typeof(long) ? 8 : clases[i] == typeof(short) ? 2 : 4)]);
            }
            else if (t == typeof(bool)) s.Bytes([0x68, 1]);
            else if (t == typeof(double)) s.Bytes([0x6D, 8]);
            else if (t == typeof(float)) s.Bytes([0x6D, 4]);
            else if (t == typeof(DateTime)) s.Bytes([0x6F, 8]);
            else if (t == typeof(decimal))
            {
                // The scale sent is the largest scale found in this result's values, not a
                // declared column scale as SQL Server sends. So the same query can report
                // different scales for different data, and with no rows the scale is 0.
                escalas[i] = filas.Select(f => f[i] is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max();
                s.Bytes([0x6A, 17, 38, (byte)escalas[i]]);
            }
            else
            {
                // Every other column type, such as uuid, is sent as a Unicode string of its
                // invariant text form, so SqlClient reads a string where SQL Server would send the
                // column's own type.
                clases[i] = typeof(string);
                s.Bytes([0xE7, 0xFF, 0xFF, .. collation]);
            }
            var nombre = rd.GetName(i);
            s.Bytes(Salida.BVarchar(originales.GetValueOrDefault(nombre, nombre)));
        }
        foreach (var f in filas)
        {
            s.B(0xD1);
            for (int i = 0; i < n; i++)
                s.Valor(clases[i], f[i], escalas[i]);
        }
        return filas.Count;
    }
}

class Salida
{
    readonly MemoryStream m = new();
    public byte[] ToArray() => m.ToArray();
    public void B(byte b) => m.WriteByte(b);
    public void Bytes(ReadOnlySpan<byte> b) => m.Write(b);
    public void UShort(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void UShortBE(int v) { B((byte)(v >> 8)); B((byte)v); }
    public void Int(long v, int largo) { for (int i = 0; i < largo; i++) B((byte)(v >> (8 * i))); }

    public static byte[] BVarchar(string t) => [(byte)t.Length, .. Encoding.Unicode.GetBytes(t)];

    public void Token(byte token, byte[] cuerpo, bool conLargo = true)
    {
        B(token);
        if (conLargo) UShort(cuerpo.Length);
        Bytes(cuerpo);
    }

    public void EnvChange(byte tipo, byte[] nuevo, byte[] viejo) => Token(0xE3, [tipo, .. nuevo, .. viejo]);

    public void Done(byte token, ushort estado, int cmd, long filas)
    {
        B(token);
        UShort(estado);
        UShort(cmd);
        Int(filas, 8);
    }

    /// <summary>
    /// The severity, state and line are the same fixed values for every error, and the server name
    /// is always standin, unlike SQL Server, whose values vary with the error.
    /// </summary>
    public void Error(int numero, string mensaje)
    {
        var e = new Salida();
        e.Int(numero, 4);
        e.B(1);
        e.B(16);
        e.UShort(mensaje.Length);
        e.Bytes(Encoding.Unicode.GetBytes(mensaje));
        e.Bytes(BVarchar("standin"));
        e.B(0);
        e.Int(1, 4);
        Token(0xAA, e.ToArray());
    }

    public void Valor(Type t, object v, int escala)
    {
        if (v is DBNull or null)
        {
            if (t == typeof(string)) Int(-1, 8); else B(0);
            return;
        }
        if (t == typeof(string))
        {
            var b = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            Int(b.Length, 8);
            if (b.Length > 0) { Int(b.Length, 4); Bytes(b); }
            Int(0, 4);
        }
        else if (t == typeof(int) || t == typeof(long) || t == typeof(short))
        {
            int largo = t == typeof(long) ? 8 : t == typeof(short) ? 2 : 4;
            B((byte)largo);
            Int(Convert.ToInt64(v), largo);
        }
        else if (t == typeof(bool)) { B(1); B((byte)((bool)v ? 1 : 0)); }
        else if (t == typeof(double)) { B(8); Int(BitConverter.DoubleToInt64Bits((double)v), 8); }
        else if (t == typeof(float)) { B(4); Int(BitConverter.SingleToInt32Bits((float)v), 4); }
        else if (t == typeof(DateTime))
        {
            var d = (DateTime)v;
            B(8);
            Int((d.Date - new DateTime(1900, 1, 1)).Days, 4);
            Int((long)Math.Round(d.TimeOfDay.Ticks * 300m / TimeSpan.TicksPerSecond), 4);
        }
        else
        {
            var d = (decimal)v;
            var bits = decimal.GetBits(d);
            var entero = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0]) * BigInteger.Pow(10, escala - ((bits[3] >> 16) & 0xFF));
            B(17);
            B((byte)(d < 0 ? 0 : 1));
            var mag = new byte[16];
            entero.TryWriteBytes(mag, out _, isUnsigned: true);
            Bytes(mag);
        }
    }
}

class Lector(byte[] datos)
{
    int p;
    public byte[] Datos => datos;
    public bool Fin => p >= datos.Length;
    public byte Byte() => datos[p++];
    public int UShort() { p += 2; return BinaryPrimitives.ReadUInt16LittleEndian(datos.AsSpan(p - 2)); }
    public int Int() { p += 4; return BinaryPrimitives.ReadInt32LittleEndian(datos.AsSpan(p - 4)); }
    public long Long() { p += 8; return BinaryPrimitives.ReadInt64LittleEndian(datos.AsSpan(p - 8)); }
    public byte[] Tomar(int n) { p += n; return datos[(p - n)..p]; }
    public string Texto(int caracteres) => Encoding.Unicode.GetString(Tomar(caracteres * 2));
    public string Resto() => Encoding.Unicode.GetString(Tomar(datos.Length - p));
    public void SaltarEncabezados() => p += BinaryPrimitives.ReadInt32LittleEndian(datos.AsSpan(p));

    static readonly DateTime base1900 = new(1900, 1, 1);

    /// <summary>Reads a parameter's TYPE_INFO and value.</summary>
    public (NpgsqlDbType, object) Valor()
    {
        byte tipo = Byte();
        switch (tipo)
        {
            case 0xE7: case 0xA7: case 0xEF: case 0xAF:
            {
                int max = UShort();
                Tomar(5);
                var unicode = tipo is 0xE7 or 0xEF;
                byte[] b;
                if (max == 0xFFFF)
                {
                    long total = Long();
                    if (total == -1) return (NpgsqlDbType.Text, null);
                    var ms = new MemoryStream();
                    for (int n; (n = Int()) != 0;) ms.Write(Tomar(n));
                    b = ms.ToArray();
                }
                else
                {
                    int n = UShort();
                    if (n == 0xFFFF) return (NpgsqlDbType.Text, null);
                    b = Tomar(n);
                }
                return (NpgsqlDbType.Text, unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b));
            }
            case 0x63: case 0x23:
            {
                Int();
                Tomar(5);
                int n = Int();
                if (n == -1) return (NpgsqlDbType.Text, null);
                var b = Tomar(n);
                return (NpgsqlDbType.Text, tipo == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b));
            }
            case 0x26:
            {
                Byte();
                int n = Byte();
                return n switch
                {
                    0 => (NpgsqlDbType.Integer, null),
                    1 => (NpgsqlDbType.Smallint, (short)Byte()),
                    2 => (NpgsqlDbType.Smallint, (short)UShort()),
                    4 => (NpgsqlDbType.Integer, Int()),
                    _ => (NpgsqlDbType.Bigint, Long()),
                };
            }
            case 0x68:
                Byte();
                return Byte() == 0 ? (NpgsqlDbType.Boolean, null) : (NpgsqlDbType.Boolean, Byte() != 0);
            case 0x6D:
            {
                Byte();
                int n = Byte();
                return n == 0 ? (NpgsqlDbType.Double, null) : n == 4 ? (NpgsqlDbType.Real, BitConverter.Int32BitsToSingle(Int())) : (NpgsqlDbType.Double, BitConverter.Int64BitsToDouble(Long()));
            }
            case 0x6E:
            {
                Byte();
                int n = Byte();
                if (n == 0) return (NpgsqlDbType.Numeric, null);
                long v = n == 4 ? Int() : ((long)Int() << 32) | (uint)Int();
                return (NpgsqlDbType.Numeric, v / 10000m);
            }
            case 0x6F:
            {
                Byte();
                int n = Byte();
                if (n == 0) return (NpgsqlDbType.Timestamp, null);
                if (n == 4) return (NpgsqlDbType.Timestamp, base1900.AddDays(UShort()).AddMinutes(UShort()));
                var dias = Int();
                var tics = (uint)Int();
                return (NpgsqlDbType.Timestamp, base1900.AddDays(dias).AddTicks((long)Math.Round(tics * (decimal)TimeSpan.TicksPerSecond / 300m)));
            }
            case 0x6A: case 0x6C:
            {
                Byte(); Byte();
                int escala = Byte();
                int n = Byte();
                if (n == 0) return (NpgsqlDbType.Numeric, null);
                bool positivo = Byte() == 1;
                var mag = new BigInteger(Tomar(n - 1), isUnsigned: true);
                var v = (decimal)mag / (decimal)BigInteger.Pow(10, escala);
                return (NpgsqlDbType.Numeric, positivo ? v : -v);
            }
            case 0x2A:
            {
                int escala = Byte();
                int n = Byte();
                if (n == 0) return (NpgsqlDbType.Timestamp, null);
                var b = Tomar(n);
                long tiempo = 0;
                for (int i = n - 4; i >= 0; i--) tiempo = tiempo << 8 | b[i];
                int dias = b[n - 3] | b[n - 2] << 8 | b[n - 1] << 16;
                return (NpgsqlDbType.Timestamp, new DateTime(1, 1, 1).AddDays(dias).AddTicks(tiempo * (long)Math.Pow(10, 7 - escala)));
            }
            default:
                throw new NotSupportedException("Tipo de parametro TDS no soportado: 0x" + tipo.ToString("X2"));
        }
    }
}
