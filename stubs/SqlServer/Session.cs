// Stand-in for SQL Server: one client connection; logs in, runs batches and RPCs on the session's SQLite database.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer;

public sealed class Session : IDisposable
{
    readonly TcpClient client;
    readonly int id;
    Stream net;
    TdsOut o = new TdsOut();
    Sqlite db;
    string loginDb = "master";
    bool nocount, fmtonly, browse;
    int packetSize = 4096;
    volatile bool attn;
    Request req;

    public Session(TcpClient client, int id)
    {
        this.client = client;
        this.id = id;
        if (client == null) Use("master", false);
    }

    public void Dispose()
    {
        lock (this)
        {
            db?.Dispose();
            db = null;
        }
    }

    /// <summary>Serves the connection; a reader thread queues messages and turns an attention into an interrupt.</summary>
    public void Run()
    {
        var queue = new BlockingCollection<Tuple<byte, byte, byte[]>>();
        try
        {
            net = client.GetStream();
            new Thread(() =>
            {
                try
                {
                    for (var m = Read(); ; m = Read())
                    {
                        if (m.Item1 == 6) Cancel();
                        queue.Add(m);
                    }
                }
                catch (Exception)
                {
                    Cancel();
                    queue.CompleteAdding();
                }
            }) { IsBackground = true }.Start();
            foreach (var m in queue.GetConsumingEnumerable()) Handle(m.Item1, m.Item2, m.Item3);
        }
        catch (IOException)
        {
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("session " + id + ": " + e);
        }
        finally
        {
            Dispose();
            client.Close();
        }
    }

    void Cancel()
    {
        attn = true;
        lock (this)
        {
            db?.Interrupt();
        }
    }

    Tuple<byte, byte, byte[]> Read()
    {
        var ms = new MemoryStream();
        byte[] first = null;
        for (byte[] h = ReadN(8); ; h = ReadN(8))
        {
            first = first ?? h;
            byte[] body = ReadN((h[2] << 8 | h[3]) - 8);
            ms.Write(body, 0, body.Length);
            if ((h[1] & 1) != 0) return Tuple.Create(first[0], first[1], ms.ToArray());
        }
    }

    byte[] ReadN(int n)
    {
        var b = new byte[n];
        for (int got = 0, k; got < n; got += k)
        {
            if ((k = net.Read(b, got, n - got)) <= 0) throw new IOException("closed");
        }
        return b;
    }

    void Send() => o.Send(net, packetSize, id);

