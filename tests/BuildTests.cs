/*
 * Tests the picture .bin that Form1.Build writes to m_sFilePath. The asserts expect a 16-bit
 * picture count, then ten bytes per picture (32-bit offset of its last byte, then 16-bit width,
 * height and format words), then the pictures' data in list order, all little-endian. Options are
 * changed through the settings dialog, and their effect is checked both in the bytes and in
 * Form1's fields.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrisaTor.Pic.Compress;
using Xunit;

namespace PrisaTor.Tests
{
    public class BuildTests
    {
        /// <summary>
        /// Builds the image list into a .bin and returns its bytes.
        /// </summary>
        static byte[] Build(Form1 form)
        {
            form.m_sFilePath = Path.Combine(Pictures.Folder, "image.bin");
            // The test expects Build to return 0 when it succeeds.
            Assert.Equal(0u, form.Build());
            return File.ReadAllBytes(form.m_sFilePath);
        }

        static Color Stripes(int x, int y)
        {
            // Colors index (x / 2 + y) % 6, e.g. row 0 reads 0, 0, 1, 1, 2, 2, so runs are two
            // pixels long, too short for an RLE run.
            return Pictures.Colors[(x / 2 + y) % 6];
        }

        static byte[] Pixels565(int width, int height, Func<int, int, Color> color)
        {
            // Row-major: pixel i sits at x = i % width, y = i / width.
            return Enumerable.Range(0, width * height).SelectMany(i => Pictures.Rgb565(color(i % width, i / width))).ToArray();
        }

        static ushort[] Words(byte[] data, int start, int count)
        {
            // count is in bytes, so count / 2 little-endian words are read.
            return Enumerable.Range(0, count / 2).Select(i => BitConverter.ToUInt16(data, start + i * 2)).ToArray();
        }

        /// <summary>
        /// A single picture's .bin: the 12-byte header, then its data.
        /// </summary>
        static void AssertSingle(byte[] bin, int width, int height, int format, byte[] data)
        {
            Assert.Equal(1, BitConverter.ToUInt16(bin, 0));
            // The end offset is inclusive: a 30-byte picture after the 12-byte header ends at 12 +
            // 30 - 1 = 41.
            Assert.Equal((uint)(12 + data.Length - 1), BitConverter.ToUInt32(bin, 2));
            Assert.Equal(width, BitConverter.ToUInt16(bin, 6));
            Assert.Equal(height, BitConverter.ToUInt16(bin, 8));
            Assert.Equal(format, BitConverter.ToUInt16(bin, 10));
            Assert.Equal(data, bin.Skip(12).ToArray());
        }

        [Fact]
        public void DefaultsBuildAHeaderTableAndRlePictures()
        {
            Form1 form = Forms.NewForm1();
            Func<int, int, Color> plain = (x, y) => Pictures.Colors[y % 6];
            Forms.AddPictures(form, Pictures.Make("stripes.png", 12, 5, Stripes), Pictures.Make("rows.bmp", 7, 3, plain));

            byte[] bin = Build(form);

            Assert.Equal(2, BitConverter.ToUInt16(bin, 0));
            uint end0 = BitConverter.ToUInt32(bin, 2);
            uint end1 = BitConverter.ToUInt32(bin, 12);
            Assert.Equal(bin.Length - 1, (int)end1);
            // Each ten-byte entry starts with its 32-bit end offset, so the width, height and
            // format words sit at entry + 4, i.e. offsets 6 and 16.
            Assert.Equal(new ushort[] { 12, 5, 3 }, Words(bin, 6, 6));
            Assert.Equal(new ushort[] { 7, 3, 3 }, Words(bin, 16, 6));
            // Two entries make a 22-byte header (2 + 2 * 10), and end0 is inclusive, so the first
            // picture holds end0 + 1 - 22 bytes and the second runs from there to end1.
            int size0 = (int)end0 + 1 - 22;
            Decompress_RLE rle = new Decompress_RLE();
            Assert.Equal(Pixels565(12, 5, Stripes), ((MemoryStream)rle.decompress(Words(bin, 22, size0))).ToArray());
            Assert.Equal(Pixels565(7, 3, plain), ((MemoryStream)rle.decompress(Words(bin, 22 + size0, (int)(end1 - end0)))).ToArray());
        }

        [Fact]
        public void Rgb888WithoutCompressionWritesThreeRawBytesAPixel()
        {
            Form1 form = Forms.NewForm1();
            Forms.AddPictures(form, Pictures.Make("stripes.png", 5, 2, Stripes));
            Forms.Options(form, options =>
            {
                options.m_ctlBmpType2.Checked = true;
                options.isCompress.Checked = false;
            });

            // Each pixel is three bytes in B, G, R order.
            byte[] pixels = Enumerable.Range(0, 10).Select(i => Stripes(i % 5, i / 5)).SelectMany(c => new[] { c.B, c.G, c.R }).ToArray();
            AssertSingle(Build(form), 5, 2, 1, pixels);
            Assert.Equal(2u, form.m_iBMPType);
        }

        [Fact]
        public void Rle2WritesOneByteHeaders()
        {
            Form1 form = Forms.NewForm1();
            Forms.AddPictures(form, Pictures.Make("red.png", 5, 1, (x, y) => Color.Red));
            Forms.Options(form, options =>
            {
                options.isCompress.Checked = true;
                options.compressRLE2.Checked = true;
            });

            // 0x85 is the run flag 0x80 with count 5, and 00 F8 is red as RGB565 0xF800,
            // little-endian.
            AssertSingle(Build(form), 5, 1, 4, new byte[] { 0x85, 0x00, 0xF8 });
        }

        [Fact]
        public void LsbFirstSwapsEachBytePair()
        {
            Form1 form = Forms.NewForm1();
            Forms.AddPictures(form, Pictures.Make("stripes.png", 6, 2, Stripes));
            Forms.Options(form, options => options.m_ctlEndian.Checked = false);

            byte[] pixels = Pixels565(6, 2, Stripes);
            // i ^ 1 swaps bytes 0 and 1, 2 and 3, and so on.
            byte[] expected = Enumerable.Range(0, pixels.Length).Select(i => pixels[i ^ 1]).ToArray();
            AssertSingle(Build(form), 6, 2, 1, expected);
            Assert.Equal(0u, form.m_bIsEndian);
        }

        [Fact]
        public void ResizeGivesTheAskedSize()
        {
            Form1 form = Forms.NewForm1();
            Forms.AddPictures(form, Pictures.Make("red.png", 5, 3, (x, y) => Color.Red));
            Forms.Options(form, options =>
            {
                options.m_ctlResize.Checked = true;
                options.m_ctlResizeWidth.Text = "8";
                options.m_ctlResizeHeight.Text = "6";
            });

            byte[] bin = Build(form);
            Assert.Equal(new ushort[] { 8, 6, 1 }, Words(bin, 6, 6));
            // 12 header bytes plus 8 * 6 pixels at 2 bytes each makes 108.
            Assert.Equal(12 + 8 * 6 * 2, bin.Length);
            Assert.Equal(8u, form.m_dwResize_Width);
        }
    }
}
