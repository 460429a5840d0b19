namespace PrisaTor
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.m_ctlDownload = new System.Windows.Forms.Button();
            this.m_labelDevInfo = new System.Windows.Forms.Label();
            this.m_ctlSaveImageBin = new System.Windows.Forms.Button();
            this.m_ctlPictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_labelImageInfo = new System.Windows.Forms.Label();
            this.m_ctlDemoTool = new System.Windows.Forms.Button();
            this.m_lVersion = new System.Windows.Forms.Label();
            this.m_bCreateExe = new System.Windows.Forms.Button();
            this.label_version = new System.Windows.Forms.Label();
            this.bConnect = new System.Windows.Forms.Button();
            this.m_ctlProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.m_ctlImage = new System.Windows.Forms.ListBox();
            this.m_ctlAddImage = new System.Windows.Forms.Button();
            this.m_ctlDelImage = new System.Windows.Forms.Button();
            this.m_ctlOption = new System.Windows.Forms.Button();
            this.m_ctlMoveUp = new System.Windows.Forms.Button();
            this.m_ctlMoveDown = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.LInformation = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_ctlPictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ctlDownload
            // 
            resources.ApplyResources(this.m_ctlDownload, "m_ctlDownload");
            this.m_ctlDownload.Name = "m_ctlDownload";
            this.m_ctlDownload.UseVisualStyleBackColor = true;
            this.m_ctlDownload.Click += new System.EventHandler(this.m_ctlDownload_Click);
            // 
            // m_labelDevInfo
            // 
            resources.ApplyResources(this.m_labelDevInfo, "m_labelDevInfo");
            this.m_labelDevInfo.Name = "m_labelDevInfo";
            this.m_labelDevInfo.Click += new System.EventHandler(this.m_labelDevInfo_Click);
            // 
            // m_ctlSaveImageBin
            // 
            resources.ApplyResources(this.m_ctlSaveImageBin, "m_ctlSaveImageBin");
            this.m_ctlSaveImageBin.Name = "m_ctlSaveImageBin";
            this.m_ctlSaveImageBin.UseVisualStyleBackColor = true;
            this.m_ctlSaveImageBin.Click += new System.EventHandler(this.m_ctlSaveImageBin_Click);
            // 
            // m_ctlPictureBox1
            // 
            this.m_ctlPictureBox1.BackColor = System.Drawing.SystemColors.Desktop;
            resources.ApplyResources(this.m_ctlPictureBox1, "m_ctlPictureBox1");
            this.m_ctlPictureBox1.Name = "m_ctlPictureBox1";
            this.m_ctlPictureBox1.TabStop = false;
            // 
            // m_labelImageInfo
            // 
            this.m_labelImageInfo.BackColor = System.Drawing.SystemColors.Desktop;
            resources.ApplyResources(this.m_labelImageInfo, "m_labelImageInfo");
            this.m_labelImageInfo.ForeColor = System.Drawing.SystemColors.Window;
            this.m_labelImageInfo.Name = "m_labelImageInfo";
            // 
            // m_ctlDemoTool
            // 
            resources.ApplyResources(this.m_ctlDemoTool, "m_ctlDemoTool");
            this.m_ctlDemoTool.Name = "m_ctlDemoTool";
            this.m_ctlDemoTool.UseVisualStyleBackColor = true;
            this.m_ctlDemoTool.Click += new System.EventHandler(this.m_ctlDemoTool_Click);
            // 
            // m_lVersion
            // 
            resources.ApplyResources(this.m_lVersion, "m_lVersion");
            this.m_lVersion.ForeColor = System.Drawing.Color.Red;
            this.m_lVersion.Name = "m_lVersion";
            this.m_lVersion.MouseHover += new System.EventHandler(this.m_lVersion_MouseHover);
            // 
            // m_bCreateExe
            // 
            resources.ApplyResources(this.m_bCreateExe, "m_bCreateExe");
            this.m_bCreateExe.Name = "m_bCreateExe";
            this.m_bCreateExe.UseVisualStyleBackColor = true;
            this.m_bCreateExe.Click += new System.EventHandler(this.m_bCreateExe_Click);
            // 
            // label_version
            // 
            resources.ApplyResources(this.label_version, "label_version");
            this.label_version.ForeColor = System.Drawing.Color.Red;
            this.label_version.Name = "label_version";
            // 
            // bConnect
            // 
            resources.ApplyResources(this.bConnect, "bConnect");
            this.bConnect.Name = "bConnect";
            this.bConnect.UseVisualStyleBackColor = true;
            this.bConnect.Click += new System.EventHandler(this.bConnect_Click);
            // 
            // m_ctlProgressBar1
            // 
            resources.ApplyResources(this.m_ctlProgressBar1, "m_ctlProgressBar1");
            this.m_ctlProgressBar1.Name = "m_ctlProgressBar1";
            // 
            // m_ctlImage
            // 
            this.m_ctlImage.FormattingEnabled = true;
            resources.ApplyResources(this.m_ctlImage, "m_ctlImage");
            this.m_ctlImage.Name = "m_ctlImage";
            this.m_ctlImage.Click += new System.EventHandler(this.m_ctlImage_Click);
            this.m_ctlImage.DoubleClick += new System.EventHandler(this.m_ctlImage_DoubleClick);
            this.m_ctlImage.SelectedIndexChanged += new System.EventHandler(this.m_ctlImage_SelectedIndexChanged);
            this.m_ctlImage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_ctlImage_KeyDown);
            // 
            // m_ctlAddImage
            // 
            resources.ApplyResources(this.m_ctlAddImage, "m_ctlAddImage");
            this.m_ctlAddImage.Name = "m_ctlAddImage";
            this.m_ctlAddImage.UseVisualStyleBackColor = true;
            this.m_ctlAddImage.Click += new System.EventHandler(this.m_ctlAddImage_Click);
            // 
            // m_ctlDelImage
            // 
            resources.ApplyResources(this.m_ctlDelImage, "m_ctlDelImage");
            this.m_ctlDelImage.Name = "m_ctlDelImage";
            this.m_ctlDelImage.UseVisualStyleBackColor = true;
            this.m_ctlDelImage.Click += new System.EventHandler(this.m_ctlDelImage_Click);
            this.m_ctlDelImage.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_ctlDelImage_MouseClick);
            this.m_ctlDelImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_ctlDelImage_MouseDown);
            // 
            // m_ctlOption
            // 
            resources.ApplyResources(this.m_ctlOption, "m_ctlOption");
            this.m_ctlOption.Name = "m_ctlOption";
            this.m_ctlOption.UseVisualStyleBackColor = true;
            this.m_ctlOption.Click += new System.EventHandler(this.m_ctlOption_Click);
            // 
            // m_ctlMoveUp
            // 
            resources.ApplyResources(this.m_ctlMoveUp, "m_ctlMoveUp");
            this.m_ctlMoveUp.Name = "m_ctlMoveUp";
            this.m_ctlMoveUp.UseVisualStyleBackColor = true;
            this.m_ctlMoveUp.Click += new System.EventHandler(this.m_ctlMoveUp_Click);
            // 
            // m_ctlMoveDown
            // 
            resources.ApplyResources(this.m_ctlMoveDown, "m_ctlMoveDown");
            this.m_ctlMoveDown.Name = "m_ctlMoveDown";
            this.m_ctlMoveDown.UseVisualStyleBackColor = true;
            this.m_ctlMoveDown.Click += new System.EventHandler(this.m_ctlMoveDown_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_labelImageInfo);
            this.groupBox1.Controls.Add(this.m_ctlPictureBox1);
            this.groupBox1.Controls.Add(this.m_ctlMoveDown);
            this.groupBox1.Controls.Add(this.m_ctlMoveUp);
            this.groupBox1.Controls.Add(this.m_ctlOption);
            this.groupBox1.Controls.Add(this.m_ctlDelImage);
            this.groupBox1.Controls.Add(this.m_ctlAddImage);
            this.groupBox1.Controls.Add(this.m_ctlImage);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // LInformation
            // 
            resources.ApplyResources(this.LInformation, "LInformation");
            this.LInformation.Name = "LInformation";
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.LInformation);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_ctlProgressBar1);
            this.Controls.Add(this.bConnect);
            this.Controls.Add(this.label_version);
            this.Controls.Add(this.m_bCreateExe);
            this.Controls.Add(this.m_lVersion);
            this.Controls.Add(this.m_ctlDemoTool);
            this.Controls.Add(this.m_ctlSaveImageBin);
            this.Controls.Add(this.m_labelDevInfo);
            this.Controls.Add(this.m_ctlDownload);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.m_ctlPictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button m_ctlDownload;

        private System.Windows.Forms.Label m_labelDevInfo;
        private System.Windows.Forms.Button m_ctlSaveImageBin;
        private System.Windows.Forms.PictureBox m_ctlPictureBox1;
        private System.Windows.Forms.Label m_labelImageInfo;
        private System.Windows.Forms.Button m_ctlDemoTool;
        private System.Windows.Forms.Label m_lVersion;
        private System.Windows.Forms.Button m_bCreateExe;
        private System.Windows.Forms.Label label_version;
        private System.Windows.Forms.Button bConnect;
        private System.Windows.Forms.ProgressBar m_ctlProgressBar1;
        private System.Windows.Forms.ListBox m_ctlImage;
        private System.Windows.Forms.Button m_ctlAddImage;
        private System.Windows.Forms.Button m_ctlDelImage;
        private System.Windows.Forms.Button m_ctlOption;
        private System.Windows.Forms.Button m_ctlMoveUp;
        private System.Windows.Forms.Button m_ctlMoveDown;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label LInformation;
    }
}
