/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON addressable serial converter.
 */
namespace ModuleSim
{
    /// <summary>
    /// "$AAAnn" moves the converter to the start address nn (two hex digits); it answers "!nn".
    /// </summary>
    public class SerialConverter : DconModule
    {
        public SerialConverter(string name, int address) : base(name, address)
        {
        }

        protected override string Command(char lead, string body)
        {
            int nn;
            if (lead == '$' && body.Length == 3 && body[0] == 'A' && Hex(body.Substring(1), out nn))
            {
                Address = nn;
                return "!" + AA;
            }
            return base.Command(lead, body);
        }
    }
}
