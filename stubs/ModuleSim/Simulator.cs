/*
 * STAND-IN for real I/O modules. Nothing here is device code: it plays a set of modules on one
 * end of a socat pty pair so that the program's search and its module commands can run without
 * hardware. Start the pair first:
 *   socat pty,link=/dev/ttyUSB7,rawer pty,link=/tmp/modulesim,rawer
 * The program opens /dev/ttyUSB7 (with stubs/ptyshim preloaded); the simulator opens
 * /tmp/modulesim and reads the program's line settings from /dev/ttyUSB7.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ModuleSim
{
    /// <summary>
    /// The line: it collects the bytes of one request (a frame ends after an idle gap), reads the
    /// line settings the program sent it with, and gives it to every module that hears them; a
    /// module whose address, protocol or checksum does not fit stays silent.
    /// </summary>
    public class Simulator
    {
        public readonly List<Module> Modules;
        public int Gap = 3;                 // ms of idle line that end a frame
        public TextWriter Log;              // each frame and reply, when set

        readonly string path;
        readonly string portPath;
        int fd = -1;
        PortLine port;
        Thread thread;
        volatile bool running;

        /// <param name="path">the simulator's end of the pty pair</param>
        /// <param name="portPath">the program's end, whose line settings the frames come with</param>
        public Simulator(string path, string portPath, IEnumerable<Module> modules)
        {
            this.path = path;
            this.portPath = portPath;
            Modules = new List<Module>(modules);
        }

        public void Start()
        {
            fd = Native.open(path, 2 | 0x100);     // O_RDWR | O_NOCTTY
            if (fd < 0)
                throw new IOException("cannot open " + path);
            port = new PortLine(portPath);
            running = true;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Waits until the pty pair goes away (socat ends).</summary>
        public void Wait()
        {
            thread.Join();
        }

        public void Stop()
        {
            running = false;
            thread.Join();
            port.Dispose();
            Native.close(fd);
            fd = -1;
        }

        void Run()
        {
            List<byte> frame = new List<byte>();
            byte[] buf = new byte[1024];
            Native.PollFd[] fds = { new Native.PollFd { fd = fd, events = Native.POLLIN } };
            while (running)
            {
                if (Native.poll(fds, 1, frame.Count == 0 ? 50 : Gap) > 0)
                {
                    int n = (int)Native.read(fd, buf, (IntPtr)buf.Length);
                    if (n <= 0)
                        break;          // the other end of the pair is gone
                    for (int i = 0; i < n; i++)
                        frame.Add(buf[i]);
                    continue;
                }
                if (frame.Count == 0)
                    continue;
                byte[] reply = Deliver(frame.ToArray(), port.Read());
                if (reply != null)
                    Native.write(fd, reply, (IntPtr)reply.Length);
                frame.Clear();
            }
        }

        /// <summary>The reply of the first module that answers the frame, or null.</summary>
        public byte[] Deliver(byte[] frame, LineSettings line)
        {
            byte[] reply = null;
            lock (Modules)
            {
                foreach (Module m in All())
                {
                    if (m.Hears(line) && (reply = m.Answer(frame)) != null)
                        break;
                }
            }
            if (Log != null)
                Log.WriteLine("{0} {1} -> {2}", line, Show(frame), reply == null ? "(silent)" : Show(reply));
            return reply;
        }

        IEnumerable<Module> All()
        {
            foreach (Module m in Modules)
            {
                yield return m;
                foreach (Module member in m.Members)
                    yield return member;
            }
        }

        // printable ASCII as text, anything else as hex bytes
        static string Show(byte[] b)
        {
            foreach (byte c in b)
                if ((c < 0x20 || c > 0x7E) && c != '\r' && c != '\n')
                    return BitConverter.ToString(b).Replace('-', ' ');
            return System.Text.Encoding.ASCII.GetString(b).Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
