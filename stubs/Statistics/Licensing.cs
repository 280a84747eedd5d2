// Stand-in for the analytics add-on's licensing: it keeps the keys it is given and accepts none of them.
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Licensing
{
    public class MLLicenseKey
    {
        [Persisted]
        private string m_Key;

        private MLLicenseKey()
        {
        }

        internal MLLicenseKey(string key)
        {
            m_Key = key;
        }

        public string Key => m_Key;
    }

    /// <summary>The licence state: the stand-in validates no key and grants no trial, so the add-on is unregistered.</summary>
    public class MLLicenseStatus
    {
        [Persisted]
        private List<MLLicenseKey> m_Keys = new List<MLLicenseKey>();

        public List<MLLicenseKey> KeyList => m_Keys ?? (m_Keys = new List<MLLicenseKey>());

        public bool Registered => false;

        public bool TrialOrRegistered => false;

        public int MaxTrialLeft => 0;

        public void AddKey(string key)
        {
            KeyList.Add(new MLLicenseKey(key));
        }
    }
}
