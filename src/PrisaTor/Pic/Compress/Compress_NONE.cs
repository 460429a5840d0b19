/*
 * Passes pixel data through uncompressed into a new MemoryStream, stores its byte count in
 * imageCompressedSize and reports format code 0x01. Both overloads rewind the stream to position 0
 * before returning, so the caller can read it from the start without seeking.
 */
using System;
using System.IO;

namespace PrisaTor.Pic.Compress
{
    class Compress_NONE : ICompress
    {
        private Int32 imageCompressedSize_;
        private UInt16 imageFormat_;

        public Compress_NONE()
        {
            imageFormat = 0x01;
        }

        public Stream compress(UInt16[] src)
        {
            MemoryStream ms = new MemoryStream();

            // Each 16-bit value becomes two bytes, low byte first: 0x1234 gives 34 12, so n values
            // give 2n bytes.
            byte[] temp = new byte[src.Length * 2];
            for (int i = 0; i < src.Length; i++)
            {
                temp[i * 2] = (byte)(src[i]);
                temp[i * 2 + 1] = (byte)(src[i] >> 8);
            }

            ms.Write(temp, 0, temp.Length);
            imageCompressedSize = (int)ms.Length;
            ms.Seek(0, SeekOrigin.Begin);
            temp = null;
            return ms;
        }

        public Stream compress(byte[] src)
        {
            MemoryStream ms = new MemoryStream();

            ms.Write(src, 0, src.Length);
            // The size is overwritten by every call, so it describes only the most recent
            // compression.
            imageCompressedSize = (int)ms.Length;
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public Int32 imageCompressedSize
        {
            get
            {
                return this.imageCompressedSize_;
            }
            set
            {
                this.imageCompressedSize_ = value;
            }
        }

        public UInt16 imageFormat
        {
            get
            {
                return this.imageFormat_;
            }
            set
            {
                this.imageFormat_ = value;
            }
        }

    }
}
