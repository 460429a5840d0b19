/*
 * Expands run-length encoded 16-bit words into raw bytes, low byte first, and rebuilds a file
 * whose encoded data follows a table of line entries. The word overload does the decoding. The
 * file overload reads the table, regroups the remaining bytes into words and decodes them through
 * the word overload. It then writes the table and the expanded data into one MemoryStream, rewound
 * to position 0.
 */
using System;
using System.IO;

namespace PrisaTor.Pic.Compress
{
    class Decompress_RLE : IDecompress
    {
        public Stream decompress(UInt16[] compressData)
        {
            MemoryStream ms = new MemoryStream();
            int i = 0;
            while (i < compressData.Length)
            {
                // Each block starts with a header word whose low 15 bits give the pixel count and
                // whose top bit picks the block kind. With the bit set, one word follows and is
                // repeated: 0x8003, 0x1234 gives 34 12 three times, and i advances by 2. Otherwise
                // count literal words follow: 0x0002, a, b gives 4 bytes, and i advances by 3.
                UInt16 pixelLen = (UInt16)(compressData[i] & 0x7FFF);
                byte[] temp = new byte[pixelLen * 2];

                if ((compressData[i] & 0x8000) == 0x8000)
                {
                    for (int j = 0; j < pixelLen; j++)
                    {
                        temp[j * 2] = (byte)(compressData[i + 1]);
                        temp[j * 2 + 1] = (byte)(compressData[i + 1] >> 8);
                    }
                    i = i + 2;
                }
                else
                {
                    for (int j = 0; j < pixelLen; j++)
                    {
                        temp[j * 2] = (byte)(compressData[i + 1 + j]);
                        temp[j * 2 + 1] = (byte)(compressData[i + 1 + j] >> 8);
                    }
                    i = i + 1 + pixelLen;
                }

                ms.Write(temp, 0, temp.Length);
            }

            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
        
        public Stream decompress(String filename)
        {
            System.IO.FileStream fs = System.IO.File.Open(filename, FileMode.Open);
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, data.Length);
            fs.Close();
            
            MemoryStream ms = new MemoryStream();

            UInt16 lineCount = BitConverter.ToUInt16(data, 0);
            UInt32[] indexArray = new UInt32[lineCount];
            
            // The table is a 2-byte line count read with BitConverter, followed by 10 bytes per
            // line. The first 4 bytes of each entry are read as a UInt32.
            byte[] header = new byte[2 + lineCount * 10];
            Array.Copy(data, header, header.Length);

            for (int i = 0; i < lineCount; i++)
            {
                indexArray[i] = BitConverter.ToUInt32(data, 2 + i * 10);
            }

            ms.Write(data, 0, header.Length);

            // Bytes after the table are paired into little-endian words, and an odd trailing byte
            // is dropped by the division. With lineCount 2 the words start at byte 22.
            UInt16[] temp = new UInt16[(data.Length - 2 - lineCount * 10) / 2];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = (UInt16)(data[2 + lineCount * 10 + (i * 2)] | data[2 + lineCount * 10 + (i * 2) + 1] << 8);
            }
            
            Stream decompressData = this.decompress(temp);

            byte[] dictionaryData = new byte[decompressData.Length];
            decompressData.Read(dictionaryData, 0, (int)decompressData.Length);

            ms.Write(dictionaryData, 0, dictionaryData.Length);
            ms.Seek(0, SeekOrigin.Begin);
            // Writes the table at the start again, count and entries as read.
            ms.Write(header, 0, header.Length);
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }
        
    }
}
