// STAND-IN for the controller backplane SDK (PACNET.dll), which only exists on the vendor's
// controllers. It holds only the members Platform.cs calls and stands for an empty backplane:
// no slot is occupied (inp reads all plug-in bits high, which Platform inverts), every slot
// register reads 0xFF ("empty" id), and writes go nowhere. It never throws.
using System;

namespace PACNET
{
    public static class Sys
    {
        public static short slot_inp(int slot, int offset)
        {
            return 0xFF;
        }

        public static void slot_outp(int slot, int offset, short value)
        {
        }

        public static ushort inp(int port)
        {
            return 0xFFFF;
        }

        public static void ChangeSlot(int slot)
        {
        }

        public static int GetSlotCount()
        {
            return 0;
        }
    }

    public static class PAC_IO
    {
        public static void WriteDO(IntPtr h, int slot, int ch, uint data)
        {
        }

        public static void ReadDI(IntPtr h, int slot, int ch, ref uint data)
        {
            data = 0;
        }
    }
}
