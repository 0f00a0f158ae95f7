/*
 * STAND-IN for real I/O modules (see Simulator.cs): which modules the simulator holds, and the
 * pty paths, read from text lines (a file beside the program, or its command line):
 *   pty <simulator end> <program end>
 *   <kind> <ID> <address> <baud> <format> [checksum] [init] [fw=<firmware>] [dip=<hex>] [ch=<channels>]
 *   slot <kind> <ID> <slot>             (a module in a slot of the unit above)
 *   host <baud> <format> <interval ms> <command> ...     (a host polling them, see HostTraffic.cs)
 *   net <ID> <IP> [alias=<alias>] [mbid=<id>] [mport=<port>] [mac=<mac>]   (see UdpResponder.cs)
 * Kinds: ai, tc, mtc (analog input; tc/mtc K thermocouple, DCON/Modbus), dio, diortu (digital
 * I/O), ao, aortu (analog output), cf, cfrtu (counters), rtu, ascii (Modbus RTU, Modbus ASCII),
 * unit (expansion unit, slot count from the last digit of its ID), vw, dali, i752n (vibrating
 * wire, DALI master, serial converter), wifi, ble, tsl (Modbus register maps). Format: N81, N82,
 * E81 or O81.
 * init: a DCON module started with INIT* grounded (see DconModule.cs); the line gives the settings
 * it keeps for normal mode; the line "release" on the simulator's input leaves it (see Program.cs).
 * Addresses are decimal; blank lines and lines starting with '#' are skipped.
 * backplane <slot count> <selection file>: a controller's backplane (see Backplane.cs); the slot
 * lines after it put modules in its slots; its "card" lines are stubs/PACNET's and are skipped.
 */
using System;
using System.Collections.Generic;

namespace ModuleSim
{
    public class Config
    {
        public string SimulatorPath = "/tmp/modulesim";
        public string PortPath = "/dev/ttyUSB7";
        public readonly List<Module> Modules = new List<Module>();
        public HostTraffic Host;
        public readonly List<NetworkModule> NetworkModules = new List<NetworkModule>();

        /// <summary>The kinds of module a line can name; a new kind is one more entry.</summary>
        public static readonly Dictionary<string, Func<string, int, int, Module>> Kinds =
            new Dictionary<string, Func<string, int, int, Module>>
        {
            { "ai", (id, address, ch) => new AnalogInputModule(id, address, ch) },
            { "dio", (id, address, ch) => new DigitalIOModule(id, address, ch) },
            { "rtu", (id, address, ch) => new ModbusModule(id, address, ch) },
            { "ascii", (id, address, ch) => new ModbusModule(id, address, ch) { Ascii = true } },
            { "tc", (id, address, ch) => new AnalogInputModule(id, address, ch) { TypeCode = 0x0F } },
            { "mtc", (id, address, ch) => new ModbusAnalogInputModule(id, address, ch) { TypeCode = 0x0F } },
            { "unit", (id, address, ch) => new ExpansionUnit(id, address, id[id.Length - 1] - '0') },
            { "vw", (id, address, ch) => new VibratingWireModule(id, address) },
            { "dali", (id, address, ch) => new DaliMaster(id, address, ch) },
            { "i752n", (id, address, ch) => new SerialConverter(id, address) },
            { "wifi", (id, address, ch) => new ModbusModule(id, address, 1024) { SsidRegister = 693 } },
            { "ble", (id, address, ch) => new ModbusModule(id, address, 1024) },
            { "tsl", (id, address, ch) => new ModbusModule(id, address, 1024) },
            { "ao", (id, address, ch) => new AnalogOutputModule(id, address, ch) },
            { "aortu", (id, address, ch) => new ModbusAnalogOutputModule(id, address, ch) },
            { "cf", (id, address, ch) => new CounterModule(id, address, ch) { Inputs = { Rate = 10 } } },
            { "cfrtu", (id, address, ch) => new ModbusCounterModule(id, address, ch) { Inputs = { Rate = 10 } } },
            { "diortu", (id, address, ch) => new ModbusDigitalIOModule(id, address, ch) },
        };

        public void Add(string line)
        {
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
                return;
            if (w[0] == "pty")
            {
                SimulatorPath = w[1];
                PortPath = w[2];
                return;
            }
            if (w[0] == "host")
            {
                Host = HostTraffic.Parse(w);
                return;
            }
            if (w[0] == "net")
            {
                NetworkModules.Add(NetworkModule.Parse(w));
                return;
            }
            if (w[0] == "slot")
            {
                ExpansionUnit unit = (ExpansionUnit)Modules[Modules.Count - 1];
                unit.Slots[int.Parse(w[3])] = (DconModule)Kinds[w[1]](w[2], 0, 8);
                return;
            }
            if (w[0] == "backplane")
            {
                Modules.Add(new Backplane(w[2]));
                return;
            }
            if (w[0] == "card")
                return;
            Dictionary<string, string> opts = new Dictionary<string, string>();
            for (int i = 5; i < w.Length; i++)
            {
                int eq = w[i].IndexOf('=');
                opts[eq < 0 ? w[i] : w[i].Substring(0, eq)] = eq < 0 ? "" : w[i].Substring(eq + 1);
            }
            Module m = Kinds[w[0]](w[1], int.Parse(w[2]), opts.ContainsKey("ch") ? int.Parse(opts["ch"]) : 8);
            m.Line = LineSettings.Parse(int.Parse(w[3]), w[4]);
            if (opts.ContainsKey("fw"))
                m.Firmware = opts["fw"];
            DconModule dcon = m as DconModule;
            if (dcon != null)
            {
                dcon.Checksum = opts.ContainsKey("checksum");
                dcon.InitPin = opts.ContainsKey("init");
            }
            if (m is ExpansionUnit && opts.ContainsKey("dip"))
                ((ExpansionUnit)m).Dip = Convert.ToInt32(opts["dip"], 16);
            Modules.Add(m);
        }
    }
}
