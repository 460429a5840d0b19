/*
 * Runs a fixed sequence of hardware checks on an HT32F device and reports each stage through the
 * IProgress it is given, first setting a label and then a percentage. The stages run in order:
 * find the device, erase an internal flash window, read it back expecting all 0xFF, program a
 * 0,1,2,… pattern and read it back, then erase and read back a larger external flash range
 * expecting 0xFF. Each stage relies on the previous one leaving flash in a known state. The first
 * failing stage stops the run and returns false, and true comes back only when every stage passes.
 */
using System;

using PrisaTor.TC;

namespace PrisaTor.TC
{
    class HT32FTestCase
    {
        public bool start(IProgress p)
        {         
            // setLable must come before updateProgress, because TestUI shows the stored label only
            // when progress is updated.
            p.setLable("start test device connect.");
            p.updateProgress(0, HT32F.STAGE_OTHER);
            
            String group  = "";
            HT32F device = new HT32F();
            // The internal window starts at 0x7000 and spans 0x400 (1024) bytes. The calls take an
            // end address rather than a length, so they cover 0x7000 up to 0x7400.
            uint internalStartAddress = 0x7000;
            uint internalExtendLength = 0x400;
            uint externalLength = 0x100000;
            bool result = false;

            group = "device connect";
            result = device.findDevice();
            if (result)
            {
                p.setLable(group + " test pass.");
                p.updateProgress(100, HT32F.STAGE_OTHER); 
            }
            else
            {
                p.setLable(group + " test fail.");
                p.updateProgress(100, HT32F.STAGE_OTHER); 
                return false;
            }

            group = "erase flash";
            p.setLable("start test " + group);
            p.updateProgress(0, HT32F.STAGE_OTHER); 
            result = device.eraseFlash(internalStartAddress, internalStartAddress + internalExtendLength);
            if (result)
            {
                p.setLable(group + " test pass.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
            }
            else
            {
                p.setLable(group + " test fail.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
                return false;
            }

            group = "read flash";
            p.setLable("start test " + group);
            p.updateProgress(0, HT32F.STAGE_OTHER);

            // Starting from zeros means any byte that readFlash leaves unfilled fails the 0xFF
            // check.
            byte[] buffer = new byte[internalExtendLength];         
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0;
            }

            result = device.readFlash(internalStartAddress, internalStartAddress + internalExtendLength, buffer);
            if (result)
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] != 0xff)
                    {
                        result = false;
                    }
                }
            }

            if (result)
            {
                p.setLable(group + " test pass.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
            }
            else
            {
                p.setLable(group + " test fail.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
                return false;
            }

            group = "write flash";
            p.setLable("start test " + group);
            p.updateProgress(0, HT32F.STAGE_OTHER);

            buffer = new byte[internalExtendLength];
            for (int i = 0; i < buffer.Length; i++)
            {
                // The (byte)i cast wraps every 256 bytes, so the 1024-byte pattern is 0..255
                // repeated four times, and the same cast is used when verifying.
                buffer[i] = (byte)(i);
            }
            
            result = device.programFlash(internalStartAddress, internalStartAddress + internalExtendLength, buffer, null);
            if (result)
            {
                // Reading back into the same buffer overwrites the pattern just written, so the
                // check below compares flash contents against the index rather than against what
                // was sent.
                result = device.readFlash(internalStartAddress, internalStartAddress + internalExtendLength, buffer);
            }

            if (result)
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] != (byte)i)
                    {
                        result = false;
                    }
                 }
             }

            if (result)
            {
                p.setLable(group + " test pass.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
            }
            else
            {
                p.setLable(group + " test fail.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
                return false;
            }

            // The external stages reuse the same variables: start 0, 0x1000*16 = 0x10000 (65536)
            // as the third argument, and end 0xBB800 (768000).
            internalStartAddress = 0;
            internalExtendLength = 0x1000 * 16;
            externalLength = 0xbb800;

            group = "erase ext flash";
            p.setLable("start test " + group);
            p.updateProgress(0, HT32F.STAGE_OTHER);
            result = device.eraseExtFlash(internalStartAddress, internalStartAddress + externalLength, internalExtendLength,p);
            if (result)
            {
                p.setLable(group + " test pass.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
            }
            else
            {
                p.setLable(group + " test fail.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
                return false;
            }


            group = "read ext flash";
            p.setLable("start test " + group);
            p.updateProgress(0, HT32F.STAGE_OTHER);

            buffer=null;
            result = true;
            // readExtFlash returns a new array rather than filling one, and a null result counts
            // as failure; p is also handed to eraseExtFlash and readExtFlash.
            buffer = device.readExtFlash(internalStartAddress, internalStartAddress + externalLength, internalExtendLength, p);
            if (buffer != null)
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] != 0xff)
                    {
                        result = false;
                    }
                }
            }
            else
            {
                result = false;
            }

            if (result)
            {
                p.setLable(group + " test pass.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
            }
            else
            {
                p.setLable(group + " test fail.");
                p.updateProgress(100, HT32F.STAGE_OTHER);
                return false;
            }

            // No updateProgress follows, so with TestUI as p this label is stored but not
            // displayed until a later progress update.
            p.setLable("all test pass.");

            return true;
            
        }

    }
}
