// Stand-in for the SharePoint farm, its servers, services, service instances, features, solutions and databases (kept in farm.xml).
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>
    /// This stub has only these three roles, while SharePoint's enumeration also has others, such
    /// as WebFrontEnd.
    /// </summary>
    public enum SPServerRole { Invalid, Application, SingleServer }

    public class SPFarm : SPPersistedObject
    {
        protected SPFarm()
        {
        }

        /// <summary>The farm of SP_FARM_HOME/farm.xml (loaded once per process), or null when there is none.</summary>
        public static SPFarm Local => FarmStore.Current?.Farm;

        public SPTimerService TimerService => GetChild<SPTimerService>();

        public SPServerCollection Servers => new SPServerCollection(this);

        public IEnumerable<SPService> Services => store.Children<SPService>(this);

        public SPFeatureDefinitionCollection FeatureDefinitions => new SPFeatureDefinitionCollection(this);

        public SPSolutionCollection Solutions => new SPSolutionCollection(this);

        public SPPersistedObject GetObject(Guid id) => store.Get(id);
    }

    public class SPServerCollection : SPPersistedObjectCollection<SPServer>
    {
        internal SPServerCollection(SPFarm farm) : base(() => farm.store.Children<SPServer>(farm))
        {
        }
    }

    public class SPFeatureDefinitionCollection : SPPersistedObjectCollection<SPFeatureDefinition>
    {
        private readonly SPFarm farm;

        internal SPFeatureDefinitionCollection(SPFarm farm) : base(() => farm.store.Children<SPFeatureDefinition>(farm))
        {
            this.farm = farm;
        }

        /// <summary>
        /// Installs the feature whose manifest is $SP_FARM_HOME/15/TEMPLATE/FEATURES/path (its root
        /// element's Id attribute is the definition's Id, its folder the definition's Name).
        /// </summary>
        public SPFeatureDefinition Add(string relativePathToFeatureManifest, Guid solutionId, bool force)
        {
            var file = FarmStore.Resolve(Path.Combine(Path.Combine("15", "TEMPLATE", "FEATURES"), relativePathToFeatureManifest));
            var id = Guid.Parse((string)XDocument.Load(file).Root.Attribute("Id"));
            if (farm.GetObject(id) is SPFeatureDefinition existing)
            {
                // With force set, the stub returns the stored definition unchanged and does not
                // reread the manifest, whereas SharePoint installs the feature again over the
                // existing one.
                return force ? existing : throw new InvalidOperationException(string.Format("A feature with ID {0} has already been installed in this farm.", id));
            }
            var name = relativePathToFeatureManifest.Replace('\\', '/').Split('/')[0];
            var definition = new SPFeatureDefinition(name, farm, id);
            definition.Update();
            return definition;
        }
    }

    public class SPSolutionCollection : SPPersistedObjectCollection<SPSolution>
    {
        internal SPSolutionCollection(SPFarm farm) : base(() => farm.store.Children<SPSolution>(farm))
        {
        }
    }

    /// <summary>A solution package (Name = file name); Status Offline when not deployed.</summary>
    public class SPSolution : SPPersistedObject
    {
        protected SPSolution()
        {
        }
    }

    /// <summary>A feature definition installed in the farm; DisplayName = the feature folder name.</summary>
    public class SPFeatureDefinition : SPPersistedObject
    {
        protected SPFeatureDefinition()
        {
        }

        internal SPFeatureDefinition(string name, SPFarm farm, Guid id) : base(name, farm, id)
        {
        }
    }

    public class SPServer : SPPersistedObject
    {
        [Persisted]
        private SPServerRole m_Role = SPServerRole.Application;

        protected SPServer()
        {
        }

        internal SPServer(string name, SPFarm farm, SPServerRole role) : base(name, farm)
        {
            m_Role = role;
        }

        public SPServerRole Role => m_Role;
    }

    public class SPService : SPPersistedObject
    {
        protected SPService()
        {
        }

        public SPServiceInstanceCollection Instances => new SPServiceInstanceCollection(this);
    }

    public class SPServiceInstanceCollection : SPPersistedObjectCollection<SPServiceInstance>
    {
        internal SPServiceInstanceCollection(SPService service) : base(() => service.store?.All<SPServiceInstance>().Where(i => i.Service == service))
        {
        }
    }

    /// <summary>A service running on a server: a child of the server, bound to its service.</summary>
    public class SPServiceInstance : SPPersistedObject
    {
        [Persisted]
        private SPService m_Service;

        protected SPServiceInstance()
        {
        }

        internal SPServiceInstance(string name, SPServer server, SPService service) : base(name, server)
        {
            m_Service = service;
        }

        public SPServer Server => Parent as SPServer;

        public SPService Service => m_Service;
    }

    public class SPTimerServiceInstance : SPServiceInstance
    {
        protected SPTimerServiceInstance()
        {
        }
    }

    public class SPWebServiceInstance : SPServiceInstance
    {
        protected SPWebServiceInstance()
        {
        }
    }

    public class SPWebServiceInstanceCollection : SPPersistedObjectCollection<SPWebServiceInstance>
    {
        public SPWebServiceInstanceCollection(SPServer server) : base(() => server.store?.Children<SPWebServiceInstance>(server))
        {
        }
    }

    public class SPDatabaseService : SPService
    {
        protected SPDatabaseService()
        {
        }
    }

    /// <summary>A SQL Server (instance): a child of the database server (an SPServer of role Invalid).</summary>
    public class SPDatabaseServiceInstance : SPServiceInstance
    {
        protected SPDatabaseServiceInstance()
        {
        }

        private SPDatabaseServiceInstance(string name, SPServer server, SPService service) : base(name, server, service)
        {
        }

        /// <summary>
        /// Stand-in helper: the farm's instance for a data source "server[,port][\instance]",
        /// creating (and saving) the database server and instance when the farm has none.
        /// </summary>
        public static SPDatabaseServiceInstance Ensure(string dataSource)
        {
            var farm = SPFarm.Local ?? throw new InvalidOperationException("There is no farm.");
            var parts = dataSource.Split(new[] { '\\' }, 2);
            var instanceName = parts.Length > 1 ? parts[1] : string.Empty;
            var server = farm.Servers[parts[0]];
            if (server == null)
            {
                server = new SPServer(parts[0], farm, SPServerRole.Invalid);
                server.Update();
            }
            var instance = server.GetChild<SPDatabaseServiceInstance>(instanceName);
            if (instance == null)
            {
                instance = new SPDatabaseServiceInstance(instanceName, server, farm.GetChild<SPDatabaseService>());
                instance.Update();
            }
            return instance;
        }
    }

    /// <summary>A SQL database: a child of its SPDatabaseServiceInstance.</summary>
    public class SPDatabase : SPPersistedObject
    {
        [Persisted]
        private string m_Username;
        [Persisted]
        private string m_Password;

        protected SPDatabase()
        {
        }

        protected SPDatabase(string name, SPDatabaseServiceInstance serviceInstance) : base(name, serviceInstance)
        {
        }

        public string Username { get => m_Username; set => m_Username = value; }

        public string Password { get => m_Password; set => m_Password = value; }

        public SPDatabaseServiceInstance ServiceInstance => Parent as SPDatabaseServiceInstance;

        public SPServer Server => ServiceInstance?.Server;

        /// <summary>SQL authentication when Username is set, Windows authentication otherwise.</summary>
        public string DatabaseConnectionString
        {
            get
            {
                var instance = ServiceInstance;
                var b = new SqlConnectionStringBuilder
                {
                    DataSource = instance == null ? string.Empty
                        : string.IsNullOrEmpty(instance.Name) ? instance.Server.Name : instance.Server.Name + "\\" + instance.Name,
                    InitialCatalog = Name,
                };
                if (string.IsNullOrEmpty(m_Username))
                {
                    b.IntegratedSecurity = true;
                }
                else
                {
                    b.UserID = m_Username;
                    b.Password = m_Password ?? string.Empty;
                }
                return b.ConnectionString;
            }
        }
    }

    public class SPContentDatabase : SPDatabase
    {
        [Persisted]
        private SPWebApplication m_WebApplication;

        protected SPContentDatabase()
        {
        }

        public SPWebApplication WebApplication => m_WebApplication;
    }

    public class SPContentDatabaseCollection : SPPersistedObjectCollection<SPContentDatabase>
    {
        internal SPContentDatabaseCollection(SPWebApplication app) : base(() => app.store?.All<SPContentDatabase>().Where(d => d.WebApplication == app))
        {
        }
    }

    public class SPDiagnosticsService : SPService
    {
        [Persisted]
        private string m_LogLocation;

        protected SPDiagnosticsService()
        {
        }

        public static SPDiagnosticsService Local => SPFarm.Local?.GetChild<SPDiagnosticsService>();

        /// <summary>The ULS folder; a relative path is resolved against SP_FARM_HOME.</summary>
        public string LogLocation => string.IsNullOrEmpty(m_LogLocation) ? m_LogLocation : FarmStore.Resolve(m_LogLocation);
    }
}
