// STAND-IN for the controller backplane SDK (PACNET.dll), which only exists on the vendor's
// controllers. It holds only the members Platform.cs calls and stands for an empty backplane:
// no slot is occupied (inp reads all plug-in bits high, which Platform inverts), every slot
// register reads 0xFF ("empty" id), and writes go nowhere. It never throws.
//
// With the environment variable PACNET_SLOTS naming a file, it stands for the backplane that
// file describes (example: stubs/PACNET/backplane.conf; a malformed line throws). Its lines:
//   backplane <slot count> <selection file>
//   card <slot> <ID register, hex> [<offset>=<value, hex> ...]    a parallel 8K card
//   slot <kind> <ID> <slot>         a serial slot module, played by stubs/ModuleSim
// GetSlotCount gives the count; inp gives the plug-in bits with a 0 for each occupied slot (at
// any port); slot_inp gives a card's registers, 0xFF where the line gives none and for serial
// modules and empty slots; slot_outp writes a card's register, kept until the file changes.
// The file is read again whenever its text changes; its other lines (pty, and what follows
// other module lines) are ModuleSim's and are skipped here.
// ChangeSlot writes the slot number to the selection file. stubs/ModuleSim takes the same file
// as its config (its Backplane, stubs/ModuleSim/Backplane.cs): it reads the selection file for
// each frame on the backplane COM port and hands the frame to the serial module in that slot.
using System;
using System.Globalization;
using System.IO;

namespace PACNET
{
    public static class Sys
    {
        public static short slot_inp(int slot, int offset)
        {
            Backplane b = Backplane.Current();
            return b == null ? (short)0xFF : b.Read(slot, offset);
        }

        public static void slot_outp(int slot, int offset, short value)
        {
            Backplane b = Backplane.Current();
            if (b != null)
                b.Write(slot, offset, value);
        }

        public static ushort inp(int port)
        {
            Backplane b = Backplane.Current();
            return b == null ? (ushort)0xFFFF : (ushort)~b.Occupied;
        }

        public static void ChangeSlot(int slot)
        {
            Backplane b = Backplane.Current();
            if (b != null)
                File.WriteAllText(b.SelectionFile, slot.ToString());
        }

        public static int GetSlotCount()
        {
            Backplane b = Backplane.Current();
            return b == null ? 0 : b.Count;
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

    /// <summary>The backplane the PACNET_SLOTS file describes: slot count, occupied slots, card registers.</summary>
    class Backplane
    {
        public int Count;
        public int Occupied;                // bit n: slot n holds a card or a serial module
        public string SelectionFile;
        readonly short[,] registers = new short[8, 256];

        static Backplane current;
        static string currentText;

        /// <summary>The backplane of the PACNET_SLOTS file, or null without one (an empty backplane).</summary>
        public static Backplane Current()
        {
            string path = Environment.GetEnvironmentVariable("PACNET_SLOTS");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            string text = File.ReadAllText(path);
            if (current == null || text != currentText)
            {
                current = new Backplane(text);
                currentText = text;
            }
            return current;
        }

        Backplane(string text)
        {
            for (int s = 0; s < 8; s++)
                for (int r = 0; r < 256; r++)
                    registers[s, r] = 0xFF;
            bool inBackplane = false;
            foreach (string line in text.Split('\n'))
            {
                string[] w = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#") || w[0] == "pty")
                    continue;
                if (w[0] == "backplane")
                {
                    Count = int.Parse(w[1]);
                    SelectionFile = w[2];
                    inBackplane = true;
                }
                else if (w[0] == "card" && inBackplane)
                {
                    int slot = int.Parse(w[1]);
                    Occupied |= 1 << slot;
                    registers[slot, 0] = Hex(w[2]);
                    for (int i = 3; i < w.Length && !w[i].StartsWith("#"); i++)
                    {
                        string[] pair = w[i].Split('=');
                        registers[slot, int.Parse(pair[0])] = Hex(pair[1]);
                    }
                }
                else if (w[0] == "slot" && inBackplane)
                    Occupied |= 1 << int.Parse(w[3]);
                else
                    inBackplane = false;
            }
        }

        static short Hex(string s)
        {
            return short.Parse(s, NumberStyles.AllowHexSpecifier);
        }

        public short Read(int slot, int offset)
        {
            return slot < 0 || slot > 7 || offset < 0 || offset > 255 ? (short)0xFF : registers[slot, offset];
        }

        public void Write(int slot, int offset, short value)
        {
            if (slot >= 0 && slot <= 7 && offset >= 0 && offset <= 255)
                registers[slot, offset] = value;
        }
    }
}
