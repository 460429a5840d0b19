/*
 * Declares stream transforms: compression with a progress callback, decompression, and a keyed
 * pair, crypto and decrypt.
 */
namespace Alrorix
{
    using System.IO;
    using SevenZip;

    internal interface IDataManager
    {
        Stream compress(Stream input, ICodeProgress icp);

        Stream decompress(Stream input);

        Stream crypto(Stream input, byte[] key);

        Stream decrypt(Stream input, byte[] key);
    }
}
