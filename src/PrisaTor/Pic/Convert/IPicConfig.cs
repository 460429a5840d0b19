/*
 * Holds settings for converting an image: source file name, format, compression and output type as
 * strings, flags for adding a header and most-significant-bit-first order, and resize width and
 * height.
 */
namespace PrisaTor.Pic.Convert
{
    using System;

    internal interface IPicConfig
    {
        string filename { get; set; }

        string format { get; set; }

        string compress { get; set; }

        string outputType { get; set; }

        bool isHeaderAdd { get; set; }

        bool isMSBFirst { get; set; }

        bool isResizeAll { get; set; }

        int resizeWidth { get; set; }

        int resizeHeight { get; set; }
    }
}
