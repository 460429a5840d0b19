/*
 * Converts an image: setPicConfig takes the settings, and getConvertedData returns the output
 * stream produced with a given compressor, alongside properties for converted size, width, height
 * and format.
 */
namespace PrisaTor.Pic.Convert
{
    using PrisaTor.Pic.Compress;
    using System;
    using System.IO;

    internal interface IPicConvert
    {
        int imageConvertedSize { get; set; }

        int imageWidth { get; set; }

        int imageHeight { get; set; }

        ushort imageFormat { get; set; }

        bool setPicConfig(IPicConfig config);

        Stream getConvertedData(ICompress icp);
    }
}
