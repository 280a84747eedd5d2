// Stand-in for the analytics add-on's farm configuration (MLConfig, a persisted child of the farm) and its parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using MAPILab.SharePoint.Statistics.Common;
using MAPILab.SharePoint.Statistics.Licensing;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Administration
{
    /// <summary>The add-on's settings: one object under the farm, kept in farm.xml.</summary>
    public class MLConfig : SPPersistedObject
    {
        [Persisted]
        private Guid m_StatDatabaseId;
        [Persisted]
        private Guid m_QueueDatabaseId;
        [Persisted]
        private MLPolicies m_Policies = new MLPolicies();
        [Persisted]
        private MLCustomXmlReports m_CustomReports = new MLCustomXmlReports();
        [Persisted]
        private MLLicenseStatus m_LicenseStatus = new MLLicenseStatus();
        [Persisted]
        private MLDataFilterRules m_DataFilterRules = new MLDataFilterRules();
        [Persisted]
        private MLDataFilterRules m_EffectiveDataFilterRules = new MLDataFilterRules();
        [Persisted]
        private MLAdditionalFarm[] m_AdditionalFarms = new MLAdditionalFarm[0];
        [Persisted]
        private MLAdditionalFieldsCollection2 m_AdditionalFields = new MLAdditionalFieldsCollection2();
        [Persisted]
        private bool m_PrepareReportWithQueueDisable;
        [Persisted]
        private bool m_UseDefaultTheme;

        public MLConfig()
        {
        }

        internal MLConfig(SPFarm farm) : base("MLConfig", farm)
        {
        }

        /// <summary>The farm's configuration object (the farm keeps one instance of it), or null when the add-on has none.</summary>
        public static MLConfig Local => SPFarm.Local?.GetChild<MLConfig>();

        public Guid StatDatabaseId { get => m_StatDatabaseId; set => m_StatDatabaseId = value; }

        public Guid QueueDatabaseId { get => m_QueueDatabaseId; set => m_QueueDatabaseId = value; }

        public MLStatDatabase StatDatabase => m_StatDatabaseId == Guid.Empty ? null : SPFarm.Local.GetObject(m_StatDatabaseId) as MLStatDatabase;

        public MLQueueDatabase QueueDatabase => m_QueueDatabaseId == Guid.Empty ? null : SPFarm.Local.GetObject(m_QueueDatabaseId) as MLQueueDatabase;

        public MLPolicies Policies => m_Policies ?? (m_Policies = new MLPolicies());

        public MLCustomXmlReports CustomReports => m_CustomReports ?? (m_CustomReports = new MLCustomXmlReports());

        public MLLicenseStatus LicenseStatus => m_LicenseStatus ?? (m_LicenseStatus = new MLLicenseStatus());

        /// <summary>The rules being edited, not yet in force.</summary>
        public MLDataFilterRules DataFilterRules { get => m_DataFilterRules; set => m_DataFilterRules = value; }

        /// <summary>The data collection filter rules in force.</summary>
        public MLDataFilterRules EffectiveDataFilterRules => m_EffectiveDataFilterRules ?? (m_EffectiveDataFilterRules = new MLDataFilterRules());

        public MLAdditionalFarm[] AdditionalFarms { get => m_AdditionalFarms ?? new MLAdditionalFarm[0]; set => m_AdditionalFarms = value; }

        public MLAdditionalFieldsCollection2 AdditionalFields { get => m_AdditionalFields ?? (m_AdditionalFields = new MLAdditionalFieldsCollection2()); set => m_AdditionalFields = value; }

        public bool PrepareReportWithQueueDisable { get => m_PrepareReportWithQueueDisable; set => m_PrepareReportWithQueueDisable = value; }

        public bool UseDefaultTheme { get => m_UseDefaultTheme; set => m_UseDefaultTheme = value; }
    }

    /// <summary>Another farm whose statistics database the reports can include.</summary>
    public class MLAdditionalFarm
    {
        [Persisted]
        private string m_ServerName;
        [Persisted]
        private string m_Database;
        [Persisted]
        private string m_Name;
        [Persisted]
        private string m_User;
        [Persisted]
        private string m_Password;

        private MLAdditionalFarm()
        {
        }

        public MLAdditionalFarm(string serverName, string database, string name) : this(serverName, database, null, null, name)
        {
        }

        public MLAdditionalFarm(string serverName, string database, string user, string password, string name)
        {
            m_ServerName = serverName;
            m_Database = database;
            m_User = user;
            m_Password = password;
            m_Name = name;
        }

        public string ServerName => m_ServerName;

        public string Database => m_Database;

        public string Name => m_Name;

        public string User => m_User;

        public string Password => m_Password;

        public bool IsWindowsAuthentication => string.IsNullOrEmpty(m_User);
    }

    /// <summary>Where an additional field's value comes from.</summary>
    public enum MLAdditionalFieldType2
    {
        None,
        UserProfile
    }

    public enum MLAdditionalFieldDataType2
    {
        None,
        Text
    }

    /// <summary>An extra value collected with each hit, stored in a column of its own.</summary>
    public class MLAdditionalField2
    {
        [Persisted]
        private string m_Name;
        [Persisted]
        private string m_DisplayName;
        [Persisted]
        private MLAdditionalFieldType2 m_Type;
        [Persisted]
        private MLAdditionalFieldDataType2 m_DataType;

        private MLAdditionalField2()
        {
        }

        internal MLAdditionalField2(MLAdditionalFieldType2 type, string name, string displayName, MLAdditionalFieldDataType2 dataType)
        {
            m_Type = type;
            m_Name = name;
            m_DisplayName = displayName;
            m_DataType = dataType;
        }

        public string Name => m_Name;

        public string DisplayName => m_DisplayName;

        public MLAdditionalFieldType2 Type => m_Type;

        public MLAdditionalFieldDataType2 DataType => m_DataType;
    }

    public class MLAdditionalFieldsCollection2 : IEnumerable<MLAdditionalField2>
    {
        [Persisted]
        private List<MLAdditionalField2> m_Fields = new List<MLAdditionalField2>();

        public void AddField(MLAdditionalFieldType2 type, string name, string displayName, MLAdditionalFieldDataType2 dataType)
        {
            m_Fields.RemoveAll(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            m_Fields.Add(new MLAdditionalField2(type, name, displayName, dataType));
        }

        public IEnumerator<MLAdditionalField2> GetEnumerator() => m_Fields.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Keeps the statistics table Hits in step with the configured additional fields.</summary>
    public class MLAdditionalFieldsService
    {
        private MLAdditionalFieldsService()
        {
        }

        public static MLAdditionalFieldsService Service { get; } = new MLAdditionalFieldsService();

        /// <summary>Adds the column (nvarchar(255)) of each additional field that Hits lacks.</summary>
        private void UpdateTables()
        {
            MLConfig config = MLConfig.Local;
            MLStatDatabase database = config?.StatDatabase;
            if (database == null)
            {
                return;
            }
            using (var connection = new SqlConnection(database.DatabaseConnectionString))
            {
                connection.Open();
                var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (var command = new SqlCommand("SELECT TOP 0 * FROM [dbo].[Hits]", connection))
                using (var reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        columns.Add(reader.GetName(i));
                    }
                }
                foreach (MLAdditionalField2 field in config.AdditionalFields.Where(f => !columns.Contains(f.Name)))
                {
                    string sql = string.Format("ALTER TABLE [dbo].[Hits] ADD [{0}] nvarchar(255) NULL", field.Name.Replace("]", "]]"));
                    using (var command = new SqlCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
