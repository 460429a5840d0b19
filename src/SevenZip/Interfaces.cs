/*
 * Coder contracts: progress reporting with input and output sizes, setting encoder properties by
 * ID, setting decoder properties from bytes, and writing encoder properties to a stream.
 */
namespace SevenZip
{
    using System.IO;

    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }

    public interface ISetCoderProperties
    {
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    }

    public interface ISetDecoderProperties
    {
        void SetDecoderProperties(byte[] properties);
    }

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(Stream outStream);
    }
}
