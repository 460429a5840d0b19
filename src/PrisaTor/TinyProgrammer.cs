/*
 * Flashes firmware blocks stored inside its own executable onto a USB device and tracks the
 * device's state. On load the form takes a named system mutex so only one copy runs, reads the new
 * version text and sets the buttons from the device state; WM_DEVICECHANGE messages repeat that
 * refresh. The Program button starts a worker thread that runs the flash and reports back through
 * updateProgress, the IProgress callback, which marshals onto the UI thread. isUpdating is set
 * before the worker starts and cleared at its end, so the form cannot close mid-flash. Closing
 * releases the mutex and reboots a device left in IAP mode.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using PrisaTor.device;
using PrisaTor.platform;
using System.Reflection;
using PrisaTor.Resources;

namespace PrisaTor
{
    public partial class TinyProgrammer : System.Windows.Forms.Form, IProgress
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lCurrentVersion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lCurrentVersion2;
        private System.Windows.Forms.Label lNewVersion2;
        private System.Windows.Forms.Label lDeviceInfo2;
        private System.Windows.Forms.Label lPrograssInfo;
        private System.Windows.Forms.Button bProgram;
        private System.Windows.Forms.CheckBox enterAP;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button bConnect;

        /// <summary>
        /// Written by the UI thread before the worker starts and by the worker when it ends;
        /// FormClosing cancels any close while it is true.
        /// </summary>
        private bool isUpdating = false;
        private Mutex mutex;
        /// <summary>
        /// Text shown in lPrograssInfo on the next updateProgress call; set both by stage numbers
        /// and by setLable.
        /// </summary>
        string progressLable = "";
        public TinyProgrammer()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Sets the UI for one of three states: device in IAP mode enables Program and shows its
        /// version; device found but not in IAP mode enables only Connect; no device disables both.
        /// The device handle is closed on every path.
        /// </summary>
        private void updateUSBStatus()
        {
            LCDPlatform lcd = new LCDPlatform();
            if (lcd != null && lcd.findDevice())
            {
                if (!lcd.isIAPMode())
                {
                    bProgram.Enabled = false;
                    bConnect.Enabled = true;
                }
                else
                {
                    bProgram.Enabled = true;
                    bConnect.Enabled = false;
                    lDeviceInfo2.Text = Resources.Lable.USB_connected;
                    string version = lcd.getVersion();
                    // A null version keeps whatever lCurrentVersion2 already showed.
                    if (version != null)
                    {
                        lCurrentVersion2.Text = version;
                    }
                }
            }
            else
            {
                bProgram.Enabled = false;
                bConnect.Enabled = false;
                lDeviceInfo2.Text =Resources.Lable.USB_disconnected;
                lCurrentVersion2.Text = "N/A";

            }
            lcd.closeDevice();
            lcd = null;
        }

        
        //程序监控USB挂载事件线程 
        private void updateThread(object data)
        {
            // Invoke waits while the UI thread is still inside WndProc, so the refresh runs only
            // after the current message has been handled.
            this.Invoke(new MethodInvoker(updateUSBStatus));
        }
        
        //重写WndProc消息处理程序，从而USB设备实时返回Windows 中 
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x219: //WM_DEVICECHANGE 

                    OnDeviceChange(ref m);
                    break;
            }
            base.WndProc(ref m);  //将windows消息传递到父级处理
        }

        //处理设备改变事件
        private void OnDeviceChange(ref Message msg)
        {
            int wParam = msg.WParam.ToInt32();
            // Only these three notifications lead to a refresh; any other wParam returns before a
            // thread is started.
            switch (wParam)
            {
                case 0x8000:  // 硬件插入事件 

                    break;

                case 0x8004:  // 硬件拔除事件 

                    break;

                case 0x07:  // 系统检测建改变事件 

                    break;

                default:
                    return;
            }

            //启动线程访问UI
            Thread myThread = new Thread(new ParameterizedThreadStart(updateThread));
            myThread.Start();
        }

        private delegate void UpdateProgramButtonEventHandler(bool status);

        private void updateProgramButton(bool status)
        {
            if (bProgram.InvokeRequired)
            {
                // Called off the UI thread, the method re-enters itself through Invoke and takes
                // the direct branch there.
                UpdateProgramButtonEventHandler dt =
                    new UpdateProgramButtonEventHandler(updateProgramButton);//创建和主线程控件相关的委托对象
                this.Invoke(dt, new object[] { status });
                return;
            }
            bProgram.Enabled = status;
        }
        //下载程序
        public void programThread(object data)
        {
            string fileName = Application.ExecutablePath;

            LCDPlatform lcd = new LCDPlatform();
            Reader auto_reader = Reader.getInstance(fileName);

			// Block indexes 2, 1 and 0 are the version, AP and image data; Load reads its version
			// text from block 2 as well.
			lcd.versionBinData = auto_reader.getBinData(2);
			lcd.APBinData = auto_reader.getBinData(1);
			lcd.imageBinData = auto_reader.getBinData(0);

            // program calls back into updateProgress through this form as it moves through its
            // stages.
            if (!lcd.program(this))
            {
                setLable(Resources.Lable.Program_fail);
            }
            else
            {
                setLable(Resources.Lable.Program_success);
            }
            // Moves the bar to 100 and, if the stage is not 1 to 9, shows the success or failure
            // text just stored by setLable.
            updateProgress(100, HT32F.STAGE_OTHER);

            // enterAP starts checked, so the device is rebooted with argument 0 after flashing
            // unless the user unchecks it.
            if(enterAP.Checked == true ){
                lcd.rebootDevice(0);
            }
            
            updateProgramButton(true);

            // Cleared after the button is re-enabled, so the form can be closed again from here
            // on.
            isUpdating = false;

            lcd.closeDevice();
            lcd = null;
        }

        private void bProgram_Click(object sender, EventArgs e)
        {

        }

        private void TinyProgramer_Load(object sender, EventArgs e)
        {
           
            bool newInstance;
            string myKey = ((GuidAttribute)Attribute.GetCustomAttribute(
                                         Assembly.GetExecutingAssembly(), typeof(GuidAttribute))).Value;

            // newInstance is false when another process already owns the mutex; this copy then
            // closes without owning it and leaves the device alone.
            mutex = new Mutex(true, myKey, out newInstance);
            if (!newInstance)
            {
                //If mutex havebeen exist, then message box will be show and program will be terminated. 
                MessageBox.Show("The Program is already executing! " + Assembly.GetExecutingAssembly().GetName().Name + " will now exit.");
                // Close inside Load raises FormClosing; the null mutex makes that handler return
                // before any release or device access.
                mutex = null;
                this.Close();
                return;
            }

            //Get metadata.bin
            char[] data = new char[5];
            Reader auto_reader = Reader.getInstance(Application.ExecutablePath);
            // Characters come from block 2 at offsets 5 to 9; for example buf[5] becomes data[0]
            // and buf[9] becomes data[4]. An empty block leaves those characters as '\0'.
            for (int i = 0; i < data.Length; ++i)
            {
                byte[] buf = auto_reader.getBinData(2);
                if (auto_reader != null && buf != null && buf.Length > 0)
                {
                    data[i] = (char)(buf[i + 5]);
                }
            }
            lNewVersion2.Text = new String(data);

            updateUSBStatus();
        }

        private delegate bool updateProgressBarEventHandler(int percent, int stage);

        public bool updateProgress(int percent, int stage)
        {
            // Clamps to 0..100 before ProgressBar.Value is set: 130 becomes 100 and -5 becomes 0.
            if (percent > 100)
            {
                percent = 100;
            }

            if (percent < 0)
            {
                percent = 0;
            }

            // Stages 4 and 5 show the same text. Any other stage leaves progressLable unchanged,
            // so text from setLable survives until it is shown.
            switch (stage)
            {
                case 1:
                    this.progressLable = Resources.Lable.Erase_Version;
                    break;
                case 2:
                    this.progressLable = Resources.Lable.Programing_Version;
                    break;
                case 3:
                    this.progressLable = Resources.Lable.Verify_Done;
                    break;
                case 4:
                    this.progressLable = Resources.Lable.Erase_and_program_ap;
                    break;
                case 5:
                    this.progressLable = Resources.Lable.Erase_and_program_ap;
                    break;
                case 6:
                    this.progressLable = Resources.Lable.Verify_AP;
                    break;
                case 7:
                    this.progressLable = Resources.Lable.Erase_Image;
                    break;
                case 8:
                    this.progressLable = Resources.Lable.Download_Image;
                    break;
                case 9:
                    this.progressLable = Resources.Lable.Verify_Image;
                    break;
                default:
                    break;
            }

            // Clamping and label choice run again on the UI thread after Invoke; because both give
            // the same result the second time, nothing changes.
            if (progressBar.InvokeRequired)
            {
                updateProgressBarEventHandler progressTemp =
                    new updateProgressBarEventHandler(updateProgress);//创建和主线程控件相关的委托对象
                return (bool)this.Invoke(progressTemp, new object[] { percent, stage });
            }
            lPrograssInfo.Text = progressLable;
            progressBar.Value = percent;
            // Refresh repaints the label at once, not at the next idle paint.
            lPrograssInfo.Refresh();
            return true;
        }

        /// <summary>
        /// Only stores the text; it appears on screen at the next updateProgress call.
        /// </summary>
        public bool setLable(string info)
        {
            progressLable = info;
            return true;
        }

        private void lPrograssInfo_Click(object sender, EventArgs e)
        {

        }

        private void TinyProgramer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isUpdating)
            {
                e.Cancel = true;
                return;
            }

            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex = null;
            }
            else
            {
                // A copy that never owned the mutex leaves the device to the copy that does.
                return;
            }

            // Argument 0 is sent only when the device is in IAP mode, the same call programThread
            // makes after flashing.
            HT32F lcd = new HT32F();
            if (lcd.findDevice() == true && lcd.isIAPMode() == true)
            {
                lcd.rebootDevice(0);

            }
            lcd.closeDevice();
        }

        private void bProgram_Click_1(object sender, EventArgs e)
        {
            bProgram.Enabled = false;

            try
            {
                Thread aThread = new Thread(new ParameterizedThreadStart(programThread));
                aThread.Name = "OTATester";
                // Set before Start so a close attempt is refused from the moment the worker
                // exists.
                isUpdating = true;
                aThread.Start(this);
            }
            catch (Exception a)
            {
                MessageBox.Show(a.Message.ToString());
            }
        }

        private void progressBar_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This handler is the one bound to the Program button; it forwards to the worker-starting
        /// code.
        /// </summary>
        private void bProgram_Click_2(object sender, EventArgs e)
        {
            bProgram_Click_1(sender, e);
        }

        private void bConnect_Click(object sender, EventArgs e)
        {
            HT32F lcd = new HT32F();
            // Argument 1 is sent only when the device is not in IAP mode. The buttons are not
            // updated here; they change when updateUSBStatus runs again, as after a device-change
            // message.
            if (lcd.findDevice() && !lcd.isIAPMode())
            {
                lcd.rebootDevice(1);
            }
            lcd.closeDevice();
            lcd = null;
        }
    }
}
