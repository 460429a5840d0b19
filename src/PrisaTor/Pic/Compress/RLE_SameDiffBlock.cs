/*
 * Splits 16-bit pixels into two byte streams, each value written low byte first. The pixels before
 * sameIndex go to diffBlock, and the sameLenght pixels starting at sameIndex go to sameBlock. For
 * example, 5 values with sameIndex 2 and sameLenght 3 give 4 bytes in diffBlock and 6 in
 * sameBlock. Both streams always exist and are rewound to position 0; with a null src they stay
 * empty.
 */
using System;
using System.IO;

namespace PrisaTor.Pic.Compress
{
    class RLE_SameDiffBlock
    {
        private Stream sameBlock_;
        private Stream diffBlock_;

        public RLE_SameDiffBlock(UInt16[] src, int sameIndex, int sameLenght)
        {
            sameBlock = new MemoryStream();
            diffBlock = new MemoryStream();
            
            //If Source data exist
            if (src != null)
            {
                byte[] temp = new byte[src.Length * 2];
                //Write data to buffer
                for (int i = 0; i < src.Length; i++)
                {
                    temp[i * 2] = (byte)(src[i]);
                    temp[i * 2 + 1] = (byte)(src[i] >> 8);
                }

                //If have different pixel
                if (sameIndex != 0)
                {
                    diffBlock.Write(temp, 0, sameIndex * 2);
                }

                //If have same pixel
                if (sameLenght != 0)
                {
                    // sameIndex plus sameLenght must not exceed src.Length, or MemoryStream.Write
                    // throws because the range runs past the buffer.
                    sameBlock.Write(temp, sameIndex * 2, sameLenght * 2);
                }
                temp = null;
            }
            
            sameBlock.Seek(0, SeekOrigin.Begin);
            diffBlock.Seek(0, SeekOrigin.Begin);
          
        }

        public Stream sameBlock
        {
            get
            {
                return this.sameBlock_;
            }
            set
            {
                this.sameBlock_ = value;
            }
        }

        public Stream diffBlock
        {
            get
            {
                return this.diffBlock_;
            }
            set
            {
                this.diffBlock_ = value;
            }
        }
    }
}
