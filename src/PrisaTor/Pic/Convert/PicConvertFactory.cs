/*
 * Returns a new BmpConvert for BMP888, BMP565 or BMPMCU, matched without regard to case, and null
 * for any other name. The name selects no pixel layout; that comes later from the config's
 * outputType.
 */
using System;
using PrisaTor.Pic.Compress;

namespace PrisaTor.Pic.Convert
{
    class PicConvertFactory
    {
        public IPicConvert createPicConvert(String type)
        {
            if (type.Equals("BMP888", StringComparison.OrdinalIgnoreCase))
            {
                return new BmpConvert();
             
            }
           else if (type.Equals("BMP565", StringComparison.OrdinalIgnoreCase))
            {
                return new BmpConvert();

            }
            else if (type.Equals("BMPMCU", StringComparison.OrdinalIgnoreCase))
            {
                return new BmpConvert();
            }

            return null;
        }
    }
}
