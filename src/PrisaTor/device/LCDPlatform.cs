/*
 * Flashes an LCD platform device and reports its firmware version, on top of the HT32F base type.
 * program runs the steps in a fixed order. It erases the version region, writes and verifies the
 * AP image right after that region, then erases, writes and verifies the external image from
 * offset 0. It writes the version block last and records tick counts for timing. Each phase
 * reports start and end through IProgress.updateProgress, whose second argument tags the phase.
 * getVersion reads back the start of the version region and pulls a five-character string out of
 * it.
 */
using System;
using Alrorix;

namespace PrisaTor.device
{
    class LCDPlatform : HT32F
    {
        private byte[] apData;
        private byte[] versionData;
        private byte[] imageData;
        /// <summary>
        /// Size in bytes of the version region; the AP image is placed directly after it.
        /// </summary>
        private UInt32 versionSize = 1024;
        /// <summary>
        /// Step size passed to the external erase and program calls; being static, a change applies
        /// to every instance.
        /// </summary>
        public static UInt32 blockSize = 65536;
        /// <summary>
        /// Environment.TickCount readings in milliseconds, set during program and used for
        /// totalTime and the speed figures.
        /// </summary>
        private int startCount;
        private int endCount;
        private int apStartCount;
        private int apEndCount;
        private int imageStartCount;
        private int imageEndCount;
        private double totalSeconds;
        private double apKbPerSecond;
        private double imageKbPerSecond;

        public byte[] APBinData
        {
            get { return this.apData; }
            set { this.apData = value; }
        }
        public byte[] versionBinData
        {
            get { return this.versionData; }
            set { this.versionData = value; }
        }
        public byte[] imageBinData
        {
            get { return this.imageData; }
            set { this.imageData = value; }
        }
        public int start_count
        {
            get { return this.startCount; }
            set { this.startCount = value; }
        }
        public int end_count
        {
            get { return this.endCount; }
            set { this.endCount = value; }
        }
        public int ap_start_count
        {
            get { return this.apStartCount; }
            set { this.apStartCount = value; }
        }
        public int ap_end_count
        {
            get { return this.apEndCount; }
            set { this.apEndCount = value; }
        }
        public int image_start_count
        {
            get { return this.imageStartCount; }
            set { this.imageStartCount = value; }
        }
        public int image_end_count
        {
            get { return this.imageEndCount; }
            set { this.imageEndCount = value; }
        }
        public double totalTime
        {
            get { return this.totalSeconds; }
            set { this.totalSeconds = value; }
        }
        public double apSpeed
        {
            get { return this.apKbPerSecond; }
            set { this.apKbPerSecond = value; }
        }
        public double imageSpeed
        {
            get { return this.imageKbPerSecond; }
            set { this.imageKbPerSecond = value; }
        }

        /// <summary>
        /// Returns false as soon as any program or verify step fails, leaving later steps undone;
        /// the result of eraseExtFlash is not checked.
        /// </summary>
        public bool program(IProgress p)
        {
            start_count = Environment.TickCount;
            // The version region and AP image are handled only when both AP and version data are
            // present and non-empty.
            if (this.APBinData != null && this.APBinData.Length != 0 && this.versionBinData != null && this.versionBinData.Length != 0)
            {
                p.updateProgress(0, 1);
                if (!this.eraseFlash(this.versionAddress, this.versionAddress + this.versionSize, p))
                    return false;
                p.updateProgress(100, 1);
            }
            if (this.APBinData != null && this.APBinData.Length != 0 && this.versionBinData != null && this.versionBinData.Length != 0)
            {
                p.updateProgress(0, 4);
                ap_start_count = Environment.TickCount;
                // AP occupies versionAddress+1024 up to that plus its length; for example, a
                // 4096-byte AP ends at versionAddress+5120.
                bool apProgrammed = this.programFlash(this.versionAddress + this.versionSize, this.versionAddress + this.versionSize + (uint)this.APBinData.Length, this.APBinData, p);
                // Only the programFlash call is timed, so apSpeed excludes erase and verify.
                ap_end_count = Environment.TickCount;
                if (!apProgrammed)
                    return false;
                p.updateProgress(100, 5);
                p.updateProgress(0, 6);
                if (!this.verify(false, this.versionAddress + this.versionSize, (uint)this.APBinData.Length, this.APBinData, p))
                {
                    p.updateProgress(100, 6);
                    return false;
                }
                p.updateProgress(100, 6);
            }
            if (this.imageBinData != null && this.imageBinData.Length > 0)
            {
                image_start_count = Environment.TickCount;
                p.updateProgress(0, 7);
                // The external image is erased and written from offset 0 in blockSize (65536-byte)
                // steps.
                this.eraseExtFlash(0, (uint)this.imageBinData.Length, blockSize, p);
                p.updateProgress(100, 7);
                p.updateProgress(0, 8);
                bool imageProgrammed = this.programExtFlash(0, (uint)this.imageBinData.Length, blockSize, this.imageBinData, p);
                image_end_count = Environment.TickCount;
                if (!imageProgrammed)
                {
                    p.updateProgress(100, 8);
                    return false;
                }
                p.updateProgress(100, 8);
                p.updateProgress(0, 9);
                // Passing true selects verification of the external image, where the AP check
                // above passes false.
                if (!this.verify(true, 0u, (uint)this.imageBinData.Length, this.imageBinData, p))
                {
                    p.updateProgress(100, 9);
                    return false;
                }
                p.updateProgress(100, 9);
            }
            if (this.APBinData != null && this.APBinData.Length != 0 && this.versionBinData != null && this.versionBinData.Length != 0)
            {
                p.updateProgress(0, 2);
                // The version block is written only after AP and image steps have succeeded, so
                // any earlier failure returns with that region still erased.
                if (!this.programFlash(this.versionAddress, this.versionAddress + this.versionSize, this.versionBinData, p))
                {
                    p.updateProgress(100, 2);
                    return false;
                }
                p.updateProgress(100, 2);
            }
            end_count = Environment.TickCount;
            totalTime = (end_count - start_count) / 1000d;
            if (this.APBinData != null && this.APBinData.Length > 0)
            {
                // Kilobytes divided by seconds; for example, 65536 bytes over 2000 ticks gives 64
                // / 2 = 32 KB/s. Equal tick readings make the double division yield infinity
                // rather than throw.
                apSpeed = (this.APBinData.Length / 1024d) / ((ap_end_count - ap_start_count) / 1000d);
            }
            if (this.imageBinData != null && this.imageBinData.Length > 0)
            {
                imageSpeed = (this.imageBinData.Length / 1024d) / ((image_end_count - image_start_count) / 1000d);
            }
            return true;
        }

        /// <summary>
        /// Returns null when versionAddress is 0 or the read fails.
        /// </summary>
        public String getVersion()
        {
            byte[] data = new byte[12];
            char[] version = new char[5];
            bool status = false;
            if (this.versionAddress != 0)
            {
                status = this.readFlash(this.versionAddress, this.versionAddress + (uint)data.Length, data);
            }
            else
            {
                status = false;
            }
            if (status)
            {
                for (int i = 0; i < version.Length; i++)
                {
                    // Bytes 5 through 9 of the 12 read become the five characters, one byte per
                    // char with no text decoding.
                    version[i] = (char)(data[i + 5]);
                }
                return new String(version);
            }
            return null;
        }
    }
}
