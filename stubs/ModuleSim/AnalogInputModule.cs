/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON analog-input module.
 */
using System.Text;

namespace ModuleSim
{
    /// <summary>
    /// Analog inputs read in engineering units: "#AA" gives every channel, "#AAN" channel N.
    /// Tests and the config set the readings in Values.
    /// </summary>
    public class AnalogInputModule : DconModule
    {
        public double[] Values;
        public string ValueFormat = "+00.000;-00.000";     // the reading of the +/-10 V range

        public AnalogInputModule(string name, int address, int channels) : base(name, address)
        {
            Values = new double[channels];
            TypeCode = 0x08;
        }

        protected override string Command(char lead, string body)
        {
            if (lead == '#' && body == "")
            {
                StringBuilder sb = new StringBuilder(">");
                foreach (double v in Values)
                    sb.Append(v.ToString(ValueFormat, System.Globalization.CultureInfo.InvariantCulture));
                return sb.ToString();
            }
            int ch;
            if (lead == '#' && body.Length == 1 && Hex(body, out ch) && ch < Values.Length)
                return ">" + Values[ch].ToString(ValueFormat, System.Globalization.CultureInfo.InvariantCulture);
            return base.Command(lead, body);
        }
    }
}
