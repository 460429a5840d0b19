using System;
using System.Runtime.CompilerServices;

namespace PrisaTor.Pic.Convert
{
    /// <summary>
    /// Plain settings holder with no validation. BmpConvert reads these values as they are set.
    /// </summary>
    class UIPicConfig : IPicConfig
    {
        private string filename_;
        private string format_;
        private string compress_;
        private Boolean isHeaderAdd_;
        private Boolean isMSBFirst_;

        private Boolean isResizeAll_;
        private Int32 resizeWidth_;
        private Int32 resizeHeight_;
        private String outputType_;

        /// <summary>
        /// Opened with new Bitmap, so the file must be an image format GDI+ can decode.
        /// </summary>
        public string filename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.filename_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.filename_ = value;
            }
        }

        public string format
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.format_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.format_ = value;
            }
        }

        public string compress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.compress_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.compress_ = value;
            }
        }
        
        public Boolean isHeaderAdd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isHeaderAdd_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isHeaderAdd_ = value;
            }
        }

        /// <summary>
        /// True leaves the bytes in the order GDI+ stores them. False swaps every byte pair before
        /// compression.
        /// </summary>
        public Boolean isMSBFirst
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isMSBFirst_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isMSBFirst_ = value;
            }
        }

        /// <summary>
        /// When true, resizeWidth and resizeHeight must both be positive, because the Bitmap
        /// constructor rejects zero or negative sizes.
        /// </summary>
        public Boolean isResizeAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isResizeAll_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isResizeAll_ = value;
            }
        }

        public Int32 resizeWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.resizeWidth_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.resizeWidth_ = value;
            }
        }
        public Int32 resizeHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.resizeHeight_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.resizeHeight_ = value;
            }
        }

        /// <summary>
        /// Compared exactly against "RGB888". Any other value, including null, selects RGB565.
        /// </summary>
        public String outputType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.outputType_;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.outputType_ = value;
            }
        }
    }
}
