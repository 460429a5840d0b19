/*
 * Compresses a sequence of 16-bit samples into a stream of run-length blocks. compress walks the
 * input, and at each position findSameData copies a window of at most 0x7fff samples.
 * findMaxSameData then splits the head of that window into a stretch of differing samples followed
 * by the first run of three or more equal samples. Each stretch is written as a literal block: a
 * two-byte little-endian count, then the samples. Each run is written as a two-byte count with bit
 * 15 set, then one sample. The finished MemoryStream is rewound and its byte length stored in
 * imageCompressedSize.
 */
using System;
using System.IO;
//仿照 LZO 算法 的 RLE 数据压缩
namespace PrisaTor.Pic.Compress
{
    partial class Compress_RLE : ICompress
    {
        /// <summary>
        /// Overwritten by every compress call with the byte length of the stream it returns.
        /// </summary>
        private int imageCompressedSize_;
        //压缩后信息大小  [ 输出流大小 ]
        public int imageCompressedSize
        {
            get { return imageCompressedSize_; }
            set { imageCompressedSize_ = value; }
        }

        /// <summary>
        /// Defaults to 3 and is only stored and handed back through the property here.
        /// </summary>
        private UInt16 imageFormat_ = 3;
        //数据压缩格式枚举 UInt16类型 数据格式
        public UInt16 imageFormat
        {
            get { return imageFormat_; }
            set { imageFormat_ = value; }
        }

        //RLE压缩 内部使用 -- 释义 找出以位置 sIndex 开始的最大相同数组
        private RLE_SameDiffBlock findMaxSameData(UInt16[] src, Int32 sIndex)
        {
            // With fewer than four samples left, no run is searched for and everything is returned
            // as differing data.
            if ((src.Length - sIndex) < 4)
            {
                return new RLE_SameDiffBlock(src, src.Length, 0);
            }

            UInt16[] d;
            for (Int32 i = sIndex; i < src.Length; i++)
            {
                // A triple cannot start in the last two positions, so if none was found the rest
                // of the input is all differing data.
                if ((i + 2) == src.Length)
                {
                    d = new UInt16[src.Length - sIndex];
                    Array.Copy(src, sIndex, d, 0, d.Length);
                    RLE_SameDiffBlock s = new RLE_SameDiffBlock(d, d.Length, 0);
                    d = null;
                    return s;
                }
                // A run needs at least three equal samples in a row; a pair is left inside the
                // differing stretch.
                if ((src[i] == src[i + 1]) && (src[i + 1] == src[i + 2]))
                {
                    // Record positions
                    Int32 diffStart = i;
                    i += 2;

                    // Find maximum consecutive samples run.
                    while ((i < (src.Length - 1)) && (src[i] == src[i + 1]))
                        i++;

                    // The block runs from sIndex through the last equal sample. For 5,7,9,9,9,9,4
                    // searched from 0, a triple starts at 2 and the while loop stops at index 5,
                    // so the block holds 2 differing and 4 equal samples.
                    d = new UInt16[i + 1 - sIndex];
                    Array.Copy(src, sIndex, d, 0, d.Length);

                    RLE_SameDiffBlock s = new RLE_SameDiffBlock(
                        d, diffStart - sIndex, i + 1 - diffStart);
                    d = null;
                    return s;
                }
            }

            return null;
        }

        //RLE压缩 内部使用 -- 释义 找出以位置 sIndex 开始的最大相同数组 的差异
        private RLE_SameDiffBlock findSameData(UInt16[] src, Int32 sIndex)
        {
            Int32 MAX_DATA_LEN = (0x7fff);
            UInt16[] d;

            // The window keeps every count at or below 0x7fff, which leaves bit 15 free for the
            // run flag. A run that reaches the window's end stops there and carries on in the next
            // block.
            if ((src.Length - sIndex) > MAX_DATA_LEN)
            {
                d = new UInt16[MAX_DATA_LEN];
                Array.Copy(src, sIndex, d, 0, d.Length);

                RLE_SameDiffBlock s = findMaxSameData(d, 0);
                d = null;

                return s;
            }
            else
            {
                d = new UInt16[src.Length - sIndex];
                Array.Copy(src, sIndex, d, 0, d.Length);

                RLE_SameDiffBlock s = findMaxSameData(d, 0);
                d = null;

                return s;
            }
        }

        //RLE RAW数据 整型压缩 -- 释义 计算出最大相同数组的差异
        public Stream compress(UInt16[] src)
        {
            MemoryStream ms = new MemoryStream();
            // Fewer than three samples are written raw, low byte first, with no count header.
            if (src.Length < 3) //像素个数 不到3个直接输出
            {
                byte[] srcBuf = new byte[src.Length * 2];
                for (int j = 0; j < src.Length; j++)
                {
                    srcBuf[j * 2] = (byte)src[j];
                    srcBuf[j * 2 + 1] = (byte)(src[j] >> 8);
                }
                ms.Write(srcBuf, 0, srcBuf.Length);
                imageCompressedSize = (int)ms.Length;
                srcBuf = null;
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
            for (Int32 i = 0; i < src.Length; i++)
            {
                RLE_SameDiffBlock s = findSameData(src, i);
                // Moves i past the whole block, with the minus one offsetting the loop's i++. The
                // byte lengths of the two block streams are halved to get sample counts, so 2
                // differing plus 4 equal samples moves i from 0 to 6.
                i += (Int32)((s.diffBlock.Length + s.sameBlock.Length) / 2) - 1;

                if (s.diffBlock.Length > 0)
                {
                    // Literal block: the count goes low byte first with bit 15 clear, followed by
                    // every byte of diffBlock as it is.
                    UInt16 length = (UInt16)(s.diffBlock.Length / 2);
                    byte[] buf = new byte[s.diffBlock.Length + 2];
                    buf[0] = (byte)length;
                    buf[1] = (byte)(length >> 8);
                    s.diffBlock.Read(buf, 2, (int)s.diffBlock.Length);
                    ms.Write(buf, 0, buf.Length);
                    buf = null;
                }
                if (s.sameBlock.Length > 0)
                {
                    // Run block: a run of 4 gives the header bytes 0x04 0x80, followed by the
                    // first two bytes of sameBlock as the repeated sample.
                    UInt16 length = (UInt16)(s.sameBlock.Length / 2);
                    byte[] buf = new byte[4];
                    length = (UInt16)(length | 0x8000 /*最大32767 2字节; 相同的重复的放入一起 或运算符 -- 释义 数组下标值或2字节 */);
                    buf[0] = (byte)length;
                    buf[1] = (byte)(length >> 8);
                    s.sameBlock.Read(buf, 2, 2);
                    ms.Write(buf, 0, buf.Length);
                    buf = null;
                }
            }
            imageCompressedSize = (int)ms.Length;
            // Rewinds the stream so the caller reads from the first block.
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        //RLE 字节流压缩 -- 释义 转换为 按 UInt16[]  整型调用 RLE数据压缩处理
        public Stream compress(byte[] src)
        {
            // Bytes are paired low byte first, so 0x34 0x12 becomes 0x1234. An odd trailing byte
            // is dropped by the integer division.
            UInt16[] buf = new UInt16[src.Length / 2];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = (UInt16)(src[i * 2] | src[i * 2 + 1] << 8);
            }
            Stream s = compress(buf);
            buf = null;
            return s;
        }
    }
}
