using System.ComponentModel;

namespace Update
{
    partial class ASTUpdater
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ASTUpdater));
            this.downloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();
            this.btnShowDownload = new System.Windows.Forms.Button();
            this.backgroundDownloadWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // downloadProgressBar
            // 
            this.downloadProgressBar.Location = new System.Drawing.Point(12, 35);
            this.downloadProgressBar.Name = "downloadProgressBar";
            this.downloadProgressBar.Size = new System.Drawing.Size(512, 22);
            this.downloadProgressBar.TabIndex = 1;
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(12, 19);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(40, 13);
            this.labelProgress.TabIndex = 2;
            this.labelProgress.Text = "Prompt";
            // 
            // btnShowDownload
            // 
            this.btnShowDownload.Location = new System.Drawing.Point(356, 78);
            this.btnShowDownload.Name = "btnShowDownload";
            this.btnShowDownload.Size = new System.Drawing.Size(168, 35);
            this.btnShowDownload.TabIndex = 3;
            this.btnShowDownload.Text = "Show Download Folder";
            this.btnShowDownload.UseVisualStyleBackColor = true;
            this.btnShowDownload.Click += new System.EventHandler(this.btnShowDownload_Click);
            // 
            // backgroundDownloadWorker
            // 
            this.backgroundDownloadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DoDownload);
            this.backgroundDownloadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.DownloadCompleted);
            // 
            // ASTUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(536, 121);
            this.Controls.Add(this.btnShowDownload);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.downloadProgressBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ASTUpdater";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Software Updater";
            this.Load += new System.EventHandler(this.ASTUpdater_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar downloadProgressBar;
        private System.Windows.Forms.Label labelProgress;
        private System.Windows.Forms.Button btnShowDownload;
        private System.ComponentModel.BackgroundWorker backgroundDownloadWorker;
    }
}
