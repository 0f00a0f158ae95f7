/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON digital input/output module.
 */
namespace ModuleSim
{
    /// <summary>
    /// Digital outputs and inputs as bit masks: "$AA6" and "@AA" read both, "@AA(hh)" and
    /// "#AA00(hh)" set the outputs. Tests and the config set Inputs; the program sets Outputs.
    /// Inputs changed through SetInputs also count and latch: "#AAN" reads the count of input N
    /// ("!AA" and 5 digits), "$AACN" clears it, "$AAL1" / "$AAL0" read the inputs that went on /
    /// off ("!00(hh)00"), "$AAC" clears those latches. "~AA4P" reads PowerOnValue (four hex digits
    /// with more than 8 outputs, else two). With HostWatchdogTimeout set the module ignores output
    /// commands and answers "!AA".
    /// </summary>
    public class DigitalIOModule : DconModule
    {
        public int Outputs;
        public int Inputs;
        public int OutputMask;
        public int HighLatch, LowLatch;
        public int[] Counts = new int[8];
        public bool HostWatchdogTimeout;
        public int PowerOnValue;

        public DigitalIOModule(string name, int address, int outputs) : base(name, address)
        {
            OutputMask = (1 << outputs) - 1;
            TypeCode = 0x40;
        }

        /// <summary>The inputs change: rising edges count and latch high, falling edges latch low.</summary>
        public void SetInputs(int value)
        {
            HighLatch |= value & ~Inputs;
            LowLatch |= Inputs & ~value;
            for (int ch = 0; ch < Counts.Length; ch++)
                if (((value & ~Inputs) >> ch & 1) != 0)
                    Counts[ch] = (Counts[ch] + 1) % 65536;
            Inputs = value;
        }

        protected override string Command(char lead, string body)
        {
            int value;
            if (lead == '#' && body.Length == 1 && Hex(body, out value) && value < Counts.Length)
                return string.Format("!{0}{1:D5}", AA, Counts[value]);
            if (lead == '$' && body.Length == 2 && body[0] == 'C' && Hex(body.Substring(1), out value) && value < Counts.Length)
            {
                Counts[value] = 0;
                return "!" + AA;
            }
            if (lead == '$' && (body == "L0" || body == "L1"))
                return string.Format("!00{0:X2}00", body == "L1" ? HighLatch : LowLatch);
            if (lead == '$' && body == "C")
            {
                HighLatch = LowLatch = 0;
                return "!" + AA;
            }
            if (lead == '~' && body == "4P")
                return "!" + AA + PowerOnValue.ToString(OutputMask > 0xFF ? "X4" : "X2");
            if (lead == '$' && body == "6")
                return string.Format("!{0:X2}{1:X2}00", Outputs, Inputs);
            if (lead == '@' && body == "")
                return string.Format(">{0:X2}{1:X2}", Outputs, Inputs);
            if ((lead == '@' && body.Length == 2 || lead == '#' && body.Length == 4 && body.StartsWith("00"))
                && Hex(body.Substring(body.Length - 2), out value))
            {
                if (HostWatchdogTimeout)
                    return "!" + AA;
                Outputs = value & OutputMask;
                return ">";
            }
            return base.Command(lead, body);
        }
    }
}
