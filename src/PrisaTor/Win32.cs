/*
 * Declares the HID interface class GUID, the DEV_BROADCAST_DEVICEINTERFACE filter layout and the
 * user32 RegisterDeviceNotification import, which a window uses to ask for device arrival and
 * removal messages.
 */
using System;
using System.Runtime.InteropServices;

namespace PrisaTor
{
    /// <summary>
    /// Device notification declarations from Dbt.h and WinUser.h.
    /// </summary>
    class Win32
    {
        /// <summary>
        /// Interface class of HID devices.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// Set to the struct's byte size before the struct is passed as NotificationFilter.
            /// </summary>
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, int Flags);
    }
}
