#region

using System.Management;
using System.Management.Automation;
using System.ServiceProcess;
using System.Windows.Forms;
using MAPILab.SharePoint.CleanMissingDependencies;
using MAPILab.SharePoint.Statistics;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Reports;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using MAPILab.SharePoint.Statistics.Utils;
using System.Data.SqlClient;

#endregion

namespace DradeNo {
    public partial class MainForm : Form {
    }
}
