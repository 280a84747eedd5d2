using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DradeNo.Forms
{
    /// <summary>
    /// Maps each site that a connected statistics database knows but the farm does not to one of
    /// the farm's site collections that the database does not know yet, or leaves it unmapped.
    /// </summary>
    public partial class UnknownSitesForm : Form
    {
        private const string Unmapped = "(leave unmapped)";
        private readonly List<MLSiteDescription> unknownSites;
        private readonly List<ComboBox> choices = new List<ComboBox>();

        public UnknownSitesForm(List<MLSiteDescription> unknownSites, List<MLSiteDescription> unusedSiteCollections)
        {
            this.InitializeComponent();
            this.unknownSites = unknownSites;
            this.Result = new List<MLSiteAssociationResult>();

            // One row per site below the header, then a filler row that takes the spare height.
            this.sitesPanel.RowCount = unknownSites.Count + 2;
            for (int i = 0; i < unknownSites.Count; i++)
            {
                Label siteLbl = new Label();
                siteLbl.AutoEllipsis = true;
                siteLbl.Dock = DockStyle.Fill;
                siteLbl.Text = unknownSites[i].SiteUrl;
                siteLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

                ComboBox choice = new ComboBox();
                choice.Dock = DockStyle.Fill;
                choice.DropDownStyle = ComboBoxStyle.DropDownList;
                choice.Name = "newSiteCmbBx" + i;
                choice.Items.Add(Unmapped);
                choice.Items.AddRange(unusedSiteCollections.ToArray());
                choice.SelectedIndex = 0;
                this.choices.Add(choice);

                this.sitesPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
                this.sitesPanel.Controls.Add(siteLbl, 0, i + 1);
                this.sitesPanel.Controls.Add(choice, 1, i + 1);
            }
            this.sitesPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        }

        public List<MLSiteAssociationResult> Result { get; private set; }

        /// <summary>
        /// The caller shows this dialog from a BackgroundWorker and only reads Result afterwards.
        /// The dialog therefore runs on the thread of the caller's window, owned by it, while this
        /// thread waits, and it is disposed there when it closes (Mono's finalizers cannot free
        /// the windows of a form that is left to the garbage collector).
        /// </summary>
        public new DialogResult ShowDialog()
        {
            Form owner = Application.OpenForms.OfType<StatQueueDatabases>().LastOrDefault();
            Func<DialogResult> show = () =>
            {
                using (this)
                {
                    return owner != null ? base.ShowDialog(owner) : base.ShowDialog();
                }
            };
            return owner != null && owner.InvokeRequired ? (DialogResult)owner.Invoke(show) : show();
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            List<MLSiteAssociationResult> result = new List<MLSiteAssociationResult>();
            HashSet<Guid> chosen = new HashSet<Guid>();
            for (int i = 0; i < this.unknownSites.Count; i++)
            {
                MLSiteDescription newSite = this.choices[i].SelectedItem as MLSiteDescription;
                if (newSite == null)
                {
                    newSite = new MLSiteDescription() { SiteId = Guid.Empty, SiteUrl = string.Empty, WebAppId = Guid.Empty };
                }
                else if (!chosen.Add(newSite.SiteId))
                {
                    MessageBox.Show(string.Format("The site collection {0} is chosen for more than one site. Choose each site collection once.", newSite.SiteUrl), this.Text);
                    return;
                }
                result.Add(new MLSiteAssociationResult() { OldSite = this.unknownSites[i], NewSite = newSite });
            }
            this.Result = result;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
