/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON digital input/output module.
 */
namespace ModuleSim
{
    /// <summary>
    /// Digital outputs and inputs as bit masks: "$AA6" and "@AA" read both, "@AA(hh)" and
    /// "#AA00(hh)" set the outputs. Tests and the config set Inputs; the program sets Outputs.
    /// </summary>
    public class DigitalIOModule : DconModule
    {
        public int Outputs;
        public int Inputs;
        public int OutputMask;

        public DigitalIOModule(string name, int address, int outputs) : base(name, address)
        {
            OutputMask = (1 << outputs) - 1;
            TypeCode = 0x40;
        }

        protected override string Command(char lead, string body)
        {
            int value;
            if (lead == '$' && body == "6")
                return string.Format("!{0:X2}{1:X2}00", Outputs, Inputs);
            if (lead == '@' && body == "")
                return string.Format(">{0:X2}{1:X2}", Outputs, Inputs);
            if ((lead == '@' && body.Length == 2 || lead == '#' && body.Length == 4 && body.StartsWith("00"))
                && Hex(body.Substring(body.Length - 2), out value))
            {
                Outputs = value & OutputMask;
                return ">";
            }
            return base.Command(lead, body);
        }
    }
}