    void Handle(byte type, byte status, byte[] data)
    {
        if (type == 0x12)
        {
            // PRELOGIN: version 12.0.2000, encryption not supported, instance OK, no MARS.
            o.Raw(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 12, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
        }
        else if (type == 0x10)
        {
            Login(data);
            return;
        }
        else if (type == 1 || type == 3)
        {
            if ((status & 0x18) != 0) Reset();
            Execute(type, data);
            return;
        }
        else if (type == 6)
        {
            o = new TdsOut();
            o.Done(0xFD, 0x20, 0, 0);
            attn = false;
        }
        else
        {
            // Bulk load (7) and transaction manager (14) requests, which SQL Server serves, land
            // here and are refused.
            o.Error(new SqlFault("Request type " + type + " is not supported by this server."));
            o.Done(0xFD, 2, 0, 0);
        }
        Send();
    }

    /// <summary>LOGIN7: any SQL login; the database is the login's Initial Catalog.</summary>
    void Login(byte[] data)
    {
        var r = new TdsIn(data);
        int size = BitConverter.ToInt32(data, 8);
        string user = r.At(40), name = r.At(68);
        name = name.Length == 0 ? "master" : name;
        string real = Server.Find(name);
        // A LOGIN7 flagged for integrated Windows security is refused with 18452 even when the
        // database exists, whereas SQL Server would authenticate such a login through Windows.
        if ((data[25] & 0x80) != 0 || real == null)
        {
            if (real == null) o.Error(new SqlFault("Cannot open database \"" + name + "\" requested by the login. The login failed.", 4060, 11));
            o.Error(real == null ? new SqlFault("Login failed for user '" + user + "'.", 18456, 14)
                : new SqlFault("Login failed. The login is from an untrusted domain and cannot be used with Windows authentication.", 18452, 14));
            o.Done(0xFD, 2, 0, 0);
            Send();
            throw new IOException("login failed");
        }
        loginDb = real;
        Use(real, true);
        o.Token(0xE3, () =>
        {
            o.U8(7);
            o.U8(5);
            o.Raw(TdsOut.Collation);
            o.U8(0);
        });
        // Any requested packet size of 512 or more is granted, with no upper cap such as SQL
        // Server's 32767. A smaller request keeps 4096 and sends no change.
        if (size >= 512) o.Env(4, size.ToString(), "4096");
        o.Token(0xAD, () =>
        {
            o.U8(1);
            // The same TDS version is acknowledged whatever the LOGIN7 packet asked for, whereas
            // SQL Server answers with one both sides support.
            o.Raw(new byte[] { 0x74, 0, 0, 4 });
            o.BStr("Microsoft SQL Server");
            o.Raw(new byte[] { 12, 0, 0x07, 0xD0 });
        });
        o.Done(0xFD, 0, 0, 0);
        Send();
        if (size >= 512) packetSize = size;
    }

    /// <summary>A pooled connection's reset: the login's database and default options again.</summary>
    void Reset()
    {
        // Only NOCOUNT, FMTONLY, NO_BROWSETABLE and the database go back, whereas SQL Server's
        // reset also restores the other session settings.
        nocount = fmtonly = browse = false;
        if (db.Name != loginDb) Use(loginDb, false);
    }

    void Use(string name, bool env)
    {
        string real = Server.Find(name) ?? throw new SqlFault("Database '" + name + "' does not exist. Make sure that the name is entered correctly.", 911);
        string old = db?.Name ?? "master";
        var next = new Sqlite(Server.DbPath(real), real);
        lock (this)
        {
            db?.Dispose();
            db = next;
        }
        if (req != null) req.Db = real;
        if (env) o.Env(1, real, old);
    }

    void Execute(byte type, byte[] data)
    {
        Server.Requests[id] = req = new Request { Session = id, Db = db.Name };
        try
        {
            var r = new TdsIn(data);
            r.P = r.I32();
            if (type == 1) Guard(0xFD, () => RunBatch(r.Rest(), null, false));
            else Guard(0xFE, () =>
            {
                while (r.More)
                {
                    int len = r.U16();
                    // Of the numbered system procedures only 10, sp_executesql, is known.
                    // sp_prepare, sp_execute, the cursor procedures and the rest become sp_unknown
                    // and fail as an unknown procedure.
                    string proc = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unknown") : r.Str(len);
                    r.U16();
                    var args = new List<KeyValuePair<string, object>>();
                    while (r.More && r.Peek != 0xFF && r.Peek != 0x80 && r.Peek != 0xFE)
                    {
                        string n = r.BStr();
                        r.U8();
                        args.Add(new KeyValuePair<string, object>(n, r.Value()));
                    }
                    if (r.More) r.U8();
                    Proc(proc, args, true);
                    o.U8(0x79);
                    o.I32(0);
                    o.Done(0xFE, 0, 0, 0);
                }
            });
        }
        finally
        {
            Server.Requests.TryRemove(id, out _);
            req = null;
        }
        if (attn) o = new TdsOut();
        else Send();
    }

    bool Guard(byte done, Action a)
    {
        try
        {
            a();
            if (done == 0xFD && !o.HasDone) o.Done(0xFD, 0, 0, 0);
            return true;
        }
        catch (Exception e)
        {
            o.Error(e as SqlFault ?? new SqlFault(e.Message));
            o.Done(done, 2, 0, 0);
            return false;
        }
    }

    /// <summary>Runs a T-SQL batch statement by statement; its table variables live until its end.</summary>
    public void RunBatch(string sql, Dictionary<string, object> prms, bool inProc)
    {
        var c = new Ctx();
        var owner = db;
        try
        {
            foreach (var st in Tsql.Split(Tsql.Tokenize(sql)))
            {
                if (attn) throw new SqlFault("Operation cancelled by user.", 0);
                Statement(st, prms, c, (byte)(inProc ? 0xFF : 0xFD));
            }
        }
        finally
        {
            if (db == owner) c.TableVars.ForEach(v => db.Exec("DROP TABLE IF EXISTS temp." + new Tok(K.Ident, v).Sql));
        }
    }

    void Statement(List<Tok> st, Dictionary<string, object> prms, Ctx c, byte done)
    {
        string w = st[0].T.ToUpperInvariant();
        if (req != null) req.Command = w == "EXEC" ? "EXECUTE" : w;
        c.Db = db.Name;
        c.NeedRequests = false;
        c.Identity = null;
        bool create = w == "CREATE" && st.Count > 2;
        // GRANT and CREATE ROLE succeed here without any effect, unlike SQL Server, which records
        // the permission or role.
        if (w == "USE" && st.Count > 1) Use(st[1].T, true);
        else if (create && st[1].Is("DATABASE")) Server.CreateDb(st[2].T);
        else if (w == "GRANT" || create && st[1].Is("ROLE")) { }
        else if (w == "SET") Set(st);
        else if (w == "EXEC") Exec(st);
        else if (w == "DECLARE")
        {
            if (st.Count < 4 || st[1].K != K.Var || !st[2].Is("TABLE")) throw new SqlFault("Only table variables can be declared on this server.");
            c.TableVars.Add(st[1].T);
            db.Exec("DROP TABLE IF EXISTS temp." + new Tok(K.Ident, st[1].T).Sql);
            db.Exec(Tsql.Rewrite(st, c));
        }
        else
        {
            string sql = Tsql.Rewrite(st, c);
            if (c.NeedRequests) FillRequests();
            Run(sql, prms, w, done);
            if (c.Identity != null && !fmtonly) db.Exec("INSERT INTO __identity VALUES (?, ?, ?)", c.Identity);
            return;
        }
        o.Done(done, 0, 0, 0);
    }

    /// <summary>SET options: NOCOUNT, FMTONLY and NO_BROWSETABLE act, the others are accepted.</summary>
    void Set(List<Tok> st)
    {
        var names = new List<string>();
        foreach (Tok t in st.Skip(1))
        {
            if (t.K == K.Var) throw new SqlFault("Variables are not supported by this server.");
            if (t.Is("ON", "OFF"))
            {
                bool on = t.Is("ON");
                nocount = names.Contains("NOCOUNT") ? on : nocount;
                fmtonly = names.Contains("FMTONLY") ? on : fmtonly;
                browse = names.Contains("NO_BROWSETABLE") ? on : browse;
                names.Clear();
            }
            else if (t.IsName) names.Add(t.T.ToUpperInvariant());
        }
    }

    void Exec(List<Tok> st)
    {
        int i = 2;
        var args = new List<KeyValuePair<string, object>>();
        while (i < st.Count)
        {
            string key = "";
            if (i + 1 < st.Count && st[i].K == K.Var && st[i + 1].IsOp("="))
            {
                key = st[i].T;
                i += 2;
            }
            Tok t = st[i++];
            object v = t.K == K.Num ? long.Parse(t.T) : (object)t.T;
            args.Add(new KeyValuePair<string, object>(key, v));
            if (i < st.Count && st[i].IsOp(",")) i++;
        }
        Proc(st[1].T, args, false);
    }

    static object Param(Dictionary<string, object> prms, string name)
    {
        object v = null;
        if (prms?.TryGetValue(name, out v) != true) throw new SqlFault("Must declare the scalar variable \"" + name + "\".", 137);
        return v;
    }

    /// <summary>
    /// Only sp_executesql, sp_reset_connection and the two extended property procedures are known.
    /// Every other system or user procedure fails with 2812.
    /// </summary>
    void Proc(string name, List<KeyValuePair<string, object>> args, bool rpc)
    {
        string p = name.ToLowerInvariant();
        if (p == "sp_executesql")
        {
            // SET options made inside sp_executesql end with it, as on SQL Server.
            bool[] saved = { nocount, fmtonly, browse };
            try
            {
                // The second argument, the parameter definition string, is skipped, so values keep
                // the types they arrived with rather than the declared types SQL Server would
                // convert them to.
                RunBatch(args.Count > 0 ? (string)args[0].Value : "", args.Skip(2).ToDictionary(a => a.Key, a => a.Value, StringComparer.OrdinalIgnoreCase), rpc);
            }
            finally
            {
                nocount = saved[0];
                fmtonly = saved[1];
                browse = saved[2];
            }
        }
        else if (p == "sp_reset_connection") Reset();
        else if (p == "sp_addextendedproperty" || p == "sp_updateextendedproperty")
        {
            // Database extended properties (class 0), as sys.extended_properties lists them.
            string[] keys = { "@name", "@value", "@level0type" };
            Func<int, object> arg = k => args.FirstOrDefault(a => a.Key.Equals(keys[k], StringComparison.OrdinalIgnoreCase)).Value;
            if (arg(2) != null || args.Count > 3) throw new SqlFault("Only database extended properties (no level0type) are supported by this server.");
            string n = Convert.ToString(arg(0));
            bool exists = db.Query("SELECT 1 FROM __extended_properties WHERE class = 0 AND name = ?", n).Count > 0;
            if (p[3] == 'a' && exists) throw new SqlFault("Property cannot be added. Property '" + n + "' already exists for 'object specified'.", 15233);
            if (p[3] == 'u' && !exists) throw new SqlFault("Property cannot be updated or deleted. Property '" + n + "' does not exist for 'object specified'.", 15217);
            db.Exec(exists ? "UPDATE __extended_properties SET value = ?2 WHERE class = 0 AND name = ?1" : "INSERT INTO __extended_properties VALUES (0, 'DATABASE', 0, 0, ?1, ?2)", n, arg(1));
        }
        else throw new SqlFault("Could not find stored procedure '" + name + "'.", 2812);
    }

    /// <summary>sys.dm_exec_requests: the requests this server is executing now.</summary>
    void FillRequests()
    {
        db.Exec("DROP TABLE IF EXISTS temp.__dm_exec_requests");
        db.Exec("CREATE TEMP TABLE __dm_exec_requests (session_id int, database_id int, start_time datetime COLLATE DT, status nvarchar(30) COLLATE NOCASE, "
            + "command nvarchar(32) COLLATE NOCASE, blocking_session_id int, wait_type nvarchar(60) COLLATE NOCASE, reads bigint, writes bigint)");
        foreach (Request q in Server.Requests.Values)
        {
            // Every request shows status running, no blocking session and no wait type whatever it
            // is doing, whereas SQL Server reports each request's real state.
            db.Exec("INSERT INTO temp.__dm_exec_requests VALUES (?, ?, ?, 'running', ?, 0, NULL, ?, ?)", q.Session, Server.DbIds()[q.Db], q.Start, q.Command, q.Reads, q.Writes);
        }
    }

    void Run(string sql, Dictionary<string, object> prms, string verb, byte done)
    {
        IntPtr stmt = db.Prepare(sql);
        try
        {
            for (int i = 1; i <= Sqlite.sqlite3_bind_parameter_count(stmt); i++) Sqlite.Bind(stmt, i, Param(prms, Sqlite.ParamName(stmt, i)));
            int n = Sqlite.sqlite3_column_count(stmt);
            if (n == 0)
            {
                int cmd = verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0;
                while (!fmtonly && db.Step(stmt)) { }
                int count = cmd != 0 && !fmtonly ? db.Changes : 0;
                if (req != null) req.Writes += count;
                o.Done(done, cmd != 0 && !nocount && !fmtonly ? 0x10 : 0, cmd, count);
                return;
            }
            var cols = new List<Col>();
            var decl = new string[n];
            for (int i = 0; i < n; i++)
            {
                var c = new Col { Name = Sqlite.ColName(stmt, i), Table = Sqlite.ColTable(stmt, i), Origin = Sqlite.ColOrigin(stmt, i) };
                // An expression without an alias has no column name, as on SQL Server.
                if (c.Origin == null && !Regex.IsMatch(c.Name, "^[A-Za-z_][A-Za-z0-9_]*$") && !sql.Contains(new Tok(K.Ident, c.Name).Sql)) c.Name = "";
                decl[i] = Sqlite.ColDecl(stmt, i);
                bool nn, pk, ai;
                if (c.Table != null && db.ColumnInfo(c.Table, c.Origin, out nn, out pk, out ai))
                {
                    c.Nullable = !nn;
                    c.Key = pk;
                    c.Identity = ai;
                    if (ai) decl[i] = db.Query("SELECT type FROM __identity WHERE tbl = ? AND col = ?", c.Table, c.Origin).Select(x => (string)x[0]).FirstOrDefault() ?? "bigint";
                }
                cols.Add(c);
            }
            // All rows are read before any is sent, so a large result is held in memory, whereas
            // SQL Server streams rows as it produces them.
            var rows = new List<object[]>();
            while (!fmtonly && db.Step(stmt))
            {
                if (attn) throw new SqlFault("Operation cancelled by user.", 0);
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = Sqlite.Value(stmt, i);
                rows.Add(row);
            }
            for (int i = 0; i < n; i++) cols[i].Resolve(decl[i], rows, i);
            o.ColMetadata(cols);
            if (browse) o.Browse(cols);
            rows.ForEach(row => o.Row(cols, row));
            if (req != null) req.Reads += rows.Count;
            o.Done(done, nocount ? 0 : 0x10, 0xC1, rows.Count);
        }
        finally
        {
            Sqlite.sqlite3_finalize(stmt);
        }
    }
}
