// Stand-in for SQL Server: SqlServer.exe --port N --data DIR [--init DIR], a TDS listener on 127.0.0.1 that runs T-SQL on SQLite.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer;

/// <summary>A request being executed, as sys.dm_exec_requests lists it.</summary>
public class Request
{
    public int Session;
    public string Db;
    public DateTime Start = DateTime.Now;
    public string Command = "";
    public long Reads, Writes;
}

public static class Server
{
    public static string Dir;
    /// <summary>
    /// No file is made for tempdb, model or msdb, so opening them fails until a file of that name
    /// exists, unlike SQL Server, where they always exist.
    /// </summary>
    static readonly List<string> Names = new List<string> { "master", "tempdb", "model", "msdb" };
    public static readonly ConcurrentDictionary<int, Request> Requests = new ConcurrentDictionary<int, Request>();
    static int nextSession = 50;

    public static int Main(string[] args)
    {
        int port = 1433;
        string init = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") Dir = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--init") init = args[i + 1];
        }
        if (Dir == null)
        {
            Console.Error.WriteLine("usage: SqlServer.exe --port N --data DIR [--init DIR]");
            return 2;
        }
        bool fresh = !Directory.Exists(Dir);
        Directory.CreateDirectory(Dir);
        foreach (string f in Directory.GetFiles(Dir, "*.db").OrderBy(f => f, StringComparer.OrdinalIgnoreCase)) Register(Path.GetFileNameWithoutExtension(f));
        if (!File.Exists(DbPath("master"))) CreateDb("master");
        if (fresh && init != null)
        {
            try
            {
                RunInit(init);
            }
            catch (SqlFault e)
            {
                Console.Error.WriteLine(e.Message);
                Directory.Delete(Dir, true);
                return 1;
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SqlServer listening on 127.0.0.1:" + port + ", data " + Dir);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            int id = Interlocked.Increment(ref nextSession);
            new Thread(() => new Session(client, id).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>Runs the *.sql files of the init folder in name order, batches split on lines holding only GO.</summary>
    static void RunInit(string dir)
    {
        using (var s = new Session(null, 0))
        {
            foreach (string f in Directory.GetFiles(dir, "*.sql").OrderBy(Path.GetFileName, StringComparer.Ordinal))
            {
                string[] batches = Regex.Split(File.ReadAllText(f), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                for (int b = 0; b < batches.Length; b++)
                {
                    try
                    {
                        s.RunBatch(batches[b], null, false);
                    }
                    catch (SqlFault e)
                    {
                        throw new SqlFault(Path.GetFileName(f) + ", batch " + (b + 1) + ": " + e.Message);
                    }
                }
            }
        }
    }

    static void Register(string name)
    {
        lock (Names)
        {
            if (!Names.Contains(name, StringComparer.OrdinalIgnoreCase)) Names.Add(name);
        }
    }

    /// <summary>Database ids by name: master is 1, user databases from 5 on.</summary>
    public static Dictionary<string, int> DbIds()
    {
        lock (Names)
        {
            // Ids follow registration order (the .db files by name at start-up, then later ones)
            // and are not stored, as SQL Server stores database_id. With beta.db alone, beta is 5;
            // create alpha and it is 6, but after a restart alpha is 5 and beta 6.
            return Names.Select((n, i) => new { n, i }).Where(x => x.i == 0 || x.i > 3).ToDictionary(x => x.n, x => x.i + 1, StringComparer.OrdinalIgnoreCase);
        }
    }

    public static string DbPath(string name) => Path.Combine(Dir, name + ".db");

    public static string Find(string name)
    {
        if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
        string f = Directory.GetFiles(Dir, "*.db").FirstOrDefault(x => Path.GetFileNameWithoutExtension(x).Equals(name, StringComparison.OrdinalIgnoreCase));
        if (f != null) Register(Path.GetFileNameWithoutExtension(f));
        return f == null ? null : Path.GetFileNameWithoutExtension(f);
    }

    public static void CreateDb(string name)
    {
        if (Find(name) != null) throw new SqlFault("Database '" + name + "' already exists. Choose a different database name.", 1801);
        if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) throw new SqlFault("Invalid database name '" + name + "'.", 102);
        new Sqlite(DbPath(name), name).Dispose();
        Register(name);
    }
}
