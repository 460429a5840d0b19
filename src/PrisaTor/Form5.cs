/*
 * Settings dialog that edits download options kept in public fields of the Form1 passed to it.
 * Construction styles the controls and sets default choices. Load places the dialog near the main
 * window, copies Form1's fields into the controls with UpdateComponent(0) and attaches tooltips.
 * OK copies the controls back into Form1 with UpdateComponent(1) before closing, and Cancel closes
 * without writing, so Form1 changes only on OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaTor
{
    public partial class Form5 : Form
    {
        /// <summary>
        /// The owning main window; its m_bIsEntryAP, m_bIsDownload, m_iFileType, m_bIsDownloadAP
        /// and m_tNewVersion fields are both the source and the target of this dialog's values.
        /// </summary>
        private Form1 mainForm;

        public Form5(Form1 mainForm)
        {
            this.mainForm = mainForm;
            // InitializeComponent must run first, because it creates the controls that Init and
            // the default settings below use.
            InitializeComponent();
            Init();

            //初始化设置
            this.m_ckbtnDownload.Checked = true;
            // These defaults last only until Load, where UpdateComponent(0) always resets the
            // download box from mainForm; the radio choice survives only when m_iFileType is
            // neither 0 nor 1.
            this.m_ctlDownloadType1.Checked = true;
        }

        public void Init()
        {
            this.InitView();
        }

        /// <summary>
        /// 设置对话框的颜色和字体
        /// </summary>
        public void InitView()
        {
            //对话框样式
            this.BackColor = Color.FromArgb(244, 245, 246);
            // The OK button is made flat and green with white text. Every font set in this method
            // uses FilesPath.SIMSUN_FONT_NAME at size 12 and keeps the control's existing style.
            this.m_ctlYes.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_ctlYes.Font.Style);
            this.m_ctlYes.FlatStyle = FlatStyle.Flat;
            this.m_ctlYes.BackColor = System.Drawing.Color.Green;
            this.m_ctlYes.ForeColor = System.Drawing.Color.White;

            this.m_ctlNo.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_ctlNo.Font.Style);
            this.m_ctlNo.FlatStyle = FlatStyle.Flat;

            this.m_groupBox1.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_groupBox1.Font.Style);

            this.m_ckbtnDownload.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_ckbtnDownload.Font.Style);
            this.m_ckbtnEnterApMode.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_ckbtnEnterApMode.Font.Style);
            this.m_ctlDownloadType1.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_ctlDownloadType1.Font.Style);
            this.m_ctlDownloadType2.Font = new Font(FilesPath.SIMSUN_FONT_NAME, 12, this.m_ctlDownloadType2.Font.Style);



        }



        //设置画面的的默认值 。
        private void UpdateComponent(uint bSaveAndValidate)
        {
            // Any value other than 1 takes the load direction. Flags are stored as 1 for checked
            // and 0 for unchecked.
            if (bSaveAndValidate == 1)  // bSaveAndValidate = 1 时存储更改数据到变量；
            {
                //进入AP复选框
                if (this.m_ckbtnEnterApMode.Checked)
                {
                    mainForm.m_bIsEntryAP = 1;

                }
                else
                {
                    mainForm.m_bIsEntryAP = 0;
                }

                //下载图片复选框
                if (this.m_ckbtnDownload.Checked)
                {
                    mainForm.m_bIsDownload = 1;

                }
                else
                {
                    mainForm.m_bIsDownload = 0;
                }

                //下载方式选择
                if (this.m_ctlDownloadType1.Checked)
                {
                    // If neither radio button is checked, m_iFileType keeps its previous value.
                    mainForm.m_iFileType = 0;
                }
                else if (this.m_ctlDownloadType2.Checked)
                {
                    mainForm.m_iFileType = 1;
                }

                //下载AP复选框
                if (this.m_cbDownloadAP.Checked)
                {
                    mainForm.m_bIsDownloadAP = 1;

                }
                else
                {
                    mainForm.m_bIsDownloadAP = 0;
                }

                //版本
                mainForm.m_tNewVersion = this.m_tbVersion.Text;
            }
            else   // bSaveAndValidate != 1 时更新从变量中读出数据更新画面控件 
            {
                //进入AP复选框
                if (mainForm.m_bIsEntryAP == 1)
                {
                    m_ckbtnEnterApMode.Checked = true;
                }
                else
                {
                    // Any stored value other than 1, not only 0, clears the check box; the same
                    // holds for the other flags below.
                    m_ckbtnEnterApMode.Checked = false;
                }

                //下载图片复选框
                if (mainForm.m_bIsDownload == 1)
                {
                    m_ckbtnDownload.Checked = true;
                }
                else
                {
                    m_ckbtnDownload.Checked = false;
                }

                //下载方式选择
                if (mainForm.m_iFileType == 0)
                {
                    // A value other than 0 or 1 leaves both radio buttons as they are.
                    m_ctlDownloadType1.Checked = true;
                }
                else if (mainForm.m_iFileType == 1)
                {
                    m_ctlDownloadType2.Checked = true;
                }

                //下载AP
                if (mainForm.m_bIsDownloadAP == 1)
                {
                    m_cbDownloadAP.Checked = true;
                }
                else
                {
                    m_cbDownloadAP.Checked = false;
                }

                //版本
                if (mainForm.m_tNewVersion != null && !mainForm.m_tNewVersion.Equals(""))
                {
                    // The text box is overwritten only when a version is stored; with null or an
                    // empty string it keeps its current text.
                    m_tbVersion.Text = mainForm.m_tNewVersion;
                }
            }
        }


        private void m_ctlOK_Click(object sender, EventArgs e)
        {
            // DialogResult.OK is what ShowDialog returns to the caller, and mainForm is updated
            // before Close, so it already holds the new values when that call returns.
            DialogResult = DialogResult.OK;
            UpdateComponent(1);
            this.Close();
        }

        private void m_ctlCancel_Click(object sender, EventArgs e)
        {
            // Nothing is written to mainForm on cancel, so edits made in the controls are dropped.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void Form5_Load(object sender, EventArgs e)
        {
            // Places the dialog 100 pixels right of and below the main window's top-left corner.
            this.Location = new Point(mainForm.Location.X + 100, mainForm.Location.Y + 100);
            // Reads mainForm's fields into the controls on each Load, replacing the constructor's
            // defaults.
            UpdateComponent(0);
            SetToolTip();
        }

        /// <summary>
        /// 添加设置界面的注释信息
        /// </summary>
        private void SetToolTip()
        {
            // A new ToolTip is created on each Load and is disposed when the dialog closes.
            ToolTip mToolTip = new ToolTip();
            this.FormClosed += delegate { mToolTip.Dispose(); };
            // Delays are in milliseconds: a tip stays 10 seconds, appears after 1 second, and
            // shows again 0.5 seconds after the pointer moves to another control; ShowAlways shows
            // tips even when the form isn't active.
            mToolTip.AutoPopDelay = 10000;
            mToolTip.InitialDelay = 1000;
            mToolTip.ReshowDelay = 500;
            mToolTip.IsBalloon = true;
            mToolTip.ShowAlways = true;
            mToolTip.SetToolTip(this.m_ckbtnDownload, Resources.Lable.setting_download_image);
            mToolTip.SetToolTip(this.m_ctlDownloadType1, Resources.Lable.setting_images_in_the_list);
            mToolTip.SetToolTip(this.m_ctlDownloadType2, Resources.Lable.setting_images_of_bin);
            mToolTip.SetToolTip(this.m_cbDownloadAP, Resources.Lable.setting_download_ap);
            mToolTip.SetToolTip(this.m_ckbtnEnterApMode, Resources.Lable.setting_entry_ap);
            mToolTip.SetToolTip(this.lVersion, Resources.Lable.setting_set_version);
            mToolTip.SetToolTip(this.m_ctlYes, Resources.Lable.setting_ok);
            mToolTip.SetToolTip(this.m_ctlNo, Resources.Lable.setting_cancel);
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
