/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON analog-output module.
 */
using System.Globalization;

namespace ModuleSim
{
    /// <summary>
    /// Analog outputs in engineering units: "#AAN(data)" sets channel N (data "+05.000"; reply
    /// ">"), "$AA8N" reads the output of channel N back ("!AA+05.000"). A channel the module
    /// lacks or data that is no number gives "?AA".
    /// </summary>
    public class AnalogOutputModule : DconModule
    {
        public double[] Outputs;
        public string ValueFormat = "+00.000;-00.000";     // the data of the +/-10 V range

        public AnalogOutputModule(string name, int address, int channels) : base(name, address)
        {
            Outputs = new double[channels];
            TypeCode = 0x33;
        }

        protected override string Command(char lead, string body)
        {
            int ch;
            double value;
            if (lead == '#' && body.Length > 1 && Hex(body.Substring(0, 1), out ch) && ch < Outputs.Length
                && double.TryParse(body.Substring(1), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out value))
            {
                Outputs[ch] = value;
                return ">";
            }
            if (lead == '$' && body.Length == 2 && body[0] == '8' && Hex(body.Substring(1), out ch) && ch < Outputs.Length)
                return "!" + AA + Outputs[ch].ToString(ValueFormat, CultureInfo.InvariantCulture);
            return base.Command(lead, body);
        }
    }
}
