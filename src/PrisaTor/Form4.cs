/*
 * Talks to a USB HID device through native functions in USB_DLL.dll to write data into its flash
 * and restart it. It can also list a byte buffer as a hex dump in the text box. `sendCmd` builds
 * each command as one 64-byte report, opens the device, writes the report, reads one input report
 * as the answer, and closes the device again. `programMCUFlash` sends a start command for an
 * address range, then the data in 52-byte chunks through the payload overload of `sendCmd`,
 * stopping at the first refusal. The Debug button programs two files read from disk one after the
 * other and, if both succeed, sends a restart command.
 */
using System;
using System.Drawing;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace PrisaTor
{
    public class Form4 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplies the vendor and product IDs, the buffer for the hex dump, and the field holding
        /// the upload thread.
        /// </summary>
        private Form1 mainForm;

        private System.Windows.Forms.RichTextBox m_richTextBox1;
        private System.Windows.Forms.Button m_ctlUpload;
        private System.Windows.Forms.Button m_ctlDebug;
        private System.Windows.Forms.ProgressBar m_ctlProgressBar2;
        private System.Windows.Forms.Label m_lMsg4;
        private System.ComponentModel.IContainer components = null;

        public Form4(Form1 mainForm)
        {
            this.mainForm = mainForm;
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            InitView();
        }

        public void InitView()
        {
            this.BackColor = Color.Black;
            this.Opacity = 0.83;
            this.m_ctlUpload.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlUpload.Font.Style);
            this.m_ctlUpload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlUpload.ForeColor = System.Drawing.Color.White;
            this.m_richTextBox1.Font = new System.Drawing.Font("SimHei", 10.0f, FontStyle.Bold);
            this.m_richTextBox1.BackColor = Color.LightCyan;
            this.m_lMsg4.ForeColor = System.Drawing.Color.White;
        }

        private void m_ctlUpload_Click(object sender, EventArgs e)
        {
            // Creates a new `Thread` object in `mainForm.wt` before it is named and started, since
            // a thread can only be started once.
            InitThread();
            // The thread is kept on the main form and replaced on every press; uploadThread returns
            // at once, so the thread ends right away.
            mainForm.wt.Name = "Apple";
            mainForm.wt.Priority = ThreadPriority.Highest;
            mainForm.wt.Start(this);
        }

        private void Form4_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// If creating the thread throws, the message is shown and `mainForm.wt` keeps its previous
        /// value.
        /// </summary>
        private void InitThread()
        {
            try
            {
                mainForm.wt = new Thread(new ParameterizedThreadStart(uploadThread));
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show(ee.Message.ToString());
            }
        }

        public void uploadThread(object data)
        {
        }

        public uint ReadData()
        {
            return 0;
        }

        /// <summary>
        /// Appends a purple "SPI Flash" heading, then one line per 16 bytes, with a red address
        /// label followed by black hex bytes. `buffer` must hold at least `len` bytes.
        /// </summary>
        private void AttachToBuffer(byte[] buffer, long len, uint offset)
        {
            string s = ""; int i = 0;
            string val;
            Color c;
            c = Color.Yellow;
            m_richTextBox1.SelectionColor = Color.Purple;
            s = "SPI Flash\r\n";
            this.m_richTextBox1.AppendText(s);

            s = "";
            for (int j = 0; j < len; j++)
            {
                if ((j % 16) == 0)
                {
                    // i counts rows, so the label in front of each 16-byte line is offset plus
                    // 16 times the row; e.g. with offset 0 the line holding bytes 0x20-0x2F is
                    // labelled 0x00000020.
                    s = String.Format("\r\n0x{0,2:X8}\t", offset + i * 16);
                    i++;
                    m_richTextBox1.SelectionColor = Color.Red;
                    this.m_richTextBox1.AppendText(s);
                }
                // Each byte prints as two upper-case hex digits and two spaces, so 0x0A becomes
                // "0A  ".
                val = String.Format("{0,2:X2}  ", buffer[j]);
                s = val;
                m_richTextBox1.SelectionColor = Color.Black;
                this.m_richTextBox1.AppendText(s);
            }
        }

        /// <summary>
        /// Clears the box and dumps the main form's buffer from address 0 for the length the main
        /// form records.
        /// </summary>
        private void Display()
        {
            m_richTextBox1.ResetText();
            AttachToBuffer(mainForm.m_pCodData, mainForm.m_DataX_len, 0);
        }

        /// <summary>
        /// Native entry points are declared with cdecl. `sendCmd` treats a nonzero return from the
        /// write and read calls as success.
        /// </summary>
        [DllImport("USB_DLL.dll", EntryPoint = "HT_OpenDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_OpenDevice(UInt16 wPID, UInt16 wVID);

        [DllImport("USB_DLL.dll", EntryPoint = "HT_OpenDeviceI", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_OpenDeviceI(UInt16 usVendorID, UInt16 usProductID);

        /// <summary>
        /// Writes the found device handle into the array passed in; `sendCmd` reads it from element
        /// 0.
        /// </summary>
        [DllImport("USB_DLL.dll", EntryPoint = "HT_FindHidFirstDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_FindHidFirstDevice(UInt32 wVendorID, UInt32 wProductID, UInt32[] DeviceHandle);
        [DllImport("USB_DLL.dll", EntryPoint = "HT_WriteUSB", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_WriteUSB(UInt32 DeviceHandle, byte[] pData, UInt32 dwLength);
        [DllImport("USB_DLL.dll", EntryPoint = "HT_ReadUSB", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_ReadUSB(UInt32 DeviceHandle, byte[] pData, UInt32 dwLength);
        [DllImport("USB_DLL.dll", EntryPoint = "HT_GetFeature", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_GetFeature(UInt32 DeviceHandle, byte[] pData, UInt32 BufferLength);
        [DllImport("USB_DLL.dll", EntryPoint = "HT_GetInputReport", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_GetInputReport(UInt32 DeviceHandle, byte[] pData, UInt32 BufferLength);
        [DllImport("USB_DLL.dll", EntryPoint = "HT_CloseDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 HT_CloseDevice(UInt32 handle);

        /// <summary>
        /// Sends a command without payload, so bytes 12-63 stay zero. The report layout is: byte 0
        /// command, byte 1 `param1`, bytes 2-3 CRC low byte first, bytes 4-7 `param2` and bytes
        /// 8-11 `param3`, both little-endian. Returns true only when the write and the read both
        /// succeed and the answer's byte 1 equals 0x4F.
        /// </summary>
        private bool sendCmd(byte cmd, byte param1, uint param2, uint param3)
        {
            byte[] data = { };
            Array.Resize(ref data, 64);
            // Initialize buffer
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0x00;
            }

            // Form Command
            data[0] = cmd;
            data[1] = param1;
            // Splits `param2` low byte first; for example, 0x00005400 gives bytes 00 54 00 00 at
            // positions 4-7.
            data[4] = (byte)(param2 & 0xFF);
            data[5] = (byte)((param2 >> 8) & 0xFF);
            data[6] = (byte)((param2 >> 16) & 0xFF);
            data[7] = (byte)((param2 >> 24) & 0xFF);

            data[8] = (byte)(param3 & 0xFF);
            data[9] = (byte)((param3 >> 8) & 0xFF);
            data[10] = (byte)((param3 >> 16) & 0xFF);
            data[11] = (byte)((param3 >> 24) & 0xFF);

            // Form CRC
            Crc16Ccitt crc16 = new Crc16Ccitt(InitialCrcValue.Zeros);
            // The checksum covers all 64 bytes while bytes 2-3 are still zero, so a receiver must
            // zero those two bytes again to check it.
            ushort crc = crc16.ComputeChecksum(data);

            // Fill CRC
            data[2] = (byte)(crc & 0xFF);
            data[3] = (byte)((crc >> 8) & 0xFF);

            // Element 0 gets the handle found by FindHidFirstDevice and is the only one used for
            // I/O; element 1 gets the OpenDeviceI result, which is only closed again.
            uint[] pdwDeviceHandle = new uint[2];
            // A zero handle means no device was found, which makes the call below return false
            // without writing.
            HT_FindHidFirstDevice(mainForm.m_wVID, mainForm.m_wPID, pdwDeviceHandle);
            pdwDeviceHandle[1] = HT_OpenDeviceI(mainForm.m_wVID, mainForm.m_wPID);

            // Execute command; both handles are closed again whatever the outcome.
            try
            {
                if (pdwDeviceHandle[0] != 0)
                {
                    uint bRet = HT_WriteUSB(pdwDeviceHandle[0], data, (uint)data.Length);
                    if (bRet != 0)
                    {
                        byte[] pData = new byte[69];
                        // The answer is read into a 69-byte buffer, and only its byte 1 decides
                        // the result.
                        bRet = HT_GetInputReport(pdwDeviceHandle[0], pData, (uint)pData.Length);
                        if (bRet != 0)
                        {
                            // Get result
                            if (pData[1] == 0x4F)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                if (pdwDeviceHandle[0] != 0) HT_CloseDevice(pdwDeviceHandle[0]);
                if (pdwDeviceHandle[1] != 0) HT_CloseDevice(pdwDeviceHandle[1]);
            }
        }

        private bool sendCmd(byte cmd, byte param1, uint param2, uint param3, byte[] data)
        {
            // The payload must be exactly 52 bytes, so that 12 header bytes plus payload fill the
            // 64-byte report. Any other length returns false before the device is touched.
            if (data.Length != 52)
            {
                return false;
            }

            byte[] cmdData = { };
            Array.Resize(ref cmdData, 64);
            // Initialize buffer
            for (int i = 0; i < cmdData.Length; i++)
            {
                cmdData[i] = 0x00;
            }

            // Form Command
            cmdData[0] = cmd;
            cmdData[1] = param1;
            cmdData[2] = 0;
            cmdData[3] = 0;

            cmdData[4] = (byte)(param2 & 0xFF);
            cmdData[5] = (byte)((param2 >> 8) & 0xFF);
            cmdData[6] = (byte)((param2 >> 16) & 0xFF);
            cmdData[7] = (byte)((param2 >> 24) & 0xFF);

            cmdData[8] = (byte)(param3 & 0xFF);
            cmdData[9] = (byte)((param3 >> 8) & 0xFF);
            cmdData[10] = (byte)((param3 >> 16) & 0xFF);
            cmdData[11] = (byte)((param3 >> 24) & 0xFF);

            for (int i = 0; i < data.Length; i++)
            {
                // The payload goes to bytes 12-63, after the header and before the CRC is
                // computed, so the CRC covers it too.
                cmdData[i + 12] = data[i];
            }

            // Form CRC
            Crc16Ccitt crc16 = new Crc16Ccitt(InitialCrcValue.Zeros);
            ushort crc = crc16.ComputeChecksum(cmdData);

            // Fill CRC
            cmdData[2] = (byte)(crc & 0xFF);
            cmdData[3] = (byte)((crc >> 8) & 0xFF);

            uint[] pdwDeviceHandle = new uint[2];
            HT_FindHidFirstDevice(mainForm.m_wVID, mainForm.m_wPID, pdwDeviceHandle);
            pdwDeviceHandle[1] = HT_OpenDeviceI(mainForm.m_wVID, mainForm.m_wPID);

            // Execute command; both handles are closed again whatever the outcome.
            try
            {
                if (pdwDeviceHandle[0] != 0)
                {
                    uint bRet = HT_WriteUSB(pdwDeviceHandle[0], cmdData, (uint)cmdData.Length);
                    if (bRet != 0)
                    {
                        byte[] pData = new byte[69];
                        bRet = HT_GetInputReport(pdwDeviceHandle[0], pData, (uint)pData.Length);
                        if (bRet != 0)
                        {
                            // Get result
                            if (pData[1] == 0x4F)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                if (pdwDeviceHandle[0] != 0) HT_CloseDevice(pdwDeviceHandle[0]);
                if (pdwDeviceHandle[1] != 0) HT_CloseDevice(pdwDeviceHandle[1]);
            }
        }

        /// <summary>
        /// An empty `flashData` skips the chunk loop and returns true once the start command is
        /// accepted. `end` is only passed along with the start command; callers give it as `start`
        /// plus the data length, one past the last byte.
        /// </summary>
        private bool programMCUFlash(uint start, uint end, byte[] flashData)
        {
            // The start command carries the whole range, and each chunk is sent only after the
            // device accepts it.
            bool res = sendCmd(0x00, 0x08, start, end);
            if (res)
            {
                // One buffer is reused for every chunk. A short last chunk leaves the bytes it
                // does not copy as the previous chunk left them, and only its address range says
                // how many count.
                byte[] data = new byte[52];
                res = false;
                for (int i = 0; i < flashData.Length; i += data.Length)
                {
                    // Chunk addresses advance by 52 bytes. With 120 bytes at 0x5000, the ranges
                    // sent are 0x5000-0x5033, 0x5034-0x5067 and 0x5068-0x5077, the last holding 16
                    // bytes.
                    uint srtAddr = start + (uint)i;
                    uint endAddr;
                    if (flashData.Length - i < data.Length)
                    {
                        endAddr = srtAddr + (uint)flashData.Length - (uint)i;
                        for (int j = 0; j < flashData.Length - i; j++)
                        {
                            data[j] = flashData[i + j];
                        }
                    }
                    else
                    {
                        endAddr = srtAddr + (uint)data.Length;
                        for (int j = 0; j < data.Length; j++)
                        {
                            data[j] = flashData[i + j];
                        }
                    }

                    // The end address is sent inclusive, hence the minus one.
                    res = sendCmd(0x01, 0x01, srtAddr, endAddr - 1, data);
                    if (!res) return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private void m_ctlDebug_Click(object sender, EventArgs e)
        {
            // The version image is written at 0x5000 and the main image at 0x5000 + 0x400 =
            // 0x5400. The version file must fit in `versionSize` bytes for the two ranges to stay
            // apart.
            uint versionAddress = 0x00005000;
            uint versionSize = 0x00000400;

            // Each file is read whole into memory; a missing file throws out of the handler before
            // anything is sent.
            FileStream fs = File.OpenRead(@"d:\AP.bin");
            BinaryReader ss = new BinaryReader(fs);
            byte[] buffer = ss.ReadBytes((int)ss.BaseStream.Length);
            ss.Close();

            fs = File.OpenRead(@"d:\Ver.bin");
            ss = new BinaryReader(fs);
            byte[] verBuffer = ss.ReadBytes((int)ss.BaseStream.Length);
            ss.Close();
            // If the version image is refused, the main image is not sent and no restart follows.
            if (!programMCUFlash(versionAddress, versionAddress + (uint)verBuffer.Length, verBuffer))
                return;

            if (!programMCUFlash(versionAddress + versionSize, versionAddress + versionSize + (uint)buffer.Length, buffer))
                return;

            // Restart system, only after both images went in
            sendCmd(0x04, 0x00, 0x00, 0x00);
        }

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
            this.m_richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.m_ctlUpload = new System.Windows.Forms.Button();
            this.m_ctlDebug = new System.Windows.Forms.Button();
            this.m_ctlProgressBar2 = new System.Windows.Forms.ProgressBar();
            this.m_lMsg4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_richTextBox1
            // 
            this.m_richTextBox1.Location = new System.Drawing.Point(22, 45);
            this.m_richTextBox1.Name = "m_richTextBox1";
            this.m_richTextBox1.ReadOnly = true;
            this.m_richTextBox1.Size = new System.Drawing.Size(642, 330);
            this.m_richTextBox1.TabIndex = 0;
            this.m_richTextBox1.Text = "";
            // 
            // m_ctlUpload
            // 
            this.m_ctlUpload.Location = new System.Drawing.Point(22, 414);
            this.m_ctlUpload.Name = "m_ctlUpload";
            this.m_ctlUpload.Size = new System.Drawing.Size(93, 32);
            this.m_ctlUpload.TabIndex = 8;
            this.m_ctlUpload.Text = "Upload";
            this.m_ctlUpload.UseVisualStyleBackColor = true;
            this.m_ctlUpload.Click += new System.EventHandler(this.m_ctlUpload_Click);
            // 
            // m_ctlDebug
            // 
            this.m_ctlDebug.Location = new System.Drawing.Point(139, 414);
            this.m_ctlDebug.Name = "m_ctlDebug";
            this.m_ctlDebug.Size = new System.Drawing.Size(93, 32);
            this.m_ctlDebug.TabIndex = 9;
            this.m_ctlDebug.Text = "Debug";
            this.m_ctlDebug.UseVisualStyleBackColor = true;
            this.m_ctlDebug.Click += new System.EventHandler(this.m_ctlDebug_Click);
            // 
            // m_ctlProgressBar2
            // 
            this.m_ctlProgressBar2.Location = new System.Drawing.Point(22, 382);
            this.m_ctlProgressBar2.Name = "m_ctlProgressBar2";
            this.m_ctlProgressBar2.Size = new System.Drawing.Size(642, 23);
            this.m_ctlProgressBar2.TabIndex = 10;
            // 
            // m_lMsg4
            // 
            this.m_lMsg4.AutoSize = true;
            this.m_lMsg4.Location = new System.Drawing.Point(310, 433);
            this.m_lMsg4.Name = "m_lMsg4";
            this.m_lMsg4.Size = new System.Drawing.Size(41, 12);
            this.m_lMsg4.TabIndex = 11;
            this.m_lMsg4.Text = "label1";
            // 
            // Form4
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(690, 509);
            this.Controls.Add(this.m_lMsg4);
            this.Controls.Add(this.m_ctlProgressBar2);
            this.Controls.Add(this.m_ctlDebug);
            this.Controls.Add(this.m_ctlUpload);
            this.Controls.Add(this.m_richTextBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "Form4";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Form4";
            this.Load += new System.EventHandler(this.Form4_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
