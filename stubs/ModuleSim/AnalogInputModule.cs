/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON analog-input module.
 */
using System.Collections.Generic;
using System.Text;

namespace ModuleSim
{
    /// <summary>
    /// Analog inputs read in engineering units: "#AA" gives every channel, "#AAN" channel N, each
    /// in the format of the range its type code (TT of "$AA2") selects; a reading above the range
    /// is "+9999", below it "-0000". "~AAEO" reads and "~AAEOn" sets the thermocouple open-wire
    /// detection (0 or 1). Tests and the config set the readings in Values.
    /// </summary>
    public class AnalogInputModule : DconModule
    {
        public double[] Values;
        public bool OpenWireDetection;

        /// <summary>Lowest and highest reading of a type code's range, and its reply format.</summary>
        public class Range
        {
            public double Min, Max;
            public string Format;

            public Range(double min, double max, string format)
            {
                Min = min;
                Max = max;
                Format = format;
            }
        }

        /// <summary>The type codes the simulated modules know; any other reads as +/-10 V.</summary>
        public static readonly Dictionary<int, Range> Ranges = new Dictionary<int, Range>
        {
            { 0x07, new Range(4, 20, "+00.000") },                      // 4 ~ 20 mA
            { 0x08, new Range(-10, 10, "+00.000;-00.000") },            // +/- 10 V
            { 0x0F, new Range(-270, 1372, "+0000.0;-0000.0") },         // K thermocouple, degrees C
        };

        public static Range RangeOf(int typeCode)
        {
            Range r;
            return Ranges.TryGetValue(typeCode, out r) ? r : Ranges[0x08];
        }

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
                    sb.Append(Reading(v));
                return sb.ToString();
            }
            int ch;
            if (lead == '#' && body.Length == 1 && Hex(body, out ch) && ch < Values.Length)
                return ">" + Reading(Values[ch]);
            if (lead == '~' && body == "EO")
                return "!" + AA + (OpenWireDetection ? "1" : "0");
            if (lead == '~' && (body == "EO0" || body == "EO1"))
            {
                OpenWireDetection = body == "EO1";
                return "!" + AA;
            }
            return base.Command(lead, body);
        }

        string Reading(double v)
        {
            Range r = RangeOf(TypeCode);
            if (v > r.Max)
                return "+9999";
            if (v < r.Min)
                return "-0000";
            return v.ToString(r.Format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
