/*
 * Replaces user data in the statistics database with hash tokens, for all users or for one login,
 * after the user confirms. The choice travels as a single value: null means all users, and a login
 * string means that one user. It goes from the click handler to the worker as its argument and
 * comes back unchanged as the worker's result. The completion handler uses it to pick the message.
 * SetBusy locks the inputs for the whole run, so only one run can be in progress from this form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DradeNo
{
    /// <summary>
    /// Replaces the personal data of every user, or of one login, in the statistics database
    /// with hash tokens (MLEncryption). The work runs on a worker; the result or the error is
    /// shown when it ends.
    /// </summary>
    public partial class Encryption : Form
    {
        public Encryption()
        {
            this.InitializeComponent();
        }

        private void singleUserRb_CheckedChanged(object sender, EventArgs e)
        {
            this.loginTxt.Enabled = this.singleUserRb.Checked;
        }

        private void encryptBtn_Click(object sender, EventArgs e)
        {
            // Whitespace around the login is dropped; with all users chosen, login stays null.
            string login = this.singleUserRb.Checked ? this.loginTxt.Text.Trim() : null;
            // A login made only of spaces trims to length zero and is rejected here rather than
            // sent on.
            if (login != null && login.Length == 0)
            {
                MessageBox.Show("Enter the login of the user to encrypt.", this.Text);
                return;
            }
            string question = login == null
                ? "The names, e-mails and logins of all users in the statistics database will be replaced by hash tokens. This cannot be undone. Continue?"
                : string.Format("The data of the user '{0}' in the statistics database will be replaced by hash tokens. This cannot be undone. Continue?", login);
            // Any answer other than Yes aborts, including closing the message box.
            if (MessageBox.Show(question, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            // Inputs are locked before the worker starts, so a second click cannot queue another
            // run.
            this.SetBusy(true);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(this.Worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
            worker.RunWorkerAsync(login);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A null argument casts to null and selects the all-users branch.
            string login = e.Argument as string;
            if (login == null)
            {
                MLEncryption.EncryptUserInfo();
            }
            else
            {
                MLEncryption.EncryptSingleUser(login);
            }
            // The login is echoed back as Result, so the completion handler can tell the two cases
            // apart.
            e.Result = login;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The form may have been closed while the worker ran; touching the controls of a
            // disposed form would throw.
            if (this.IsDisposed)
            {
                return;
            }
            // SetBusy(false) clears resultLbl, so it must run before the outcome text is written
            // below.
            this.SetBusy(false);
            // An exception from DoWork arrives here; reading e.Result while Error is set would
            // throw again, hence the early return.
            if (e.Error != null)
            {
                this.resultLbl.Text = "Encryption failed.";
                MessageBox.Show(string.Format("There was an error while encrypting user data.\n{0}", e.Error.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.resultLbl.Text = e.Result == null
                ? "The data of all users was encrypted."
                : string.Format("The data of the user '{0}' was encrypted.", e.Result);
            MessageBox.Show(this.resultLbl.Text, this.Text);
        }

        private void SetBusy(bool busy)
        {
            this.encryptBtn.Enabled = !busy;
            this.allUsersRb.Enabled = !busy;
            this.singleUserRb.Enabled = !busy;
            // The login box comes back only when the single-user option is checked, the same rule
            // as in singleUserRb_CheckedChanged.
            this.loginTxt.Enabled = !busy && this.singleUserRb.Checked;
            this.resultLbl.Text = busy ? "Encrypting..." : string.Empty;
            this.UseWaitCursor = busy;
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
