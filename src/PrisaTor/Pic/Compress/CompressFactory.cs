using System;
using System.Runtime.CompilerServices;

namespace PrisaTor.Pic.Compress
{
    class CompressFactory
    {
       [MethodImpl(MethodImplOptions.NoInlining)]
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
