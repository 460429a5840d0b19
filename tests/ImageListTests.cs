/*
 * Exercises Form1's picture list: moving, deleting, clearing and previewing entries, and editing a
 * picture in Form3 by double click. Each list entry is a bare file name, while form.maps maps that
 * name to the file actually used, so the tests check that both stay in step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PrisaTor.Tests
{
    public class ImageListTests
    {
        /// <summary>
        /// Turns the entries into text so list order can be compared with an array.
        /// </summary>
        static string[] Items(ListBox list)
        {
            return list.Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        [Fact]
        public void ListMovesDeletesClearsAndPreviews()
        {
            Form1 form = Forms.NewForm1();
            Forms.AddPictures(form,
                Pictures.Make("a.png", 40, 20, (x, y) => Color.Red),
                Pictures.Make("b.bmp", 8, 8, (x, y) => Color.Blue),
                Pictures.Make("c.png", 8, 8, (x, y) => Color.Lime));
            form.Show();
            ListBox list = Ui.Find<ListBox>(form, "m_ctlImage");

            // The selection follows a moved item. After Up puts b.bmp on top, Down moves that same
            // item back.
            list.SelectedIndex = 1;
            Ui.Find<Button>(form, "m_ctlMoveUp").PerformClick();
            Assert.Equal(new[] { "b.bmp", "a.png", "c.png" }, Items(list));
            Ui.Find<Button>(form, "m_ctlMoveDown").PerformClick();
            Assert.Equal(new[] { "a.png", "b.bmp", "c.png" }, Items(list));

            list.SelectedIndex = 0;
            // Clicking an entry shows its name and pixel size in the info label, with lines joined
            // by CRLF, and loads the preview.
            Ui.Call(form, "m_ctlImage_Click", list, EventArgs.Empty);
            Label info = Ui.Find<Label>(form, "m_labelImageInfo");
            Assert.True(info.Visible);
            Assert.Equal("Name:a.png\r\nWidth:40\r\nHeight:20", info.Text);
            Assert.NotNull(Ui.Find<PictureBox>(form, "m_ctlPictureBox1").Image);

            list.SelectedIndex = 1;
            // Delete removes the selected entry from both the list and maps, and leaves index 0
            // selected.
            Ui.Call(form, "m_ctlImage_KeyDown", list, new KeyEventArgs(Keys.Delete));
            Assert.Equal(new[] { "a.png", "c.png" }, Items(list));
            Assert.False(form.maps.ContainsKey("b.bmp"));
            Assert.Equal(0, list.SelectedIndex);
            // The Del button removes the selected a.png.
            Ui.Find<Button>(form, "m_ctlDelImage").PerformClick();
            Assert.Equal(new[] { "c.png" }, Items(list));

            // A right-button press on Del clears every entry and every mapping.
            Ui.Call(form, "m_ctlDelImage_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            Assert.Empty(list.Items);
            Assert.Empty(form.maps);
            Forms.Close(form);
        }

        [Fact]
        public void DoubleClickEditsAPictureAndTheListUsesTheEditedCopy()
        {
            // The edited copy is saved under tmp beside the program, and removing that folder
            // first makes the checked file come from this run.
            string tmp = Path.Combine(Application.StartupPath, "tmp");
            if (Directory.Exists(tmp))
                Directory.Delete(tmp, true);
            Form1 form = Forms.NewForm1();
            // The picture is 40 by 20, red over blue, so both the swapped size and the corner
            // pixel reveal the turn.
            Forms.AddPictures(form, Pictures.Make("wide.png", 40, 20, (x, y) => y < 10 ? Color.Red : Color.Blue));
            form.Show();
            ListBox list = Ui.Find<ListBox>(form, "m_ctlImage");
            list.SelectedIndex = 0;

            Ui.WhileModal(editor =>
            {
                Assert.IsType<Form3>(editor);
                Ui.Find<Button>(editor, "m_ctlRotate").PerformClick();
                Ui.Find<Button>(editor, "m_ctlImageOK").PerformClick();
            }, () => Ui.Call(form, "m_ctlImage_DoubleClick", list, EventArgs.Empty));

            // The list keeps the name wide.png but now maps it to the edited bitmap tmp/wide.bmp.
            Assert.Equal(Path.Combine(tmp, "wide.bmp"), form.maps["wide.png"]);
            using (Bitmap edited = new Bitmap(form.maps["wide.png"]))
            {
                Assert.Equal(new Size(20, 40), edited.Size);
                // Turned clockwise: the bottom-left corner comes to the top left.
                Assert.Equal(Color.Blue.ToArgb(), edited.GetPixel(0, 0).ToArgb());
            }
            // The preview now reads the edited copy, so the reported size is swapped.
            Ui.Call(form, "m_ctlImage_Click", list, EventArgs.Empty);
            Assert.EndsWith("Width:20\r\nHeight:40", Ui.Find<Label>(form, "m_labelImageInfo").Text);
            Forms.Close(form);
        }
    }
}
