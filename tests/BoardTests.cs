/*
 * Tests a flash board end to end through LCDPlatform, HT32F, TestUI and Form1. Every step that
 * needs a board runs inside a using TestBoard block; outside it, Form1 shows no board and
 * HT32F.findDevice returns false. Results are checked by reading flash back, by the board's mode
 * and version, and by the form's label texts and button states. The download tests call
 * downloadThread directly, so it has finished before the asserts run.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrisaTor.device;
using PrisaTor.Resources;
using PrisaTor.TC;
using Xunit;

namespace PrisaTor.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Byte i is (i * 13 + 1) mod 256, e.g. 1, 14, 27 for i = 0..2; 13 is odd, so the pattern
        /// repeats only every 256 bytes and a shifted or cut write shows up in the comparison.
        /// </summary>
        static readonly byte[] Ap = Enumerable.Range(0, 3000).Select(i => (byte)(i * 13 + 1)).ToArray();

        /// <summary>
        /// A board that runs an AP (normal mode).
        /// </summary>
        internal static void ProgramAndStartAp()
        {
            // Leaves the board running the AP: program writes the AP and version record,
            // rebootDevice(0) leaves IAP mode, and closeDevice releases the board for whatever the
            // caller opens next.
            LCDPlatform lcd = new LCDPlatform();
            lcd.APBinData = Ap;
            lcd.versionBinData = Pictures.VersionRecord("1.0.0");
            Assert.True(lcd.program(new ProgressLog()));
            Assert.True(lcd.rebootDevice(0));
            Assert.False(lcd.isIAPMode());
            lcd.closeDevice();
        }

        [Fact]
        public void ProgramPutsVersionApAndPicturesIntoFlash()
        {
            using (new TestBoard())
            {
                LCDPlatform lcd = new LCDPlatform();
                Assert.True(lcd.findDevice());
                Assert.True(lcd.isIAPMode());
                byte[] version = Pictures.VersionRecord("1.2.3");
                // 70000 bytes, byte i being i / 3 cut to 8 bits; that is more than one 0x10000
                // block, so reading it back crosses a block boundary.
                byte[] image = Enumerable.Range(0, 70000).Select(i => (byte)(i / 3)).ToArray();
                lcd.APBinData = Ap;
                lcd.versionBinData = version;
                lcd.imageBinData = image;

                Assert.True(lcd.program(new ProgressLog()));

                byte[] back = new byte[version.Length];
                // The version record is expected at versionAddress and the AP 1024 bytes after it.
                Assert.True(lcd.readFlash(lcd.versionAddress, lcd.versionAddress + (uint)back.Length, back));
                Assert.Equal(version, back);
                back = new byte[Ap.Length];
                Assert.True(lcd.readFlash(lcd.versionAddress + 1024, lcd.versionAddress + 1024 + (uint)back.Length, back));
                Assert.Equal(Ap, back);
                // Start is 0, so the end argument equals the image length.
                Assert.Equal(image, lcd.readExtFlash(0, (uint)image.Length, 0x10000, null));
                Assert.Equal("1.2.3", lcd.getVersion());
                lcd.closeDevice();
            }
        }

        [Fact]
        public void FlashCallsKeepToTheirRangeAndReportFailures()
        {
            using (new TestBoard())
            {
                HT32F board = new HT32F();
                // 4096 is not a multiple of 251, so the pattern does not line up with 0x1000
                // blocks and a block written in the wrong place would not match.
                byte[] data = Enumerable.Range(0, 0x3000).Select(i => (byte)(i % 251)).ToArray();
                Assert.True(board.programExtFlash(0x10000, 0x13000, 0x1000, data, null));
                Assert.Equal(data, board.readExtFlash(0x10000, 0x13000, 0x1000, null));
                // 5000 bytes from 0x10000 erase two whole blocks, up to 0x12000 and no further.
                Assert.True(board.eraseExtFlash(0x10000, 0x10000 + 5000, 0x1000, null));
                byte[] back = board.readExtFlash(0x10000, 0x13000, 0x1000, null);
                Assert.All(back.Take(0x2000), b => Assert.Equal(0xFF, b));
                Assert.Equal(data.Skip(0x2000), back.Skip(0x2000));
                // The overload without block size and progress writes only the first 100 bytes of
                // data here.
                Assert.True(board.programExtFlash(0x20000, 0x20000 + 100, data));
                Assert.Equal(data.Take(100), board.readExtFlash(0x20000, 0x20000 + 100, 0x1000, null));

                Assert.True(board.programFlash(0x6000, 0x6000 + 100, data, null));
                byte[] other = data.Take(100).ToArray();
                // Only the last of the 100 bytes differs, so verify has to compare up to the end
                // to return false.
                other[99] ^= 1;
                Assert.False(board.verify(false, 0x6000, 100, other, null));
                // A failed verify leaves these two files in the working directory; the test
                // removes them.
                File.Delete("BinFile.bin");
                File.Delete("ErrorFile.bin");

                // The board is unplugged: the command fails.
                Environment.SetEnvironmentVariable("PRISATOR_BOARD", null);
                // ManagementClass.GetInstances lists no disk drive once PRISATOR_BOARD is cleared,
                // and readFlash is expected to return false instead of throwing.
                Assert.False(board.readFlash(0x6000, 0x6000 + 100, new byte[100]));
            }
        }

        [Fact]
        public void BoardSelfTestPasses()
        {
            using (new TestBoard())
            {
                TestUI ui = new TestUI();
                ui.Show();
                Ui.Find<Button>(ui, "bStart").PerformClick();
                Assert.Equal("all test pass.", ui.getLable());
                Forms.Close(ui);
            }
        }

        [Fact]
        public void StartShowsTheBoardState()
        {
            Form1 form = Forms.NewForm1();
            form.Show();
            Assert.Equal(Lable.USB_disconnected, Ui.Find<Label>(form, "m_labelDevInfo").Text);
            Assert.False(Ui.Find<Button>(form, "m_ctlDownload").Enabled);
            Assert.False(new HT32F().findDevice());
            Forms.Close(form);

            using (new TestBoard())
            {
                form = Forms.NewForm1();
                form.Show();
                Assert.Equal(Lable.USB_connected, Ui.Find<Label>(form, "m_labelDevInfo").Text);
                Assert.True(Ui.Find<Button>(form, "m_ctlDownload").Enabled);
                // Connect is off because a newly found board is already in IAP mode; it is on only
                // while the board runs the AP, as the Connect test shows.
                Assert.False(Ui.Find<Button>(form, "bConnect").Enabled);
                Assert.Equal(5, Ui.Find<Label>(form, "m_lVersion").Text.Length);
                Forms.Close(form);
            }
        }

        [Fact]
        public void DownloadProgramsPicturesApAndVersionThenEntersTheAp()
        {
            using (new TestBoard())
            {
                string ap = Path.Combine(Pictures.Folder, "ap.bin");
                Directory.CreateDirectory(Pictures.Folder);
                File.WriteAllBytes(ap, Ap);
                Form1 form = Forms.NewForm1();
                Forms.AddPictures(form,
                    Pictures.Make("one.png", 30, 20, (x, y) => Pictures.Colors[x % 6]),
                    Pictures.Make("two.bmp", 16, 16, (x, y) => Pictures.Colors[y % 6]));
                form.Show();
                // With m_iFileType 0 the pictures are built into m_sFilePath, and that file is
                // later read back to compare with external flash.
                form.m_sFilePath = Path.Combine(Pictures.Folder, "download.bin");
                form.m_bIsDownload = 1;
                form.m_iFileType = 0;
                // m_bIsDownloadAP programs ap.bin from m_sAPFilePath, m_bIsEntryAP leaves the
                // board out of IAP mode afterwards, and m_tNewVersion is what getVersion reports
                // afterwards.
                form.m_bIsDownloadAP = 1;
                form.m_bIsEntryAP = 1;
                form.m_tNewVersion = "1.2.3";
                Ui.Set(form, "m_sAPFilePath", ap);

                form.downloadThread(form);

                Assert.Equal(Lable.Done, Ui.Find<Label>(form, "m_labelDevInfo").Text);
                Assert.StartsWith(Lable.TotalTime + ": ", Ui.Find<Label>(form, "LInformation").Text);
                LCDPlatform lcd = new LCDPlatform();
                Assert.False(lcd.isIAPMode());
                Assert.Equal("1.2.3", lcd.getVersion());
                byte[] pictures = File.ReadAllBytes(form.m_sFilePath);
                Assert.Equal(pictures, lcd.readExtFlash(0, (uint)pictures.Length, 0x10000, null));
                lcd.closeDevice();
                Forms.Close(form);
            }
        }

        [Fact]
        public void DownloadOfWholeBlocksKeepsTheLastByte()
        {
            using (new TestBoard())
            {
                Form1 form = Forms.NewForm1();
                form.Show();
                form.m_bIsDownload = 1;
                // m_iFileType 1 downloads m_pCodData with m_DataX_len as its length; 4096 is
                // exactly one 0x1000 block, and all of it, last byte included, must come back.
                form.m_iFileType = 1;
                form.m_bIsDownloadAP = 0;
                form.m_pCodData = Enumerable.Range(0, 4096).Select(i => (byte)(i % 200)).ToArray();
                form.m_DataX_len = 4096;

                form.downloadThread(form);

                LCDPlatform lcd = new LCDPlatform();
                Assert.Equal(form.m_pCodData, lcd.readExtFlash(0, 4096, 0x10000, null));
                lcd.closeDevice();
                Forms.Close(form);
            }
        }

        [Fact]
        public void ConnectPutsABoardRunningTheApIntoIapMode()
        {
            using (new TestBoard())
            {
                // The board runs the AP, so Connect is on and Download off until Connect puts it
                // back into IAP mode.
                ProgramAndStartAp();
                Form1 form = Forms.NewForm1();
                form.Show();
                Assert.True(Ui.Find<Button>(form, "bConnect").Enabled);
                Assert.False(Ui.Find<Button>(form, "m_ctlDownload").Enabled);

                Ui.Find<Button>(form, "bConnect").PerformClick();

                Assert.True(new HT32F().isIAPMode());
                Forms.Close(form);
            }
        }

        [Fact]
        public void CloseIsRefusedWhileProgrammingAndRebootsAnIapBoard()
        {
            using (new TestBoard())
            {
                ProgramAndStartAp();
                // rebootDevice(1) puts the board back into IAP mode, the state the second Close
                // undoes.
                new HT32F().rebootDevice(1);
                Form1 form = Forms.NewForm1();
                form.Show();

                // While setUpdateStatus(true) marks a download in progress, Close is refused: the
                // form stays open and the board stays in IAP mode.
                Ui.Call(form, "setUpdateStatus", true);
                Forms.Close(form);
                Assert.False(form.IsDisposed);
                Assert.True(new HT32F().isIAPMode());

                // Once the status is cleared, Close disposes the form and reboots the board out of
                // IAP mode.
                Ui.Call(form, "setUpdateStatus", false);
                Forms.Close(form);
                Assert.True(form.IsDisposed);
                Assert.False(new HT32F().isIAPMode());
            }
        }

        [Fact]
        public void DeviceChangeRefreshesTheUsbState()
        {
            Form1 form = Forms.NewForm1();
            form.Show();
            Label state = Ui.Find<Label>(form, "m_labelDevInfo");
            Assert.Equal(Lable.USB_disconnected, state.Text);
            using (new TestBoard())
            {
                // 0x0219 is WM_DEVICECHANGE and wParam 0x8000 is DBT_DEVICEARRIVAL, the message a
                // device arrival sends to the window.
                Message arrival = Message.Create(form.Handle, 0x0219, (IntPtr)0x8000, IntPtr.Zero);
                Ui.Call(form, "WndProc", arrival);

                // The USB state is refreshed on thread_usb, so the test pumps messages until the
                // label changes.
                Assert.True(Ui.Pump(() => state.Text == Lable.USB_connected));

                // While a download runs, a device change leaves Download off.
                Ui.Call(form, "setUpdateStatus", true);
                Ui.Call(form, "WndProc", arrival);
                // Waiting for thread_usb to finish makes the Download check below see the state
                // after the refresh.
                Assert.True(Ui.Pump(() => !Ui.Get<System.Threading.Thread>(form, "thread_usb").IsAlive));
                Assert.False(Ui.Find<Button>(form, "m_ctlDownload").Enabled);
                Ui.Call(form, "setUpdateStatus", false);
                Forms.Close(form);
            }
        }
    }
}
