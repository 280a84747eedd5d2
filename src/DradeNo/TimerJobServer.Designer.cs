namespace DradeNo
{
    partial class TimerJobServer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label jobsLbl;
        private System.Windows.Forms.ListBox jobsListBox;
        private System.Windows.Forms.Label serverLbl;
        private System.Windows.Forms.ComboBox serverCmbBx;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;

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
            this.jobsLbl = new System.Windows.Forms.Label();
            this.jobsListBox = new System.Windows.Forms.ListBox();
            this.serverLbl = new System.Windows.Forms.Label();
            this.serverCmbBx = new System.Windows.Forms.ComboBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel1.Controls.Add(this.jobsLbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.jobsListBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.serverLbl, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.serverCmbBx, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.okBtn, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.cancelBtn, 2, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 38F));
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // jobsLbl
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.jobsLbl, 3);
            this.jobsLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jobsLbl.Name = "jobsLbl";
            this.jobsLbl.Text = "Timer jobs:";
            this.jobsLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // jobsListBox
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.jobsListBox, 3);
            this.jobsListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jobsListBox.IntegralHeight = false;
            this.jobsListBox.Name = "jobsListBox";
            this.jobsListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.jobsListBox.TabIndex = 0;
            // 
            // serverLbl
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.serverLbl, 3);
            this.serverLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.serverLbl.Name = "serverLbl";
            this.serverLbl.Text = "Run on server:";
            this.serverLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // serverCmbBx
            // 
            this.serverCmbBx.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.serverCmbBx, 3);
            this.serverCmbBx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.serverCmbBx.Name = "serverCmbBx";
            this.serverCmbBx.TabIndex = 1;
            // 
            // okBtn
            // 
            this.okBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.okBtn.Name = "okBtn";
            this.okBtn.TabIndex = 2;
            this.okBtn.Text = "OK";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.TabIndex = 3;
            this.cancelBtn.Text = "Cancel";
            // 
            // TimerJobServer
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(420, 300);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimerJobServer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Timer job server";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
