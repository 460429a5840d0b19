/*
 * Yields decompressed data as a stream, from 16-bit words or from a named file.
 */
namespace PrisaTor.Pic.Compress
{
    using System.IO;

    internal interface IDecompress
    {
        Stream decompress(ushort[] compressData);

        Stream decompress(string filename);
    }
}
