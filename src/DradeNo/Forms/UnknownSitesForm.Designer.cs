namespace DradeNo.Forms
{
    partial class UnknownSitesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label infoLbl;
        private System.Windows.Forms.TableLayoutPanel sitesPanel;
        private System.Windows.Forms.Label oldSiteLbl;
        private System.Windows.Forms.Label newSiteLbl;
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
            this.infoLbl = new System.Windows.Forms.Label();
            this.sitesPanel = new System.Windows.Forms.TableLayoutPanel();
            this.oldSiteLbl = new System.Windows.Forms.Label();
            this.newSiteLbl = new System.Windows.Forms.Label();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.sitesPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoLbl
            // 
            this.infoLbl.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoLbl.Name = "infoLbl";
            this.infoLbl.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.infoLbl.Size = new System.Drawing.Size(640, 44);
            this.infoLbl.Text = "The statistics database holds sites that this farm does not have. Choose the site collection whose statistics each of them becomes, or leave it unmapped.";
            this.infoLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sitesPanel
            // 
            this.sitesPanel.AutoScroll = true;
            this.sitesPanel.ColumnCount = 2;
            this.sitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.sitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.sitesPanel.Controls.Add(this.oldSiteLbl, 0, 0);
            this.sitesPanel.Controls.Add(this.newSiteLbl, 1, 0);
            this.sitesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sitesPanel.Name = "sitesPanel";
            this.sitesPanel.RowCount = 1;
            this.sitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.sitesPanel.TabIndex = 0;
            // 
            // oldSiteLbl
            // 
            this.oldSiteLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oldSiteLbl.Name = "oldSiteLbl";
            this.oldSiteLbl.Text = "Site in the statistics database";
            this.oldSiteLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // newSiteLbl
            // 
            this.newSiteLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newSiteLbl.Name = "newSiteLbl";
            this.newSiteLbl.Text = "Site collection of the farm";
            this.newSiteLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.okBtn);
            this.buttonsPanel.Controls.Add(this.cancelBtn);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(640, 44);
            // 
            // okBtn
            // 
            this.okBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okBtn.Location = new System.Drawing.Point(452, 8);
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
            this.cancelBtn.Location = new System.Drawing.Point(543, 8);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(85, 28);
            this.cancelBtn.TabIndex = 2;
            this.cancelBtn.Text = "Cancel";
            // 
            // UnknownSitesForm
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(640, 360);
            this.Controls.Add(this.sitesPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.infoLbl);
            this.MinimizeBox = false;
            this.Name = "UnknownSitesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Unknown sites";
            this.sitesPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
