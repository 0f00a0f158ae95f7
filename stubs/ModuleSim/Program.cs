/*
 * STAND-IN for real I/O modules (see Simulator.cs). Usage:
 *   mono ModuleSim.exe                  the modules of modulesim.conf beside the program
 *   mono ModuleSim.exe FILE             the modules of another file
 *   mono ModuleSim.exe "LINE" ...       config lines on the command line (see Config.cs)
 * It logs each request and reply, and ends when the pty pair goes away. A "host" line makes it
 * also poll its modules itself; "net" lines make it answer the UDP search on 127.0.0.1.
 * When a module starts in INIT mode ("init"), it reads its standard input: the line "release"
 * releases INIT* of those modules, as a power reset with INIT* open would; each keeps its present
 * address, baud rate, format, checksum, type and protocol. Started with "&", it reads the
 * terminal once brought back with "fg".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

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
            List<DconModule> init = sim.Modules.OfType<DconModule>().Where(m => m.InitPin).ToList();
            if (init.Count > 0)
            {
                Console.WriteLine("Type \"release\" and Enter to release INIT* (a power reset at the present settings).");
                Thread input = new Thread(() => ReadCommands(sim, init));
                input.IsBackground = true;
                input.Start();
            }
            sim.Wait();
            return 0;
        }

        static void ReadCommands(Simulator sim, List<DconModule> init)
        {
            Native.signal(Native.SIGTTIN, (IntPtr)1);   // SIG_IGN: a job in the background is not stopped when it reads
            TextReader stdin = new StreamReader(Console.OpenStandardInput());
            while (true)
            {
                string command;
                try
                {
                    command = stdin.ReadLine();
                }
                catch (IOException)
                {
                    Thread.Sleep(500);          // a job in the background: the terminal is its own again after "fg"
                    continue;
                }
                if (command == null)
                    return;
                if (command.Trim() != "release")
                    continue;
                lock (sim.Modules)
                    foreach (DconModule m in init)
                    {
                        m.InitPin = false;
                        Console.WriteLine("  INIT* released: " + m);
                    }
            }
        }
    }
}
