/*
 * Checks the package format and its helpers. Writer appends blocks behind an executable and Reader
 * recovers them by index. LCDPlatformDataManager must undo its own compression and encryption, and
 * Crc16Ccitt is compared with known checksums for each initial value.
 */
using System;
using System.IO;
using System.Linq;
using Alrorix;
using PrisaTor.platform;
using SevenZip;
using Xunit;

namespace PrisaTor.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Keeps the last input size that the compressor reports.
        /// </summary>
        class SizeLog : ICodeProgress
        {
            public long inSize;

            public void SetProgress(long inSize, long outSize)
            {
                this.inSize = inSize;
            }
        }

        [Fact]
        public void WriterPacksBlocksBehindTheExeAndReaderReadsThemBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "prisator-writer");
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "tool.exe");
            // The file is 300 bytes, 1 to 28 first and zeros after, so the length stored at offset
            // 28 lands on a zero byte.
            File.WriteAllBytes(exe, Enumerable.Range(0, 300).Select(i => (byte)(i < 28 ? i + 1 : 0)).ToArray());
            string image = Path.Combine(dir, "image.bin");
            byte[] imageBytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(image, imageBytes);
            byte[] version = Pictures.VersionRecord("1.2.3");

            Writer writer = new Writer();
            writer.addExeFile(exe);
            writer.addAdditionalFile(image);
            // A null path still takes a slot: block 1 reads back as null and the version stays at
            // index 2.
            writer.addAdditionalFile((string)null);
            writer.addAdditionalFile(version);
            string output = Path.Combine(dir, "LCD_DLGUI.exe");
            Assert.True(writer.output(output, new ProgressLog()));
            // Writing into a folder that does not exist returns false.
            Assert.False(writer.output(Path.Combine(dir, "missing", "LCD_DLGUI.exe"), null));

            byte[] written = File.ReadAllBytes(output);
            Assert.Equal(300u, BitConverter.ToUInt32(written, 28));
            Reader.platformReader = null;
            Reader reader = Reader.getInstance(output);
            Reader.platformReader = null;
            Assert.Equal(imageBytes, reader.getBinData(0));
            Assert.Null(reader.getBinData(1));
            Assert.Equal(version, reader.getBinData(2));
        }

        [Fact]
        public void DataManagerUndoesItsCompressionAndEncryption()
        {
            // Zero runs of 100 in every 251 bytes make the data compressible, so the packed stream
            // must be shorter.
            byte[] data = Enumerable.Range(0, 200000).Select(i => (byte)(i % 251 < 100 ? 0 : i)).ToArray();
            IDataManager mgr = new LCDPlatformDataManager();
            SizeLog log = new SizeLog();

            Stream packed = mgr.compress(new MemoryStream(data), log);
            // The last reported input size equals the whole input.
            Assert.Equal(data.Length, log.inSize);
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, ((MemoryStream)mgr.decompress(packed)).ToArray());

            // Encryption must change the bytes, and decrypting with the same key must restore
            // them.
            byte[] key = { 0x5A, 0xC3, 0x01 };
            Stream hidden = mgr.crypto(new MemoryStream(data), key);
            Assert.NotEqual(data, ((MemoryStream)hidden).ToArray());
            Assert.Equal(data, ((MemoryStream)mgr.decrypt(hidden, key)).ToArray());
        }

        [Fact]
        public void Crc16CcittStartsFromEachInitialValue()
        {
            // The nine ASCII digits are the usual CRC check input, and each initial value gives
            // its own expected result.
            byte[] digits = System.Text.Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x31C3, new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(digits));
            Assert.Equal(0x29B1, new Crc16Ccitt(InitialCrcValue.NonZero1).ComputeChecksum(digits));
            Assert.Equal(0xE5CC, new Crc16Ccitt(InitialCrcValue.NonZero2).ComputeChecksum(digits));
        }
    }
}
