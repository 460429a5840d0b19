/*
 * Reads the whole of CSkin.dll from the startup folder and compares it byte by byte with what
 * getBinData(5) returns from the Reader instance for AP\AP.exe. It reports "success" or "fail" in
 * a message box, and TestUI runs it from its attach button.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PrisaTor.TC
{
    class AdditionDataTestCase
    {
        public bool start(IProgress p)
        {
            string path = System.Windows.Forms.Application.StartupPath + "\\CSkin.dll";
            // FileShare.ReadWrite lets the file open even while another handle has it open for
            // reading or writing.
            BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            byte[] data0 = br.ReadBytes((int)br.BaseStream.Length);
            br.Close();

            string app = System.Windows.Forms.Application.StartupPath + "\\AP\\AP.exe";
            PrisaTor.platform.Reader reader = PrisaTor.platform.Reader.getInstance(app);

            byte[] data1 = reader.getBinData(5);
            // If CSkin.dll is empty the comparison is skipped and no message box appears.
            if (data0.Length > 0)
            {
                if (data0.Length == data1.Length)
                {
                    bool same = true;
                    // The loop keeps scanning after a mismatch, and any one differing byte leaves
                    // same false.
                    for (int i = 0; i < data0.Length; i++)
                    { 
                        if (data0[i] != data1[i])
                        {
                            same = false;
                        }
                    }

                    if (same)
                    {
                        MessageBox.Show("success");
                    }
                    else
                    {
                        MessageBox.Show("fail");
                    }

                }
                else
                {
                    MessageBox.Show("fail");
                }
            }

            return false;
        }
    }
}
