/*
 * Turns 16-bit or byte pixel data into a compressed stream, exposing size and format.
 */
namespace PrisaTor.Pic.Compress
{
    using System.IO;

    internal interface ICompress
    {
        int imageCompressedSize { get; set; }

        ushort imageFormat { get; set; }

        Stream compress(ushort[] src);

        Stream compress(byte[] src);
    }
}
