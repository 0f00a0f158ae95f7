/*
 * STAND-IN for real I/O modules (see Simulator.cs). Usage:
 *   mono ModuleSim.exe                  the modules of modulesim.conf beside the program
 *   mono ModuleSim.exe FILE             the modules of another file
 *   mono ModuleSim.exe "LINE" ...       config lines on the command line (see Config.cs)
 * It logs each request and reply, and ends when the pty pair goes away. A "host" line makes it
 * also poll its modules itself; "net" lines make it answer the UDP search on 127.0.0.1.
 */
using System;
using System.IO;

namespace ModuleSim
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Config config = new Config();
            if (args.Length == 0)
                args = new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modulesim.conf") };
            foreach (string a in args)
            {
                if (a.IndexOf(' ') >= 0)
                    config.Add(a);
                else
                    foreach (string line in File.ReadAllLines(a))
                        config.Add(line);
            }
            Simulator sim = new Simulator(config.SimulatorPath, config.PortPath, config.Modules);
            sim.Log = Console.Out;
            Console.WriteLine("ModuleSim, a stand-in for I/O modules, on {0} (the program opens {1}):",
                config.SimulatorPath, config.PortPath);
            foreach (Module m in config.Modules)
            {
                Console.WriteLine("  " + m);
                foreach (Module member in m.Members)
                    Console.WriteLine("    " + member);
            }
            sim.Start();
            if (config.Host != null)
            {
                config.Host.Log = Console.Out;
                config.Host.Start(config.SimulatorPath, sim.Modules);
            }
            if (config.NetworkModules.Count > 0)
            {
                UdpResponder udp = new UdpResponder(config.NetworkModules);
                udp.Log = Console.Out;
                foreach (NetworkModule net in config.NetworkModules)
                    Console.WriteLine("  " + net);
                udp.Start();
            }
            sim.Wait();
            return 0;
        }
    }
}
