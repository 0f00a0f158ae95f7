/*
 * STAND-IN for real network I/O modules: it listens where the modules would hear the library's UDP
 * search (port 57188), on 127.0.0.1 only, and answers the search string with one datagram per
 * network module it holds (see NetworkModule.cs), sent back to the searcher's address and port.
 * Config line (see Config.cs):  net <ID> <IP> [alias=<alias>] [mbid=<id>] [mport=<port>] [mac=<mac>]
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ModuleSim
{
    public class UdpResponder
    {
        public const int SearchPort = 57188;
        public const string SearchCommand = "LANNOTRA7188E,00\r";   // what Utility.UDPSearch sends

        public readonly List<NetworkModule> Modules;
        public System.IO.TextWriter Log;    // each search and the replies, when set

        UdpClient socket;
        Thread thread;

        public UdpResponder(IEnumerable<NetworkModule> modules)
        {
            Modules = new List<NetworkModule>(modules);
        }

        public void Start()
        {
            socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, SearchPort));
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            socket.Close();
            thread.Join();
        }

        void Run()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = socket.Receive(ref from);
                    if (Encoding.ASCII.GetString(data) != SearchCommand)
                        continue;
                    lock (Modules)
                    {
                        foreach (NetworkModule m in Modules)
                        {
                            byte[] reply = Encoding.ASCII.GetBytes(m.SearchReply());
                            socket.Send(reply, reply.Length, from);
                            if (Log != null)
                                Log.WriteLine("UDP search from {0} -> {1}", from, m.SearchReply().Replace("\r", "\\r"));
                        }
                    }
                }
            }
            catch (SocketException)             // closed by Stop
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
