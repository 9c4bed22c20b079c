namespace SyneRio.Presentation
{
   partial class QSPScript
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
            this.grpRegistry = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtReportsPath = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtCompletedPath = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtDownloadPath = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtDefaultDirectory = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtProfilePath = new System.Windows.Forms.TextBox();
            this.grpInstall = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtLicenceNumber = new System.Windows.Forms.TextBox();
            this.chkSilentInstall = new System.Windows.Forms.CheckBox();
            this.chkViewer = new System.Windows.Forms.CheckBox();
            this.chkVoiceRecognition = new System.Windows.Forms.CheckBox();
            this.chkIafManagement = new System.Windows.Forms.CheckBox();
            this.chkInstall = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtInstallName = new System.Windows.Forms.TextBox();
            this.btnGenerate = new System.Windows.Forms.Button();
            this.grpRegistry.SuspendLayout();
            this.grpInstall.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRegistry
            // 
            this.grpRegistry.Controls.Add(this.label6);
            this.grpRegistry.Controls.Add(this.txtReportsPath);
            this.grpRegistry.Controls.Add(this.label5);
            this.grpRegistry.Controls.Add(this.txtCompletedPath);
            this.grpRegistry.Controls.Add(this.label4);
            this.grpRegistry.Controls.Add(this.txtDownloadPath);
            this.grpRegistry.Controls.Add(this.label3);
            this.grpRegistry.Controls.Add(this.txtDefaultDirectory);
            this.grpRegistry.Controls.Add(this.label2);
            this.grpRegistry.Controls.Add(this.txtProfilePath);
            this.grpRegistry.Location = new System.Drawing.Point(12, 12);
            this.grpRegistry.Name = "grpRegistry";
            this.grpRegistry.Size = new System.Drawing.Size(255, 246);
            this.grpRegistry.TabIndex = 16;
            this.grpRegistry.TabStop = false;
            this.grpRegistry.Text = "Registry Settings";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 203);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(66, 13);
            this.label6.TabIndex = 22;
            this.label6.Text = "ReportsPath";
            // 
            // txtReportsPath
            // 
            this.txtReportsPath.Location = new System.Drawing.Point(6, 219);
            this.txtReportsPath.Name = "txtReportsPath";
            this.txtReportsPath.Size = new System.Drawing.Size(243, 20);
            this.txtReportsPath.TabIndex = 21;
            this.txtReportsPath.DoubleClick += new System.EventHandler(this.txtReportsPath_DoubleClick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 158);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 13);
            this.label5.TabIndex = 20;
            this.label5.Text = "Completed Path";
            // 
            // txtCompletedPath
            // 
            this.txtCompletedPath.Location = new System.Drawing.Point(6, 174);
            this.txtCompletedPath.Name = "txtCompletedPath";
            this.txtCompletedPath.Size = new System.Drawing.Size(243, 20);
            this.txtCompletedPath.TabIndex = 19;
            this.txtCompletedPath.DoubleClick += new System.EventHandler(this.txtCompletedPath_DoubleClick);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 113);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Download Path";
            // 
            // txtDownloadPath
            // 
            this.txtDownloadPath.Location = new System.Drawing.Point(6, 129);
            this.txtDownloadPath.Name = "txtDownloadPath";
            this.txtDownloadPath.Size = new System.Drawing.Size(243, 20);
            this.txtDownloadPath.TabIndex = 17;
            this.txtDownloadPath.DoubleClick += new System.EventHandler(this.txtDownloadPath_DoubleClick);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 68);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(86, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Default Directory";
            // 
            // txtDefaultDirectory
            // 
            this.txtDefaultDirectory.Location = new System.Drawing.Point(6, 84);
            this.txtDefaultDirectory.Name = "txtDefaultDirectory";
            this.txtDefaultDirectory.Size = new System.Drawing.Size(243, 20);
            this.txtDefaultDirectory.TabIndex = 15;
            this.txtDefaultDirectory.DoubleClick += new System.EventHandler(this.txtDefaultDirectory_DoubleClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Profile Path";
            // 
            // txtProfilePath
            // 
            this.txtProfilePath.Location = new System.Drawing.Point(6, 45);
            this.txtProfilePath.Name = "txtProfilePath";
            this.txtProfilePath.Size = new System.Drawing.Size(243, 20);
            this.txtProfilePath.TabIndex = 13;
            // 
            // grpInstall
            // 
            this.grpInstall.Controls.Add(this.label8);
            this.grpInstall.Controls.Add(this.txtLicenceNumber);
            this.grpInstall.Controls.Add(this.chkSilentInstall);
            this.grpInstall.Controls.Add(this.chkViewer);
            this.grpInstall.Controls.Add(this.chkVoiceRecognition);
            this.grpInstall.Controls.Add(this.chkIafManagement);
            this.grpInstall.Controls.Add(this.chkInstall);
            this.grpInstall.Controls.Add(this.label1);
            this.grpInstall.Controls.Add(this.txtInstallName);
            this.grpInstall.Location = new System.Drawing.Point(296, 12);
            this.grpInstall.Name = "grpInstall";
            this.grpInstall.Size = new System.Drawing.Size(255, 246);
            this.grpInstall.TabIndex = 15;
            this.grpInstall.TabStop = false;
            this.grpInstall.Text = "Install Options";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 84);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(85, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Licence Number";
            // 
            // txtLicenceNumber
            // 
            this.txtLicenceNumber.Location = new System.Drawing.Point(6, 100);
            this.txtLicenceNumber.Name = "txtLicenceNumber";
            this.txtLicenceNumber.Size = new System.Drawing.Size(242, 20);
            this.txtLicenceNumber.TabIndex = 12;
            // 
            // chkSilentInstall
            // 
            this.chkSilentInstall.AutoSize = true;
            this.chkSilentInstall.Checked = true;
            this.chkSilentInstall.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSilentInstall.Location = new System.Drawing.Point(166, 22);
            this.chkSilentInstall.Name = "chkSilentInstall";
            this.chkSilentInstall.Size = new System.Drawing.Size(82, 17);
            this.chkSilentInstall.TabIndex = 9;
            this.chkSilentInstall.Text = "Silent Install";
            this.chkSilentInstall.UseVisualStyleBackColor = true;
            // 
            // chkViewer
            // 
            this.chkViewer.AutoSize = true;
            this.chkViewer.Location = new System.Drawing.Point(6, 186);
            this.chkViewer.Name = "chkViewer";
            this.chkViewer.Size = new System.Drawing.Size(58, 17);
            this.chkViewer.TabIndex = 8;
            this.chkViewer.Text = "Viewer";
            this.chkViewer.UseVisualStyleBackColor = true;
            // 
            // chkVoiceRecognition
            // 
            this.chkVoiceRecognition.AutoSize = true;
            this.chkVoiceRecognition.Location = new System.Drawing.Point(6, 159);
            this.chkVoiceRecognition.Name = "chkVoiceRecognition";
            this.chkVoiceRecognition.Size = new System.Drawing.Size(113, 17);
            this.chkVoiceRecognition.TabIndex = 7;
            this.chkVoiceRecognition.Text = "Voice Recognition";
            this.chkVoiceRecognition.UseVisualStyleBackColor = true;
            // 
            // chkIafManagement
            // 
            this.chkIafManagement.AutoSize = true;
            this.chkIafManagement.Location = new System.Drawing.Point(6, 132);
            this.chkIafManagement.Name = "chkIafManagement";
            this.chkIafManagement.Size = new System.Drawing.Size(107, 17);
            this.chkIafManagement.TabIndex = 5;
            this.chkIafManagement.Text = "IAF Management";
            this.chkIafManagement.UseVisualStyleBackColor = true;
            // 
            // chkInstall
            // 
            this.chkInstall.AutoSize = true;
            this.chkInstall.Checked = true;
            this.chkInstall.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInstall.Location = new System.Drawing.Point(74, 22);
            this.chkInstall.Name = "chkInstall";
            this.chkInstall.Size = new System.Drawing.Size(78, 17);
            this.chkInstall.TabIndex = 4;
            this.chkInstall.Text = "Install QSP";
            this.chkInstall.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Install Name";
            // 
            // txtInstallName
            // 
            this.txtInstallName.Location = new System.Drawing.Point(6, 45);
            this.txtInstallName.Name = "txtInstallName";
            this.txtInstallName.Size = new System.Drawing.Size(243, 20);
            this.txtInstallName.TabIndex = 2;
            this.txtInstallName.DoubleClick += new System.EventHandler(this.txtInstallName_DoubleClick);
            // 
            // btnGenerate
            // 
            this.btnGenerate.Location = new System.Drawing.Point(482, 264);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(69, 28);
            this.btnGenerate.TabIndex = 17;
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            // 
            // QSPScript
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(561, 302);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.grpRegistry);
            this.Controls.Add(this.grpInstall);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QSPScript";
            this.Text = "QSPScript";
            this.grpRegistry.ResumeLayout(false);
            this.grpRegistry.PerformLayout();
            this.grpInstall.ResumeLayout(false);
            this.grpInstall.PerformLayout();
            this.ResumeLayout(false);

      }

      #endregion

      private System.Windows.Forms.GroupBox grpRegistry;
      private System.Windows.Forms.Label label6;
      private System.Windows.Forms.TextBox txtReportsPath;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.TextBox txtCompletedPath;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.TextBox txtDownloadPath;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.TextBox txtDefaultDirectory;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.TextBox txtProfilePath;
      private System.Windows.Forms.GroupBox grpInstall;
      private System.Windows.Forms.Label label8;
      private System.Windows.Forms.TextBox txtLicenceNumber;
      private System.Windows.Forms.CheckBox chkSilentInstall;
      private System.Windows.Forms.CheckBox chkViewer;
      private System.Windows.Forms.CheckBox chkVoiceRecognition;
      private System.Windows.Forms.CheckBox chkIafManagement;
      private System.Windows.Forms.CheckBox chkInstall;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.TextBox txtInstallName;
      private System.Windows.Forms.Button btnGenerate;
   }
}
