// Stand-in for Windows service control: services and their status live in $SP_FARM_HOME/services.xml.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
    }

    /// <summary>
    /// services.xml: &lt;services&gt;&lt;machine name="m"&gt;&lt;service name="s" displayName="d" status="Running"/&gt;...
    /// Stop and Start write StopPending / StartPending; the next read of a pending service finds it
    /// completed (Stopped / Running), as the service control manager would.
    /// </summary>
    public class ServiceController : System.ComponentModel.Component
    {
        readonly string name, machineName;
        ServiceControllerStatus? status;

        public ServiceController(string name, string machineName)
        {
            this.name = name;
            this.machineName = machineName;
        }

        public ServiceControllerStatus Status => status ?? (status = Read()).Value;

        public void Stop()
        {
            if (Change(ServiceControllerStatus.Running, ServiceControllerStatus.StopPending) == null)
                throw new InvalidOperationException($"Cannot stop {name} service on computer '{machineName}'. The service has not been started.");
        }

        public void Start()
        {
            if (Change(ServiceControllerStatus.Stopped, ServiceControllerStatus.StartPending) == null)
                throw new InvalidOperationException($"Cannot start service {name} on computer '{machineName}'. An instance of the service is already running.");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while ((status = Read()) != desiredStatus)
                Thread.Sleep(250);
        }

        ServiceControllerStatus Read()
        {
            return Change(null, null).Value;
        }

        // Loads the service's entry, completes a pending state, then applies from -> to if the status
        // is 'from'; saves and returns the status read (null if 'from' did not match).
        ServiceControllerStatus? Change(ServiceControllerStatus? from, ServiceControllerStatus? to)
        {
            string home = Environment.GetEnvironmentVariable("SP_FARM_HOME")
                ?? throw new InvalidOperationException("SP_FARM_HOME is not set.");
            string file = Path.Combine(home, "services.xml");
            XDocument doc = XDocument.Load(file);
            XElement service = doc.Root.Elements("machine")
                .Where(m => string.Equals((string)m.Attribute("name"), machineName, StringComparison.OrdinalIgnoreCase))
                .Elements("service")
                .FirstOrDefault(s => string.Equals((string)s.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals((string)s.Attribute("displayName"), name, StringComparison.OrdinalIgnoreCase));
            if (service == null)
                throw new InvalidOperationException($"Cannot open {name} service on computer '{machineName}'.");
            var current = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)service.Attribute("status"), true);
            ServiceControllerStatus next = current == ServiceControllerStatus.StopPending ? ServiceControllerStatus.Stopped
                : current == ServiceControllerStatus.StartPending ? ServiceControllerStatus.Running : current;
            if (from != null && next != from)
                return null;
            status = null;
            if (to != null)
                next = to.Value;
            if (next != current)
            {
                service.SetAttributeValue("status", next.ToString());
                doc.Save(file);
            }
            return current;
        }
    }
}
