/*
 * Checks that closing Form1 writes config.ini next to the application and that a new Form1 reads
 * it back: the settings dialog's type, header and resize options, the download flags, and the
 * picture list with its order and file paths.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PrisaTor.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void CloseSavesOptionsAndListAndTheNextStartRestoresThem()
        {
            Form1 form = Forms.NewForm1();
            // Defaults a fresh start is expected to have: BMP type 1, header and AP download on,
            // no pictures.
            Assert.Equal(1, form.m_iBMPType);
            Assert.Equal(1u, form.m_bIsHeader);
            Assert.Equal(1u, form.m_bIsDownloadAP);
            Assert.Empty(form.maps);

            string second = Pictures.Make("second.bmp", 4, 4, (x, y) => System.Drawing.Color.Blue);
            string first = Pictures.Make("first.png", 4, 4, (x, y) => System.Drawing.Color.Red);
            // Added second before first, so the restored list must keep insertion order rather
            // than sort by name.
            Forms.AddPictures(form, second, first);
            form.Show();
            Forms.Options(form, options =>
            {
                options.m_ctlBmpType2.Checked = true;
                options.m_ctlHeader.Checked = false;
                options.m_ctlResize.Checked = true;
                options.m_ctlResizeWidth.Text = "320";
                options.m_ctlResizeHeight.Text = "240";
            });
            form.m_bIsDownload = 1;
            form.m_bIsEntryAP = 1;
            form.m_iFileType = 1;
            form.m_bIsDownloadAP = 0;
            Forms.Close(form);
            Assert.True(File.Exists(Path.Combine(Application.StartupPath, "config.ini")));

            // The constructor alone restores the settings; all asserts run before Show.
            Form1 again = new Form1();
            Assert.Equal(2, again.m_iBMPType);
            Assert.Equal(0u, again.m_bIsHeader);
            // m_bIsEndian was not touched and comes back as 1.
            Assert.Equal(1u, again.m_bIsEndian);
            Assert.Equal(1u, again.m_bIsResize);
            Assert.Equal(320u, again.m_dwResize_Width);
            Assert.Equal(240u, again.m_dwResize_Height);
            Assert.Equal(1u, again.m_bIsDownload);
            Assert.Equal(1u, again.m_bIsEntryAP);
            Assert.Equal(1, again.m_iFileType);
            Assert.Equal(0u, again.m_bIsDownloadAP);
            ListBox list = Ui.Find<ListBox>(again, "m_ctlImage");
            Assert.Equal(new object[] { "second.bmp", "first.png" }, list.Items.Cast<object>().ToArray());
            Assert.Equal(second, again.maps["second.bmp"]);
            Assert.Equal(first, again.maps["first.png"]);
            again.Show();
            Forms.Close(again);
        }
    }
}
