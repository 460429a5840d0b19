/*
 * Controls a microcontroller: finding it, erasing, programming and reading its internal and
 * external flash over start and end addresses, and rebooting it in a given mode. Most calls return
 * a bool, and several report progress through IProgress.
 */
namespace PrisaTor.device
{
    using System;

    internal interface IMcu
    {
        bool findDevice();

        bool eraseFlash(uint start, uint end, IProgress p);

        bool eraseExtFlash(uint start, uint end, uint blockSize, IProgress p);

        bool programFlash(uint start, uint end, byte[] flashData, IProgress p);

        bool programExtFlash(uint start, uint end, byte[] flashData);

        bool programExtFlash(uint start, uint end, uint blockSize, byte[] flashData, IProgress p);

        bool readFlash(uint start, uint end, byte[] flashData);

        byte[] readExtFlash(uint start, uint end, uint blockSize, IProgress p);

        bool rebootDevice(int mode);
    }
}
