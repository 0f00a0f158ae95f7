/*
 * STAND-IN for real network I/O modules (see UdpResponder.cs): the settings an Ethernet module
 * reports when a search string reaches it on UDP.
 */
using System.Text;

namespace ModuleSim
{
    /// <summary>
    /// A network module's settings, and its reply to the search: comma-separated KEY=value fields,
    /// NAME first, ending with CR.
    /// </summary>
    public class NetworkModule
    {
        public string Name;                 // the module ID it reports
        public string Alias = "";
        public bool Dhcp;
        public string IP;
        public string Mask = "255.255.255.0";
        public string Gateway = "127.0.0.1";
        public string MAC = "00:0D:E0:00:00:01";
        public string Firmware = "B100";
        public string BuildDate = "Jan 05 2026";
        public int ModbusPort = 502;
        public int ModbusId = 1;
        public int WebPort = 80;

        public NetworkModule(string name, string ip)
        {
            Name = name;
            IP = ip;
        }

        /// <summary>From the words of a config line "net ID IP [alias=..] [mbid=..] [mport=..] [mac=..]".</summary>
        public static NetworkModule Parse(string[] w)
        {
            NetworkModule m = new NetworkModule(w[1], w[2]);
            for (int i = 3; i < w.Length; i++)
            {
                string[] kv = w[i].Split('=');
                if (kv[0] == "alias")
                    m.Alias = kv[1];
                else if (kv[0] == "mbid")
                    m.ModbusId = int.Parse(kv[1]);
                else if (kv[0] == "mport")
                    m.ModbusPort = int.Parse(kv[1]);
                else if (kv[0] == "mac")
                    m.MAC = kv[1];
            }
            return m;
        }

        public string SearchReply()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("NAME={0},ALIAS={1},DHCP={2},IP={3},MASK={4},GATEWAY={5},MAC={6},", Name, Alias, Dhcp ? 1 : 0, IP, Mask, Gateway, MAC);
            sb.AppendFormat("VER={0}[{1}],MPORT={2},MBID={3},HTTP={4}\r", Firmware, BuildDate, ModbusPort, ModbusId, WebPort);
            return sb.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0} at {1} (Modbus TCP port {2}, ID {3})", Name, IP, ModbusPort, ModbusId);
        }
    }
}
