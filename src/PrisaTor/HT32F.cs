/*
 * Finds and drives a flash-programming device that shows up as a disk drive, using the sendCmd
 * command path inherited from SCSI. findDevice, which the constructor runs, picks a drive by model
 * through WMI and opens it. It accepts the drive only if its id reply passes isDeviceIdAvaliable,
 * which also stores versionAddress. The erase, program, read and verify methods turn an address
 * range into one or more sendCmd calls, each with a command code, a sub-code, an address, a length
 * and a buffer. The looping variants work block by block, report progress to an optional IProgress
 * and stop at the first failed command, and verify reads back through the same read commands and
 * compares.
 */
using System;
using System.IO;
using System.Management;
using PrisaTor.device;

namespace PrisaTor
{
    class HT32F : SCSI, IMcu
    {
        private string m_deviceName;
        /// <summary>
        /// Version address from the last id reply; it is 0 while no device has passed the id check.
        /// </summary>
        private UInt32 m_versionAddress;

        public String deviceName
        {
            get { return m_deviceName; }
            set { m_deviceName = value; }
        }

        public UInt32 versionAddress
        {
            get { return m_versionAddress; }
            set { m_versionAddress = value; }
        }

        public HT32F()
        {
            // The result of findDevice is not stored, so whether a device was found shows only
            // through later calls.
            versionAddress = 0;
            this.findDevice();
        }

        /// <summary>
        /// Asks the device for 32 bytes: a little-endian device id at offset 0 and the version
        /// address at offset 4. The device is accepted only if the top 16 bits of the id are 0x0376
        /// and the address is in 1..0x100000. If the command or the check fails, the device is
        /// closed; a failed check also sets versionAddress to 0.
        /// </summary>
        private bool isDeviceIdAvaliable()
        {
            byte[] d = new byte[32];
            if (!sendCmd(0xf2, 0xc1, 0, (UInt32)d.Length, d))
            {
                this.closeDevice();
                return false;
            }

            UInt32 devId = BitConverter.ToUInt32(d, 0);
            versionAddress = BitConverter.ToUInt32(d, 4);
            // Example: an id of 0x0376ABCD with address 0x8000 passes. An id of 0x0377ABCD fails
            // on the id, addresses 0 and 0x100001 fail on the range, and 0x100000 is still
            // allowed.
            if ((devId & 0xffff0000) != 0x03760000 || versionAddress == 0 || (versionAddress > 0x100000))
            {
                versionAddress = 0;
                this.closeDevice();
                return false;
            }

            return true;
        }

        private bool isDeviceExist(string dName)
        {
            bool r = false;
            // Only a device that isn't already available is opened. If one is already available, r
            // stays false and false is returned without an id check.
            if (!isAvailable())
            {
                r = this.openDevice(dName);
            }
            if (r && isDeviceIdAvaliable())
            {
                return true;
            }
            return false;
        }

