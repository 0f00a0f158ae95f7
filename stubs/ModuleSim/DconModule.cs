/*
 * STAND-IN for real I/O modules (see Simulator.cs): a module that speaks the ASCII (DCON)
 * protocol. Commands are "<lead><AA><body>[checksum]\r", replies "!AA...", ">..." or "?AA",
 * each ending with CR; with the checksum on, both carry the two hex digits of their byte sum.
 * In INIT mode (INIT* grounded at power-up) it hears address 00 at 9600 (an 87K module: 115200)
 * N81 without checksum, and keeps its own settings, which "$002" reports and "%" changes, for
 * normal mode.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace ModuleSim
{
    public class DconModule : Module
    {
        public bool Checksum;               // commands and replies carry the byte sum
        public int TypeCode;                // TT of "$AA2"
        public int DataFormat;              // FF of "$AA2" without the checksum bit (0x40)
        public int SupportedProtocol;       // "$AAP" digits: protocols it can speak, and the one in use
        public int UsedProtocol;
        public bool InitPin;                // INIT* grounded (INIT mode): "%" may change baud rate, format and checksum
        public int ChannelEnable = 0xFF;    // "$AA5VV": the analog input channels in use

        public DconModule(string name, int address) : base(name, address)
        {
        }

        // In INIT mode it hears the INIT settings instead of its own.
        public override bool Hears(LineSettings port)
        {
            if (!InitPin)
                return base.Hears(port);
            return port.Baud == (Name.StartsWith("87") ? 115200 : 9600) && port.DataBits == 8 && port.Parity == Parity.None;
        }

        public override byte[] Answer(byte[] frame)
        {
            string cmd = Encoding.ASCII.GetString(frame);
            if (!cmd.EndsWith("\r") || cmd.Length < 4 || "$#%@~".IndexOf(cmd[0]) < 0)
                return null;
            cmd = cmd.Substring(0, cmd.Length - 1);
            bool sum = Checksum && !InitPin;
            if (sum)
            {
                if (cmd.Length < 5 || Sum(cmd.Substring(0, cmd.Length - 2)) != cmd.Substring(cmd.Length - 2))
                    return null;
                cmd = cmd.Substring(0, cmd.Length - 2);
            }
            int address;
            if (!Hex(cmd.Substring(1, 2), out address) || address != (InitPin ? 0 : Address))
                return null;
            string reply = Command(cmd[0], cmd.Substring(3)) ?? "?" + AA;
            if (sum)
                reply += Sum(reply);
            return Encoding.ASCII.GetBytes(reply + "\r");
        }

        public override string ToString()
        {
            return base.ToString() + (InitPin ? ", INIT mode" : "");
        }

        protected string AA
        {
            get { return Address.ToString("X2"); }
        }

        /// <summary>
        /// The reply without checksum and CR to "lead AA body", or null for a command this module
        /// does not know (it then answers "?AA"). Subclasses answer their own and pass the rest here.
        /// </summary>
        protected virtual string Command(char lead, string body)
        {
            if (lead == '$' && body == "M")
                return "!" + AA + Name;
            if (lead == '$' && body == "F")
                return "!" + AA + Firmware;
            if (lead == '$' && body == "2")
                return string.Format("!{0}{1:X2}{2:X2}{3:X2}", AA, TypeCode, CC, Format);
            if (lead == '$' && body == "P")
                return string.Format("!{0}{1}{2}", AA, SupportedProtocol, UsedProtocol);
            int n;
            if (lead == '$' && body.Length == 2 && body[0] == 'P' && InitPin && Hex(body.Substring(1), out n))
            {
                UsedProtocol = n;       // "$AAPn": the protocol for normal mode, set in INIT mode
                return "!" + AA;
            }
            if (lead == '$' && body.Length == 3 && body[0] == '5' && Hex(body.Substring(1), out n))
            {
                ChannelEnable = n;
                return "!" + AA;
            }
            if (lead == '%' && body.Length == 8)
                return SetConfiguration(body);
            return null;
        }

        int Format
        {
            get { return DataFormat | (Checksum ? 0x40 : 0); }
        }

        static readonly string[] formats = { "N81", "N82", "E81", "O81" };

        // CC: the baud rate code, and in bits 6-7 the character format (an index into formats)
        int CC
        {
            get { return BaudCode(Line.Baud) | (Line.StopBits == 2 ? 1 : Line.Parity == Parity.Even ? 2 : Line.Parity == Parity.Odd ? 3 : 0) << 6; }
        }

        // "%AANNTTCCFF": new address, type code, baud rate code and format, data format (bit 6:
        // checksum). Baud rate, format and checksum change only with INIT* grounded, as on a device.
        string SetConfiguration(string body)
        {
            int nn, tt, cc, ff;
            if (!Hex(body.Substring(0, 2), out nn) || !Hex(body.Substring(2, 2), out tt)
                || !Hex(body.Substring(4, 2), out cc) || !Hex(body.Substring(6, 2), out ff) || BaudRate(cc & 0x3F) == 0)
                return null;
            if (!InitPin && (cc != CC || (ff & 0x40) != (Format & 0x40)))
                return null;
            Address = nn;
            TypeCode = tt;
            Line = LineSettings.Parse(BaudRate(cc & 0x3F), formats[cc >> 6]);
            DataFormat = ff & ~0x40;
            Checksum = (ff & 0x40) != 0;
            return "!" + AA;
        }

        // the baud rate codes of "$AA2": 03 = 1200 ... 0A = 115200
        static readonly int[] rates = { 0, 0, 0, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        public static int BaudCode(int baud)
        {
            return Array.IndexOf(rates, baud);
        }

        public static int BaudRate(int code)
        {
            return code >= 0 && code < rates.Length ? rates[code] : 0;
        }

        public static bool Hex(string s, out int value)
        {
            return int.TryParse(s, System.Globalization.NumberStyles.AllowHexSpecifier, null, out value);
        }

        public static string Sum(string s)
        {
            int sum = 0;
            foreach (char c in s)
                sum += c;
            return (sum & 0xFF).ToString("X2");
        }
    }
}
