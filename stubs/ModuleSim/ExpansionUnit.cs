/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON expansion unit with slot modules.
 */
namespace ModuleSim
{
    /// <summary>
    /// A unit with slots ("RU-87P4": four). It answers "$AAL" with its DIP switches (inverted: a
    /// switch that is on reads 0), "~AAHZn" with the status of slot n (0x80: a module is in it,
    /// 0x00: empty) and "~AAHNn" with the ID of the module in slot n. The slot modules answer
    /// themselves at their own addresses: the unit's address + 1 + n, or in address mode
    /// (DIP switch 0, unit at 128 + A) A + n. They take the unit's line settings and checksum.
    /// </summary>
    public class ExpansionUnit : DconModule
    {
        public const int AddressModeSwitch = 0x01;
        public const int AutoConfigSwitch = 0x80;

        public DconModule[] Slots;
        public int Dip;                     // bit n: DIP switch n is on

        public ExpansionUnit(string name, int address, int slots) : base(name, address)
        {
            Slots = new DconModule[slots];
        }

        public int SlotAddress(int slot)
        {
            return (Dip & AddressModeSwitch) != 0 ? Address - 128 + slot : Address + 1 + slot;
        }

        protected override string Command(char lead, string body)
        {
            int n;
            if (lead == '$' && body == "L")
                return string.Format("!{0}{1:X2}", AA, ~Dip & 0xFF);
            if (lead == '~' && body.Length == 3 && (body.StartsWith("HZ") || body.StartsWith("HN"))
                && Hex(body.Substring(2), out n) && n < Slots.Length)
            {
                if (body[1] == 'Z')
                    return string.Format("!{0}{1:X2}", AA, Slots[n] != null ? 0x80 : 0x00);
                return "!" + AA + (Slots[n] != null ? Slots[n].Name : "");
            }
            return base.Command(lead, body);
        }

        // The slot modules, placed at their addresses with the unit's line settings.
        public override System.Collections.Generic.IEnumerable<Module> Members
        {
            get
            {
                for (int i = 0; i < Slots.Length; i++)
                {
                    if (Slots[i] == null)
                        continue;
                    Slots[i].Address = SlotAddress(i);
                    Slots[i].Line = Line;
                    Slots[i].Checksum = Checksum;
                    yield return Slots[i];
                }
            }
        }
    }
}
