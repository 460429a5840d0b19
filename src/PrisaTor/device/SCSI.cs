/*
 * Sends commands to a storage device on Windows through the SCSI pass-through IOCTL. openDevice
 * must succeed before sendCmd can work. sendCmd builds a request with a command block, copies it
 * and any caller buffer into unmanaged memory, calls DeviceIoControl under a lock on the handle,
 * then copies the request and buffer back. closeDevice disposes the handle, after which
 * isAvailable and sendCmd report false.
 */
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System;

namespace PrisaTor.device
{
    class SCSI
    {
        /// <summary>
        /// Control code passed to DeviceIoControl; the marshalled request serves as both its input
        /// and its output buffer.
        /// </summary>
        private static readonly Int32 IOCTL_SCSI_PASS_THROUGH_DIRECT = 0x0004D014;
        /// <summary>
        /// Null until openDevice runs. The handle is shared by every command and is also the lock
        /// object that serialises them.
        /// </summary>
        private SafeFileHandle deviceHandle = null;

        // http://msdn.microsoft.com/en-us/library/bb986812(v=vs.85).aspx
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(
            string lpFileName,
            [MarshalAs(UnmanagedType.U4)] FileAccess dwDesiredAccess,
            [MarshalAs(UnmanagedType.U4)] FileShare dwShareMode,
            IntPtr lpSecurityAttributes,
            [MarshalAs(UnmanagedType.U4)] FileMode dwCreationDisposition,
            [MarshalAs(UnmanagedType.U4)] FileAttributes dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        // http://msdn.microsoft.com/en-us/library/aa363216(v=vs.85).aspx
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(
            SafeFileHandle hDevice, //deviceHandle
            Int32 dwIoControlCode,
            IntPtr lpInBuffer,
            Int32 nInBufferSize,
            IntPtr lpOutBuffer,
            Int32 utBufferSize,
            ref Int32 lpBytesReturned,
            IntPtr lpOverlapped);

        /// <summary>
        /// Marshalled in sequential field order, so the fields must keep the order and types of the
        /// driver's request layout. DataBuffer is pointer-sized, so the total size, and therefore
        /// Length, is computed at runtime with Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class SCSI_PASS_THROUGH_DIRECT
        {
            // ref: http://msdn.microsoft.com/en-us/library/windows/hardware/ff566459(v=vs.87).aspx
            public UInt16 Length;
            public byte ScsiStatus;
            public byte PathId;
            public byte TargetId;
            public byte Lun;
            public byte CdbLength;
            public byte SenseInfoLength;
            public byte DataIn;
            public UInt32 DataTransferLength;
            public UInt32 TimeOutValue;
            public IntPtr DataBuffer;
            public UInt32 SenseInfoOffset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Cdb;

            /// <summary>
            /// Fixes target 1, a 10-byte command block, a 0x18-byte sense length and a timeout
            /// value of 100. SenseInfoOffset points at ucSenseBuf in the wrapper, so sense data
            /// lands inside the marshalled block. PathId, Lun, DataIn and DataBuffer stay zero
            /// until sendCmd sets them.
            /// </summary>
            public SCSI_PASS_THROUGH_DIRECT(UInt32 dataTransferLength)
            {
                this.Length = (UInt16)Marshal.SizeOf(typeof(SCSI_PASS_THROUGH_DIRECT));
                this.TargetId = 1;
                this.CdbLength = 10;
                this.SenseInfoLength = 0x18;
                this.TimeOutValue = 100;
                this.SenseInfoOffset = (UInt32)Marshal.OffsetOf(typeof(SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER), "ucSenseBuf");
                this.Cdb = new byte[16];
                this.DataTransferLength = dataTransferLength;
            }
        }

        /// <summary>
        /// Wraps the request with a 4-byte filler and a 4096-byte sense buffer. The whole wrapper
        /// is marshalled, so the sense offset stays inside the memory handed to the driver.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER
        {
            public SCSI_PASS_THROUGH_DIRECT sptd;
            public UInt32 Filler;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
            public byte[] ucSenseBuf;

            public SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER(UInt32 dataTransferLength)
            {
                sptd = new SCSI_PASS_THROUGH_DIRECT(dataTransferLength);
                Filler = 0;
                ucSenseBuf = new byte[4096];
            }
        }

        public bool isAvailable()
        {
            if (deviceHandle != null && !deviceHandle.IsInvalid && !deviceHandle.IsClosed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the path for reading and writing, shared both ways. On failure the invalid handle
        /// is disposed and false is returned, so isAvailable stays false.
        /// </summary>
        public bool openDevice(string lpFileName)
        {

            deviceHandle = CreateFile(
                lpFileName,
                FileAccess.ReadWrite,
                FileShare.ReadWrite,
                IntPtr.Zero,
                FileMode.Open,
                FileAttributes.Normal,
                IntPtr.Zero);

            if (deviceHandle != null && !deviceHandle.IsInvalid)
            {
                return true;
            }
            else
            {
                deviceHandle.Dispose();
                return false;
            }
        }


        /// <summary>
        /// Always returns true. The field keeps the disposed handle, so isAvailable then sees
        /// IsClosed and reports false.
        /// </summary>
        public bool closeDevice()
        {
            if (deviceHandle != null)
            {
                deviceHandle.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Bit 0x80 of type marks data coming in from the device, and bit 0x40 enables a transfer
        /// of len bytes (otherwise 0). Bit 0x01 is copied into command byte 1. For cmd 0x28, type
        /// 0xC1, offset 0x100 and len 512, the block is 28 01 00, then offset bytes 00 01 00 00,
        /// then len bytes 00 02 00 00, in BitConverter order on little-endian hardware.
        /// </summary>
        public bool sendCmd(byte cmd,byte type,UInt32 offset,UInt32 len, byte[] lpBuffer)
        { 
            //cmd type offset len  
            bool rt = false;
            IntPtr dataBuffer = IntPtr.Zero;

            if (!isAvailable())
            {
                return false;
            }
            SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER sptdwb = new SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER(len);

            if ((type & 0x80) == 0x80)
            {
                sptdwb.sptd.DataIn = 1;
            }
            else
            {
                sptdwb.sptd.DataIn = 0;
            }

            if ((type & 0x40) == 0x40)
            {
                sptdwb.sptd.DataTransferLength = len;
            }
            else
            {
                sptdwb.sptd.DataTransferLength = 0;
            }

            // The caller's buffer is copied out in both directions, so for an outgoing command its
            // contents are sent. Its own length, not len, sets the size of the copy. With a null
            // buffer DataBuffer stays zero.
            if (lpBuffer != null)
            {
                dataBuffer = Marshal.AllocHGlobal(lpBuffer.Length);
                Marshal.Copy(lpBuffer, 0, dataBuffer, lpBuffer.Length);
                sptdwb.sptd.DataBuffer = dataBuffer;
            }
            
            sptdwb.sptd.Cdb[0] = cmd;
            sptdwb.sptd.Cdb[1] = (byte)(type & 0x01);
            sptdwb.sptd.Cdb[2] = 0x00;
            Array.Copy(BitConverter.GetBytes(offset), 0, sptdwb.sptd.Cdb, 3, 4);
            Array.Copy(BitConverter.GetBytes(len), 0, sptdwb.sptd.Cdb, 7, 4);

            Int32 length = 0;
            Int32 sptdwbSize = Marshal.SizeOf(typeof(SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER));
            IntPtr sptdStruct = Marshal.AllocHGlobal(sptdwbSize);
            Marshal.StructureToPtr(sptdwb, sptdStruct, false);

            // The lock serialises commands on one handle across threads, retries included. The
            // closed or invalid state is checked again inside the lock.
            lock (deviceHandle)
            {
                // Another thread may have closed the handle between isAvailable and taking the
                // lock. Both unmanaged blocks are freed before returning false.
                if (deviceHandle.IsClosed || deviceHandle.IsInvalid)
                {
                    Marshal.FreeHGlobal(sptdStruct);
                    if (dataBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(dataBuffer);
                    }
                    return false;
                }
                rt = DeviceIoControl(
                    deviceHandle,
                    IOCTL_SCSI_PASS_THROUGH_DIRECT,
                    sptdStruct, sptdwbSize,
                    sptdStruct, sptdwbSize,
                    ref length, IntPtr.Zero);

                if (!rt)
                {
                    int err = Marshal.GetLastWin32Error();
                    // Win32 error 31 (ERROR_GEN_FAILURE) repeats the same request, 10 ms apart, up
                    // to 1000 times. The loop stops on success or on any other error code.
                    for (int retry = 0; err == 31 && retry < 1000; retry++)
                    {
                        System.Threading.Thread.Sleep(10);
                        rt = DeviceIoControl(
                                deviceHandle,
                                IOCTL_SCSI_PASS_THROUGH_DIRECT,
                                sptdStruct, sptdwbSize,
                                sptdStruct, sptdwbSize,
                                ref length, IntPtr.Zero);
                        if (rt)
                            break;

                        err = Marshal.GetLastWin32Error();
                    }
                }
            }
            
            // Reading the request back makes the driver's ScsiStatus visible. The buffer is copied
            // back whatever the direction, then both unmanaged blocks are released.
            Marshal.PtrToStructure(sptdStruct, sptdwb);
            if (lpBuffer != null)
            {
                Marshal.Copy(dataBuffer, lpBuffer, 0, lpBuffer.Length);
                Marshal.FreeHGlobal(dataBuffer);
            }
            Marshal.FreeHGlobal(sptdStruct);

            // A failed call fails the command; otherwise the SCSI status byte read back from the
            // driver decides.
            if (!rt || sptdwb.sptd.ScsiStatus != 0)
            {
                return false;
            }

            return true;
        }
    }
}
