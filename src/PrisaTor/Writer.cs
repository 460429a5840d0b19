using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Alrorix;
using SevenZip;

namespace PrisaTor
{
    /// <summary>
    /// Builds the stand-alone downloader: a copy of an exe with a package behind it, as
    /// platform/Reader.cs reads it back. Header bytes 28..31 (reserved in the DOS header, so zero
    /// in a plain exe) hold the offset where the package starts.
    /// </summary>
    class Writer : ICodeProgress
    {
        private string exeFile;
        private List<byte[]> blocks = new List<byte[]>();
        private IProgress progress;
        private long packageSize;

        public void addExeFile(string path)
        {
            exeFile = path;
        }

        /// <summary>
        /// A null path keeps its slot empty, so the later blocks keep their index.
        /// </summary>
        public void addAdditionalFile(string path)
        {
            blocks.Add(path == null ? null : File.ReadAllBytes(path));
        }

        public void addAdditionalFile(byte[] data)
        {
            blocks.Add(data);
        }

        /// <summary>
        /// The package is the block count, then each block as a 4-byte length (0 for an empty
        /// slot) and its bytes; it is compressed, then encrypted. Returns false when outPath
        /// cannot be written, e.g. while an older copy of it still runs.
        /// </summary>
        public bool output(string outPath, IProgress p)
        {
            byte[] exe = File.ReadAllBytes(exeFile);
            MemoryStream package = new MemoryStream();
            package.Write(BitConverter.GetBytes((UInt32)blocks.Count), 0, 4);
            foreach (byte[] block in blocks)
            {
                int length = (block == null) ? 0 : block.Length;
                package.Write(BitConverter.GetBytes((UInt32)length), 0, 4);
                if (length > 0)
                {
                    package.Write(block, 0, length);
                }
            }
            package.Seek(0, SeekOrigin.Begin);

            progress = p;
            packageSize = package.Length;
            IDataManager mgr = new LCDPlatformDataManager();
            byte[] password = { 0x00 };
            Stream data = mgr.crypto(mgr.compress(package, this), password);

            Array.Copy(BitConverter.GetBytes((UInt32)exe.Length), 0, exe, 28, 4);
            try
            {
                using (FileStream fs = new FileStream(outPath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(exe, 0, exe.Length);
                    data.CopyTo(fs);
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compression progress, shown as the share of the package read so far.
        /// </summary>
        public void SetProgress(long inSize, long outSize)
        {
            if (progress != null && packageSize > 0)
            {
                progress.updateProgress((int)(inSize * 100 / packageSize), HT32F.STAGE_OTHER);
            }
        }

        /// <summary>
        /// True when the running exe carries a package, i.e. it is a generated downloader.
        /// </summary>
        public bool isTinyProgramer()
        {
            byte[] header = new byte[32];
            using (FileStream fs = new FileStream(Application.ExecutablePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Read(header, 0, header.Length);
            }
            return BitConverter.ToUInt32(header, 28) != 0;
        }
    }
}
