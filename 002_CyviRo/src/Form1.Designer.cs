namespace CyviRo
{
    partial class Form1
    {
        private System.Windows.Forms.Label lblLabel;
        private System.Windows.Forms.ProgressBar prgDownload;
        private System.Windows.Forms.Label lblErrorGuidance;
        private System.Windows.Forms.LinkLabel lnkManualUpdate;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.lblLabel = new System.Windows.Forms.Label();
            this.prgDownload = new System.Windows.Forms.ProgressBar();
            this.lblErrorGuidance = new System.Windows.Forms.Label();
            this.lnkManualUpdate = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // lblLabel
            // 
            this.lblLabel.AutoSize = true;
            this.lblLabel.Location = new System.Drawing.Point(12, 9);
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.Size = new System.Drawing.Size(61, 13);
            this.lblLabel.TabIndex = 0;
            this.lblLabel.Text = "Please wait";
            // 
            // prgDownload
            // 
            this.prgDownload.Location = new System.Drawing.Point(15, 33);
            this.prgDownload.Name = "prgDownload";
            this.prgDownload.Size = new System.Drawing.Size(317, 23);
            this.prgDownload.TabIndex = 1;
            // 
            // lblErrorGuidance
            // 
            this.lblErrorGuidance.AutoSize = true;
            this.lblErrorGuidance.Location = new System.Drawing.Point(15, 9);
            this.lblErrorGuidance.Name = "lblErrorGuidance";
            this.lblErrorGuidance.Size = new System.Drawing.Size(263, 13);
            this.lblErrorGuidance.TabIndex = 2;
            this.lblErrorGuidance.Text = "We were unable to automatically update your software";
            this.lblErrorGuidance.Visible = false;
            // 
            // lnkManualUpdate
            // 
            this.lnkManualUpdate.AutoSize = true;
            this.lnkManualUpdate.Location = new System.Drawing.Point(15, 33);
            this.lnkManualUpdate.Name = "lnkManualUpdate";
            this.lnkManualUpdate.Size = new System.Drawing.Size(252, 13);
            this.lnkManualUpdate.TabIndex = 3;
            this.lnkManualUpdate.TabStop = true;
            this.lnkManualUpdate.Text = "Please click here to get the update from our website";
            this.lnkManualUpdate.Visible = false;
            this.lnkManualUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkManualUpdate_LinkClicked);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(344, 68);
            this.Controls.Add(this.lnkManualUpdate);
            this.Controls.Add(this.lblErrorGuidance);
            this.Controls.Add(this.prgDownload);
            this.Controls.Add(this.lblLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Product Update";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
