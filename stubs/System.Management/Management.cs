// Stand-in for WMI (root\cimv2 of this machine only): Win32_Process.Create and Win32_OperatingSystem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    /// <summary>\\server\namespace[:Class]</summary>
    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Match m = Regex.Match(path ?? "", @"^(?:\\\\([^\\]+)\\)?([^:]+)(?::(.+))?$");
            if (!m.Success)
                throw new ManagementException("Invalid object path ");
            Server = m.Groups[1].Success ? m.Groups[1].Value : ".";
            NamespacePath = m.Groups[2].Value;
            ClassName = m.Groups[3].Value;
        }

        public string Server { get; }
        public string NamespacePath { get; }
        public string ClassName { get; }

        // Reaches only this machine, as a remote WMI connection without a server behind it would fail.
        internal void Connect()
        {
            bool local = Server == "." || Server.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || Server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            if (!local)
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            // Any other namespace is refused, although WMI serves many; root\cimv2 is the only one
            // this stub knows.
            if (!NamespacePath.Equals(@"root\cimv2", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid namespace ");
        }
    }

    public class ManagementScope
    {
        readonly ManagementPath path;

        public ManagementScope(string path) : this(new ManagementPath(path)) { }

        public ManagementScope(ManagementPath path)
        {
            this.path = path;
        }

        internal ManagementPath Path => path;

        public void Connect()
        {
            path.Connect();
        }
    }

    public class ManagementBaseObject : System.ComponentModel.Component
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get => Properties.TryGetValue(propertyName, out object v) ? v : throw new ManagementException("Not found ");
            set
            {
                if (!Properties.ContainsKey(propertyName))
                    throw new ManagementException("Not found ");
                Properties[propertyName] = value;
            }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementClass : ManagementObject
    {
        readonly ManagementPath path;

        public ManagementClass(ManagementPath path)
        {
            this.path = path;
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            CheckCreate(methodName);
            var p = new ManagementBaseObject();
            // Only CommandLine is offered. WMI's Win32_Process.Create parameters also include
            // CurrentDirectory and ProcessStartupInformation.
            p.Properties["CommandLine"] = null;
            return p;
        }

        /// <summary>Win32_Process.Create: starts the command line here (a .exe under mono) and returns its code.</summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            // The options argument is ignored here.
            CheckCreate(methodName);
            var result = new ManagementBaseObject();
            result.Properties["ProcessId"] = null;
            Match m = Regex.Match((string)inParameters["CommandLine"] ?? "", @"^\s*(?:""([^""]*)""|(\S+))\s*(.*)$");
            if (!m.Success)
            {
                result.Properties["returnValue"] = 21u; // invalid parameter
                return result;
            }
            string file = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, args = m.Groups[3].Value;
            bool exe = file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);
            // Only a file at exactly the given path is started. Win32_Process.Create goes through
            // CreateProcess, which also searches the system path for a bare program name.
            if (!File.Exists(file))
            {
                result.Properties["returnValue"] = 9u; // path not found
                return result;
            }
            // The process gets no console, as one created through WMI: its input and output go
            // nowhere. A .exe runs under mono.
            var psi = new ProcessStartInfo("/bin/sh", $"-c 'exec \"$@\" </dev/null >/dev/null 2>&1' sh {(exe ? "mono " : "")}\"{file}\" {args}")
            {
                UseShellExecute = false,
            };
            result.Properties["ProcessId"] = (uint)Process.Start(psi).Id;
            result.Properties["returnValue"] = 0u;
            return result;
        }

        void CheckCreate(string methodName)
        {
            path.Connect();
            if (!path.ClassName.Equals("Win32_Process", StringComparison.OrdinalIgnoreCase) || methodName != "Create")
                throw new ManagementException("Method not found ");
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : System.ComponentModel.Component
    {
        readonly ManagementScope scope;
        readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        /// <summary>SELECT * | p1, p2 FROM Win32_OperatingSystem</summary>
        public ManagementObjectCollection Get()
        {
            scope.Path.Connect();
            // The pattern allows no WHERE clause, which WQL supports.
            Match m = Regex.Match(query.QueryString, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query ");
            if (!m.Groups[2].Value.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid class ");
            string home = Environment.GetEnvironmentVariable("SP_FARM_HOME")
                ?? throw new InvalidOperationException("SP_FARM_HOME is not set.");
            // Only these three Win32_OperatingSystem properties exist here, with WindowsDirectory
            // taken from SP_FARM_HOME. WMI's class has many more, and a query naming any other
            // property is refused as invalid.
            var os = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "WindowsDirectory", System.IO.Path.Combine(home, "Windows") },
                { "Version", Environment.OSVersion.Version.ToString() },
                { "OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit" },
            };
            var item = new ManagementObject();
            foreach (string name in m.Groups[1].Value.Split(',').Select(s => s.Trim()))
            {
                if (name == "*")
                    foreach (var kv in os)
                        item.Properties[kv.Key] = kv.Value;
                else if (os.ContainsKey(name))
                    item.Properties[name] = os[name];
                else
                    throw new ManagementException("Invalid query ");
            }
            return new ManagementObjectCollection(new List<ManagementBaseObject> { item });
        }
    }
}
