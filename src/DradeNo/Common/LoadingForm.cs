using System.Drawing;
using System.Windows.Forms;

namespace DradeNo.Common
{
    /// <summary>
    /// The borderless overlay that MainForm centres on itself while a tab loads. It is created
    /// once and only hidden afterwards, so the user cannot close it.
    /// </summary>
    public partial class LoadingForm : Form
    {
        public LoadingForm()
        {
            this.InitializeComponent();
        }

        public LoadingCircle LoadingCircle
        {
            get { return this.loadingCircle; }
        }

        public void SetLabelText(string text)
        {
            this.messageLbl.Text = text;
        }

        private void LoadingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
