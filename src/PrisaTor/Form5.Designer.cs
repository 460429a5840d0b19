namespace PrisaTor
{
    partial class Form5
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码


        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form5));
            this.m_ctlYes = new System.Windows.Forms.Button();
            this.m_ctlNo = new System.Windows.Forms.Button();
            this.m_groupBox1 = new System.Windows.Forms.GroupBox();
            this.lVersion = new System.Windows.Forms.Label();
            this.m_tbVersion = new System.Windows.Forms.TextBox();
            this.m_cbDownloadAP = new System.Windows.Forms.CheckBox();
            this.m_ckbtnEnterApMode = new System.Windows.Forms.CheckBox();
            this.m_ctlDownloadType2 = new System.Windows.Forms.RadioButton();
            this.m_ckbtnDownload = new System.Windows.Forms.CheckBox();
            this.m_ctlDownloadType1 = new System.Windows.Forms.RadioButton();
            this.m_groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ctlYes
            // 
            resources.ApplyResources(this.m_ctlYes, "m_ctlYes");
            this.m_ctlYes.Name = "m_ctlYes";
            this.m_ctlYes.UseVisualStyleBackColor = true;
            this.m_ctlYes.Click += new System.EventHandler(this.m_ctlOK_Click);
            // 
            // m_ctlNo
            // 
            resources.ApplyResources(this.m_ctlNo, "m_ctlNo");
            this.m_ctlNo.ForeColor = System.Drawing.Color.Black;
            this.m_ctlNo.Name = "m_ctlNo";
            this.m_ctlNo.UseVisualStyleBackColor = true;
            this.m_ctlNo.Click += new System.EventHandler(this.m_ctlCancel_Click);
            // 
            // m_groupBox1
            // 
            this.m_groupBox1.Controls.Add(this.lVersion);
            this.m_groupBox1.Controls.Add(this.m_tbVersion);
            this.m_groupBox1.Controls.Add(this.m_cbDownloadAP);
            this.m_groupBox1.Controls.Add(this.m_ckbtnEnterApMode);
            this.m_groupBox1.Controls.Add(this.m_ctlDownloadType2);
            this.m_groupBox1.Controls.Add(this.m_ckbtnDownload);
            this.m_groupBox1.Controls.Add(this.m_ctlDownloadType1);
            resources.ApplyResources(this.m_groupBox1, "m_groupBox1");
            this.m_groupBox1.Name = "m_groupBox1";
            this.m_groupBox1.TabStop = false;
            // 
            // lVersion
            // 
            resources.ApplyResources(this.lVersion, "lVersion");
            this.lVersion.Name = "lVersion";
            // 
            // m_tbVersion
            // 
            resources.ApplyResources(this.m_tbVersion, "m_tbVersion");
            this.m_tbVersion.Name = "m_tbVersion";
            // 
            // m_cbDownloadAP
            // 
            resources.ApplyResources(this.m_cbDownloadAP, "m_cbDownloadAP");
            this.m_cbDownloadAP.Checked = true;
            this.m_cbDownloadAP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_cbDownloadAP.Name = "m_cbDownloadAP";
            this.m_cbDownloadAP.UseVisualStyleBackColor = true;
            // 
            // m_ckbtnEnterApMode
            // 
            resources.ApplyResources(this.m_ckbtnEnterApMode, "m_ckbtnEnterApMode");
            this.m_ckbtnEnterApMode.Name = "m_ckbtnEnterApMode";
            this.m_ckbtnEnterApMode.UseVisualStyleBackColor = true;
            // 
            // m_ctlDownloadType2
            // 
            resources.ApplyResources(this.m_ctlDownloadType2, "m_ctlDownloadType2");
            this.m_ctlDownloadType2.Name = "m_ctlDownloadType2";
            this.m_ctlDownloadType2.TabStop = true;
            this.m_ctlDownloadType2.UseVisualStyleBackColor = true;
            // 
            // m_ckbtnDownload
            // 
            resources.ApplyResources(this.m_ckbtnDownload, "m_ckbtnDownload");
            this.m_ckbtnDownload.Name = "m_ckbtnDownload";
            this.m_ckbtnDownload.UseVisualStyleBackColor = true;
            // 
            // m_ctlDownloadType1
            // 
            resources.ApplyResources(this.m_ctlDownloadType1, "m_ctlDownloadType1");
            this.m_ctlDownloadType1.Checked = true;
            this.m_ctlDownloadType1.Name = "m_ctlDownloadType1";
            this.m_ctlDownloadType1.TabStop = true;
            this.m_ctlDownloadType1.UseVisualStyleBackColor = true;
            // 
            // Form5
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_groupBox1);
            this.Controls.Add(this.m_ctlNo);
            this.Controls.Add(this.m_ctlYes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form5";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form5_Load);
            this.m_groupBox1.ResumeLayout(false);
            this.m_groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button m_ctlYes;
        private System.Windows.Forms.Button m_ctlNo;
        private System.Windows.Forms.GroupBox m_groupBox1;
        private System.Windows.Forms.RadioButton m_ctlDownloadType2;
        private System.Windows.Forms.RadioButton m_ctlDownloadType1;
        private System.Windows.Forms.CheckBox m_ckbtnEnterApMode;
        private System.Windows.Forms.CheckBox m_ckbtnDownload;
        private System.Windows.Forms.CheckBox m_cbDownloadAP;
        private System.Windows.Forms.Label lVersion;
        private System.Windows.Forms.TextBox m_tbVersion;
    }
}
