/*
 * Checks Compress_RLE and Compress_RLE2 byte for byte and round-trips RLE through Decompress_RLE.
 * RLE blocks start with a little-endian 16-bit header whose top bit marks a run of one repeated
 * pixel and whose low 15 bits give the count; without the bit, that many raw pixels follow. RLE2
 * uses a one-byte header of the same shape, where 127 in the count bits announces a 16-bit count
 * of the excess over 127.
 */
using System;
using System.IO;
using System.Linq;
using PrisaTor.Pic.Compress;
using Xunit;

namespace PrisaTor.Tests
{
    /// <summary>
    /// The RLE and RLE2 rules their comments state.
    /// </summary>
    public class CompressTests
    {
        static byte[] Bytes(Stream s)
        {
            return ((MemoryStream)s).ToArray();
        }

        static ushort[] Back(byte[] rle)
        {
            byte[] raw = Bytes(new Decompress_RLE().decompress(Enumerable.Range(0, rle.Length / 2).Select(i => BitConverter.ToUInt16(rle, i * 2)).ToArray()));
            return Enumerable.Range(0, raw.Length / 2).Select(i => BitConverter.ToUInt16(raw, i * 2)).ToArray();
        }

        [Fact]
        public void UnderThreePixelsAreWrittenRawWithoutHeader()
        {
            ushort[] two = { 0x1234, 0x5678 };
            Assert.Equal(new byte[] { 0x34, 0x12, 0x78, 0x56 }, Bytes(new Compress_RLE().compress(two)));
            Assert.Equal(new byte[] { 0x34, 0x12, 0x78, 0x56 }, Bytes(new Compress_RLE2().compress(two)));
        }

        [Fact]
        public void ThreeEqualPixelsStartARun()
        {
            // Traced: header 1 then 5; 0x8004 then 7 for the four 7s; header 4 then 9, 4, 4, 6,
            // since the pair of 4s is too short for a run.
            ushort[] pixels = { 5, 7, 7, 7, 7, 9, 4, 4, 6 };
            byte[] rle = Bytes(new Compress_RLE().compress(pixels));
            Assert.Equal(new byte[] { 1, 0, 5, 0, 4, 0x80, 7, 0, 4, 0, 9, 0, 4, 0, 4, 0, 6, 0 }, rle);
            Assert.Equal(pixels, Back(rle));
            Assert.Equal(new byte[] { 1, 5, 0, 0x84, 7, 0, 4, 9, 0, 4, 0, 4, 0, 6, 0 }, Bytes(new Compress_RLE2().compress(pixels)));
        }

        [Fact]
        public void RleCountsStopAt0x7fff()
        {
            ushort[] same = Enumerable.Repeat((ushort)0xABCD, 0x9000).ToArray();
            byte[] rle = Bytes(new Compress_RLE().compress(same));
            // 0x9000 copies split into 0x7FFF (header FF FF) and 0x1001 more (0x8000 | 0x1001 =
            // 0x9001, bytes 01 90).
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xCD, 0xAB, 0x01, 0x90, 0xCD, 0xAB }, rle);
            Assert.Equal(same, Back(rle));

            ushort[] mixed = Enumerable.Range(0, 0x8010).Select(i => (ushort)(i % 2)).ToArray();
            rle = Bytes(new Compress_RLE().compress(mixed));
            Assert.Equal(new byte[] { 0xFF, 0x7F }, rle.Take(2).ToArray());
            Assert.Equal(mixed, Back(rle));
        }

        [Fact]
        public void ARunOf300TakesTheLongForm()
        {
            ushort[] run = Enumerable.Repeat((ushort)0x1234, 300).ToArray();
            // 300 is 0x12C, so the RLE header is 0x812C; RLE2 writes 0xFF, then 300 - 127 = 173 =
            // 0x00AD.
            Assert.Equal(new byte[] { 0x2C, 0x81, 0x34, 0x12 }, Bytes(new Compress_RLE().compress(run)));
            Assert.Equal(new byte[] { 0xFF, 0xAD, 0x00, 0x34, 0x12 }, Bytes(new Compress_RLE2().compress(run)));

            // RLE2: 200 raw pixels start with the long-form marker 127, then 200 - 127.
            ushort[] raw = Enumerable.Range(0, 200).Select(i => (ushort)(i % 2)).ToArray();
            Assert.Equal(new byte[] { 0x7F, 0x49, 0x00, 0x00, 0x00, 0x01, 0x00 }, Bytes(new Compress_RLE2().compress(raw)).Take(7).ToArray());
        }

        [Fact]
        public void DecompressingABinKeepsItsTable()
        {
            // One entry: end offset 15, 4 by 1 pixels, format word 3; the data after it is a run
            // of four pixels of 7.
            byte[] table = { 1, 0, 15, 0, 0, 0, 4, 0, 1, 0, 3, 0 };
            string bin = Path.Combine(Path.GetTempPath(), "prisator-rle.bin");
            File.WriteAllBytes(bin, table.Concat(new byte[] { 4, 0x80, 7, 0 }).ToArray());

            byte[] back = Bytes(new Decompress_RLE().decompress(bin));

            Assert.Equal(table.Concat(new byte[] { 7, 0, 7, 0, 7, 0, 7, 0 }), back);
        }
    }
}
