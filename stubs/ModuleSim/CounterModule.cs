/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON counter/frequency module.
 */
namespace ModuleSim
{
    /// <summary>
    /// Counter inputs (see PulseInputs): "#AAN" reads counter N (">" and 8 hex digits), "$AA6N"
    /// clears it ("!AA"). A channel the module lacks gives "?AA".
    /// </summary>
    public class CounterModule : DconModule
    {
        public readonly PulseInputs Inputs;

        public CounterModule(string name, int address, int channels) : base(name, address)
        {
            Inputs = new PulseInputs(channels);
            TypeCode = 0x50;
        }

        protected override string Command(char lead, string body)
        {
            int ch;
            if (lead == '#' && body.Length == 1 && Hex(body, out ch) && ch < Inputs.Counts.Length)
            {
                Inputs.Advance();
                return ">" + Inputs.Counts[ch].ToString("X8");
            }
            if (lead == '$' && body.Length == 2 && body[0] == '6' && Hex(body.Substring(1), out ch) && ch < Inputs.Counts.Length)
            {
                Inputs.Clear(ch);
                return "!" + AA;
            }
            return base.Command(lead, body);
        }
    }
}
