namespace FastDatabaseCopy
{
    internal partial class AboutBox
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.linkLatestFeatures = new System.Windows.Forms.LinkLabel();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.linkCompany = new System.Windows.Forms.LinkLabel();
            this.btnOK = new System.Windows.Forms.Button();
            this.labelBuildNumber = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // linkLatestFeatures
            // 
            this.linkLatestFeatures.AutoSize = true;
            this.linkLatestFeatures.Location = new System.Drawing.Point(128, 44);
            this.linkLatestFeatures.Name = "linkLatestFeatures";
            this.linkLatestFeatures.Size = new System.Drawing.Size(85, 13);
            this.linkLatestFeatures.TabIndex = 1;
            this.linkLatestFeatures.TabStop = true;
            this.linkLatestFeatures.Text = "xLatest Features";
            this.linkLatestFeatures.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLatestFeatures_LinkClicked);
            // 
            // labelCopyright
            // 
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new System.Drawing.Point(128, 112);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(243, 13);
            this.labelCopyright.TabIndex = 3;
            this.labelCopyright.Text = "x©  2010 LansaTra Software Inc. All rights reserved.";
            // 
            // linkCompany
            // 
            this.linkCompany.AutoSize = true;
            this.linkCompany.Location = new System.Drawing.Point(128, 80);
            this.linkCompany.Name = "linkCompany";
            this.linkCompany.Size = new System.Drawing.Size(100, 13);
            this.linkCompany.TabIndex = 2;
            this.linkCompany.TabStop = true;
            this.linkCompany.Text = "LansaTra Home Page";
            this.linkCompany.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCompany_LinkClicked);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(474, 134);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(95, 21);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click_1);
            // 
            // labelBuildNumber
            // 
            this.labelBuildNumber.AutoSize = true;
            this.labelBuildNumber.Location = new System.Drawing.Point(128, 12);
            this.labelBuildNumber.Name = "labelBuildNumber";
            this.labelBuildNumber.Size = new System.Drawing.Size(35, 13);
            this.labelBuildNumber.TabIndex = 0;
            this.labelBuildNumber.Text = "xBuild";
            this.labelBuildNumber.UseMnemonic = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(9, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(113, 113);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            // 
            // AboutBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(579, 167);
            this.Controls.Add(this.linkLatestFeatures);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.linkCompany);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.labelBuildNumber);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.LinkLabel linkLatestFeatures;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.LinkLabel linkCompany;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label labelBuildNumber;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
