using System;
using System.Windows.Forms;
using System.Xml.Linq;
using MAPILab.SharePoint.Statistics.Reports.Helpers;

namespace DradeNo
{
    /// <summary>
    /// Edits a custom report definition as its XML. OK is refused while the text is not a report
    /// definition; ReportDefinition is the parsed text after OK.
    /// </summary>
    public partial class CustomReportEdit : Form
    {
        /// <summary>
        /// A new report starts from the XML of an empty definition, which shows its elements.
        /// </summary>
        public CustomReportEdit()
            : this(new MLReportDefinition())
        {
        }

        public CustomReportEdit(MLReportDefinition reportDefinition)
        {
            this.InitializeComponent();
            this.ReportDefinition = reportDefinition;
            // Indented for reading; the stored form is produced again after OK.
            this.xmlTxt.Text = XElement.Parse(MLReportGenerator.GetXmlForReportDefinition(reportDefinition)).ToString();
        }

        public MLReportDefinition ReportDefinition { get; private set; }

        private void CustomReportEdit_Shown(object sender, EventArgs e)
        {
            // The caret starts at the top instead of the whole text being selected.
            this.xmlTxt.Select(0, 0);
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            string xml = this.xmlTxt.Text.Trim();
            if (!MLCustomReportsInfo.IsValidXml(xml))
            {
                MessageBox.Show("The text is not a valid report definition.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.ReportDefinition = MLReportGenerator.GetReportDefinitionFromXml(xml);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
