/*
 * STAND-IN for real I/O modules (see Simulator.cs): the serial modules in the slots of a
 * controller's backplane. On the controller the backplane COM port (COM1 on a WES controller)
 * reaches only the module in the slot the program selected last with PACNET's ChangeSlot. The
 * PACNET stand-in (stubs/PACNET/PACNET.cs) writes that slot's number to the selection file of
 * the config line
 *   backplane <slot count> <selection file>
 * and this module reads the file for each frame and hands the frame to the module of the
 * "slot <kind> <ID> <slot>" lines that follow. The PACNET stand-in reads the same config file
 * (the environment variable PACNET_SLOTS names it) for the slot count, the occupied slots and
 * the parallel 8K cards ("card" lines: they are not on the serial line and are skipped here).
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace ModuleSim
{
    /// <summary>
    /// The slots behind the backplane COM port. The port runs at 115200 N81 without checksum; in
    /// a slot a module answers at address 00 whatever address it was given (the address of
    /// "%AANNTTCCFF" is not kept). No slot selected, or an empty one, stays silent.
    /// </summary>
    public class Backplane : ExpansionUnit
    {
        public readonly string SelectionFile;

        public Backplane(string selectionFile) : base("backplane", 0, 8)
        {
            SelectionFile = selectionFile;
            Line = new LineSettings(115200, 8, Parity.None, 1);
        }

        /// <summary>The slot PACNET's ChangeSlot selected last, or -1.</summary>
        public int Selected
        {
            get
            {
                int slot;
                if (File.Exists(SelectionFile) && int.TryParse(File.ReadAllText(SelectionFile).Trim(), out slot))
                    return slot;
                return -1;
            }
        }

        public override byte[] Answer(byte[] frame)
        {
            int slot = Selected;
            if (slot < 0 || slot >= Slots.Length || Slots[slot] == null)
                return null;
            DconModule m = Slots[slot];
            m.Address = 0;
            m.Line = Line;
            m.Checksum = false;
            byte[] reply = m.Answer(frame);
            m.Address = 0;
            return reply;
        }

        // The slot modules hear the line only through Answer.
        public override IEnumerable<Module> Members
        {
            get { yield break; }
        }

        public override string ToString()
        {
            string s = string.Format("backplane ({0}), slot selected in {1}:", Line, SelectionFile);
            for (int i = 0; i < Slots.Length; i++)
                if (Slots[i] != null)
                    s += string.Format(" slot {0} {1}", i, Slots[i].Name);
            return s;
        }
    }
}
