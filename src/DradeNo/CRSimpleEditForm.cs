using System;
using System.Windows.Forms;
using MAPILab.SharePoint.Statistics.Reports.Helpers;

namespace DradeNo
{
    /// <summary>
    /// Edits the code, title and category of a custom report; the rest of the definition stays
    /// as it is. The definition is changed only when OK is pressed.
    /// </summary>
    public partial class CRSimpleEditForm : Form
    {
        public CRSimpleEditForm(MLReportDefinition reportDefinition)
        {
            this.InitializeComponent();
            this.ReportDefinition = reportDefinition;
            this.codeTxt.Text = reportDefinition.ReportCode;
            this.titleTxt.Text = reportDefinition.Title;
            foreach (MLReportCategory category in Enum.GetValues(typeof(MLReportCategory)))
            {
                this.categoryCmbBx.Items.Add(category);
            }
            this.categoryCmbBx.SelectedItem = reportDefinition.Category;
        }

        public MLReportDefinition ReportDefinition { get; private set; }

        private void okBtn_Click(object sender, EventArgs e)
        {
            string code = this.codeTxt.Text.Trim();
            if (code.Length == 0)
            {
                MessageBox.Show("Enter the report code.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.ReportDefinition.ReportCode = code;
            this.ReportDefinition.Title = this.titleTxt.Text.Trim();
            this.ReportDefinition.Category = (MLReportCategory)this.categoryCmbBx.SelectedItem;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
