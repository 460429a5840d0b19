/*
 * Compresses 16-bit samples into run-length blocks in the same way as the first scheme, splitting
 * the input into differing stretches and runs of three or more equal samples. The difference is
 * that counts below 127 cost a single header byte. Bit 7 of that byte marks a run, and a low seven
 * bits of 127 announce a two-byte little-endian remainder holding the count minus 127.
 * findSameData limits each window to 0xffff + 127 samples so that remainder always fits in 16
 * bits. As before, the result is a rewound MemoryStream whose length is recorded in
 * imageCompressedSize.
 */
using System;
using System.IO;

//仿照 LZO 算法 的 RLE2 数据压缩 -- RLE优化后的算法2 性能好数据包小
namespace PrisaTor.Pic.Compress
{
    partial class Compress_RLE2 : ICompress
    {
        /// <summary>
        /// Replaced on each compress call by the byte length of the returned stream.
        /// </summary>
        private int imageCompressedSize_;
        //压缩后信息大小  [ 输出流大小 ]
        public int imageCompressedSize
        {
            get { return imageCompressedSize_; }
            set { imageCompressedSize_ = value; }
        }

        /// <summary>
        /// Starts at 4; this class only stores and returns it.
        /// </summary>
        private UInt16 imageFormat_ = 4;
        //数据压缩格式枚举 UInt16类型 数据格式
        public UInt16 imageFormat
        {
            get { return imageFormat_; }
            set { imageFormat_ = value; }
        }

        //RLE 压缩2 内部使用 -- 释义 找出以位置 sIndex 开始的最大相同数组
        private RLE_SameDiffBlock findMaxSameData(UInt16[] src, Int32 sIndex)
        {
            // Under four remaining samples the whole array is returned as one differing block with
            // an empty run.
            if ((src.Length - sIndex) < 4)
            {
                return new RLE_SameDiffBlock(src, src.Length, 0);
            }

            UInt16[] d;
            for (Int32 i = sIndex; i < src.Length; i++)
            {
                // Once i reaches the second-to-last sample no triple is possible, so the remainder
                // from sIndex becomes a differing block.
                if ((i + 2) == src.Length)
                {
                    d = new UInt16[src.Length - sIndex];
                    Array.Copy(src, sIndex, d, 0, d.Length);
                    RLE_SameDiffBlock s = new RLE_SameDiffBlock(d, d.Length, 0);
                    d = null;
                    return s;
                }
                // Three equal samples in a row start a run; shorter repeats stay in the differing
                // part.
                if ((src[i] == src[i + 1]) && (src[i + 1] == src[i + 2]))
                {
                    // Record positions
                    Int32 diffStart = i;
                    i += 2;

                    // Find maximum consecutive samples run.
                    while ((i < (src.Length - 1)) && (src[i] == src[i + 1]))
                        i++;

                    // diffStart - sIndex samples precede the run and i + 1 - diffStart belong to
                    // it. For 1,2,2,2,3 the run covers indexes 1 to 3, giving one differing and
                    // three equal samples.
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

        //RLE 2 压缩 RAW数据 内部使用 -- 释义 计算出最大相同数组的差异
        private RLE_SameDiffBlock findSameData(UInt16[] src, Int32 sIndex)
        {
            // The cap equals 127 plus the largest 16-bit remainder, so no count exceeds what the
            // long form can record. A longer run is split at the window edge and resumed by the
            // next call.
            Int32 MAX_DATA_LEN = 0xffff + 127; //0x7fff 32767 RLE ； RLE2 0xffff + 127 65662
            UInt16[] d;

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

        //RLE 2 RAW数据 整型压缩
        public Stream compress(UInt16[] src)
        {
            MemoryStream ms = new MemoryStream();
            // Inputs under three samples are copied out raw, low byte first, with no header.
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
                // Skips the samples just consumed, counting two bytes per sample in each block
                // stream; the trailing minus one cancels the loop increment.
                i += (Int32)((s.diffBlock.Length + s.sameBlock.Length) / 2) - 1;

                if (s.diffBlock.Length > 0)
                {
                    Int32 length = (int)(s.diffBlock.Length / 2);

                    // Short literal form: a single count byte with bit 7 clear, followed by the
                    // raw sample bytes.
                    if (length < 127)
                    {
                        byte[] buf = new byte[length * 2 + 1];
                        buf[0] = (byte)length;
                        s.diffBlock.Read(buf, 1, (int)s.diffBlock.Length);
                        ms.Write(buf, 0, buf.Length);
                    }
                    else
                    {
                        // A count of exactly 127 also takes this form, with a remainder of 0. A
                        // literal of 200 samples is written as 127, 0x49, 0x00 and then 400 bytes
                        // of samples.
                        byte[] buf = new byte[length * 2 + 3];
                        buf[0] = 127;
                        // In the long form the first byte is 127 and the count minus 127 follows
                        // in two bytes, low byte first, and the raw pixels come after it.
                        length -= 127;
                        buf[1] = (byte)length;
                        buf[2] = (byte)(length >> 8);
                        s.diffBlock.Read(buf, 3, (int)s.diffBlock.Length);
                        ms.Write(buf, 0, buf.Length);
                    }
                }
                if (s.sameBlock.Length > 0)
                {
                    Int32 length = (int)(s.sameBlock.Length / 2);
                    // Short run form: a run of 5 gives the byte 0x85, followed by two bytes from
                    // sameBlock as the repeated sample.
                    if (length < 127)
                    {
                        byte[] buf = new byte[3];
                        buf[0] = (byte)(length | 0x80);
                        s.sameBlock.Read(buf, 1, 2);
                        ms.Write(buf, 0, buf.Length);
                    }
                    else
                    {
                        // Five bytes hold the long run: the marker, the two-byte remainder and the
                        // sample.
                        byte[] buf = new byte[5];
                        buf[0] = 127 | 0x80;
                        // For runs of 127 or more, the first byte is 0xFF and the count minus 127
                        // follows, low byte first. A run of 300 stores 173 as bytes 0xAD 0x00.
                        length -= 127;
                        buf[1] = (byte)length;
                        buf[2] = (byte)(length >> 8);
                        s.sameBlock.Read(buf, 3, 2);
                        ms.Write(buf, 0, buf.Length);
                    }
                }
            }
            imageCompressedSize = (int)ms.Length;
            // Rewinds the stream so reading begins at the first block.
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        //RLE 2 字节流压缩 -- 释义 转换为 按 UInt16[]  整型调用 RLE 数据压缩处理
        public Stream compress(byte[] src)
        {
            // Byte pairs combine little-endian, so 0xCD 0xAB gives 0xABCD; a final unpaired byte
            // is ignored.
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
