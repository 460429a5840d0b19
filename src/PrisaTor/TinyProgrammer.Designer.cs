namespace PrisaTor
{
    partial class TinyProgrammer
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TinyProgrammer));
            this.label1 = new System.Windows.Forms.Label();
            this.lCurrentVersion = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lCurrentVersion2 = new System.Windows.Forms.Label();
            this.lNewVersion2 = new System.Windows.Forms.Label();
            this.lDeviceInfo2 = new System.Windows.Forms.Label();
            this.lPrograssInfo = new System.Windows.Forms.Label();
            this.bProgram = new System.Windows.Forms.Button();
            this.enterAP = new System.Windows.Forms.CheckBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.bConnect = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.label1.Name = "label1";
            // 
            // lCurrentVersion
            // 
            resources.ApplyResources(this.lCurrentVersion, "lCurrentVersion");
            this.lCurrentVersion.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.lCurrentVersion.Name = "lCurrentVersion";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.label3.Name = "label3";
            // 
            // lCurrentVersion2
            // 
            resources.ApplyResources(this.lCurrentVersion2, "lCurrentVersion2");
            this.lCurrentVersion2.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.lCurrentVersion2.Name = "lCurrentVersion2";
            // 
            // lNewVersion2
            // 
            resources.ApplyResources(this.lNewVersion2, "lNewVersion2");
            this.lNewVersion2.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.lNewVersion2.Name = "lNewVersion2";
            // 
            // lDeviceInfo2
            // 
            resources.ApplyResources(this.lDeviceInfo2, "lDeviceInfo2");
            this.lDeviceInfo2.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.lDeviceInfo2.Name = "lDeviceInfo2";
            // 
            // lPrograssInfo
            // 
            resources.ApplyResources(this.lPrograssInfo, "lPrograssInfo");
            this.lPrograssInfo.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.lPrograssInfo.Name = "lPrograssInfo";
            this.lPrograssInfo.Click += new System.EventHandler(this.lPrograssInfo_Click);
            // 
            // bProgram
            // 
            resources.ApplyResources(this.bProgram, "bProgram");
            this.bProgram.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.bProgram.Name = "bProgram";
            this.bProgram.UseVisualStyleBackColor = true;
            this.bProgram.Click += new System.EventHandler(this.bProgram_Click_2);
            // 
            // enterAP
            // 
            resources.ApplyResources(this.enterAP, "enterAP");
            this.enterAP.Checked = true;
            this.enterAP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.enterAP.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.enterAP.Name = "enterAP";
            this.enterAP.UseVisualStyleBackColor = true;
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Click += new System.EventHandler(this.progressBar_Click);
            // 
            // bConnect
            // 
            resources.ApplyResources(this.bConnect, "bConnect");
            this.bConnect.ImageKey = Resources.Lable.setting_images_in_the_list;
            this.bConnect.Name = "bConnect";
            this.bConnect.UseVisualStyleBackColor = true;
            this.bConnect.Click += new System.EventHandler(this.bConnect_Click);
            // 
            // TinyProgrammer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bConnect);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.enterAP);
            this.Controls.Add(this.bProgram);
            this.Controls.Add(this.lPrograssInfo);
            this.Controls.Add(this.lDeviceInfo2);
            this.Controls.Add(this.lNewVersion2);
            this.Controls.Add(this.lCurrentVersion2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lCurrentVersion);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "TinyProgrammer";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TinyProgramer_FormClosing);
            this.Load += new System.EventHandler(this.TinyProgramer_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
