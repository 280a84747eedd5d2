using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.SharePoint.Administration;

namespace DradeNo
{
    /// <summary>
    /// Binds the selected timer jobs to one farm server, or to any server. The change is applied
    /// here when OK is pressed; the caller only refreshes its grid afterwards.
    /// </summary>
    public partial class TimerJobServer : Form
    {
        private readonly List<string> jobNames;

        public TimerJobServer(List<string> jobNames, string server)
        {
            this.InitializeComponent();
            this.jobNames = jobNames ?? new List<string>();
            this.jobsListBox.Items.AddRange(this.jobNames.ToArray());

            this.serverCmbBx.Items.Add(CommonStrings.Any);
            foreach (SPServer farmServer in SPFarm.Local.Servers)
            {
                this.serverCmbBx.Items.Add(farmServer.Name);
            }
            // The jobs' common server is preselected; no common server (empty) falls back to Any.
            int index = this.serverCmbBx.Items.IndexOf(server ?? string.Empty);
            this.serverCmbBx.SelectedIndex = index >= 0 ? index : 0;
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            if (this.jobNames.Count == 0)
            {
                MessageBox.Show("Select one or more timer jobs first.", this.Text);
                return;
            }

            string serverName = this.serverCmbBx.SelectedItem.ToString();
            bool isAny = serverName == CommonStrings.Any;
            try
            {
                foreach (string jobName in this.jobNames)
                {
                    SPJobDefinition job = MLJobsInfo.GetJobDefByTitle(jobName);
                    if (job == null)
                    {
                        throw new Exception(string.Format("The timer job '{0}' was not found in the farm.", jobName));
                    }
                    MLJobsInfo.SetServerForJob(job, serverName, isAny);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("There was an error while changing the job server.\n{0}", ex.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
