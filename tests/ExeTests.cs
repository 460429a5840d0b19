/*
 * Runs the packaging path end to end. Form1 turns its picture list, an AP binary and a version
 * into blocks that Writer places behind a program, and Reader reads them back. TinyProgrammer, the
 * downloader, reads such a package and programs a board. The tests click real controls, answer
 * modal dialogs through Ui.WhileModal, and reach private fields and handlers by reflection. Reader
 * keeps a static platformReader, so tests clear it around each package they read.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrisaTor.device;
using PrisaTor.platform;
using PrisaTor.Resources;
using Xunit;

namespace PrisaTor.Tests
{
    public class ExeTests
    {
        /// <summary>
        /// 2500 bytes following i*5+3 wrapped to a byte, so a shifted or cut AP block fails the
        /// comparison.
        /// </summary>
        static readonly byte[] Ap = Enumerable.Range(0, 2500).Select(i => (byte)(i * 5 + 3)).ToArray();
        static readonly byte[] Version = Pictures.VersionRecord("1.2.3");

        [Fact]
        public void CreateExePacksPicturesApAndVersionBehindTheProgram()
        {
            // The AP is supplied as ap.bin inside the folder that m_sAPFilePath names.
            string apFolder = Path.Combine(Path.GetTempPath(), "prisator-ap");
            Directory.CreateDirectory(apFolder);
            File.WriteAllBytes(Path.Combine(apFolder, "ap.bin"), Ap);
            Form1 form = Forms.NewForm1();
            Forms.AddPictures(form, Pictures.Make("logo.png", 10, 6, (x, y) => Pictures.Colors[(x + y) % 6]));
            form.Show();
            Ui.Set(form, "m_sAPFilePath", apFolder);
            // With a board shown as connected the list is still converted, over an old .bin.
            Ui.Find<Label>(form, "m_labelDevInfo").Text = Lable.USB_connected;
            form.m_sFilePath = Path.Combine(Pictures.Folder, "old.bin");
            File.WriteAllBytes(form.m_sFilePath, new byte[] { 9, 9, 9 });

            // The timer answers each modal window once. Form5 gets download, type 1, AP and
            // version 1.2.3 set and confirmed, a dialog with an Open button is accepted as it
            // stands, and any other window is closed.
            Ui.WhileModal(dialog =>
            {
                if (dialog is Form5)
                {
                    Ui.Find<CheckBox>(dialog, "m_ckbtnDownload").Checked = true;
                    Ui.Find<RadioButton>(dialog, "m_ctlDownloadType1").Checked = true;
                    Ui.Find<CheckBox>(dialog, "m_cbDownloadAP").Checked = true;
                    Ui.Find<TextBox>(dialog, "m_tbVersion").Text = "1.2.3";
                    Ui.Find<Button>(dialog, "m_ctlYes").PerformClick();
                }
                else if (dialog.Controls.OfType<Button>().Any(b => b.Text == "Open"))
                {
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                }
                else
                {
                    dialog.Close();
                }
            }, () => Ui.Call(form, "generateExe", (object)null));

            string exe = Path.Combine(Application.StartupPath, "out", "LCD_DLGUI.exe");
            // The running test executable is the program part of the package.
            byte[] program = File.ReadAllBytes(Application.ExecutablePath);
            // Byte 28 of the package must hold the length of that program.
            Assert.Equal((uint)program.Length, BitConverter.ToUInt32(File.ReadAllBytes(exe), 28));
            // Clearing the cached reader makes getInstance read this package, and clearing it
            // again keeps it out of later tests.
            Reader.platformReader = null;
            Reader reader = Reader.getInstance(exe);
            Reader.platformReader = null;
            // Block 0 is the converted picture list, which generateExe wrote over the three-byte
            // old.bin.
            Assert.Equal(File.ReadAllBytes(form.m_sFilePath), reader.getBinData(0));
            // The test expects the logo's width, 10, as a little-endian 16-bit value at offset 6
            // of that block.
            Assert.Equal(10, BitConverter.ToUInt16(reader.getBinData(0), 6));
            Assert.Equal(Ap, reader.getBinData(1));
            Assert.Equal(Version, reader.getBinData(2));
            Forms.Close(form);
        }

        [Fact]
        public void ASecondDownloaderClosesAndLeavesTheBoardAlone()
        {
            using (new TestBoard())
            {
                BoardTests.ProgramAndStartAp();
                new HT32F().rebootDevice(1);
                Reader.platformReader = null;
                TinyProgrammer first = new TinyProgrammer();
                first.Show();

                TinyProgrammer second = new TinyProgrammer();
                // The second downloader opens a modal box when shown. The timer closes it, and
                // Pump waits up to ten seconds for that downloader to dispose itself.
                Ui.WhileModal(box => box.Close(), () => second.Show());
                Ui.Pump(() => second.IsDisposed);

                // The board is still in IAP mode, so the second downloader left it alone.
                Assert.True(new HT32F().isIAPMode());
                Forms.Close(first);
                Reader.platformReader = null;
            }
        }

        [Fact]
        public void DownloaderShowsItsVersionAndProgramsThePackage()
        {
            using (new TestBoard())
            {
                string folder = Path.Combine(Path.GetTempPath(), "prisator-downloader");
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, "tool.exe"), new byte[64]);
                byte[] pictures = Enumerable.Range(0, 9000).Select(i => (byte)(i / 7)).ToArray();
                Writer writer = new Writer();
                writer.addExeFile(Path.Combine(folder, "tool.exe"));
                // Blocks go in the order generateExe produced above: pictures, AP, version.
                writer.addAdditionalFile(pictures);
                writer.addAdditionalFile(Ap);
                writer.addAdditionalFile(Version);
                Assert.True(writer.output(Path.Combine(folder, "LCD_DLGUI.exe"), null));
                // The downloader reads the package of the exe it runs as.
                Reader.platformReader = null;
                Reader.getInstance(Path.Combine(folder, "LCD_DLGUI.exe"));

                TinyProgrammer tiny = new TinyProgrammer();
                tiny.Show();
                // The version tag and the connected board are shown before anything is programmed.
                Assert.Equal("1.2.3", Ui.Find<Label>(tiny, "lNewVersion2").Text);
                Assert.Equal(Lable.USB_connected, Ui.Find<Label>(tiny, "lDeviceInfo2").Text);
                Button program = Ui.Find<Button>(tiny, "bProgram");
                Assert.True(program.Enabled);

                program.PerformClick();

                Label state = Ui.Find<Label>(tiny, "lPrograssInfo");
                // Pump returns true once the program button is enabled again within ten seconds.
                Assert.True(Ui.Pump(() => program.Enabled));
                Assert.Equal(Lable.Program_success, state.Text);
                LCDPlatform lcd = new LCDPlatform();
                // After a successful run the board has left IAP mode, reports the packaged version
                // and holds the pictures in external flash.
                Assert.False(lcd.isIAPMode());
                Assert.Equal("1.2.3", lcd.getVersion());
                Assert.Equal(pictures, lcd.readExtFlash(0, (uint)pictures.Length, 0x10000, null));
                lcd.closeDevice();
                Forms.Close(tiny);
                Reader.platformReader = null;
            }
        }
    }
}
