/*
 * Maps a compression name, matched without regard to case, to a new compressor: None, RLE or RLE2.
 * Any other name gives null, and a null name throws when Equals is called on it.
 */
using System;

namespace PrisaTor.Pic.Compress
{
    class CompressFactory
    {
        public ICompress createCompress(String type)
       {
           if (type.Equals("None", StringComparison.OrdinalIgnoreCase))
           {
               return new Compress_NONE();
           }
           else if (type.Equals("RLE", StringComparison.OrdinalIgnoreCase))
           {
               return new Compress_RLE();
           }
           else if (type.Equals("RLE2", StringComparison.OrdinalIgnoreCase))
           {
               return new Compress_RLE2();
           }
           else
           {
               return null;
           }
       }
    }
}
