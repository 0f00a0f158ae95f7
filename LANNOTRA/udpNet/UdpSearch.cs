/*
 * Creates, tracks and closes UDP sockets by integer handle, so callers never hold a UdpClient.
 * CreateUDPSocket stores each new client in the shared sockets table. SendUdpBroadcast and
 * CheckUdpSearchReply look the client up by handle. CloseUDPSocket removes the entry and then
 * closes the client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace udpNet
{
    // The UDP socket calls Utility.UDPSearch makes, keyed by an int handle.
    public static class UdpSearch
    {
        // Where the search string goes: the broadcast by default; the environment variable
        // UDPSEARCH_ADDRESS (or this field) points it elsewhere, e.g. 127.0.0.1.
        public static string DestinationAddress = Environment.GetEnvironmentVariable("UDPSEARCH_ADDRESS") ?? "255.255.255.255";
        /// <summary>
        /// Maps each handle to its client. Additions and removals take a lock on this dictionary.
        /// </summary>
        static Dictionary<int, UdpClient> sockets = new Dictionary<int, UdpClient>();
        static int lastHandle = 0;

        public static int CreateUDPSocket(string localIP, int localPort)
        {
            try
            {
                // An empty or null localIP binds to every local interface.
                IPAddress ip = String.IsNullOrEmpty(localIP) ? IPAddress.Any : IPAddress.Parse(localIP);
                UdpClient client = new UdpClient(new IPEndPoint(ip, localPort));
                client.EnableBroadcast = true;
                lock (sockets)
                {
                    // Handles start at 1 and only increase, so a failed create's -1 can never
                    // collide with a real handle.
                    sockets[++lastHandle] = client;
                    return lastHandle;
                }
            }
            catch (SocketException)
            {
                return -1;
            }
        }

        public static int SendUdpBroadcast(int sock, string data, int len, int destPort)
        {
            UdpClient client;
            if (!sockets.TryGetValue(sock, out client)) return -1;
            // Only the first len characters are sent, encoded as ASCII, which turns any non-ASCII
            // character into '?'.
            byte[] buf = Encoding.ASCII.GetBytes(data.Substring(0, len));
            try
            {
                return client.Send(buf, buf.Length, new IPEndPoint(IPAddress.Parse(DestinationAddress), destPort));
            }
            catch (SocketException)
            {
                return -1;
            }
        }

        public static int CheckUdpSearchReply(int sock, byte[] buf)
        {
            UdpClient client;
            if (!sockets.TryGetValue(sock, out client)) return -1;
            Array.Clear(buf, 0, buf.Length);
            // The method never blocks: it returns 0 when no datagram is waiting, leaving buf all
            // zeros.
            if (client.Available <= 0) return 0;
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            byte[] data = client.Receive(ref from);
            // A longer datagram is cut to fit; for example, a 300-byte reply into a 256-byte buf
            // returns 256.
            int n = Math.Min(data.Length, buf.Length);
            Array.Copy(data, buf, n);
            return n;
        }

        public static void CloseUDPSocket(int sock)
        {
            UdpClient client;
            lock (sockets)
            {
                // Unknown handles are ignored. The client is closed outside the lock, after its
                // entry is gone.
                if (!sockets.TryGetValue(sock, out client)) return;
                sockets.Remove(sock);
            }
            client.Close();
        }
    }
}
