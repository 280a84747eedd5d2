// Stand-in for SharePoint utilities: the setup folder is $SP_FARM_HOME/<version>, monitored scopes do nothing.
using System;
using System.IO;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        /// <summary>SP_FARM_HOME/version/path (backslashes in path are folder separators).</summary>
        public static string GetVersionedGenericSetupPath(string path, int version)
        {
            return FarmStore.Resolve(Path.Combine(version.ToString(), path.Replace('\\', Path.DirectorySeparatorChar)));
        }
    }

    public sealed class SPMonitoredScope : IDisposable
    {
        public SPMonitoredScope(string name)
        {
        }

        public void Dispose()
        {
        }
    }
}
