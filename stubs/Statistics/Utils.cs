// Stand-in for the analytics add-on's utilities: web.config and resource deployment, MD5 hashing.
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

namespace MAPILab.SharePoint.Statistics.Utils
{
    public static class MLStatisticsUtils
    {
        /// <summary>Writes the service's web.config modifications into the web.config of each of its web applications.</summary>
        public static void ApplyWebConfigModifications(SPWebService webService)
        {
            webService.ApplyWebConfigModifications();
        }

        /// <summary>
        /// Copies the add-on's global resources (SP_FARM_HOME/15/MAPILab/Resources) into App_GlobalResources of every
        /// zone of every web application (content and Central Administration, whose pages use them too); custom (a
        /// requested reinstall) also replaces the copies already there.
        /// </summary>
        public static void DeployResources(bool custom)
        {
            string source = SPUtility.GetVersionedGenericSetupPath(Path.Combine("MAPILab", "Resources"), 15);
            foreach (SPWebApplication application in SPWebService.ContentService.WebApplications.Concat(SPWebService.AdministrationService.WebApplications))
            {
                foreach (SPIisSettings settings in application.IisSettings.Values)
                {
                    string target = Path.Combine(settings.Path.FullName, "App_GlobalResources");
                    Directory.CreateDirectory(target);
                    foreach (string file in Directory.GetFiles(source, "*.resx"))
                    {
                        string copy = Path.Combine(target, Path.GetFileName(file));
                        if (custom || !File.Exists(copy))
                        {
                            File.Copy(file, copy, true);
                        }
                    }
                }
            }
        }
    }

    public static class MLMD5HashUtils
    {
        public static byte[] ComputeHashForBuffer(byte[] buffer)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(buffer);
            }
        }
    }
}
