/*
 * Holds the settings for one picture conversion as plain get and set properties with no checks, so
 * null strings or zero sizes are stored as given. BmpConvert reads filename as the image path,
 * isResizeAll with resizeWidth and resizeHeight to decide on rescaling, outputType to choose the
 * pixel layout, and isMSBFirst to decide whether byte pairs are swapped.
 */
using System;

namespace PrisaTor.Pic.Convert
{
    class UIPicConfig : IPicConfig
    {
        private string filename_;
        private string format_;
        private string compress_;
        private Boolean isHeaderAdd_;
        /// <summary>
        /// True leaves the converted bytes in order; false makes BmpConvert swap each pair of bytes
        /// before compression.
        /// </summary>
        private Boolean isMSBFirst_;

        private Boolean isResizeAll_;
        /// <summary>
        /// Used only when isResizeAll is true. They become the new Bitmap's size, so a zero or
        /// negative value makes the Bitmap constructor throw.
        /// </summary>
        private Int32 resizeWidth_;
        private Int32 resizeHeight_;
        /// <summary>
        /// Only the exact, case-sensitive string "RGB888" selects 24-bit output in BmpConvert; any
        /// other value, null included, selects 16-bit 565.
        /// </summary>
        private String outputType_;

        public string filename
        {
            get
            {
                return this.filename_;
            }
            set
            {
                this.filename_ = value;
            }
        }

        public string format
        {
            get
            {
                return this.format_;
            }
            set
            {
                this.format_ = value;
            }
        }

        public string compress
        {
            get
            {
                return this.compress_;
            }
            set
            {
                this.compress_ = value;
            }
        }
        
        public Boolean isHeaderAdd
        {
            get
            {
                return this.isHeaderAdd_;
            }
            set
            {
                this.isHeaderAdd_ = value;
            }
        }

        public Boolean isMSBFirst
        {
            get
            {
                return this.isMSBFirst_;
            }
            set
            {
                this.isMSBFirst_ = value;
            }
        }

        public Boolean isResizeAll
        {
            get
            {
                return this.isResizeAll_;
            }
            set
            {
                this.isResizeAll_ = value;
            }
        }

        public Int32 resizeWidth
        {
            get
            {
                return this.resizeWidth_;
            }
            set
            {
                this.resizeWidth_ = value;
            }
        }
        public Int32 resizeHeight
        {
            get
            {
                return this.resizeHeight_;
            }
            set
            {
                this.resizeHeight_ = value;
            }
        }

        public String outputType
        {
            get
            {
                return this.outputType_;
            }
            set
            {
                this.outputType_ = value;
            }
        }
    }
}
