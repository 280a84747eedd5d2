using System.Windows.Forms;

namespace DradeNo
{
    /// <summary>
    /// Asks for the text that the data collection site list is filtered by; an empty text shows
    /// every site collection.
    /// </summary>
    public partial class DeploymentFilter : Form
    {
        public DeploymentFilter(string filter)
        {
            this.InitializeComponent();
            this.filterTxt.Text = filter ?? string.Empty;
        }

        public string FilterValue
        {
            get { return this.filterTxt.Text.Trim(); }
        }
    }
}
