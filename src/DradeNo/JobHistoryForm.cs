using System;
using System.Text;
using System.Windows.Forms;

namespace DradeNo
{
    /// <summary>
    /// Shows the merged history of the selected timer jobs. The caller fills and sorts
    /// HistroryGrid after Show().
    /// </summary>
    public partial class JobHistoryForm : Form
    {
        public JobHistoryForm()
        {
            this.InitializeComponent();
            this.Text = InterfaceStrings.JobHistoryFormTitle;
        }

        private void exportBtn_Click(object sender, EventArgs e)
        {
            // An empty history gives no CSV and no file; SaveStringToCsv asks for the file name
            // and reports where the file went.
            StringBuilder csv = Helper.GetCSVFromDataGridView(this.HistroryGrid);
            Helper.SaveStringToCsv(csv?.ToString());
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
