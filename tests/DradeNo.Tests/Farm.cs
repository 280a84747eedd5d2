/*
 * Builds a private copy of the sample farm under the temp folder for each instance, and points its
 * farm.xml at a loopback port picked for it. It then starts the database server from the stubs on
 * that port and waits until the server accepts connections. The constructor's order matters: the
 * copy must exist before farm.xml is edited and the log times are set, and the server is started
 * last with the copy's sql and sql-init folders. Run launches the program under Mono with
 * SP_FARM_HOME pointing at the copy, Sql, Count and Xml read the results back, and Dispose kills
 * the server and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DradeNo.Tests
{
    /// <summary>
    /// A fresh copy of the sample farm (stubs/farm) with its own SQL Server stand-in on a free
    /// port, as start.sh prepares it, and a way to run DradeNo.exe on it.
    /// </summary>
    public sealed class Farm : IDisposable
    {
        /// <summary>
        /// Resolved once, when the type is first used, by walking up from the test assembly to the
        /// folder holding DradeNo.sln.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The Debug net48 build of the program, which Run starts under mono, so it has to be built
        /// before the tests run.
        /// </summary>
        public static readonly string Exe = Path.Combine(Root, "src", "DradeNo", "bin", "Debug", "net48", "DradeNo.exe");

        /// <summary>
        /// Unique per instance, because the GUID in "N" form is 32 hex digits without hyphens, so
        /// farms opened side by side never share files.
        /// </summary>
        public string Home { get; }
        public int Port { get; }
        /// <summary>
        /// Kept so that Dispose can stop the server this farm started.
        /// </summary>
        readonly Process sqlServer;

        public Farm()
        {
            Home = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(Root, "stubs", "farm"), Home);
            Port = FreePort();
            // Only the literal text "localhost,14330" is rewritten, so a chosen port of 51234
            // gives "localhost,51234"; if farm.xml lacks that text it stays unchanged.
            Edit("farm.xml", xml => xml.Replace("localhost,14330", "localhost," + Port));
            foreach (var log in Directory.GetFiles(Path.Combine(Home, "Logs"), "*.log"))
            {
                // ULS files are picked by their times: the time in the name (SERVER-yyyyMMdd-HHmm).
                var stamp = Path.GetFileNameWithoutExtension(log).Split('-');
                // The last two dash-separated parts are joined as yyyyMMddHHmm, so a server name
                // with dashes of its own still parses; a name in any other form throws
                // FormatException.
                var time = DateTime.ParseExact(stamp[stamp.Length - 2] + stamp[stamp.Length - 1], "yyyyMMddHHmm", null);
                // Sets each file's write time to the time in its name, so the times do not depend
                // on when the copy was made.
                File.SetLastWriteTime(log, time);
            }
            // Admin share: \\localhost\path is /localhost/path under MONO_IOMAP=all.
            if (!Directory.Exists("/localhost"))
            {
                // Done only when /localhost is missing, and awaited so the link exists before the
                // server or the program touch an admin-share path.
                Process.Start("ln", "-s / /localhost").WaitForExit();
            }
            // The server gets the port and the copy's own data and init folders, and through Start
            // it runs in Home with the same environment as the program.
            sqlServer = Start("mono", Path.Combine(Root, "stubs", "SqlServer", "bin", "Debug", "net48", "SqlServer.exe"),
                "--port", Port.ToString(), "--data", Path.Combine(Home, "sql"), "--init", Path.Combine(Home, "sql-init"));
            // Polls at most 300 times, 100 ms apart, which is about 30 seconds; if the port never
            // answers, the constructor still returns and the first query fails instead.
            for (int i = 0; i < 300 && !Answers(Port); i++)
            {
                Thread.Sleep(100);
            }
        }

        public string ConnectionString(string database)
        {
            // Only the database differs between calls; the port is the one this farm's server
            // listens on.
            return string.Format("Data Source=localhost,{0};Initial Catalog={1};User ID=sa;Password=sa", Port, database);
        }

        public string PathOf(params string[] parts)
        {
            // Home always comes first: PathOf("Logs", "x.log") gives Home/Logs/x.log.
            return Path.Combine(new[] { Home }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Loaded afresh on each call, so it shows whatever the program has written to farm.xml
        /// since.
        /// </summary>
        public XDocument Xml() => XDocument.Load(PathOf("farm.xml"));

        /// <summary>The objects of farm.xml whose type has the class name.</summary>
        public static IEnumerable<XElement> Objects(XDocument xml, string type) => xml.Root.Elements().Where(o => ((string)o.Attribute("Type")).Split(',')[0].EndsWith("." + type));

        /// <summary>The rows a query of the database returns, each value as text (NULL as empty).</summary>
        public List<Dictionary<string, string>> Sql(string database, string sql)
        {
            // Each call opens and closes its own connection, so no connection stays open between
            // queries.
            using (var connection = new SqlConnection(ConnectionString(database)))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<Dictionary<string, string>>();
                    while (reader.Read())
                    {
                        // Keys are the column names and values are text in the current culture;
                        // NULL and an empty string both come back as "", and duplicate column
                        // names make ToDictionary throw.
                        rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader[i])));
                    }
                    return rows;
                }
            }
        }

        /// <summary>
        /// The count is aliased n so that it can be read back by name from the first and only row.
        /// </summary>
        public long Count(string database, string table) => long.Parse(Sql(database, "SELECT COUNT(*) AS [n] FROM [dbo].[" + table + "]")[0]["n"]);

        public void Edit(string file, Func<string, string> change)
        {
            // The whole file is read, passed through change, and written back in place.
            File.WriteAllText(PathOf(file), change(File.ReadAllText(PathOf(file))));
        }

        /// <summary>Runs DradeNo.exe with the arguments on this farm; returns what it printed.</summary>
        public string Run(params string[] args)
        {
            // Each argument is quoted by Start, so paths with spaces reach the program whole.
            using (var process = Start("mono", new[] { Exe }.Concat(args).ToArray()))
            {
                var output = new StringBuilder();
                // The handlers run on pool threads, possibly at the same moment, so both append
                // under one lock; the null Data that ends each stream adds an empty line.
                process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Waits two minutes (120000 ms) and kills the program if it is still running, so a
                // hung run returns what it printed up to then.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                }
                // With no timeout, this waits for the redirected streams to finish as well, so
                // output is complete before it is read without the lock.
                process.WaitForExit();
                return output.ToString();
            }
        }

        Process Start(string file, params string[] args)
        {
            // Each argument is wrapped in double quotes and inner quotes become \", so a b"c is
            // passed as "a b\"c".
            var info = new ProcessStartInfo(file, string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                // Shell execution must be off for the redirections and the environment variables
                // below to apply.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WorkingDirectory = Home,
            };
            // Tells the child process which farm copy to work on; Open in RuleTests sets the same
            // variable for this process.
            info.EnvironmentVariables["SP_FARM_HOME"] = Home;
            // Lets Mono resolve Windows-style paths, such as the admin share above, on this file
            // system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the server has already exited; that case
            // is ignored. An IOException while deleting leaves the copy behind.
            try { sqlServer.Kill(); sqlServer.WaitForExit(); } catch (InvalidOperationException) { }
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }

        static bool Answers(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    // Any successful connect means the server is listening; the client is closed
                    // again at once.
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        static int FreePort()
        {
            // Port 0 lets the operating system pick a free port; stopping the listener releases it
            // for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void CopyDirectory(string from, string to)
        {
            // Used only on a fresh Home; File.Copy does not overwrite, so an existing target file
            // would throw.
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var dir in Directory.GetDirectories(from))
            {
                CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        static string FindRoot()
        {
            // The test assembly, not the runner: with -noappdomain the base directory is the runner's.
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(Farm).Assembly.Location));
            // Climbs one parent at a time until the solution file is found.
            while (!File.Exists(Path.Combine(dir.FullName, "DradeNo.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
