namespace PrisaTor.TC
{
    partial class TestUI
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

        private void InitializeComponent()
        {
            this.bStart = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lInfo = new System.Windows.Forms.Label();
            this.bAttach = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bStart
            // 
            this.bStart.Location = new System.Drawing.Point(50, 123);
            this.bStart.Name = "bStart";
            this.bStart.Size = new System.Drawing.Size(121, 23);
            this.bStart.TabIndex = 0;
            this.bStart.Text = "flash";
            this.bStart.UseVisualStyleBackColor = true;
            this.bStart.Click += new System.EventHandler(this.bStart_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(87, 86);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(203, 18);
            this.progressBar.TabIndex = 1;
            // 
            // lInfo
            // 
            this.lInfo.Location = new System.Drawing.Point(87, 44);
            this.lInfo.Name = "lInfo";
            this.lInfo.Size = new System.Drawing.Size(203, 18);
            this.lInfo.TabIndex = 2;
            this.lInfo.Text = "tc ui";
            this.lInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // bAttach
            // 
            this.bAttach.BackColor = System.Drawing.Color.Transparent;
            this.bAttach.Location = new System.Drawing.Point(231, 123);
            this.bAttach.Name = "bAttach";
            this.bAttach.Size = new System.Drawing.Size(99, 23);
            this.bAttach.TabIndex = 3;
            this.bAttach.Text = "attach";
            this.bAttach.UseVisualStyleBackColor = false;
            this.bAttach.Click += new System.EventHandler(this.bAttach_Click);
            // 
            // TestUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(377, 184);
            this.Controls.Add(this.bAttach);
            this.Controls.Add(this.lInfo);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.bStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "TestUI";
            this.Text = "TestUI";
            this.Load += new System.EventHandler(this.TestUI_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button bStart;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lInfo;
        private System.Windows.Forms.Button bAttach;
    }
}
