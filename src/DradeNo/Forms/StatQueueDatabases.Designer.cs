namespace DradeNo.Forms
{
    partial class StatQueueDatabases
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelServerStatDB;
        private System.Windows.Forms.Label labelStatDBDatabase;
        private System.Windows.Forms.Label labelServerQueueDB;
        private System.Windows.Forms.Label labelQueueDBDatabase;
        private System.Windows.Forms.TextBox serverNameStatDB;
        private System.Windows.Forms.TextBox dbNameStatDB;
        private System.Windows.Forms.TextBox serverNameQueueDB;
        private System.Windows.Forms.TextBox dbNameQueueDB;
        private System.Windows.Forms.RadioButton statDBRadioBtn;
        private System.Windows.Forms.RadioButton queueDBRadioBtn;
        private System.Windows.Forms.RadioButton windAuthRadioBtn;
        private System.Windows.Forms.RadioButton sqlAuthRadioBtn;
        private System.Windows.Forms.Label labelLogin;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox loginTxt;
        private System.Windows.Forms.TextBox passwordTxt;
        private System.Windows.Forms.GroupBox groupBoxAuthentication;
        private System.Windows.Forms.Button createBtn;
        private System.Windows.Forms.Button connectBtn;
        private System.Windows.Forms.Button detachBtn;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;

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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelServerStatDB = new System.Windows.Forms.Label();
            this.labelStatDBDatabase = new System.Windows.Forms.Label();
            this.serverNameStatDB = new System.Windows.Forms.TextBox();
            this.dbNameStatDB = new System.Windows.Forms.TextBox();
            this.statDBRadioBtn = new System.Windows.Forms.RadioButton();
            this.serverNameQueueDB = new System.Windows.Forms.TextBox();
            this.dbNameQueueDB = new System.Windows.Forms.TextBox();
            this.labelServerQueueDB = new System.Windows.Forms.Label();
            this.labelQueueDBDatabase = new System.Windows.Forms.Label();
            this.queueDBRadioBtn = new System.Windows.Forms.RadioButton();
            this.labelLogin = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.loginTxt = new System.Windows.Forms.TextBox();
            this.passwordTxt = new System.Windows.Forms.TextBox();
            this.groupBoxAuthentication = new System.Windows.Forms.GroupBox();
            this.windAuthRadioBtn = new System.Windows.Forms.RadioButton();
            this.sqlAuthRadioBtn = new System.Windows.Forms.RadioButton();
            this.createBtn = new System.Windows.Forms.Button();
            this.connectBtn = new System.Windows.Forms.Button();
            this.detachBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxAuthentication.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 8;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelServerStatDB, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelStatDBDatabase, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.serverNameStatDB, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.dbNameStatDB, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.statDBRadioBtn, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.serverNameQueueDB, 5, 1);
            this.tableLayoutPanel1.Controls.Add(this.dbNameQueueDB, 5, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelServerQueueDB, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelQueueDBDatabase, 4, 2);
            this.tableLayoutPanel1.Controls.Add(this.queueDBRadioBtn, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelLogin, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelPassword, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.loginTxt, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.passwordTxt, 2, 7);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxAuthentication, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.createBtn, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.connectBtn, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.detachBtn, 2, 8);
            this.tableLayoutPanel1.Controls.Add(this.cancelBtn, 6, 8);
            this.tableLayoutPanel1.Controls.Add(this.statusStrip1, 0, 9);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 11;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(628, 308);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelServerStatDB
            // 
            this.labelServerStatDB.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelServerStatDB.AutoSize = true;
            this.labelServerStatDB.Location = new System.Drawing.Point(56, 38);
            this.labelServerStatDB.Name = "labelServerStatDB";
            this.labelServerStatDB.Size = new System.Drawing.Size(41, 13);
            this.labelServerStatDB.TabIndex = 1;
            this.labelServerStatDB.Text = "Server:";
            // 
            // labelStatDBDatabase
            // 
            this.labelStatDBDatabase.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelStatDBDatabase.AutoSize = true;
            this.labelStatDBDatabase.Location = new System.Drawing.Point(41, 68);
            this.labelStatDBDatabase.Name = "labelStatDBDatabase";
            this.labelStatDBDatabase.Size = new System.Drawing.Size(56, 13);
            this.labelStatDBDatabase.TabIndex = 2;
            this.labelStatDBDatabase.Text = "Database:";
            // 
            // serverNameStatDB
            // 
            this.serverNameStatDB.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.serverNameStatDB, 2);
            this.serverNameStatDB.Location = new System.Drawing.Point(103, 35);
            this.serverNameStatDB.Name = "serverNameStatDB";
            this.serverNameStatDB.Size = new System.Drawing.Size(194, 20);
            this.serverNameStatDB.TabIndex = 6;
            // 
            // dbNameStatDB
            // 
            this.dbNameStatDB.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.dbNameStatDB, 2);
            this.dbNameStatDB.Location = new System.Drawing.Point(103, 65);
            this.dbNameStatDB.Name = "dbNameStatDB";
            this.dbNameStatDB.Size = new System.Drawing.Size(194, 20);
            this.dbNameStatDB.TabIndex = 7;
            // 
            // statDBRadioBtn
            // 
            this.statDBRadioBtn.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.statDBRadioBtn.AutoSize = true;
            this.statDBRadioBtn.Checked = true;
            this.statDBRadioBtn.Location = new System.Drawing.Point(3, 6);
            this.statDBRadioBtn.Name = "statDBRadioBtn";
            this.statDBRadioBtn.Size = new System.Drawing.Size(85, 17);
            this.statDBRadioBtn.TabIndex = 10;
            this.statDBRadioBtn.TabStop = true;
            this.statDBRadioBtn.Text = "Statistics DB";
            this.statDBRadioBtn.UseVisualStyleBackColor = true;
            this.statDBRadioBtn.CheckedChanged += new System.EventHandler(this.statDBRadioBtn_CheckedChanged);
            // 
            // serverNameQueueDB
            // 
            this.serverNameQueueDB.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.serverNameQueueDB, 2);
            this.serverNameQueueDB.Location = new System.Drawing.Point(423, 35);
            this.serverNameQueueDB.Name = "serverNameQueueDB";
            this.serverNameQueueDB.Size = new System.Drawing.Size(194, 20);
            this.serverNameQueueDB.TabIndex = 8;
            // 
            // dbNameQueueDB
            // 
            this.dbNameQueueDB.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.dbNameQueueDB, 2);
            this.dbNameQueueDB.Location = new System.Drawing.Point(423, 65);
            this.dbNameQueueDB.Name = "dbNameQueueDB";
            this.dbNameQueueDB.Size = new System.Drawing.Size(194, 20);
            this.dbNameQueueDB.TabIndex = 9;
            // 
            // labelServerQueueDB
            // 
            this.labelServerQueueDB.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelServerQueueDB.AutoSize = true;
            this.labelServerQueueDB.Location = new System.Drawing.Point(376, 38);
            this.labelServerQueueDB.Name = "labelServerQueueDB";
            this.labelServerQueueDB.Size = new System.Drawing.Size(41, 13);
            this.labelServerQueueDB.TabIndex = 4;
            this.labelServerQueueDB.Text = "Server:";
            // 
            // labelQueueDBDatabase
            // 
            this.labelQueueDBDatabase.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelQueueDBDatabase.AutoSize = true;
            this.labelQueueDBDatabase.Location = new System.Drawing.Point(361, 68);
            this.labelQueueDBDatabase.Name = "labelQueueDBDatabase";
            this.labelQueueDBDatabase.Size = new System.Drawing.Size(56, 13);
            this.labelQueueDBDatabase.TabIndex = 5;
            this.labelQueueDBDatabase.Text = "Database:";
            // 
            // queueDBRadioBtn
            // 
            this.queueDBRadioBtn.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.queueDBRadioBtn.AutoSize = true;
            this.queueDBRadioBtn.Location = new System.Drawing.Point(323, 6);
            this.queueDBRadioBtn.Name = "queueDBRadioBtn";
            this.queueDBRadioBtn.Size = new System.Drawing.Size(75, 17);
            this.queueDBRadioBtn.TabIndex = 11;
            this.queueDBRadioBtn.Text = "Queue DB";
            this.queueDBRadioBtn.UseVisualStyleBackColor = true;
            this.queueDBRadioBtn.CheckedChanged += new System.EventHandler(this.queueDBRadioBtn_CheckedChanged);
            // 
            // labelLogin
            // 
            this.labelLogin.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelLogin.AutoSize = true;
            this.labelLogin.Location = new System.Drawing.Point(164, 168);
            this.labelLogin.Name = "labelLogin";
            this.labelLogin.Size = new System.Drawing.Size(33, 13);
            this.labelLogin.TabIndex = 14;
            this.labelLogin.Text = "Login";
            // 
            // labelPassword
            // 
            this.labelPassword.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(144, 198);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(53, 13);
            this.labelPassword.TabIndex = 15;
            this.labelPassword.Text = "Password";
            // 
            // loginTxt
            // 
            this.loginTxt.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.loginTxt, 3);
            this.loginTxt.Location = new System.Drawing.Point(203, 165);
            this.loginTxt.Name = "loginTxt";
            this.loginTxt.Size = new System.Drawing.Size(214, 20);
            this.loginTxt.TabIndex = 16;
            // 
            // passwordTxt
            // 
            this.passwordTxt.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.passwordTxt, 3);
            this.passwordTxt.Location = new System.Drawing.Point(203, 195);
            this.passwordTxt.Name = "passwordTxt";
            this.passwordTxt.Size = new System.Drawing.Size(214, 20);
            this.passwordTxt.TabIndex = 17;
            // 
            // groupBoxAuthentication
            // 
            this.groupBoxAuthentication.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.groupBoxAuthentication, 3);
            this.groupBoxAuthentication.Controls.Add(this.windAuthRadioBtn);
            this.groupBoxAuthentication.Controls.Add(this.sqlAuthRadioBtn);
            this.groupBoxAuthentication.Location = new System.Drawing.Point(203, 103);
            this.groupBoxAuthentication.Name = "groupBoxAuthentication";
            this.tableLayoutPanel1.SetRowSpan(this.groupBoxAuthentication, 2);
            this.groupBoxAuthentication.Size = new System.Drawing.Size(214, 54);
            this.groupBoxAuthentication.TabIndex = 18;
            this.groupBoxAuthentication.TabStop = false;
            // 
            // windAuthRadioBtn
            // 
            this.windAuthRadioBtn.AutoSize = true;
            this.windAuthRadioBtn.Checked = true;
            this.windAuthRadioBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.windAuthRadioBtn.Location = new System.Drawing.Point(3, 16);
            this.windAuthRadioBtn.Name = "windAuthRadioBtn";
            this.windAuthRadioBtn.Size = new System.Drawing.Size(208, 17);
            this.windAuthRadioBtn.TabIndex = 12;
            this.windAuthRadioBtn.TabStop = true;
            this.windAuthRadioBtn.Text = "Windows authentication";
            this.windAuthRadioBtn.UseVisualStyleBackColor = true;
            this.windAuthRadioBtn.CheckedChanged += new System.EventHandler(this.windAuthRadioBtn_CheckedChanged);
            // 
            // sqlAuthRadioBtn
            // 
            this.sqlAuthRadioBtn.AutoSize = true;
            this.sqlAuthRadioBtn.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.sqlAuthRadioBtn.Location = new System.Drawing.Point(3, 34);
            this.sqlAuthRadioBtn.Name = "sqlAuthRadioBtn";
            this.sqlAuthRadioBtn.Size = new System.Drawing.Size(208, 17);
            this.sqlAuthRadioBtn.TabIndex = 13;
            this.sqlAuthRadioBtn.Text = "SQL authentication";
            this.sqlAuthRadioBtn.UseVisualStyleBackColor = true;
            this.sqlAuthRadioBtn.CheckedChanged += new System.EventHandler(this.sqlAuthRadioBtn_CheckedChanged);
            // 
            // createBtn
            // 
            this.createBtn.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.createBtn.Location = new System.Drawing.Point(3, 229);
            this.createBtn.Name = "createBtn";
            this.createBtn.Size = new System.Drawing.Size(94, 32);
            this.createBtn.TabIndex = 19;
            this.createBtn.Text = "Create";
            this.createBtn.UseVisualStyleBackColor = true;
            this.createBtn.Click += new System.EventHandler(this.createBtn_Click);
            // 
            // connectBtn
            // 
            this.connectBtn.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.connectBtn.Location = new System.Drawing.Point(103, 229);
            this.connectBtn.Name = "connectBtn";
            this.connectBtn.Size = new System.Drawing.Size(94, 32);
            this.connectBtn.TabIndex = 20;
            this.connectBtn.Text = "Connect";
            this.connectBtn.UseVisualStyleBackColor = true;
            this.connectBtn.Click += new System.EventHandler(this.connectBtn_Click);
            // 
            // detachBtn
            // 
            this.detachBtn.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.detachBtn.Location = new System.Drawing.Point(203, 229);
            this.detachBtn.Name = "detachBtn";
            this.detachBtn.Size = new System.Drawing.Size(94, 32);
            this.detachBtn.TabIndex = 21;
            this.detachBtn.Text = "Detach";
            this.detachBtn.UseVisualStyleBackColor = true;
            this.detachBtn.Click += new System.EventHandler(this.detachBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cancelBtn.Location = new System.Drawing.Point(523, 229);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(94, 32);
            this.cancelBtn.TabIndex = 22;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // statusStrip1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.statusStrip1, 8);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 278);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(628, 22);
            this.statusStrip1.TabIndex = 23;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // StatQueueDatabases
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(628, 308);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "StatQueueDatabases";
            this.Text = "Databases";
            this.Load += new System.EventHandler(this.StatQueueDatabases_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxAuthentication.ResumeLayout(false);
            this.groupBoxAuthentication.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
