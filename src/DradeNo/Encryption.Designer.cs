namespace DradeNo
{
    partial class Encryption
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton allUsersRb;
        private System.Windows.Forms.RadioButton singleUserRb;
        private System.Windows.Forms.TextBox loginTxt;
        private System.Windows.Forms.Label resultLbl;
        private System.Windows.Forms.Button encryptBtn;
        private System.Windows.Forms.Button closeBtn;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.allUsersRb = new System.Windows.Forms.RadioButton();
            this.singleUserRb = new System.Windows.Forms.RadioButton();
            this.loginTxt = new System.Windows.Forms.TextBox();
            this.resultLbl = new System.Windows.Forms.Label();
            this.encryptBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // allUsersRb
            // 
            this.allUsersRb.AutoSize = true;
            this.allUsersRb.Checked = true;
            this.allUsersRb.Location = new System.Drawing.Point(12, 12);
            this.allUsersRb.Name = "allUsersRb";
            this.allUsersRb.TabIndex = 0;
            this.allUsersRb.TabStop = true;
            this.allUsersRb.Text = "All users";
            // 
            // singleUserRb
            // 
            this.singleUserRb.AutoSize = true;
            this.singleUserRb.Location = new System.Drawing.Point(12, 38);
            this.singleUserRb.Name = "singleUserRb";
            this.singleUserRb.TabIndex = 1;
            this.singleUserRb.Text = "One user, login:";
            this.singleUserRb.CheckedChanged += new System.EventHandler(this.singleUserRb_CheckedChanged);
            // 
            // loginTxt
            // 
            this.loginTxt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.loginTxt.Enabled = false;
            this.loginTxt.Location = new System.Drawing.Point(130, 37);
            this.loginTxt.Name = "loginTxt";
            this.loginTxt.Size = new System.Drawing.Size(258, 20);
            this.loginTxt.TabIndex = 2;
            // 
            // resultLbl
            // 
            this.resultLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.resultLbl.Location = new System.Drawing.Point(12, 68);
            this.resultLbl.Name = "resultLbl";
            this.resultLbl.Size = new System.Drawing.Size(376, 20);
            // 
            // encryptBtn
            // 
            this.encryptBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.encryptBtn.Location = new System.Drawing.Point(212, 96);
            this.encryptBtn.Name = "encryptBtn";
            this.encryptBtn.Size = new System.Drawing.Size(85, 28);
            this.encryptBtn.TabIndex = 3;
            this.encryptBtn.Text = "Encrypt";
            this.encryptBtn.Click += new System.EventHandler(this.encryptBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.closeBtn.Location = new System.Drawing.Point(303, 96);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(85, 28);
            this.closeBtn.TabIndex = 4;
            this.closeBtn.Text = "Close";
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // Encryption
            // 
            this.AcceptButton = this.encryptBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 136);
            this.Controls.Add(this.allUsersRb);
            this.Controls.Add(this.singleUserRb);
            this.Controls.Add(this.loginTxt);
            this.Controls.Add(this.resultLbl);
            this.Controls.Add(this.encryptBtn);
            this.Controls.Add(this.closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Encryption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Encrypt user data";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
