namespace DradeNo
{
    partial class CustomReportEdit
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label xmlLbl;
        private System.Windows.Forms.TextBox xmlTxt;
        private System.Windows.Forms.Panel buttonsPanel;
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
            this.xmlLbl = new System.Windows.Forms.Label();
            this.xmlTxt = new System.Windows.Forms.TextBox();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // xmlLbl
            // 
            this.xmlLbl.Dock = System.Windows.Forms.DockStyle.Top;
            this.xmlLbl.Name = "xmlLbl";
            this.xmlLbl.Size = new System.Drawing.Size(700, 24);
            this.xmlLbl.Text = "Report definition (XML):";
            this.xmlLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // xmlTxt
            // 
            this.xmlTxt.AcceptsReturn = true;
            this.xmlTxt.AcceptsTab = true;
            this.xmlTxt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xmlTxt.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.xmlTxt.MaxLength = 0;
            this.xmlTxt.Multiline = true;
            this.xmlTxt.Name = "xmlTxt";
            this.xmlTxt.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.xmlTxt.TabIndex = 0;
            this.xmlTxt.WordWrap = false;
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.okBtn);
            this.buttonsPanel.Controls.Add(this.cancelBtn);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(700, 44);
            // 
            // okBtn
            // 
            this.okBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okBtn.Location = new System.Drawing.Point(512, 8);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(85, 28);
            this.okBtn.TabIndex = 1;
            this.okBtn.Text = "OK";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(603, 8);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(85, 28);
            this.cancelBtn.TabIndex = 2;
            this.cancelBtn.Text = "Cancel";
            // 
            // CustomReportEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(700, 500);
            this.Controls.Add(this.xmlTxt);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.xmlLbl);
            this.MinimizeBox = false;
            this.Name = "CustomReportEdit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom report";
            this.Shown += new System.EventHandler(this.CustomReportEdit_Shown);
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
