/*
 * STAND-IN for a host that polls I/O modules (see Simulator.cs), so that a data logger listening
 * on the line has traffic to hear. It sends its DCON commands in turn to the simulated modules and
 * writes each command and every reply onto the simulator's end of the pty pair, so the program's
 * end hears both directions, as a listener on an RS-485 line would. Config line (see Config.cs):
 *   host <baud> <format> <interval ms> <command> ...      e.g.  host 9600 N81 200 $01M #01 $09M
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace ModuleSim
{
    /// <summary>
    /// A host on the line: every Interval ms it sends the next command of Commands (CR added) with
    /// its own line settings; each module that hears those settings and answers the command
    /// replies ReplyDelay ms later. A module that answers nothing leaves the command unanswered.
    /// </summary>
    public class HostTraffic
    {
        public readonly List<string> Commands;
        public LineSettings Line;
        public int Interval;                // ms from one command to the next
        public int ReplyDelay = 10;         // ms a module takes to answer
        public int Rounds;                  // times the list is sent; 0: until stopped
        public TextWriter Log;              // each command and its replies, when set

        List<Module> modules;
        int fd = -1;
        Thread thread;
        volatile bool running;

        public HostTraffic(LineSettings line, int interval, IEnumerable<string> commands)
        {
            Line = line;
            Interval = interval;
            Commands = new List<string>(commands);
        }

        /// <summary>From the words of a config line "host baud format interval command ...".</summary>
        public static HostTraffic Parse(string[] w)
        {
            return new HostTraffic(LineSettings.Parse(int.Parse(w[1]), w[2]), int.Parse(w[3]), new ArraySegment<string>(w, 4, w.Length - 4));
        }

        /// <param name="path">the simulator's end of the pty pair</param>
        /// <param name="modules">the modules on the line (the simulator's)</param>
        public void Start(string path, List<Module> modules)
        {
            this.modules = modules;
            fd = Native.open(path, 2 | 0x100);     // O_RDWR | O_NOCTTY
            if (fd < 0)
                throw new IOException("cannot open " + path);
            running = true;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Waits until the last round has been sent.</summary>
        public void Wait()
        {
            thread.Join();
        }

        public void Stop()
        {
            running = false;
            thread.Join();
            Native.close(fd);
            fd = -1;
        }

        void Run()
        {
            for (int round = 0; running && (Rounds == 0 || round < Rounds); round++)
            {
                foreach (string command in Commands)
                {
                    if (!running)
                        break;
                    byte[] frame = Encoding.ASCII.GetBytes(command + "\r");
                    Native.write(fd, frame, (IntPtr)frame.Length);
                    Thread.Sleep(ReplyDelay);
                    List<string> shown = new List<string>();
                    foreach (byte[] reply in Replies(frame))
                    {
                        Native.write(fd, reply, (IntPtr)reply.Length);
                        shown.Add(Encoding.ASCII.GetString(reply).Replace("\r", "\\r"));
                    }
                    if (Log != null)
                        Log.WriteLine("host {0} {1}\\r -> {2}", Line, command, shown.Count == 0 ? "(no reply)" : string.Join(" ", shown));
                    Thread.Sleep(Math.Max(0, Interval - ReplyDelay));
                }
            }
        }

        // every module that hears the host answers for itself (two at one address both reply)
        List<byte[]> Replies(byte[] frame)
        {
            List<byte[]> replies = new List<byte[]>();
            lock (modules)
            {
                foreach (Module m in modules)
                {
                    Answer(m, frame, replies);
                    foreach (Module member in m.Members)
                        Answer(member, frame, replies);
                }
            }
            return replies;
        }

        void Answer(Module m, byte[] frame, List<byte[]> replies)
        {
            byte[] reply = m.Hears(Line) ? m.Answer(frame) : null;
            if (reply != null)
                replies.Add(reply);
        }
    }
}
