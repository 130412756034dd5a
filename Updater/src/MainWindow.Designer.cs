namespace Updater
{
    partial class MainWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.lblCopyPrefix = new System.Windows.Forms.Label();
            this.pbCopyStatus = new System.Windows.Forms.ProgressBar();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCopyPrefix
            // 
            this.lblCopyPrefix.AutoSize = true;
            this.lblCopyPrefix.Location = new System.Drawing.Point(9, 136);
            this.lblCopyPrefix.Name = "lblCopyPrefix";
            this.lblCopyPrefix.Size = new System.Drawing.Size(80, 13);
            this.lblCopyPrefix.TabIndex = 5;
            this.lblCopyPrefix.Text = "Updating files...";
            // 
            // pbCopyStatus
            // 
            this.pbCopyStatus.Location = new System.Drawing.Point(12, 168);
            this.pbCopyStatus.Name = "pbCopyStatus";
            this.pbCopyStatus.Size = new System.Drawing.Size(490, 23);
            this.pbCopyStatus.TabIndex = 4;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(490, 109);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(514, 205);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblCopyPrefix);
            this.Controls.Add(this.pbCopyStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CyveNo Updater";
            this.Load += new System.EventHandler(this.LauncherForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblCopyPrefix;
        private System.Windows.Forms.ProgressBar pbCopyStatus;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