        public bool findDevice()
        {
            // With a device already open, only the id is checked again and no drive search is
            // done.
            bool r = isAvailable();
            if (r)
            {
                if (isDeviceIdAvaliable())
                    return true;
                else
                    return false;
            }
            // Otherwise every Win32_DiskDrive instance is enumerated through WMI, in the order WMI
            // returns them.
            ManagementClass MClass = new ManagementClass("Win32_DiskDrive");

            ManagementObjectCollection MObject = null;

            try
            {
                MObject = MClass.GetInstances();
                foreach (ManagementObject M in MObject)
                {
                    if (M.Properties["Model"] != null && M.Properties["Model"].Value != null)
                    {
                        String model = M.Properties["Model"].Value.ToString();
                        // The first drive whose model contains this text and that opens and passes
                        // the id check becomes deviceName. A matching drive that fails is skipped,
                        // and the search goes on.
                        if (model != null && model.Contains("MTP_EZIO"))
                        {
                            String dName = "";
                            if (M.Properties["DeviceID"].Value != null)
                            {
                                dName = M.Properties["DeviceID"].Value.ToString();
                                r = isDeviceExist(dName);
                                if (!r)
                                    continue;
                                this.deviceName = dName;
                            }
                            // Also reached for a matching drive with no DeviceID, which ends the
                            // search with r still false.
                            break;
                        }
                        else
                        {
                            // A non-matching drive with no DeviceID also ends the search.
                            if (M.Properties["DeviceID"].Value == null)
                                break;
                            M.Properties["DeviceID"].Value.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
                // Any exception from WMI or from opening or querying the device makes the method
                // return false.
                r = false;
            }
            finally
            {
                // The WMI objects are disposed on every path, including after an exception.
                if (MObject != null)
                    MObject.Dispose();
                MClass.Dispose();

                MClass = null;
                MObject = null;
            }
            return r;
        }

        public bool eraseFlash(UInt32 start, UInt32 end)
        {
            // One command covers the whole range, with end - start as the length; end must not be
            // below start, since the UInt32 subtraction would wrap.
            return sendCmd(245, 1, start, end - start, null);
        }

        /// <summary>
        /// Same erase as above, bracketed by progress 0 and 100, since the single command gives no
        /// steps in between.
        /// </summary>
        public bool eraseFlash(UInt32 start, UInt32 end, IProgress p)
        {
            if (p != null)
            {
                p.updateProgress(0, STAGE_OTHER);
            }

            bool r = sendCmd(245, 1, start, end - start, null);

            if (p != null)
            {
                p.updateProgress(100, STAGE_OTHER);
            }
            return r;
        }

        public bool eraseExtFlash(UInt32 start, UInt32 end, UInt32 blockSize, IProgress p)
        {
            if (p != null)
            {
                p.updateProgress(0, STAGE_OTHER);
            }

            // If the range is not a whole number of blocks, end is moved up. For example, start 0,
            // end 5000 and block size 4096 give end 8192. With start 4096, end 5000 and block size
            // 4096, end becomes 8192.
            if (((end - start) % blockSize) != 0)
            {
                end = ((((end - start) / blockSize) + 1) * blockSize) + start;
            }
            for (UInt32 i = start; i < end; i += blockSize)
            {
                // Progress is i as a share of end + 1. Example: start 0, end 8192 and block 4096
                // report 0, then 49 (409600 / 8193), then 100 after the loop.
                int progress = (int)(i * 100UL / (end + 1));
                if (p != null)
                {
                    p.updateProgress(progress, STAGE_OTHER);
                }

                // Each block is erased with sub-code 0, where the single-command erase uses 1. A
                // failed block stops the loop and returns false.
                if (!sendCmd(245, 0, i, blockSize, null))
                    return false;
            }
            if (p != null)
            {
                p.updateProgress(100, STAGE_OTHER);
            }
            return true;
        }

        public bool programFlash(UInt32 start, UInt32 end, Byte[] flashData, IProgress p)
        {
            // The erase covers start..end, and its progress reports of 0 and 100 come before any
            // write. If the erase fails, nothing is written.
            if (eraseFlash(start, end, p))
            {
                // Writes in 64-byte chunks after the range has been erased. Progress is the
                // percentage already written when the chunk is sent.
                Byte[] temp = new Byte[64];
                for (int i = 0; i < flashData.Length; )
                {
                    UInt32 begin = (UInt32)(start + i);
                    UInt32 endAddr;
                    if (flashData.Length - i < temp.Length)
                    {
                        // Example: 150 bytes go out as 64 at start, 64 at start + 64 and 22 at
                        // start + 128, with progress 0, 42 and 85. The last command's length is
                        // 22, so only the first 22 bytes of temp count.
                        endAddr = begin + (UInt32)flashData.Length - (UInt32)i;
                        for (int j = 0; j < flashData.Length - i; j++)
                        {
                            temp[j] = flashData[i + j];
                        }
                    }
                    else
                    {
                        endAddr = begin + (UInt32)temp.Length;
                        for (int j = 0; j < temp.Length; j++)
                        {
                            temp[j] = flashData[i + j];
                        }
                    }
                    bool r = sendCmd(243, 0x41, begin, endAddr - begin, temp);
                    if (p != null)
                    {
                        p.updateProgress((int)(i * 100L / flashData.Length), STAGE_OTHER);
                    }
                    if (!r)
                    {
                        return false;
                    }
                    i += temp.Length;
                }
                return true;
            }
            else
                return false;
        }

        public bool programExtFlash(UInt32 start, UInt32 end, UInt32 blockSize,
                byte[] flashData, IProgress p)
        {
            // Nothing is erased here. Each block is written with code 243 and sub-code 64 (0x40),
            // where programFlash uses 0x41.
            int writeLen = 0;
            int bufferOffset = 0;
            Byte[] temp = new Byte[blockSize];
            writeLen = flashData.Length;
            while (writeLen > 0)
            {
                // Example: 10000 bytes with block size 4096 are written as 4096 at start, 4096 at
                // start + 4096 and 1808 at start + 8192, with progress 0, 40 and 81; no 100 is
                // sent here.
                int progress = (int)((flashData.Length - writeLen) * 100L / flashData.Length);
                if (p != null)
                {
                    p.updateProgress(progress, STAGE_OTHER);
                }

                if (writeLen < blockSize)
                {
                    Array.Copy(flashData, bufferOffset, temp, 0, writeLen);
                    // The address sent is start plus the offset within flashData; end is not used.
                    if (!sendCmd(243, 64, start + (uint)bufferOffset, (uint)writeLen, temp))
                    {
                        return false;
                    }
                    writeLen = 0;

                }
                else
                {
                    writeLen = writeLen - (int)blockSize;
                    Array.Copy(flashData, bufferOffset, temp, 0, blockSize);
                    if (!sendCmd(243, 64, start + (uint)bufferOffset, blockSize, temp))
                    {
                        return false;
                    }
                    bufferOffset = bufferOffset + (int)blockSize;
                }
            }

            return true;
        }
        /// <summary>
        /// One read of end - start bytes from sub-code 0xC1 into flashData, which must hold that
        /// many bytes.
        /// </summary>
        public bool readFlash(UInt32 start, UInt32 end, Byte[] flashData)
        {
            return sendCmd(244, 0xc1, start, end - start, flashData);
        }



        public Byte[] readFlash(UInt32 start, UInt32 end, UInt32 blockSize,
                IProgress p)
        {
            // The result holds end - start bytes, and each block's reply lands at its offset from
            // start. Any failed read returns null rather than partial data.
            Byte[] data = new Byte[end - start];
            Byte[] temp = new Byte[blockSize];

            for (UInt32 i = start; i < end; i += blockSize)
            {
                if (end - i < blockSize)
                {
                    if (sendCmd(244, 0xc1, i, (end - i), temp))
                    {
                        Array.Copy(temp, 0, data, i - start, end - i);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (sendCmd(244, 0xc1, i, blockSize, temp))
                {
                    Array.Copy(temp, 0, data, i - start, blockSize);
                }
                else
                {
                    return null;
                }
                if (p != null)
                {
                    int progess = 0;
                    // Progress is the block's start address as a share of end, plus 1, computed in
                    // UInt32. Example: start 0, end 0x1000 and block 0x400 give 1, 26, 51 and 76.
                    progess = (int)(i * 100 / end) + 1;
                    p.updateProgress(progess, STAGE_OTHER);
                }
            }
            return data;
        }

        public bool programExtFlash(UInt32 start, UInt32 end, Byte[] flashData)
        {
            // One write of end - start bytes from flashData, which must hold at least that many.
            if (!sendCmd(243, 64, start, end - start, flashData))
                return false;
            else
                return true;

        }


        /// <summary>
        /// Same loop as the block read above, but with sub-code 0xC0, and the progress product is
        /// computed in 64 bits.
        /// </summary>
        public Byte[] readExtFlash(UInt32 start, UInt32 end, UInt32 blockSize,
                IProgress p)
        {
            Byte[] data = new Byte[end - start];
            Byte[] temp = new Byte[blockSize];

            for (UInt32 i = start; i < end; i += blockSize)
            {
                if (end - i < blockSize)
                {
                    if (sendCmd(244, 0xC0, i, (end - i), temp))
                    {
                        Array.Copy(temp, 0, data, i - start, end - i);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (sendCmd(244, 0xC0, i, blockSize, temp))
                {
                    Array.Copy(temp, 0, data, i - start, blockSize);
                }
                else
                {
                    return null;
                }
                if (p != null)
                {

                    int progess = 0;
                    progess = (int)((i * 100UL) / end + 1);
                    p.updateProgress(progess, STAGE_OTHER);
                }
            }
            return data;
        }
        /// <param name="mode">0 nomal,1 iap mode</param>
        public bool rebootDevice(int mode)
        {
            // The reboot command is sent only if testDevice returns a nonzero value with bit 1
            // set; otherwise false is returned without sending. mode is passed as both the address
            // and the length.
            bool r = false;
            UInt32 devId = testDevice();

            if (devId > 0 && ((devId & 0x02) == 0x02))
                r = sendCmd(246, 0, (uint)mode, (uint)mode, null);

            return r;
        }

        public UInt32 testDevice()
        {
            byte[] temp = new Byte[32];
            // Code 241 with sub-code 192 asks for 32 bytes, and the first four are returned as a
            // UInt32. A failed command also returns 0.
            if (sendCmd(241, 192, 0, (UInt32)temp.Length, temp))
            {
                return BitConverter.ToUInt32(temp, 0);
            }
            return 0;
        }

        public bool isIAPMode()
        {
            UInt32 i = testDevice();
            // Returns false only when testDevice gives a nonzero value with bit 31 set; a failed
            // query, which yields 0, returns true.
            if (i > 0 && ((i & 0x80000000) == 0x80000000))
            {
                return false;
            }
            return true;
        }
        public bool verify(bool isExtData, UInt32 start_addr, UInt32 length, Byte[] data, IProgress p)
        {
            // External data is read back in 64 KiB chunks. Example: length 0x18000 reads 0x10000
            // bytes at start_addr, then 0x8000 bytes at start_addr + 0x10000.
            int Max_Read_Length = 0x10000;
            Byte[] databuffer;
            Byte[] tempbuffer;
            bool bIsVerifyFileNotEqual = false;

            if (isExtData)
            {
                databuffer = new byte[(int)length];
                bIsVerifyFileNotEqual = false;
                for (UInt32 i = start_addr; i < ((int)start_addr + (int)length); i = i + (UInt32)Max_Read_Length)
                {
                    if (((int)start_addr + (int)length - (int)i) < Max_Read_Length)
                    {
                        tempbuffer = new Byte[(int)start_addr + (int)length - (int)i];
                        if (sendCmd(0xF4, 0xc0, i, start_addr + length - i, tempbuffer))
                            Array.Copy(tempbuffer, 0, databuffer, i - start_addr, (int)start_addr + (int)length - (int)i);
                        else
                            return false;
                    }
                    else
                    {
                        tempbuffer = new Byte[Max_Read_Length];
                        if (sendCmd(0xF4, 0xc0, i, (UInt32)Max_Read_Length, tempbuffer))
                            Array.Copy(tempbuffer, 0, databuffer, i - start_addr, Max_Read_Length);
                        else
                            return false;
                    }
                    // Each chunk is compared with the matching slice of data as soon as it is
                    // read, so a mismatch stops the reads early.
                    for (int j = 0; j < tempbuffer.Length; j++)
                    {
                        if (tempbuffer[j] != data[j + i - start_addr])
                        {
                            bIsVerifyFileNotEqual = true;
                            break;
                        }
                    }

                    if (p != null)
                    {

                        int progess = 0;
                        progess = (int)((i * 100UL) / (start_addr + length) + 1);
                        p.updateProgress(progess, STAGE_OTHER);

                    }

                    // On a mismatch, data is written to BinFile.bin and the bytes read so far to
                    // ErrorFile.bin in the current directory, replacing any earlier files;
                    // databuffer past the failing chunk is still zero. Errors while writing the
                    // files are caught and ignored, and false is returned either way.
                    if (bIsVerifyFileNotEqual)
                    {
                        FileStream fileStream1 = null;
                        FileStream fileStream2 = null;

                        try
                        {
                            fileStream1 = new FileStream("BinFile.bin", System.IO.FileMode.Create);
                            fileStream2 = new FileStream("ErrorFile.bin", System.IO.FileMode.Create);

                            fileStream1.Write(data, 0, data.Length);
                            fileStream1.Flush();
                            fileStream1.Close();

                            fileStream2.Write(databuffer, 0, databuffer.Length);
                            fileStream2.Flush();
                            fileStream2.Close();
                        }
                        catch (Exception e)
                        {
                            if (fileStream1 != null)
                                fileStream1.Close();
                            if (fileStream2 != null)
                                fileStream2.Close();
                            fileStream1 = null;
                            fileStream2 = null;
                        }
                        finally
                        {
                            if (fileStream1 != null)
                            {
                                fileStream1.Close();
                                fileStream1 = null;
                            }
                            if (fileStream2 != null)
                            {
                                fileStream2.Close();
                                fileStream2 = null;
                            }
                        }

                        return false;
                    }
                }
                return true;

            }
            else
            {
                // Internal flash is read in 1 KiB blocks, and every byte of data is compared.
                databuffer = readFlash(start_addr, start_addr + length, 0x400, p);
                // A failed read of any block returns false before any comparing.
                if (databuffer == null)
                {
                    return false;
                }
                int tVerifyResult = 0;
                // Only data.Length bytes are compared, and the first difference ends the loop, so
                // tVerifyResult is 0 or 1.
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] != databuffer[i])
                    {
                        tVerifyResult += 1;
                        break;
                    }
                }
                if (tVerifyResult > 0)
                {
                    FileStream fileStream1 = null;
                    FileStream fileStream2 = null;

                    try
                    {
                        // Same dump files as in the external case; here ErrorFile.bin holds the
                        // whole read-back range.
                        fileStream1 = new FileStream("BinFile.bin", System.IO.FileMode.Create);
                        fileStream2 = new FileStream("ErrorFile.bin", System.IO.FileMode.Create);

                        fileStream1.Write(data, 0, data.Length);
                        fileStream1.Flush();
                        fileStream1.Close();

                        fileStream2.Write(databuffer, 0, databuffer.Length);
                        fileStream2.Flush();
                        fileStream2.Close();
                    }
                    catch (Exception e)
                    {
                        if (fileStream1 != null)
                            fileStream1.Close();
                        if (fileStream2 != null)
                            fileStream2.Close();
                        fileStream1 = null;
                        fileStream2 = null;
                    }
                    finally
                    {
                        if (fileStream1 != null)
                        {
                            fileStream1.Close();
                            fileStream1 = null;
                        }
                        if (fileStream2 != null)
                        {
                            fileStream2.Close();
                            fileStream2 = null;
                        }
                    }

                    return false;
                }
                return true;

            }
        }
        /// <summary>
        /// Not assigned in this class, so it holds 0; every progress report here passes it as the
        /// stage.
        /// </summary>
        public static readonly int STAGE_OTHER;
    }
}
