/*
 * Turns a list of pictures into one binary image file and programs it, with an optional
 * application binary and a version record, into a device. The list box and the maps dictionary
 * hold the pictures by display name and full path. Build converts them in list order through the
 * Pic converters and compressors, adds an optional index header, and stores the result both on
 * disk and in m_pCodData. Downloads run on the wt worker, which hands the buffers to
 * LCDPlatform.program and gets progress back through the IProgress callbacks and Invoke-based
 * label helpers. setUpdateStatus disables the form's buttons while a job runs and restores them
 * afterwards, WM_DEVICECHANGE messages trigger a background recheck of the connection, and
 * settings plus the picture list are loaded from config.ini at construction and saved back when
 * the form closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using PrisaTor.Pic;
using PrisaTor.Pic.Convert;
using PrisaTor.Pic.Compress;
using PrisaTor.device;
using PrisaTor.Resources;

namespace PrisaTor
{
    public partial class Form1 : System.Windows.Forms.Form, IProgress
    {
        /// <summary>
        /// Download worker thread. InitThread replaces it with a fresh unstarted Thread before each
        /// download, because a Thread object can be started only once.
        /// </summary>
        public Thread wt;
        public UInt32 m_hDevice;
        private Form2 frm2;
        private Form5 frm5;
        /// <summary>
        /// Path of the picture bin: the file Build writes, or the bin file chosen in getParameter
        /// when FileType is 1.
        /// </summary>
        public string m_sFilePath;
        public string m_sImageName;
        public UInt32 m_dwFileSize;
        /// <summary>
        /// Length of m_pCodData. Build and getParameter set the two together, and downloadThread
        /// refuses to program when it is 0.
        /// </summary>
        public UInt32 m_DataX_len;
        public UInt32 m_bDbg;
        public UInt32 m_bIsResize;
        /// <summary>
        /// The defaults on these three fields stay in effect only when config.ini is missing,
        /// because OpenConfigFile otherwise overwrites them.
        /// </summary>
        public UInt32 m_bIsHeader = 1;
        public UInt32 m_bIsEndian = 1;
        public UInt16 m_iBMPType = 1;
        /// <summary>
        /// 0 converts the picture list, 1 uses a ready-made bin file, and downloadThread rejects
        /// any other value.
        /// </summary>
        public UInt16 m_iFileType;
        public UInt32 m_dwResize_Width;
        public UInt32 m_dwResize_Height;
        public UInt32 m_bIsToolTipExist;
        public UInt32 m_bIsEntryAP;
        public UInt32 m_bIsDownload;
        public UInt32 m_bIsSaveBinPath;
        public string m_sSaveBinPath = "";
        public string m_sDevName = "";
        public UInt16 m_wVID;
        public UInt16 m_wPID;
        /// <summary>
        /// True while a download or exe build holds the buttons disabled. FormClosing refuses to
        /// close while it is set, and updateUSBStatus skips its probe.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Display name in m_ctlImage mapped to the full path of the picture. Every list item must
        /// have an entry here, because Build, SaveConfigFile and the preview index it directly.
        /// </summary>
        public Dictionary<string, string> maps = new Dictionary<string, string>();
        private ToolTip toolTip1 = new ToolTip();
        private Brush m_brush;
        /// <summary>
        /// Source of the version record built by downloadThread and generateExe. Only its first
        /// five characters are used.
        /// </summary>
        public string m_tNewVersion = "1.0.0";
        public UInt32 m_bIsDownloadAP = 1;
        private string m_sAPFilePath;
        /// <summary>
        /// Label last chosen by the IProgress callbacks. updateProgress passes it to
        /// UpdateProgressBar.
        /// </summary>
        private string progressLable = "";
        /// <summary>
        /// Enabled state of each top-level button, keyed by button text, saved by
        /// setUpdateStatus(true) and consumed by setUpdateStatus(false).
        /// </summary>
        private Dictionary<string, bool> controls_status = new Dictionary<string, bool>();

        /// <summary>
        /// Raw QueryPerformanceCounter readings taken by SysTick_Start and SysTick_Stop.
        /// </summary>
        private long start;
        private long stop;
        private long frequency;
        private decimal multiplier = 1e9m;
        /// <summary>
        /// Whole BMP file read by GetRawDataBuffer; rawBuffer receives its repacked pixels.
        /// </summary>
        public byte[] readBytes;
        public byte[] rawBuffer;
        /// <summary>
        /// Final binary to be programmed, filled by Build or by loading a bin file in getParameter.
        /// </summary>
        public byte[] m_pCodData;
        public UInt32 m_dwCodLen;
        /// <summary>
        /// Thread started by OnDeviceChange for each device event. FormClosing aborts it if it is
        /// still running.
        /// </summary>
        private Thread thread_usb;

        /// <summary>
        /// Delegate types that let the label helpers re-invoke themselves on the UI thread with a
        /// string argument and a bool result.
        /// </summary>
        private delegate bool UpdateInfoTextEventHandler(string str);
        private delegate bool UpdateInformationEventHandler(string str);

        /// <summary>
        /// InitializeComponent must run before Init, because OpenConfigFile adds saved picture
        /// names straight into m_ctlImage, which has to exist first. The VID/PID pair is assigned
        /// after Init, so nothing during Init sees it.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            Init();
            m_wVID = 0x04d9;
            m_wPID = 0x3020;
        }
        
        /// <summary>
        /// Loads config.ini first so the saved list and flags are in place. It then creates the
        /// initial wt, so wt is non-null when Form1_FormClosed calls Abort even if no download ran,
        /// and finally sets up the tooltip and Form5.
        /// </summary>
        public void Init()
        {
            OpenConfigFile();
            InitThread();
            InitSystem();
        }
        public void InitSystem()
        { 
            // Delays are in milliseconds: the balloon appears after 1 s, hides after 2 s, and
            // re-shows 0.5 s after moving to another control.
            toolTip1.AutoPopDelay = 2000;
            toolTip1.InitialDelay = 1000;
            toolTip1.ReshowDelay = 500;
            toolTip1.IsBalloon = true;
            toolTip1.ShowAlways = false;
            frm5 = new Form5(this);
        }

        /// <summary>
        /// Shell open call used by m_ctlDemoTool_Click to display the user guide with the shell's
        /// "open" verb.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        public static extern long ShellExecute(
        int hwnd,
        string cmd,
        string file,
        string param1,
        string param2,
        int swmode
        );

        private void IDB_TEST2_Click(object sender, EventArgs e)
        {
        }
         
        /// <summary>
        /// Gathers everything a download or exe build needs and returns false as soon as the user
        /// cancels a dialog or conversion fails. It first shows a new Form5 modally. Depending on
        /// m_bIsDownload, m_iFileType and m_bIsDownloadAP, it then loads a picture bin or converts
        /// the list, and asks for the AP file. generateExe passes isExe as true, which forces
        /// conversion whatever the connection state.
        /// </summary>
        private bool getParameter(bool isExe)
        {
            frm5 = new Form5(this);
            if (frm5.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // PUTMSG has an empty body, so these calls produce no output.
                PUTMSG("ok_button");
            }
            else
            {
                PUTMSG("cancel_button");
                return false;
            }

            // With file type 1, a ready-made bin file is loaded as is. Otherwise the image list is
            // converted now for an exe, and for a download only while the label does not show a
            // connected device (the download thread converts it then).
            if (m_bIsDownload == 1)
            {
                if (m_iFileType == 1)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "bin File(*.bin)|*.bin";
                    openFileDialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
                    openFileDialog.FileName = "image.bin"; 

                    openFileDialog.Title = Lable.Open_file;
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The chosen file becomes m_sFilePath and is read into m_pCodData, and
                        // m_DataX_len is set to its size. This is the same pair Build fills for
                        // converted pictures, so downloadThread and generateExe treat both sources
                        // alike.
                        string filename = openFileDialog.FileName;
                        m_sFilePath = openFileDialog.FileName;

                        m_DataX_len = GetFileSize(filename);
                        m_pCodData = new byte[m_DataX_len];
                        LoadBinaryFile(filename, m_pCodData, m_DataX_len);

                    }
                    else
                    {
                        return false;
                    }                    
                }

                //only LCD Need to convert bmp
                else if ((isExe || !m_labelDevInfo.Text.Equals(Lable.USB_connected)) && m_ctlImage.Items.Count > 0 &&BuildData() != 0)
                {
                    // Reached only when BuildData ran and returned nonzero. Because &&
                    // short-circuits, BuildData is skipped for an empty list or for a download to
                    // a connected device.
                    updateInfoText(Lable.Convet_Fault);
                    return false;
                }
            }

            // The AP path is only remembered here. downloadThread reads the file, and generateExe
            // embeds it. The dialog opens at the APPath loaded from config.ini when one is set.
            if (m_bIsDownloadAP == 1)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "bin File(*.bin)|*.bin";
                if (m_sAPFilePath != null && m_sAPFilePath.Length > 0)
                {
                    openFileDialog.InitialDirectory = m_sAPFilePath;
                }
                else
                {
                    openFileDialog.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
                }
                openFileDialog.FileName = "ap.bin";
                openFileDialog.Title = Lable.Load_ap_file;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Stored for later use; SaveConfigFile writes it back as APPath, so the next
                    // run starts from it.
                    m_sAPFilePath = openFileDialog.FileName;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Collects parameters on the UI thread, then runs downloadThread on a new worker. Buttons
        /// are disabled before Start so a second click cannot begin a parallel download.
        /// downloadThread calls setUpdateStatus(false) on each of its return paths.
        /// </summary>
        private void m_ctlDownload_Click(object sender, EventArgs e)
        {
            if (!getParameter(false))
            {
                return;
            }
            InitThread();
            wt.Name = "DownloadWorker";
            wt.Priority = ThreadPriority.Highest;
            setUpdateStatus(true);
            // The form is passed as the thread argument, and downloadThread casts it back to
            // Form1.
            wt.Start(this);            
        }
        /// <summary>
        /// Probes for the device through HT32F and sets the Connect and Download buttons to match.
        /// It returns 0 when a device is found in IAP mode, which enables Download and records the
        /// device name. It returns 0xfe both when no device is found and when the device is outside
        /// IAP mode; in the latter case Connect is enabled so bConnect_Click can send its reboot
        /// request. The probe is closed before every return, and the method touches controls
        /// directly, so it must run on the UI thread.
        /// </summary>
        public UInt32 FindDevice()
        {
            HT32F m_lcdDevice = new HT32F();
            if (m_lcdDevice.findDevice())
            {
                if (!m_lcdDevice.isIAPMode())
                {
                    bConnect.Enabled = true;
                    m_ctlDownload.Enabled = false;
                    m_lcdDevice.closeDevice();
                    return 0xfe;
                }
                else
                {
                    m_ctlDownload.Enabled = true;
                    bConnect.Enabled = false;
                    m_sDevName = m_lcdDevice.deviceName;
                    m_lcdDevice.closeDevice();
                    m_lcdDevice = null;
                    return 0;
                }
            }
            else
            {
                m_lcdDevice.closeDevice();
                m_lcdDevice = null;                
                bConnect.Enabled = false;
                m_ctlDownload.Enabled = false;
                return 0xfe;
            }
        }
        /// <summary>
        /// Sets the device status label from any thread. Off the UI thread it calls itself again
        /// through Invoke and waits for that result. It returns false only for a null string, which
        /// leaves the label unchanged.
        /// </summary>
        private bool updateInfoText(string str)
        {
            if (str != null)
            {
                if (m_labelDevInfo.InvokeRequired)
                {
                    UpdateInfoTextEventHandler ee = new UpdateInfoTextEventHandler(updateInfoText);
                    return (bool)(this.Invoke(ee, new object[] { str }));
                }
                else
                {
                    m_labelDevInfo.Text = str;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same marshalling pattern as updateInfoText, applied to the LInformation summary label.
        /// </summary>
        private bool updateInformation(string str)
        {
            if (str != null)
            {
                if (LInformation.InvokeRequired)
                {   
                    UpdateInformationEventHandler ee = new UpdateInformationEventHandler(updateInformation);
                    return (bool)(this.Invoke(ee, new object[] { str }));
                }
                else
                {
                    LInformation.Text = str;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Worker body. It opens LCDPlatform and fills its version, AP and image buffers according
        /// to the flags. It then calls program with this form as the IProgress sink, reports
        /// timings, and optionally reboots the device. All UI updates go through Invoke-based
        /// helpers because this runs on wt.
        /// </summary>
        public void downloadThread(object data)
        {
            Form1 form1 = (Form1)data;
            PrisaTor.device.LCDPlatform m_lcdDevice = new PrisaTor.device.LCDPlatform();

            // With no device the worker returns with the buttons restored; the status label is
            // left as it was.
            if (!m_lcdDevice.findDevice())
            {
                setUpdateStatus(false);
                return;
            }
            // Clears the timing summary left by the previous run.
            updateInformation("");            
            if (m_bIsDownloadAP == 1)
            {
                // The version record uses at most the first five characters of m_tNewVersion: four
                // fixed bytes, 0x56 ('V'), each character as one byte, then two zero bytes. For
                // the default "1.0.0" that gives 5 + 5 + 2 = 12 bytes: 08 00 00 00 56 31 2E 30 2E
                // 30 00 00.
                string CodeVer = m_tNewVersion;
                if (CodeVer.Length > 5)
                {
                    CodeVer = CodeVer.Substring(0, 5);
                }
                byte[] szNeedVer = new byte[5 + CodeVer.Length + 2];
                char[] szToBytes = new char[m_tNewVersion.Length];

                szNeedVer[0] = 0x08;
                szNeedVer[1] = 0x00;
                szNeedVer[2] = 0x00;
                szNeedVer[3] = 0x00;
                szNeedVer[4] = 0x56;    // 'V'
                szToBytes = m_tNewVersion.ToCharArray();
                for (int i = 0; i < CodeVer.Length; i++)
                {
                    szNeedVer[i + 5] = (byte)szToBytes[i];
                }
                m_lcdDevice.versionBinData = szNeedVer;

                // The AP file is read whole into memory. File.OpenRead throws here if the path
                // chosen in getParameter no longer exists.
                BinaryReader brBin = new BinaryReader(File.OpenRead(m_sAPFilePath));
                byte[] apData = brBin.ReadBytes((int)brBin.BaseStream.Length);
                brBin.Close();

                m_lcdDevice.APBinData = apData;
            }

            if (m_bIsDownload == 1)
            {
                updateInfoText(Lable.Start_Download);    
                // Type 1 already holds the bin loaded in getParameter. Type 0 converts the list
                // again, which also rewrites the file at m_sFilePath. Any other value stops the
                // download with a message.
                if (m_iFileType == 0x01)
                {
                    // for bin file
                }
                else if (m_iFileType == 0x00)
                {
                    if (form1.BuildData() != 0)
                    {
                        this.PUTMSG("Convert fault!");
                        updateInfoText(Lable.Convet_Fault);                        
                        setUpdateStatus(false);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(Lable.Not_support_file_type);
                    setUpdateStatus(false);
                    return;
                }
                if (m_DataX_len == 0)
                {
                    this.PUTMSG("Nothing information, Cannot Programmer and return");                    
                    setUpdateStatus(false);
                    return;
                }
                // Pads the image to whole 2048-byte blocks filled with 0xFF. For example, 5000
                // bytes become ((5000 / 2048) + 1) * 2048 = 3 * 2048 = 6144, with bytes 5000 to
                // 6143 set to 0xFF. An exact multiple such as 4096 is copied unchanged. Either way
                // LCDPlatform receives its own copy rather than m_pCodData itself.
                if (m_pCodData.Length % 2048 != 0)
                {
                    byte[] tmp = new byte[((m_pCodData.Length / 2048) + 1) * 2048];
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        tmp[i] = 0xff;
                    }
                    Array.Copy(m_pCodData, tmp, m_pCodData.Length);
                    m_lcdDevice.imageBinData = tmp;
                }
                else
                {
                    byte[] tmp = new byte[m_pCodData.Length];
                    Array.Copy(m_pCodData, tmp, tmp.Length);
                    m_lcdDevice.imageBinData = tmp;
                }                
            }

            bool ret;
            // program gets this form as IProgress, so its stage and percent callbacks land in
            // IProgress.updateProgress and from there reach the progress bar and status label.
            ret = m_lcdDevice.program(this);

            // Timings are read from the device object after program returns. The total is shown in
            // seconds with two decimals, for example "2.35s".
            double _totalTime = m_lcdDevice.totalTime;
            double _apSpeed = m_lcdDevice.apSpeed;
            double _imageSpeed = m_lcdDevice.imageSpeed;

            string strTotalTime = Lable.TotalTime + ": " + _totalTime.ToString("F2") + "s";

            if (ret)
            {
                string apInfo = "";
                string imageInfo="";

                // A summary part is added only for a buffer that was set. Image size is shown in
                // KB below 1 MiB and in MB from there, so 6144 bytes shows 6.00KB and 2097152
                // bytes shows 2.00MByte.
                if (m_lcdDevice.APBinData != null && m_lcdDevice.APBinData.Length != 0)
                {
                    apInfo = " AP: " + (m_lcdDevice.APBinData.Length / 1024.0).ToString("F2") + "KB , it spend " + _apSpeed.ToString("F2") + "s";
                }
                if (m_lcdDevice.imageBinData != null && m_lcdDevice.imageBinData.Length != 0)
                {
                    if (m_lcdDevice.imageBinData.Length < 1024 * 1024)
                    {
                        imageInfo = "Image: " + (m_lcdDevice.imageBinData.Length / 1024.0).ToString("F2") + "KB , it spend ";
                    }
                    else
                    {
                        imageInfo = "Image: " + (m_lcdDevice.imageBinData.Length / 1024.0 / 1024.0).ToString("F2") + "MByte , it spend ";
                    }
                    imageInfo += _imageSpeed.ToString("F2") + "s";                    
                }
                // The bar goes to 100 on success and on failure alike; only the label text tells
                // the two apart.
                UpdateProgressBar(Lable.Done, 100);

                string str = strTotalTime + apInfo + imageInfo;
                updateInformation(str);
            }
            else
            {
                UpdateProgressBar(Lable.Download_Fault, 100);
            }
            
            // With Entry_AP set, the device is asked to reboot after programming. A failed reboot
            // returns early, after closing the device.
            if (m_bIsEntryAP == 1)
            {
                if (!m_lcdDevice.rebootDevice(0))
                {
                    setUpdateStatus(false);
                    m_lcdDevice.closeDevice();
                    return;
                }
            }
            // On the normal path the buttons are restored first and the device handle is closed
            // afterwards.
            setUpdateStatus(false);
            m_lcdDevice.closeDevice();
            m_lcdDevice = null;
            
        }

        private void IDB_TEST5_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads 32021AP.bin and bmp.bin from the current directory and writes both with
        /// HT32F.programFlash. The picture data goes at 0x5000 and the AP data at 0x5000 + 0x400 =
        /// 0x5400; each range ends at its start plus the data length.
        /// </summary>
        private void IDB_TEST6_Click(object sender, EventArgs e)
        {
            HT32F m_lcdDevice = new HT32F();
            uint dwCodAddr = 0x5000;
            uint dwCodOffset = 0x400;
            BinaryReader brBin = new BinaryReader(File.OpenRead("32021AP.bin"));
            byte[] apData = brBin.ReadBytes((int)brBin.BaseStream.Length);
            brBin.Close();
            BinaryReader bmp = new BinaryReader(File.OpenRead("bmp.bin"));
            byte[] bmpData = bmp.ReadBytes((int)bmp.BaseStream.Length);
            bmp.Close();

            m_lcdDevice.programFlash(dwCodAddr, dwCodAddr + (uint)bmpData.Length, bmpData, this);
            m_lcdDevice.programFlash(dwCodAddr+dwCodOffset, dwCodAddr + dwCodOffset + (uint)apData.Length, apData, this);
            m_lcdDevice.closeDevice();

        }

        private void IDB_TEST3_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads settings and the saved picture list from config.ini beside the executable. It
        /// returns 0xff without touching any field when the file is absent, and 0 otherwise. Each
        /// value is read with an empty default, so a missing key yields an empty string. Apart from
        /// Debug and the two path keys, every value goes through Parse, which throws on an empty or
        /// non-numeric string. Saved names are appended to whatever m_ctlImage already holds.
        /// </summary>
        private UInt32 OpenConfigFile()
        {
            int i, count;

            string appPath = Application.StartupPath;
            char Backchar = Path.DirectorySeparatorChar;

            string iniPath = appPath +Backchar.ToString() + "config.ini";

            if (File.Exists(iniPath))
            {                
                // One 256-character buffer is reused for every key; each GetPrivateProfileString
                // call overwrites its contents.
                StringBuilder strReRun = new StringBuilder(256);
                string strName=null;

                GetPrivateProfileString("LCDDisplay", "BMPType", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_iBMPType = UInt16.Parse(strName);

                GetPrivateProfileString("Debug", "Debug", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                if (strName.Length > 0)
                {
                    m_bDbg = UInt32.Parse(strName);                    
                }                

                GetPrivateProfileString("LCDDisplay", "Resize", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsResize = UInt32.Parse(strName);
                
                GetPrivateProfileString("LCDDisplay", "Header", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsHeader = UInt32.Parse(strName);

                GetPrivateProfileString("LCDDisplay", "Endian", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsEndian = UInt32.Parse(strName);

                GetPrivateProfileString("LCDDisplay", "Width", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_dwResize_Width = UInt32.Parse(strName);

                GetPrivateProfileString("LCDDisplay", "Height", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_dwResize_Height = UInt32.Parse(strName);
                
                GetPrivateProfileString("SaveBinFile", "Use", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsSaveBinPath = UInt32.Parse(strName);
                GetPrivateProfileString("SaveBinFile", "Path", "", strReRun, 256, iniPath);
                m_sSaveBinPath = strReRun.ToString();

                GetPrivateProfileString("SaveBinFile", "APPath", "", strReRun, 256, iniPath);
                m_sAPFilePath = strReRun.ToString();

                GetPrivateProfileString("BitmapFile", "Count", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                count = Int32.Parse(strName);
                maps.Clear();
                // Image_i under BitmapFile is the name shown in the list, and Image_i under
                // BitmapMaps is its full path. Entries whose path no longer exists are dropped, so
                // the list can end up shorter than Count. Names must be distinct, since maps.Add
                // throws on a repeated key.
                for (i=0;i<count;i++)
                {
                    string bmpFiles;
                    string bmpMapFiles;
                    string tmpStr = String.Format("Image_{0}", i);
                    GetPrivateProfileString("BitmapFile", tmpStr, "", strReRun, 256, iniPath);
                    bmpFiles = strReRun.ToString();
                    GetPrivateProfileString("BitmapMaps", tmpStr, "", strReRun, 256, iniPath);
                    bmpMapFiles = strReRun.ToString();
                    if (IsFileExist(bmpMapFiles) != 0)
                    {
                        maps.Add(bmpFiles, bmpMapFiles);
                        m_ctlImage.Items.Add(bmpFiles);
                    }
                }

                GetPrivateProfileString("Function", "Download", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsDownload = UInt32.Parse(strName);
                GetPrivateProfileString("Function", "Entry_AP", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsEntryAP = UInt32.Parse(strName);
                
                GetPrivateProfileString("Function", "FileType", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_iFileType = UInt16.Parse(strName);
                GetPrivateProfileString("Function", "DownloadAP", "", strReRun, 256, iniPath);
                strName = strReRun.ToString();
                m_bIsDownloadAP = UInt32.Parse(strName);
            }
            else
            {
                return 0xff;
            }
            return 0;
        }
                
        public uint IsDirExist(string sPath)
        {
            if (Directory.Exists(sPath))
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Returns 1 or 0 instead of bool; OpenConfigFile tests the result against 0.
        /// </summary>
        public uint IsFileExist(string sPath)
        {
            if (File.Exists(sPath))
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// kernel32 profile functions used to read and write config.ini as an INI file.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionNames")]
        private static extern int GetPrivateProfileSectionNames(System.IntPtr lpszReturnBuffer, uint nSize, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern uint WritePrivateProfileString(string lpAppName, string lpKeyName, string lpVal, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
        private static extern uint GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        /// <summary>
        /// High-resolution counter and its ticks-per-second rate, used by SysTick_Start,
        /// SysTick_Stop and SysTick_Duration.
        /// </summary>
        [DllImport("KERNEL32", EntryPoint = "QueryPerformanceCounter")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        private static extern void CopyMemory(IntPtr destination, IntPtr source, uint length);

        /// <summary>
        /// Entry points in USB_DLL.dll, all cdecl. In this file only HTUSB_Open and HTUSB_Close are
        /// called, from ConnectToUSBDevice and DisConnectWriter.
        /// </summary>
        [DllImport("USB_DLL.dll", EntryPoint = "HTUSB_Open", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint HTUSB_Open(ushort wPID, ushort wVID);

        [DllImport("USB_DLL.dll", EntryPoint = "HTUSB_Close", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint HTUSB_Close();

        [DllImport("USB_DLL.dll", EntryPoint = "HTUSB_SetTimeouts", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint HTUSB_SetTimeouts(uint ReadTimeout, uint WriteTimeout);

        [DllImport("USB_DLL.dll", EntryPoint = "HTUSB_GetTimeouts", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint HTUSB_GetTimeouts(uint[] ReadTimeout, uint[] WriteTimeout);

        [DllImport("USB_DLL.dll", EntryPoint = "HTUSB_WriteData", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint HTUSB_WriteData(uint dwSize, byte[] pBuf);

        [DllImport("USB_DLL.dll", EntryPoint = "HTUSB_ReadData", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint HTUSB_ReadData(uint dwSize, byte[] pBuf);

        /// <summary>
        /// Writes the same keys OpenConfigFile reads, so a saved file reloads into the same state.
        /// Pictures are written in list order as Image_0 to Image_{Count-1}, each with its path
        /// from maps. Image keys beyond the new Count, left by an earlier longer list, stay in the
        /// file but are never read back. Debug is not written.
        /// </summary>
        private UInt32 SaveConfigFile()
        {
            int i, count;
            string appPath = Application.StartupPath;
            char Backchar = Path.DirectorySeparatorChar;

            string iniPath = appPath + Backchar.ToString() + "config.ini";
            string strValue;

            strValue = m_bIsResize.ToString();
            WritePrivateProfileString("LCDDisplay", "Resize", strValue, iniPath);

            strValue = m_dwResize_Width.ToString();
            WritePrivateProfileString("LCDDisplay", "Width", strValue, iniPath);

            strValue = m_dwResize_Height.ToString();
            WritePrivateProfileString("LCDDisplay", "Height", strValue, iniPath);

            strValue = m_bIsHeader.ToString();
            WritePrivateProfileString("LCDDisplay", "Header", strValue, iniPath);

            strValue = m_bIsEndian.ToString();
            WritePrivateProfileString("LCDDisplay", "Endian", strValue, iniPath);

            strValue = m_iBMPType.ToString();
            WritePrivateProfileString("LCDDisplay", "BMPType", strValue, iniPath);
                        
            //SaveBinFile
            strValue = m_bIsSaveBinPath.ToString();
            WritePrivateProfileString("SaveBinFile", "Use", strValue, iniPath);
            strValue = m_sSaveBinPath;
            WritePrivateProfileString("SaveBinFile", "Path", strValue, iniPath);

            strValue = m_sAPFilePath;
            WritePrivateProfileString("SaveBinFile", "APPath", strValue, iniPath);

            strValue = m_ctlImage.Items.Count.ToString();	 
            WritePrivateProfileString("BitmapFile", "Count", strValue, iniPath);

            count = m_ctlImage.Items.Count;
            for (i = 0; i < count; i++)
            {
                string tmpStr = String.Format("Image_{0}", i);
                strValue = m_ctlImage.Items[i].ToString();
                WritePrivateProfileString("BitmapFile", tmpStr, strValue, iniPath);
                // Every list name must have a maps entry here, or the indexer throws and the
                // remaining keys are not saved.
                strValue = maps[m_ctlImage.Items[i].ToString()];
                WritePrivateProfileString("BitmapMaps", tmpStr, strValue, iniPath);
            }

            strValue = m_bIsDownload.ToString();
            WritePrivateProfileString("Function", "Download", strValue, iniPath);
            strValue = m_bIsEntryAP.ToString();
            WritePrivateProfileString("Function", "Entry_AP", strValue, iniPath);

            strValue = m_iFileType.ToString();
            WritePrivateProfileString("Function", "FileType", strValue, iniPath);

            strValue = m_bIsDownloadAP.ToString();
            WritePrivateProfileString("Function", "DownloadAP", strValue, iniPath);
            return 0;
        }
        
        private UInt32 GetBinData()
        {
            return 0;
        }
        /// <summary>
        /// Thin wrapper over Build. Callers treat any nonzero result as a conversion failure.
        /// </summary>
        private UInt32 BuildData()
        {
            return Build();
        }
         
        private UInt32 EraseData(){   return 0;    }
        public UInt32 WriteData() { return 0;     }      

        /// <summary>
        /// Rewrites each listed picture as a 24-bit BMP on disk and points its maps entry at the
        /// new file, which is the path SaveConfigFile later stores. Pictures in the other supported
        /// formats are always re-saved under bitmap\tempfiles with a .bmp extension, resized first
        /// when m_bIsResize is 1. .bmp and .bitmap files are re-saved only when resizing. An
        /// unsupported extension shows an error and returns 255, and entries already rewritten stay
        /// rewritten.
        /// </summary>
        private UInt32 BitmapCustoms()
        {
            int i, count;
            string bmpSource, bmpDest;
            string appPath = GetAppDir();
            string folderPath = appPath + "\\bitmap";
            string toFile;

            count = m_ctlImage.Items.Count;
            for (i = 0; i < count; i++)
            {
                toFile = m_ctlImage.Items[i].ToString();
                bmpDest = maps[toFile];
                string strFileName = Path.GetFileNameWithoutExtension(bmpDest);
                string extension = Path.GetExtension(bmpDest);
                string destPath;
                // Extension matching is case-sensitive, so ".JPG" or ".PNG" falls through to the
                // error branch.
                if (extension != ".bitmap" && extension != ".bmp")
                { 
                    if (extension == ".jpeg" || extension == ".jpg" || extension == ".gif" || extension == ".png" || extension == ".pdf" || extension == ".tiff" || extension == ".ico" || extension == ".emf")
                    {
                        // Image.FromFile keeps the file open until the Bitmap is disposed. Each
                        // branch therefore disposes the source once the copy to be saved exists.
                        Bitmap Bmp = (Bitmap)Image.FromFile(bmpDest);
                        if (m_bIsResize == 1)
                        {
                            Bitmap NewBmp;
                            Size size = new Size((int)m_dwResize_Width, (int)m_dwResize_Height);

                            NewBmp = ResizeImage(Bmp, size);

                            Bmp.Dispose();

                            // The temp name keeps only the source's base name, so "a.png" and
                            // "a.jpg" both map to tempfiles\a.bmp. SaveBitmap does not create the
                            // tempfiles folder, so it must already exist.
                            destPath  = folderPath + "\\tempfiles\\" + strFileName + ".bmp";
                            SaveBitmap(NewBmp, destPath);
                            NewBmp.Dispose();                            
                        }
                        else
                        {
                            destPath  = folderPath + "\\tempfiles\\" + strFileName + ".bmp";
                            SaveBitmap(Bmp, destPath);
                            Bmp.Dispose();
                        }
                        bmpSource = m_ctlImage.Items[i].ToString();
                        maps[bmpSource] = destPath;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error: this file not support!,BMP 파일에 문제가 있습니다.");
                        return 255;
                    }
                }

                else
                {
                    if (m_bIsResize == 1)
                    {
                        Bitmap Bmp = (Bitmap)Image.FromFile(bmpDest);
                        Bitmap NewBmp;
                        Size size = new Size((int)m_dwResize_Width, (int)m_dwResize_Height);
                        NewBmp = ResizeImage(Bmp, size);
                        Bmp.Dispose();

                        destPath  = folderPath + "\\tempfiles\\" + strFileName + ".bmp";
                        SaveBitmap(NewBmp, destPath);
                        NewBmp.Dispose();
                        
                        bmpSource = m_ctlImage.Items[i].ToString();
                        maps[bmpSource] = destPath;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Current local time as zero-padded 24-hour "HH:mm:ss", for example 09:05:07.
        /// </summary>
        public String GetNowTime()
        {
            return string.Format("{0:d2}:{1:d2}:{2:d2}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second); 
        }

        /// <summary>
        /// Loads a BMP, stretches it to exactly 800x480 with ResizeImage, and writes it as
        /// image.bmp in the current directory through SaveBitmap.
        /// </summary>
        private void IDB_TEST1_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "bmp File(*.bmp)|*.bmp";
            openFileDialog.Title = "BMP 800x480";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Bitmap Bmptmp = (Bitmap)Image.FromFile(openFileDialog.FileName);
                
                Size size = new Size(800, 480);
                Bitmap source = Bmptmp;
                Bmptmp = ResizeImage(source, size);
                source.Dispose();

                SaveBitmap(Bmptmp, "image.bmp");
            }            
        }

        /// <summary>
        /// Creates a new, unstarted Thread on downloadThread. The parameterized start is what lets
        /// wt.Start(this) hand the form over. On an exception the message is shown and wt keeps its
        /// previous value.
        /// </summary>
        private void InitThread()
        {
            try
            {
                wt = new Thread(downloadThread);
            }
            catch (System.Exception ex)
            {
                 MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Adds the chosen files to the list under their file names and records the full paths in
        /// maps. Cancelling leaves FileNames empty, so nothing is added.
        /// </summary>
        private void m_ctlAddImage_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "image files|*.png;*.jpg;*.bmp;*.bitmap;*.gif;*.jpeg;*.tiff;*.emf;*.pdf";
            dialog.Multiselect = true;
            dialog.Title = "选择图片";

            dialog.ShowDialog();

            foreach (String file in dialog.FileNames)
            {
                string toAddFileName = Path.GetFileName(file);
                // ListBox.FindString matches the first item that starts with the given text,
                // ignoring case. A new name is therefore skipped when any existing item begins
                // with it, including the same file name picked from another folder.
                if (m_ctlImage.FindString(toAddFileName) == -1)     // if list not contain file, add it
                {
                    m_ctlImage.Items.Add(toAddFileName);
                    maps.Add(toAddFileName, file);
                }
            }
        }

         /// <summary>
         /// Removes the selected picture from both the list and maps, keeping the two in step, and
         /// hides the preview.
         /// </summary>
         private void m_ctlDelImage_Click(object sender, EventArgs e)
        {
            string itemName;
            
            int selectIndex = m_ctlImage.SelectedIndex;
            if(selectIndex == -1) return;                       // don't select any, return
            if(m_ctlImage.Items.Count == 0) return;             // empty list

            m_ctlPictureBox1.Visible = false;
            m_labelImageInfo.Visible = false;
            itemName = m_ctlImage.Items[selectIndex].ToString();
            m_ctlImage.Items.RemoveAt(selectIndex);
            maps.Remove(itemName);

            if (m_ctlImage.Items.Count > 0)
            {
                // Selection moves to the previous item, or stays at 0 when the first item was
                // removed. Removing index 3 selects index 2; removing index 0 selects the new
                // first item.
                selectIndex = ((selectIndex - 1) < 0) ? 0 : selectIndex - 1;
                m_ctlImage.SetSelected(selectIndex,true);
            }
        }

        /// <summary>
        /// Stops the worker thread, then saves config.ini. FormClosing has already refused to close
        /// while isUpdating was set.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            wt.Abort();
            SaveConfigFile();
        }
         
        /// <summary>
        /// Progress bar and status label update usable from any thread. On the cross-thread path i
        /// is clamped to 0..100 before the call is re-invoked on the UI thread. A direct UI-thread
        /// call must already pass 0..100, since ProgressBar.Value throws outside Minimum..Maximum.
        /// m_brush is set to black above 50 and dark green otherwise.
        /// </summary>
        private void UpdateProgressBar(string sDesc, int i)
        {
            if (this.m_ctlProgressBar1.InvokeRequired)
            {
                if (i > 100) i = 100;
                if (i < 0) i = 0;

                this.m_ctlProgressBar1.Invoke(new Action<string, int>(UpdateProgressBar), sDesc, i);
                return;
            }
           
            if (i > 50)
            {
                m_brush = Brushes.Black;
            }
            else
            {
                m_brush = Brushes.DarkGreen;
            }
            this.m_ctlProgressBar1.Value = i;
            this.m_ctlProgressBar1.Refresh();
            this.m_labelDevInfo.Text = sDesc;
        }
        /// <summary>
        /// Intentionally empty; every PUTMSG call is a no-op.
        /// </summary>
        private void PUTMSG(string msg)
        {
        }
        /// <summary>
        /// Form2 is created once and reused, so its checkbox and text values persist between
        /// openings. Build reads them directly from that instance.
        /// </summary>
        private void m_ctlOption_Click(object sender, EventArgs e)
        {
            if (frm2 == null)
            {
                frm2 = new Form2(this);
            }
            frm2.ShowDialog();
        }

        /// <summary>
        /// Stores the double-clicked name in m_sImageName and opens Form3 modally with this form as
        /// owner.
        /// </summary>
        private void m_ctlImage_DoubleClick(object sender, EventArgs e)
        {
            int curIndex = ((ListBox)sender).SelectedIndex;
            if (curIndex == -1) return;

            m_sImageName = m_ctlImage.Items[curIndex].ToString();
            new Form3(this).ShowDialog(this);
        }
                 
        /// <summary>
        /// Starts from the disconnected label and switches to connected, reading the device
        /// version, only when FindDevice reports an IAP-mode device.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            m_labelDevInfo.Text = Lable.USB_disconnected;
            if (0 == FindDevice())
            {
                m_labelDevInfo.Text = Lable.USB_connected;
                getVersion();
            }

            ToolTip ToolTip3= new ToolTip();
            ToolTip3.AutoPopDelay = 10000;
            ToolTip3.InitialDelay = 1000;
            ToolTip3.ReshowDelay  = 500;
            ToolTip3.IsBalloon = true;
            ToolTip3.ShowAlways = true;
            ToolTip3.SetToolTip(m_bCreateExe, Lable.Create_exe);
            ToolTip3.SetToolTip(m_lVersion, Lable.Version);
            ToolTip3.SetToolTip(label_version, Lable.Version);
            ToolTip3.SetToolTip(m_ctlDownload, Lable.btn_download_tips);

            // An empty string sets no tooltip for these buttons.
            ToolTip3.SetToolTip(m_ctlAddImage, "");
            ToolTip3.SetToolTip(m_ctlDelImage, "");
            ToolTip3.SetToolTip(m_ctlMoveUp, "");
            ToolTip3.SetToolTip(m_ctlMoveDown, "");
            ToolTip3.SetToolTip(m_ctlOption, "");
            ToolTip3.SetToolTip(m_ctlDemoTool, "");
        }

        /// <summary>
        /// Swaps the selected item with the one above and keeps it selected. maps is keyed by name,
        /// so only the list order changes, and that order is the order in which Build writes the
        /// pictures.
        /// </summary>
        private void m_ctlMoveUp_Click(object sender, EventArgs e)
        {
            int curIndex = m_ctlImage.SelectedIndex;            
            if (curIndex == 0 || curIndex == -1) // is first or no select, cannot move up
            {
                return;
            }
            string sStr = m_ctlImage.Items[curIndex].ToString();
            string dStr = maps[sStr];

            m_ctlImage.Items.RemoveAt(curIndex);
            m_ctlImage.Items.Insert(curIndex - 1, sStr);
            m_ctlImage.SetSelected(curIndex - 1, true);     // stay status
        }

        private void m_ctlMoveDown_Click(object sender, EventArgs e)
        {
            int curIndex = m_ctlImage.SelectedIndex;
            int size = m_ctlImage.Items.Count;
           
            // size - 1 is the last index. With an empty list curIndex is -1, which the second test
            // catches.
            if (curIndex == (size-1) || curIndex == -1)  // is last one or no select,cannot move down
            {
                return;
            }

            string sStr = m_ctlImage.Items[curIndex].ToString();
            string dStr = maps[sStr];

            m_ctlImage.Items.RemoveAt(curIndex);
            m_ctlImage.Items.Insert(curIndex + 1, sStr);
            m_ctlImage.SetSelected(curIndex + 1, true);     // stay status
        }

        /// <summary>
        /// The Delete key does the same as the delete button: it removes the item from the list and
        /// from maps, hides the preview, and selects the previous item.
        /// </summary>
        private void m_ctlImage_KeyDown(object sender, KeyEventArgs e)
        {
            int curIndex;
            string str;

            if (e.KeyCode == Keys.Delete)
            {
                curIndex = m_ctlImage.SelectedIndex;
                if (curIndex == -1) return;

                m_ctlPictureBox1.Visible = false;
                m_labelImageInfo.Visible = false;
                str = m_ctlImage.Items[curIndex].ToString();
                m_ctlImage.Items.RemoveAt(curIndex);
                maps.Remove(str);
                if (m_ctlImage.Items.Count > 0)
                {
                    curIndex = ((curIndex - 1) < 0) ? 0 : curIndex - 1;
                    m_ctlImage.SetSelected(curIndex, true);
                }                
            }
        }

        /// <summary>
        /// Hides toolTip1 on the first mouse move after m_bIsToolTipExist was set to 1, then clears
        /// the flag so later moves do nothing.
        /// </summary>
        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bIsToolTipExist == 1)
            {
                m_bIsToolTipExist = 0;
                toolTip1.Hide(this);
            }

        }

        private void Form1_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Shows a scaled preview of the selected picture and its original name and size. The file
        /// is loaded from its maps path.
        /// </summary>
        private void m_ctlImage_Click(object sender, EventArgs e)
        {
            string name;
            string key;
            
            int sel = m_ctlImage.SelectedIndex;
            if (sel == -1) return;

            m_ctlPictureBox1.Visible = true;
            m_labelImageInfo.Visible = true;

            name = m_ctlImage.Items[sel].ToString();
            Bitmap BmpTemp = (Bitmap)Image.FromFile(maps[name]);

            // The PictureBox's previous image is disposed before being replaced, so repeated
            // clicks do not keep earlier previews alive.
            if (m_ctlPictureBox1.Image != null)
            {
                m_ctlPictureBox1.Image.Dispose();
            }
            int Width = m_ctlPictureBox1.Width;
            int Height = m_ctlPictureBox1.Height;
            int picWidth = BmpTemp.Width;
            int picHeight = BmpTemp.Height;
            Bitmap Bmp;
            // Tries scale factors from 10.0 down to 0.1 in steps of 0.1 and keeps the first one at
            // which both sides fit the box. An 800x480 picture in a 200x150 box fails at 0.3 (240
            // wide) and fits at 0.2 (160x96). A 50x30 picture is enlarged to 200x120 at 4.0. If
            // nothing fits even at 0.1, the original size is kept.
            for (int i = 100; i > 0; i--)
            {
                float d = i * 0.1f;
                float dw = picWidth * d;
                float dh=picHeight * d;
                if (dw <= Width&& dh <= Height)
                {
                    picWidth = (int)dw;
                    picHeight = (int)dh;
                    break;
                }
            }
            Size size = new Size(picWidth, picHeight);
            
            Bmp = ResizeImage(BmpTemp, size);
            // The text shows the unscaled width and height read from BmpTemp, not the preview
            // size.
            key = String.Format("Name:{0}\r\nWidth:{1}\r\nHeight:{2}", name, BmpTemp.Width, BmpTemp.Height);
            m_labelImageInfo.Text = key;
            BmpTemp.Dispose();
            
            m_ctlPictureBox1.Image = Bmp;

        }

        /// <summary>
        /// Sets m_sFilePath from the save dialog and lets Build write the bin there. An empty list
        /// returns before the dialog opens, and the build result is not checked.
        /// </summary>
        private void m_ctlSaveImageBin_Click(object sender, EventArgs e)
        {
            SaveFileDialog save_file_dialog = new SaveFileDialog();
            save_file_dialog.Filter = "bin files (*.bin)|*.bin";
            save_file_dialog.FilterIndex = 1;
            save_file_dialog.RestoreDirectory = true;           
            save_file_dialog.FileName = "image.bin";
            save_file_dialog.Title = Lable.Open_file;
            if (m_ctlImage.Items.Count == 0) return;
            if (save_file_dialog.ShowDialog() == DialogResult.OK)
            {
                m_sFilePath = save_file_dialog.FileName;
                BuildData();
            }
        }
        private void m_ctlLoadImageBin_Click(object sender, EventArgs e)
        {
        }


        private void m_ctlImage_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the user guide through the shell, then starts the demo executable under the
        /// application directory. The guide path is relative, so it is resolved against the current
        /// directory. Process.Start throws if the executable is missing.
        /// </summary>
        private void m_ctlDemoTool_Click(object sender, EventArgs e)
        {
            ShellExecute(0, "open", "share\\userguide\\UG_LCDDemoFunction_V1_06_2013_10_04.pdf", "", "", 5);

            System.Diagnostics.Process p = new System.Diagnostics.Process();
            string demoPath = GetAppDir() + "\\LCDDemo\\LCD_FirmwareDemo.exe";
            p.StartInfo.FileName = demoPath;
            p.Start();

        }

        private void m_lVersion_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds an exe bundle on its own STA thread. After getParameter(true) has collected and
        /// converted everything, Writer combines the running executable with the picture bin, the
        /// AP file and a version record into out\LCD_DLGUI.exe. The previous isUpdating value is
        /// saved and restored on both exit paths.
        /// </summary>
        void generateExe(object data)
        {
            if (!getParameter(true))
            {
                return;
            }
            bool oldStatus;
            oldStatus = isUpdating;
            setUpdateStatus(true);
            UpdateProgressBar("",0);
            // The running program is added first, and exactly three additional entries always
            // follow it. A disabled image or AP slot is filled with null, so the version record is
            // always the third additional entry.
            Writer myWriter = new Writer();

            String appPath = System.Windows.Forms.Application.ExecutablePath;
            myWriter.addExeFile(appPath);
            String imagePath;
            imagePath = m_sFilePath;
            String apFilePath = m_sAPFilePath;

            String outPath = GetAppDir() + "\\out\\LCD_DLGUI.exe";
            DirectoryInfo di = new DirectoryInfo(GetAppDir());
            di.CreateSubdirectory("out");

            if (m_bIsDownload == 1)
            {
                myWriter.addAdditionalFile(imagePath);
            }
            else
            {
                myWriter.addAdditionalFile((string)null);
            }
            if (m_bIsDownloadAP == 1)
            {
                myWriter.addAdditionalFile(apFilePath);
            }
            else
            {
                myWriter.addAdditionalFile((string)null);
            }
            //版本信息

            string CodeVer = m_tNewVersion;
            if (CodeVer.Length > 5)
            {
                CodeVer = CodeVer.Substring(0, 5);
            }
            // The same version record as in downloadThread: 12 bytes for "1.0.0".
            byte[] szNeedVer = new byte[5 + CodeVer.Length + 2];
            char[] szToBytes = new char[m_tNewVersion.Length];

            szNeedVer[0] = 0x08;
            szNeedVer[1] = 0x00;
            szNeedVer[2] = 0x00;
            szNeedVer[3] = 0x00;
            szNeedVer[4] = 0x56;    // 'V'
            szToBytes = m_tNewVersion.ToCharArray();
            for (int i = 0; i < CodeVer.Length; i++)
            {
                szNeedVer[i + 5] = (byte)szToBytes[i];
            }

            myWriter.addAdditionalFile(szNeedVer);
            // A false result from output, for example when the target file is still open, shows a
            // message and returns with the previous button state restored.
            if (myWriter.output(outPath, this) == false)
            {
                showMessage(Lable.FileOpen + " " + outPath, "Old  fileno close !");
                setUpdateStatus(oldStatus);
                return;
            }

            // Copies LCDDemo\locale_dic.dll into out\download under the name download.exe, and
            // again below into out\demo as LCD_FirmwareDemo.exe. Each copy is made only when the
            // source exists and the target file is absent, so existing targets are never
            // overwritten.
            DirectoryInfo downDir = new DirectoryInfo(GetAppDir() + @"\out\download");
            FileInfo downFile = new FileInfo(GetAppDir() + @"\out\download\download.exe");
            DirectoryInfo zhDir = new DirectoryInfo(GetAppDir() + @"\LCDDemo");
            FileInfo zhFile = new FileInfo(GetAppDir() + @"\LCDDemo\locale_dic.dll");
            if (zhDir.Exists && zhFile.Exists)
            {
                if (!downDir.Exists)
                {
                    downDir.Create();
                    File.Copy(GetAppDir() + @"\LCDDemo\locale_dic.dll", downFile.FullName);
                }
                else if (!downFile.Exists)
                {
                    File.Copy(GetAppDir() + @"\LCDDemo\locale_dic.dll", downFile.FullName);
                }
            }

            DirectoryInfo demoDir = new DirectoryInfo(GetAppDir() + @"\out\demo");
            FileInfo demoFile = new FileInfo(GetAppDir() + @"\out\demo\LCD_FirmwareDemo.exe");
            DirectoryInfo zhDir2 = new DirectoryInfo(GetAppDir() + @"\LCDDemo");
            FileInfo zhFile2 = new FileInfo(GetAppDir() + @"\LCDDemo\locale_dic.dll");
            if (zhDir2.Exists && zhFile2.Exists)
            {
                if (!demoDir.Exists)
                {
                    demoDir.Create();
                    File.Copy(GetAppDir() + @"\LCDDemo\locale_dic.dll", demoFile.FullName);
                }
                else if (!demoFile.Exists)
                {
                    File.Copy(GetAppDir() + @"\LCDDemo\locale_dic.dll", demoFile.FullName);
                }
            }
            UpdateProgressBar(Lable.Done, 100);
            showMessage(outPath, "Old  file success!");
            setUpdateStatus(oldStatus);
        }
        /// <summary>
        /// getParameter shows Form5 and file dialogs from this thread, and common dialogs need a
        /// single-threaded apartment, hence the STA setting. Buttons are disabled inside
        /// generateExe only after the dialogs close.
        /// </summary>
        private void m_bCreateExe_Click(object sender, EventArgs e)
        {
            //生成exeUi支持多线程
            Thread wtexe = new Thread(generateExe);
            wtexe.SetApartmentState(System.Threading.ApartmentState.STA);//Set the thread to STA
            wtexe.Start();
        }

        private void m_labelDevInfo_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Maps the device stage number to a status label and forwards percent to
        /// UpdateProgressBar. Stages 4 and 5 share one label. Any unlisted stage keeps the previous
        /// label, which may be one set through setLable. The result is always true.
        /// </summary>
        bool IProgress.updateProgress(int percent, int stage)
        {
            switch (stage)
            {
                case 1:
                    progressLable = Lable.Erase_Version;
                    break;
                case 2:
                    progressLable = Lable.Programing_Version;
                    break;
                case 3:
                    progressLable = Lable.Verify_Done;
                    break;
                case 4:
                    progressLable = Lable.Erase_and_program_ap;
                    break;
                case 5:
                    progressLable = Lable.Erase_and_program_ap;
                    break;
                case 6:
                    progressLable = Lable.Verify_AP;
                    break;
                case 7:
                    progressLable = Lable.Erase_Image;
                    break;
                case 8:
                    progressLable = Lable.Download_Image;
                    break;
                case 9:
                    progressLable = Lable.Verify_Image;
                    break;

            }
            UpdateProgressBar(progressLable, percent);
            return true;
        }

        /// <summary>
        /// Only stores the text; it appears with the next updateProgress call.
        /// </summary>
        bool IProgress.setLable(String info)
        {
            progressLable = info;
            return true;
        }
        /// <summary>
        /// Blocks closing while a job runs, stops any running device-check thread, and asks a
        /// device found in IAP mode to reboot with argument 0, the same argument downloadThread
        /// uses.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
           //如果正在烧录阻止程序退出
            if (isUpdating == true )
            {
                e.Cancel = true;
                return;
            }
            
            if (thread_usb != null && thread_usb.IsAlive)
            {
                thread_usb.Abort();
            }
            HT32F m_lcdDevice = new HT32F();
            //关闭程序通知机器reboot;
            if (m_lcdDevice.findDevice() && m_lcdDevice.isIAPMode())
            {
                m_lcdDevice.rebootDevice(0);
            } 

        }
        /// <summary>
        /// Toggles every Button placed directly on the form. Buttons inside groupBox1 are not in
        /// this.Controls and are left alone. Enabling true records each button's current Enabled
        /// under its text, keeping only the first record, and disables it. Enabling false restores
        /// the recorded state and removes the record; a button without a record ends up disabled
        /// because TryGetValue leaves enabled false. Buttons with the same text share one record.
        /// </summary>
        private void setUpdateStatus(bool status)
        {

            foreach(Control con in this.Controls)
            {
                if (con is Button)
                {
                    if (con.InvokeRequired)
                    {
                        // From another thread each button re-runs the whole method on the UI
                        // thread. The first run does all the work; later runs find the records
                        // already present or already removed and change nothing.
                        con.Invoke(new Action<bool>(setUpdateStatus),status);
                    }
                    else
                    {
                        if (status == true)
                        {
                            if (controls_status.ContainsKey(con.Text) == false)
                            {
                                controls_status.Add(con.Text, con.Enabled);
                            }
                            con.Enabled = false;
                        }
                        else if (controls_status.Count != 0)
                        {
                            bool enabled = false;
                            controls_status.TryGetValue(con.Text,out enabled);
                            con.Enabled = enabled;
                            controls_status.Remove(con.Text);
                        }
                    }
                }


            }
           
            isUpdating = status;
        }

        /// <summary>
        /// Connect button: a device found outside IAP mode is sent rebootDevice(1), whereas the
        /// close and download paths pass 0. The device change this causes then runs
        /// updateUSBStatus.
        /// </summary>
        private void bConnect_Click(object sender, EventArgs e)
        {
            HT32F m_lcdDevice = new HT32F();
            if (m_lcdDevice.findDevice() && !m_lcdDevice.isIAPMode())
            {
                m_lcdDevice.rebootDevice(1);
            }
            m_lcdDevice.closeDevice();
            m_lcdDevice = null;
        }
        
        /// <summary>
        /// Shows a message box on the UI thread, re-invoking itself from worker threads such as the
        /// exe builder.
        /// </summary>
        private void showMessage(string text,string caption)
        {
            if (this.InvokeRequired)
            {
              
                this.Invoke(new Action<string,string>(showMessage),text,caption);
                
                return;
            }
            else
            {
                MessageBox.Show(text, caption);
            }
        }


        private void m_ctlDelImage_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// A right mouse press on the delete button clears the whole list and maps together.
        /// </summary>
        private void m_ctlDelImage_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                maps.Clear();
                m_ctlImage.Items.Clear();
                return;
            }
        }

        public string GetAppDir()
        {
            return Application.StartupPath;
        }

        /// <summary>
        /// Creates the named folder under the startup directory when missing and returns its full
        /// path.
        /// </summary>
        public string MakeAppDir(string sDirName)
        {
            string appPath = Application.StartupPath;
            char Backchar = Path.DirectorySeparatorChar;
            string dirPath = appPath + Backchar.ToString() + sDirName;
            CreateDir(dirPath);
            return dirPath;
        }

        public void CreateDir(string sPath)
        {
            Directory.CreateDirectory(sPath);
        }

        /// <summary>
        /// Recursively deletes a directory tree: files are removed one by one, subfolders recurse,
        /// then the folder itself is deleted. A trailing separator is appended first so the entry
        /// paths join correctly. Any exception, including one on an empty string, is shown in a
        /// message box instead of being thrown.
        /// </summary>
        public static void DeleteDir(string sPath)
        {
            try
            {
                if (sPath[sPath.Length - 1] != Path.DirectorySeparatorChar)
                {
                    sPath = sPath + Path.DirectorySeparatorChar.ToString();
                }
                foreach (string entry in Directory.GetFileSystemEntries(sPath))
                {
                    if (Directory.Exists(entry))
                    {
                        DeleteDir(sPath + Path.GetFileName(entry));
                    }
                    else
                    {
                        File.Delete(sPath + Path.GetFileName(entry));
                    }
                }
                Directory.Delete(sPath, true);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public void SysTick_Start()
        {
            QueryPerformanceCounter(out start);
        }

        public void SysTick_Stop()
        {
            QueryPerformanceCounter(out stop);
        }

        /// <summary>
        /// Elapsed seconds between the last SysTick_Start and SysTick_Stop: tick difference divided
        /// by counter frequency. For example, 3,000,000 ticks at 10,000,000 ticks per second gives
        /// 0.3 s.
        /// </summary>
        public double SysTick_Duration()
        {
            long duration = stop - start;
            QueryPerformanceFrequency(out frequency);
            return (double)duration / (double)frequency;
        }

        /// <summary>
        /// Sleeps the calling thread; an interrupt is reported in a message box instead of being
        /// thrown.
        /// </summary>
        public void Sleep(int time)
        {
            try
            {
                Thread.Sleep(time);
            }
            catch (ThreadInterruptedException ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Creates or truncates the file and writes the first dwLen bytes of buf.
        /// </summary>
        public void SaveBinaryFile(string sFilePath, byte[] buf, uint dwLen)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Open(sFilePath, FileMode.Create)))
            {
                writer.Write(buf, 0, (int)dwLen);
                writer.Close();
            }
        }

        /// <summary>
        /// Reads up to dwLen bytes from the start of the file into buf from index 0. getParameter
        /// sizes buf to the file length first.
        /// </summary>
        public void LoadBinaryFile(string sFilePath, byte[] buf, uint dwLen)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(sFilePath)))
            {
                reader.Read(buf, 0, (int)dwLen);
                reader.Close();
            }
        }

        /// <summary>
        /// File length cast to uint, used by getParameter to size m_pCodData.
        /// </summary>
        public uint GetFileSize(string sFilePath)
        {
            FileInfo fileInfo = new FileInfo(sFilePath);
            return (uint)fileInfo.Length;
        }

        /// <summary>
        /// Writes the low 16 bits little-endian: 0x4D42 becomes 42 4D, the "BM" signature
        /// SaveBitmap writes first.
        /// </summary>
        protected void writeWord(BinaryWriter stream, int value)
        {
            byte[] bytes = new byte[2];
            bytes[0] = (byte)(value & 0xff);
            bytes[1] = (byte)((value >> 8) & 0xff);
            stream.Write(bytes);
        }

        /// <summary>
        /// Writes the low 32 bits little-endian, for example 54 becomes 36 00 00 00. writeLong
        /// below produces the same bytes.
        /// </summary>
        protected void writeDword(BinaryWriter stream, long value)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(value & 0xff);
            bytes[1] = (byte)((value >> 8) & 0xff);
            bytes[2] = (byte)((value >> 16) & 0xff);
            bytes[3] = (byte)((value >> 24) & 0xff);
            stream.Write(bytes);
        }

        protected void writeLong(BinaryWriter stream, long value)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(value & 0xff);
            bytes[1] = (byte)((value >> 8) & 0xff);
            bytes[2] = (byte)((value >> 16) & 0xff);
            bytes[3] = (byte)((value >> 24) & 0xff);
            stream.Write(bytes);
        }

        /// <summary>
        /// Little-endian split: 0x12345678 gives 78 56 34 12.
        /// </summary>
        public static byte[] IntToByteArray(int num)
        {
            byte[] bytes = new byte[4];
            bytes[3] = (byte)((num >> 24) & 0xff);
            bytes[2] = (byte)((num >> 16) & 0xff);
            bytes[1] = (byte)((num >> 8) & 0xff);
            bytes[0] = (byte)(num & 0xff);
            return bytes;
        }

        public static byte[] ShortToByteArray(short num)
        {
            byte[] bytes = new byte[2];
            bytes[1] = (byte)((num >> 8) & 0xff);
            bytes[0] = (byte)(num & 0xff);
            return bytes;
        }

        /// <summary>
        /// Inverse of IntToByteArray: reads b[0] to b[3] as a little-endian 32-bit value.
        /// GetRawDataBuffer uses it for BMP header fields.
        /// </summary>
        public static int byteToInt(byte[] b)
        {
            int b0 = b[0] & 0xff;
            int b1 = b[1] & 0xff;
            int b2 = b[2] & 0xff;
            int b3 = b[3] & 0xff;
            b3 <<= 24;
            b2 <<= 16;
            b1 <<= 8;
            return b0 | b1 | b2 | b3;
        }

        /// <summary>
        /// Reads b[0] and b[1] as a little-endian 16-bit value, so the bytes 42 4D give 0x4D42.
        /// </summary>
        public static short byteToShort(byte[] b)
        {
            short low = (short)(b[0] & 0xff);
            short high = (short)(b[1] & 0xff);
            high <<= 8;
            return (short)(low | high);
        }

        /// <summary>
        /// Exchanges the two referenced values; PackageToBMP565 uses it to reverse a pixel's byte
        /// order.
        /// </summary>
        private static void Swap<T>(ref T x, ref T y)
        {
            T tmp = y;
            y = x;
            x = tmp;
        }

        /// <summary>
        /// Converts every listed picture with the Form2 settings and concatenates the results,
        /// optionally behind an index header. The bytes go to m_sFilePath and into m_pCodData and
        /// m_DataX_len. On completion it returns 0.
        /// </summary>
        public UInt32 Build()
        {
            // Both arrays are indexed by list position; the header and copy loops below index every
            // slot.
            IPicConvert[] converters = new IPicConvert[m_ctlImage.Items.Count];
            // The combined output is built in memory first, so it can be written to the file and
            // copied to m_pCodData from the same bytes.
            Stream[] streams = new Stream[m_ctlImage.Items.Count];
            MemoryStream output = new MemoryStream();
            // Defaults used when Form2 has never been opened: RGB565, header on, MSB first, RLE,
            // no resize.
            IPicConfig config = new UIPicConfig();
            if (frm2 == null)
            {
                config.outputType = "RGB565";
                config.isHeaderAdd = true;
                config.isMSBFirst = true;
                config.compress = "RLE";
                config.isResizeAll = false;
                config.resizeHeight = 0;
                config.resizeWidth = 0;
            }
            else
            {
                if (frm2.m_ctlBmpType1.Checked)
                {
                    config.outputType = "RGB565";
                }
                if (frm2.m_ctlBmpType2.Checked)
                {
                    config.outputType = "RGB888";
                }
                if (frm2.m_ctlHeader.Checked)
                {
                    config.isHeaderAdd = true;
                }
                else
                {
                    config.isHeaderAdd = false;
                }
                if (frm2.m_ctlEndian.Checked)
                {
                    config.isMSBFirst = true;
                }
                else
                {
                    config.isMSBFirst = false;
                }
                if (frm2.isCompress.Checked)
                {
                    // RLE2 wins when its option is checked, then None, and RLE is the fallback.
                    // With compression unchecked, None is used whatever the options say.
                    config.compress = frm2.compressRLE2.Checked ? "RLE2" : (frm2.compressNONE.Checked ? "None" : "RLE");
                }
                else
                {
                    config.compress = "None";
                }
                if (frm2.m_ctlResize.Checked)
                {
                    config.isResizeAll = true;
                    // int.Parse throws on empty or non-numeric text in the resize boxes.
                    config.resizeHeight = int.Parse(frm2.m_ctlResizeHeight.Text);
                    config.resizeWidth = int.Parse(frm2.m_ctlResizeWidth.Text);
                }
                else
                {
                    config.isResizeAll = false;
                    config.resizeHeight = 0;
                    config.resizeWidth = 0;
                }
            }

            string defaultPath;
            FileStream fileStream;
            for (int i = 0; i < m_ctlImage.Items.Count; i++)
            {
                // One config object is shared by all pictures; only filename changes per
                // iteration, before setPicConfig hands it to the new converter.
                config.filename = maps[m_ctlImage.Items[i].ToString()];
                PicConvertFactory convertFactory = new PicConvertFactory();
                CompressFactory compressFactory = new CompressFactory();
                // Every picture goes through BmpConvert, which loads any format GDI+ reads; the
                // converter is named after the output type, RGB565 or RGB888.
                IPicConvert converter = convertFactory.createPicConvert(config.outputType.Replace("RGB", "BMP"));
                // A compressor is created for each picture from the same compress name.
                ICompress compress = compressFactory.createCompress(config.compress);
                if (converter != null)
                {
                    converter.setPicConfig(config);
                    converters[i] = converter;
                    streams[i] = converter.getConvertedData(compress);
                }
                compressFactory = null;
                compress = null;

                // Progress after each picture is (i + 1) * 100 / count, so three pictures report
                // 33, 66 and 100.
                int percent = (i + 1) * 100 / converters.Length;
                if (percent > 100) percent = 100;
                if (percent < 0) percent = 0;
                UpdateProgressBar("Converting images...", percent);
            }

            // Header layout: a 2-byte picture count, then one 10-byte entry per picture. Each
            // entry holds a 4-byte end offset at 0, width at 4, height at 6 and format from 8.
            // BitConverter writes in host byte order.
            if (config.isHeaderAdd)
            {
                ushort imageCount = (ushort)converters.Length;
                output.Write(BitConverter.GetBytes(imageCount), 0, 2);
                uint offset = 0;
                for (int i = 0; i < converters.Length; i++)
                {
                    byte[] entry = new byte[10];
                    if (i == 0)
                    {
                        // The stored value is the index of each picture's last byte in the file.
                        // With two pictures of 100 and 200 bytes, the header takes 2 + 2 * 10 = 22
                        // bytes. The first entry stores 22 + 100 - 1 = 121 and the second 122 +
                        // 200 - 1 = 321.
                        offset = (uint)(2 + converters.Length * 10 + converters[i].imageConvertedSize);
                    }
                    else
                    {
                        offset += (uint)converters[i].imageConvertedSize;
                    }
                    byte[] bytes = BitConverter.GetBytes(offset - 1);
                    Array.Copy(bytes, entry, bytes.Length);
                    bytes = BitConverter.GetBytes((ushort)converters[i].imageWidth);
                    Array.Copy(bytes, 0, entry, 4, bytes.Length);
                    bytes = BitConverter.GetBytes((ushort)converters[i].imageHeight);
                    Array.Copy(bytes, 0, entry, 6, bytes.Length);
                    bytes = BitConverter.GetBytes(converters[i].imageFormat);
                    Array.Copy(bytes, 0, entry, 8, bytes.Length);
                    output.Write(entry, 0, entry.Length);
                    converters[i] = null;
                }
            }

            // Picture data follows in list order, the same order as the header entries.
            for (int i = 0; i < converters.Length; i++)
            {
                streams[i].CopyTo(output);
                streams[i] = null;
            }
            output.Seek(0, SeekOrigin.Begin);

            // An unset or empty m_sFilePath falls back to image.bin in the startup directory, and
            // that path stays in m_sFilePath afterwards.
            defaultPath = Application.StartupPath + "\\image.bin";
            if (m_sFilePath == null || m_sFilePath == "")
            {
                m_sFilePath = defaultPath;
            }
            fileStream = File.Open(m_sFilePath, FileMode.Create);
            output.CopyTo(fileStream);
            fileStream.Flush();
            fileStream.Close();

            // The stream is rewound after the file copy so the same bytes can be read again into
            // m_pCodData.
            output.Seek(0, SeekOrigin.Begin);
            m_pCodData = new byte[output.Length];
            output.Read(m_pCodData, 0, m_pCodData.Length);
            m_DataX_len = (uint)m_pCodData.Length;

            fileStream = null;
            output = null;
            streams = null;
            converters = null;
            // The label changes to "Convert done", and the bar resets to 0 for the download stages
            // that follow.
            UpdateProgressBar("Convert done", 0);
            return 0;
        }

        /// <summary>
        /// Loads a 24-bit BMP file, strips row padding, and repacks the pixels into rawBuffer as
        /// RGB565 (BMPType 1) or RGB888 (BMPType 2). It returns 0xff with a message for a non-BMP
        /// file, another bit depth, or a zero size field, and 0 otherwise. dwTotalSize is always
        /// set to 0.
        /// </summary>
        public UInt32 GetRawDataBuffer(string sFilePath, out UInt32 dwTotalSize)
        {
            dwTotalSize = 0;
            uint dw565Size, dw888Size;
            long fileLength;
            int dataSize, dataOffset;
            uint width, height;
            byte[] tmp = new byte[4];

            FileInfo fileInfo = new FileInfo(sFilePath);
            fileLength = fileInfo.Length;
            readBytes = new byte[fileLength];
            BinaryReader reader = new BinaryReader(File.OpenRead(sFilePath));
            reader.Read(readBytes, 0, (int)fileLength);
            reader.Close();

            // Standard BMP header fields, little-endian: type at 0, file size at 2, pixel data
            // offset at 10, width at 18, height at 22 and bit count at 28.
            Array.Copy(readBytes, 0, tmp, 0, 2);
            short fileType = byteToShort(tmp);
            Array.Copy(readBytes, 2, tmp, 0, 4);
            dataSize = byteToInt(tmp);
            Array.Copy(readBytes, 10, tmp, 0, 4);
            dataOffset = byteToInt(tmp);
            Array.Copy(readBytes, 18, tmp, 0, 4);
            width = (uint)byteToInt(tmp);
            Array.Copy(readBytes, 22, tmp, 0, 4);
            height = (uint)byteToInt(tmp);
            byte bitCount = readBytes[28];

            if (fileType != 0x4D42)     // "BM"
            {
                MessageBox.Show("Not a BMP file");
                return 0xff;
            }
            if (bitCount != 24)
            {
                MessageBox.Show("BMP is not 24 bit");
                return 0xff;
            }
            if (dataSize == 0)
            {
                MessageBox.Show("BMP file size is 0");
                return 0xff;
            }

            // The header size field only gates the zero check; the pixel byte count actually used
            // is the file length minus the data offset.
            dataSize = (int)(fileLength - dataOffset);
            byte[] pixels = new byte[fileLength - dataOffset];
            Array.Copy(readBytes, dataOffset, pixels, 0, dataSize);

            // remove the row padding
            if (width % 4 != 0)
            {
                // Compacts rows in place. For width w each stored row takes w * 3 + w % 4 bytes,
                // so width 5 rows are 16 bytes of which 15 are kept. Writing never overtakes
                // reading because pos never exceeds src. Rows stay in the file's bottom-up order.
                uint pos = 0;
                for (int row = 0; row < height; row++)
                {
                    for (uint col = 0; col < width; col++)
                    {
                        long src = row * (width * 3 + width % 4) + col * 3;
                        pixels[pos] = pixels[src];
                        pixels[pos + 1] = pixels[src + 1];
                        pixels[pos + 2] = pixels[src + 2];
                        pos += 3;
                    }
                }
            }

            // RGB565 needs two bytes for every three input bytes: 24 bytes for a 4x2 picture give
            // 24 * 2 / 3 = 16. Any other BMPType leaves rawBuffer as it was.
            if (m_iBMPType == 1)
            {
                dw565Size = (uint)(dataSize * 2 / 3);
                rawBuffer = new byte[dw565Size];
                PackageToBMP565(pixels, rawBuffer, width, height, m_bIsEndian);
            }
            else if (m_iBMPType == 2)
            {
                dw888Size = (uint)dataSize;
                rawBuffer = new byte[dw888Size];
                PackageToBMP888(pixels, rawBuffer, width, height, m_bIsEndian);
            }
            return 0;
        }

        /// <summary>
        /// Converts width * height BGR triplets to 2-byte RGB565 values. With uEndian nonzero the
        /// low byte comes first; with 0 the two bytes are swapped.
        /// </summary>
        private void PackageToBMP565(byte[] ucRawData, byte[] ucNewData, uint uWidth, uint uHeight, uint uEndian)
        {
            uint dst = 0;
            uint src = 0;
            byte[] rgb888 = new byte[4];
            byte[] rgb565 = new byte[4];
            for (int i = 0; i < uWidth * uHeight; i++)
            {
                Array.Copy(ucRawData, src, rgb888, 0, 3);
                Bitmap24ToRGB565(rgb888, rgb565);
                if (uEndian != 0)
                {
                    Array.Copy(rgb565, 0, ucNewData, dst, 2);
                }
                else
                {
                    Swap<byte>(ref rgb565[0], ref rgb565[1]);
                    Array.Copy(rgb565, 0, ucNewData, dst, 2);
                }
                src += 3;
                dst += 2;
            }
        }

        /// <summary>
        /// Copies width * height 3-byte pixels. With uEndian nonzero the BMP order B, G, R is kept;
        /// with 0 each triplet is reversed to R, G, B.
        /// </summary>
        private void PackageToBMP888(byte[] ucRawData, byte[] ucNewData, uint uWidth, uint uHeight, uint uEndian)
        {
            uint dst = 0;
            uint src = 0;
            byte[] pixel = new byte[4];
            byte[] newPixel = new byte[4];
            for (int i = 0; i < uWidth * uHeight; i++)
            {
                Array.Copy(ucRawData, src, pixel, 0, 3);
                if (uEndian != 0)
                {
                    newPixel[2] = pixel[2];
                    newPixel[1] = pixel[1];
                    newPixel[0] = pixel[0];
                    Array.Copy(newPixel, 0, ucNewData, dst, 3);
                }
                else
                {
                    newPixel[2] = pixel[0];
                    newPixel[1] = pixel[1];
                    newPixel[0] = pixel[2];
                    Array.Copy(newPixel, 0, ucNewData, dst, 3);
                }
                src += 3;
                dst += 3;
            }
        }

        /// <summary>
        /// Input is a BMP triplet in B, G, R order. Blue keeps its top 5 bits in bits 0-4, green
        /// its top 6 bits in bits 5-10, and red its top 5 bits in bits 11-15. Pure red (B=0, G=0,
        /// R=0xFF) gives 0xF800, stored as [0]=0x00 and [1]=0xF8; white gives 0xFFFF.
        /// </summary>
        public void Bitmap24ToRGB565(byte[] pRGB888, byte[] pRGB565)
        {
            int color = (pRGB888[0] >> 3) | ((pRGB888[1] & 0xFC) << 3) | ((pRGB888[2] & 0xF8) << 8);
            pRGB565[1] = (byte)(color >> 8);
            pRGB565[0] = (byte)(color & 0xff);
        }

        /// <summary>
        /// Writes bm as an uncompressed 24-bit BMP: a 14-byte file header, a 40-byte info header,
        /// then the pixel rows.
        /// </summary>
        public void SaveBitmap(Bitmap bm, string sPath)
        {
            int width = bm.Width;
            int height = bm.Height;
            // Each row is width * 3 bytes padded with width % 4 zero bytes up to a multiple of
            // four: width 5 gives 15 + 1 = 16. The buffer holds height such rows plus two more
            // bytes, left zero and written after the last row, and the file size field counts
            // them.
            int dataSize = height * (width * 3 + width % 4) + 2;
            using (Stream fs = new FileStream(sPath, FileMode.Create, FileAccess.ReadWrite))
            {
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    // file header
                    writeWord(writer, 0x4D42);
                    writeDword(writer, 54 + dataSize);
                    writeWord(writer, 0);
                    writeWord(writer, 0);
                    writeDword(writer, 54);

                    // info header
                    writeDword(writer, 40);
                    writeLong(writer, width);
                    writeLong(writer, height);
                    writeWord(writer, 1);
                    writeWord(writer, 24);
                    writeDword(writer, 0);
                    writeDword(writer, width * height * 3);
                    writeLong(writer, 0);
                    writeLong(writer, 0);
                    writeDword(writer, 0);
                    writeDword(writer, 0);

                    byte[] pixels = new byte[dataSize];
                    int stride = width * 3 + width % 4;
                    int y = 0;
                    // BMP rows run bottom-up, so image row y goes into buffer row height - 1 - y.
                    // Each pixel is stored as B, G, R.
                    int row = height - 1;
                    while (y < height)
                    {
                        int x = 0;
                        int pos = 0;
                        while (x < width)
                        {
                            Color color = bm.GetPixel(x, y);
                            pixels[row * stride + pos] = color.B;
                            pixels[row * stride + pos + 1] = color.G;
                            pixels[row * stride + pos + 2] = color.R;
                            x++;
                            pos += 3;
                        }
                        y++;
                        row--;
                    }
                    writer.Write(pixels);
                    writer.Flush();
                }
            }
            // Forces a collection after the pixel-by-pixel save of a possibly large bitmap.
            GC.Collect();
        }

        /// <summary>
        /// Returns a new Bitmap stretched to exactly the given size with bicubic interpolation,
        /// ignoring aspect ratio. The caller owns and disposes both bitmaps; the Size overload
        /// below does the same.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap imgToResize, int Width, int Height)
        {
            Bitmap bitmap = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(imgToResize, 0, 0, Width, Height);
            }
            return bitmap;
        }

        public static Bitmap ResizeImage(Bitmap imgToResize, Size size)
        {
            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(imgToResize, 0, 0, size.Width, size.Height);
            }
            return bitmap;
        }

        /// <summary>
        /// Runs on the UI thread through updateThread. While no job runs, it refreshes the
        /// connection label and buttons through FindDevice and shows the device version, or "-"
        /// when no IAP-mode device is found.
        /// </summary>
        private void updateUSBStatus()
        {
            // While a download runs the device belongs to its thread; setUpdateStatus(false)
            // restores the buttons afterwards.
            if (isUpdating)
            {
                return;
            }
            if (FindDevice() == 0)
            {
                m_labelDevInfo.Text = Lable.USB_connected;
                getVersion();
                return;
            }
            m_labelDevInfo.Text = Lable.USB_disconnected;
            updateVersionText("-");
        }

        /// <summary>
        /// Body of thread_usb. Invoke blocks this thread until updateUSBStatus has finished on the
        /// UI thread.
        /// </summary>
        private void updateThread(object data)
        {
            this.Invoke(new MethodInvoker(updateUSBStatus));
        }

        /// <summary>
        /// Device change messages are handled before normal processing, and every message still
        /// goes to the base WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0219)    // WM_DEVICECHANGE
            {
                OnDeviceChange(ref m);
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Arrival, removal and node-change events each start a new thread_usb, so several checks
        /// can be queued in a row. Other wParam values are ignored.
        /// </summary>
        private void OnDeviceChange(ref Message msg)
        {
            int wParam = (int)msg.WParam;
            switch (wParam)
            {
                case 0x8000:    // DBT_DEVICEARRIVAL
                case 0x8004:    // DBT_DEVICEREMOVECOMPLETE
                case 0x0007:    // DBT_DEVNODES_CHANGED
                    thread_usb = new Thread(updateThread);
                    thread_usb.Start();
                    break;
            }
        }

        /// <summary>
        /// Registers this window for device interface notifications of the HID class, so arrivals
        /// and removals of HID devices produce the WM_DEVICECHANGE messages handled above. The
        /// structure is marshalled into unmanaged memory sized by Marshal.SizeOf.
        /// </summary>
        private void RegisterHidNotification()
        {
            Win32.DEV_BROADCAST_DEVICEINTERFACE dbi = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
            int size = Marshal.SizeOf(dbi);
            dbi.dbcc_size = size;
            dbi.dbcc_devicetype = 5;    // DBT_DEVTYP_DEVICEINTERFACE
            dbi.dbcc_reserved = 0;
            dbi.dbcc_classguid = Win32.GUID_DEVINTERFACE_HID;
            dbi.dbcc_name = 0;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(dbi, buffer, true);
            Win32.RegisterDeviceNotification(this.Handle, buffer, 0);
        }

        /// <summary>
        /// Returns 0 when HTUSB_Open succeeds, closing the connection again at once, and 0xff when
        /// it fails.
        /// </summary>
        public UInt32 IsDeviceConnect()
        {
            if (ConnectToUSBDevice(m_wVID, m_wPID) != 0)
            {
                return 0xff;
            }
            DisConnectWriter();
            return 0;
        }

        /// <summary>
        /// Passes its two arguments in order to HTUSB_Open and returns its status; 0 is treated as
        /// success by IsDeviceConnect.
        /// </summary>
        public UInt32 ConnectToUSBDevice(UInt16 wPID, UInt16 wVID)
        {
            return HTUSB_Open(wPID, wVID);
        }

        public UInt32 DisConnectWriter()
        {
            return HTUSB_Close();
        }

        /// <summary>
        /// Sets the version label from any thread, in the same pattern as updateInfoText; it
        /// returns false only for null.
        /// </summary>
        private bool updateVersionText(string str)
        {
            if (str != null)
            {
                if (m_lVersion.InvokeRequired)
                {
                    UpdateInfoTextEventHandler ee = new UpdateInfoTextEventHandler(updateVersionText);
                    return (bool)(this.Invoke(ee, new object[] { str }));
                }
                else
                {
                    m_lVersion.Text = str;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens an LCDPlatform just long enough to read the version string, then closes it. A null
        /// version is shown as an empty label.
        /// </summary>
        private bool getVersion()
        {
            PrisaTor.device.LCDPlatform m_lcdDevice = new PrisaTor.device.LCDPlatform();
            string version = m_lcdDevice.getVersion();
            m_lcdDevice.closeDevice();
            return updateVersionText(version ?? "");
        }
    }
}
