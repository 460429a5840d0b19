namespace Alrorix
{
    using System.IO;
    using System.IO.Compression;
    using SevenZip;

    /// <summary>
    /// Packs and unpacks the downloader's package. Compression is the framework's Deflate, so a
    /// generated exe needs no other DLL. Every result is a new stream at position 0.
    /// </summary>
    internal class LCDPlatformDataManager : IDataManager
    {
        public Stream compress(Stream input, ICodeProgress icp)
        {
            MemoryStream output = new MemoryStream();
            byte[] buffer = new byte[0x10000];
            long inSize = 0;
            int count;
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    deflate.Write(buffer, 0, count);
                    inSize += count;
                    if (icp != null)
                    {
                        icp.SetProgress(inSize, output.Length);
                    }
                }
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        public Stream decompress(Stream input)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(input, CompressionMode.Decompress, true))
            {
                deflate.CopyTo(output);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        public Stream crypto(Stream input, byte[] key)
        {
            return xorWithKey(input, key);
        }

        public Stream decrypt(Stream input, byte[] key)
        {
            return xorWithKey(input, key);
        }

        /// <summary>
        /// Each byte is xored with the key byte at its position modulo the key length, so the
        /// same pass undoes itself.
        /// </summary>
        private Stream xorWithKey(Stream input, byte[] key)
        {
            MemoryStream output = new MemoryStream();
            input.CopyTo(output);
            byte[] data = output.GetBuffer();
            for (long i = 0; i < output.Length; i++)
            {
                data[i] ^= key[i % key.Length];
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }
    }
}
