/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON vibrating-wire sensor module.
 */
namespace ModuleSim
{
    /// <summary>
    /// The measurement frequency range: "$AAVSn" sets it (n: 0 = 4-6 kHz, 1 = 6-8 kHz ... 4 =
    /// 12-14 kHz) and answers "!AA"; "$AAVS" reads it as "!AAn".
    /// </summary>
    public class VibratingWireModule : DconModule
    {
        public int FreqIndex;

        public VibratingWireModule(string name, int address) : base(name, address)
        {
        }

        protected override string Command(char lead, string body)
        {
            if (lead == '$' && body == "VS")
                return "!" + AA + FreqIndex;
            if (lead == '$' && body.Length == 3 && body.StartsWith("VS") && body[2] >= '0' && body[2] <= '4')
            {
                FreqIndex = body[2] - '0';
                return "!" + AA;
            }
            return base.Command(lead, body);
        }
    }
}
