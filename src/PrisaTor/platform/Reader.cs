/*
 * Loads a packaged data file into memory as numbered byte blocks. A 32-byte header gives, at
 * offset 28, where the payload starts. The payload is decrypted and then decompressed through
 * LCDPlatformDataManager before being split into length-prefixed blocks. getInstance keeps one
 * shared Reader, and getBinData looks blocks up by their index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alrorix;

namespace PrisaTor.platform
{
    class Reader
    {
        String filePath;
        Dictionary<int, byte[]> datas;
        public static Reader platformReader;

        private Reader(String filePath)
        {
            datas = new Dictionary<int, byte[]>();
            this.filePath = filePath;
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] header = new byte[32];
            fs.Read(header, 0, 32);
            // Read with BitConverter, so in the machine's byte order.
            UInt32 metaSize = BitConverter.ToUInt32(header, 28);
            // A zero offset loads nothing, so getBinData then returns null for every index.
            if (metaSize != 0)
            {
                // The payload runs from that offset to the end of the file.
                byte[] meta = new byte[fs.Length - metaSize];
                fs.Seek(metaSize, System.IO.SeekOrigin.Begin);
                fs.Read(meta, 0, meta.Length);
                fs.Close();
                fs = null;
                Stream ms = new MemoryStream();
                ms.Write(meta, 0, meta.Length);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                //解密
                IDataManager mgr = new LCDPlatformDataManager();
                byte[] password = { 0x00 };
                ms = mgr.decrypt(ms, password);
                //解壓縮
                ms = mgr.decompress(ms);

                // Payload layout is a 4-byte block count, then for each block a 4-byte length
                // followed by that many bytes.
                byte[] temp = new byte[4];
                ms.Read(temp, 0, temp.Length);
                UInt32 blockCount = BitConverter.ToUInt32(temp, 0);
                UInt32 bufferSize = 0;

                for (long i = 0; i < blockCount; i++)
                {
                    ms.Read(temp, 0, temp.Length);
                    bufferSize = BitConverter.ToUInt32(temp, 0);
                    // Lengths of 0 or of 0x8000000 and above are not stored, yet their index is
                    // still used up, so that key stays absent.
                    if (this.datas != null && (bufferSize > 0 && bufferSize < 0x8000000))
                    {
                        byte[] buffer = new byte[bufferSize];
                        ms.Read(buffer, 0, (int)bufferSize);
                        datas.Add((int)i, buffer);
                    }

                }
            }
            if (fs != null)
                fs.Close();
        }

        /// <summary>
        /// Only the first call opens a file; later calls return the cached instance and ignore
        /// their filePath.
        /// </summary>
        public static Reader getInstance(String filePath)
        {
            if (platformReader == null)
            {
                platformReader = new Reader(filePath);
            }
            return platformReader;
        }

        public byte[] getBinData(int index)
        {
            if (datas != null)
            {
                byte[] buffer=null;
                if (datas.TryGetValue(index, out buffer)){
                    return buffer;
                }
                return null;
            }
            
            return null;
        }
    }
}
