/*
 * Loads the image named by the stored config, optionally rescales it, packs its pixels into a byte
 * array in RGB888 or RGB565 layout, optionally swaps byte pairs, and hands the bytes to the given
 * compressor. setPicConfig must be called first, since without a config getConvertedData returns
 * null. Width, height, the compressor's format code and the compressed length are left in
 * properties for the caller to read after the call.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using PrisaTor.Pic.Compress;

namespace PrisaTor.Pic.Convert
{
    class BmpConvert : IPicConvert
    {
        /// <summary>
        /// Set by setPicConfig and read on every getConvertedData call, so changing it between
        /// calls changes the next conversion.
        /// </summary>
        private IPicConfig config;

        private Int32 imageConvertedSize_;
        private Int32 imageWidth_;
        private Int32 imageHeight_;
        private UInt16 imageFormat_;

        public Boolean setPicConfig(IPicConfig config)
        {
            this.config = config;

            return true;
        }

        public Stream getConvertedData(ICompress icp)
        {
            // Copied before the config check, so imageFormat is updated even when the method
            // returns null.
            imageFormat = icp.imageFormat;

            if (config != null)
            {
                Bitmap bmp = new Bitmap(config.filename);
                // The image is redrawn at resizeWidth by resizeHeight with bicubic interpolation,
                // and the original is disposed. The reported width and height are therefore the
                // resized ones.
                if (config.isResizeAll)
                {
                    Bitmap resizeBmp = new Bitmap(config.resizeWidth, config.resizeHeight);
                    Graphics resizeGraphics;
                    resizeGraphics = Graphics.FromImage(resizeBmp);
                    resizeGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    resizeGraphics.DrawImage(bmp, new Rectangle(0, 0, config.resizeWidth, config.resizeHeight),
                       new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                    resizeGraphics.Dispose();
                    bmp.Dispose();
                    bmp = resizeBmp;
                }
                
                imageWidth = bmp.Width;
                imageHeight = bmp.Height;
                Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                BitmapData srcBmpData;
                byte[] data;
                Stream compressedData;

                // The comparison is exact and case-sensitive: "rgb888" or a null outputType takes
                // the 16-bit branch.
                if (config.outputType == "RGB888")
                {
                    srcBmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                    data = new byte[srcBmpData.Stride * bmp.Height];
                    System.Runtime.InteropServices.Marshal.Copy(srcBmpData.Scan0, data, 0, data.Length);

                    // Rows in the locked data are padded to Stride bytes. Width 5 gives 15 pixel
                    // bytes but a stride of 16, so each row's first 15 bytes are copied into a
                    // tightly packed array.
                    if ((bmp.Width * 3) != srcBmpData.Stride)
                    {
                        byte[] data_;
                        data_ = new byte[bmp.Width * 3 * bmp.Height];
                        for (int i = 0; i < bmp.Height; i++)
                        {
                            for (int j = 0; j < (bmp.Width * 3); j++)
                            {
                                data_[(i * bmp.Width * 3) + j] = data[(i * (srcBmpData.Stride)) + j];
                            }
                        }
                        data = null;
                        data = data_;
                    }
                }
                else
                {
                    // libgdiplus (Mono) cannot lock a bitmap as Format16bppRgb565, so the rows are
                    // read as 24-bit B, G, R and each pixel is packed here into 5-6-5 bits, low
                    // byte first as GDI+ stores them. The row padding is dropped on the way.
                    srcBmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                    byte[] rgb = new byte[srcBmpData.Stride * bmp.Height];
                    System.Runtime.InteropServices.Marshal.Copy(srcBmpData.Scan0, rgb, 0, rgb.Length);
                    data = new byte[bmp.Width * 2 * bmp.Height];
                    for (int i = 0; i < bmp.Height; i++)
                    {
                        for (int j = 0; j < bmp.Width; j++)
                        {
                            int src = (i * srcBmpData.Stride) + (j * 3);
                            // Blue keeps its top 5 bits in bits 0-4, green its top 6 in bits 5-10,
                            // and red its top 5 in bits 11-15. Pure red (B 0, G 0, R 0xFF) gives
                            // 0xF800, stored as 00 F8, and white gives 0xFFFF.
                            int color = (rgb[src] >> 3) | ((rgb[src + 1] & 0xFC) << 3) | ((rgb[src + 2] & 0xF8) << 8);
                            data[((i * bmp.Width) + j) * 2] = (byte)color;
                            data[((i * bmp.Width) + j) * 2 + 1] = (byte)(color >> 8);
                        }
                    }
                }

                bmp.UnlockBits(srcBmpData);
                bmp.Dispose();
                bmp = null;

                compressedData = null;

                // With isMSBFirst the packed bytes go to the compressor as they are. Otherwise
                // each adjacent pair is swapped, so 00 F8 becomes F8 00. In RGB888 data the pairs
                // ignore pixel boundaries, and an odd final byte stays in place.
                if (config.isMSBFirst)
                {
                    compressedData = icp.compress(data);
                }
                else
                {
                    byte temp;
                    for (int i = 0; i < data.Length / 2; i++)
                    {
                        temp = data[i * 2];
                        data[i * 2] = data[i * 2 + 1];
                        data[i * 2 + 1] = temp;
                    }

                    compressedData = icp.compress(data);
                }
                // Recorded from the compressor's output stream, so it is the compressed length,
                // not the raw pixel byte count.
                imageConvertedSize = (int)compressedData.Length;

                data = null;
                return compressedData;
               
            }

            return null;
        }

        public Int32 imageConvertedSize
        {
            get
            {
                return this.imageConvertedSize_;
            }

            set
            {
                this.imageConvertedSize_ = value;
            }
        }
        public Int32 imageWidth
        {
            get
            {
                return this.imageWidth_;
            }

            set
            {
                this.imageWidth_ = value;
            }
        }
        public Int32 imageHeight
        {
            get
            {
                return this.imageHeight_;
            }
            set
            {
                this.imageHeight_ = value;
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
