/*
 * Checks the DCON data logger against host traffic that the simulator writes onto the line. The
 * WES_Logger plug-in is loaded through Utility.LoadDLL and driven by a timer, and IOAPI.LogDCON
 * runs on a background thread for the timeout and error-reply cases. A LogTail notes each log
 * file's size when it is made, so NewLines returns only lines written afterwards, cut after the
 * time prefix. The cycle regex then splits each line into the exchange and its dT0 and dT1 times.
 * The exchanges are compared with the commands the hosts send and the replies the held modules
 * give.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The data logger: the plug-in as the program loads it, and the rules of IOAPI.LogDCON, over a
    /// host's DCON traffic that the simulator writes onto the line (stubs/ModuleSim/HostTraffic.cs).
    /// </summary>
    public class LoggerTests : IClassFixture<SimulatedLine>
    {
        /// <summary>
        /// 9600 baud, no parity, 8 data bits, 1 stop bit, used by every host in these tests.
        /// </summary>
        static readonly LineSettings N81 = LineSettings.Parse(9600, "N81");
        readonly SimulatedLine line;

        public LoggerTests(SimulatedLine line)
        {
            this.line = line;
            // Makes sure the log folder exists, since LogTail's Directory.GetFiles throws when it
            // doesn't.
            Directory.CreateDirectory(Document.logPath);
        }

        // the simulator's end of SimulatedLine's pty pair
        string SimulatorPath
        {
            get { return "/tmp/modulesim-tests-" + line.Port; }
        }

        /// <summary>The lines the log files of one Document.TLog tag gain after it is made.</summary>
        class LogTail
        {
            readonly string tag;
            /// <summary>
            /// Maps each file path to its length when the tail was made; a file created later has
            /// no entry.
            /// </summary>
            readonly Dictionary<string, long> sizes = new Dictionary<string, long>();

            public LogTail(string tag)
            {
                this.tag = tag;
                foreach (string file in Files())
                    sizes[file] = new FileInfo(file).Length;
            }

            string[] Files()
            {
                return Directory.GetFiles(Document.logPath, tag + "_Log_*.txt");
            }

            /// <summary>What each new line logged, without the time TLog puts before "-> ".</summary>
            public List<string> NewLines()
            {
                List<string> lines = new List<string>();
                foreach (string file in Files())
                {
                    long from;
                    // TryGetValue leaves from at 0 for a file that didn't exist when the tail was
                    // made, so that file is read whole.
                    sizes.TryGetValue(file, out from);
                    using (StreamReader r = new StreamReader(file))
                    {
                        // The seek is done before the first ReadLine, so the reader's buffer
                        // starts at the old end of the file.
                        r.BaseStream.Seek(from, SeekOrigin.Begin);
                        string l;
                        while ((l = r.ReadLine()) != null)
                            lines.Add(l.Substring(l.IndexOf("-> ") + 3));
                    }
                }
                return lines;
            }
        }

        // "<command>  <replies>  ,dT0[<response time>ms], dT1[<time to the next command>ms]"
        static readonly Regex cycle = new Regex(@"^(.*),dT0\[([0-9.]+)ms\], dT1\[([0-9.]+)ms\]$");

        static string Exchange(string logged)
        {
            // Returns group 1, the command and its replies; a line the regex doesn't match gives
            // an empty string.
            return cycle.Match(logged).Groups[1].Value;
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too, and throws IndexOutOfRangeException when no control
            // has the name.
            return (T)form.Controls.Find(name, true)[0];
        }

        // runs the hosts' traffic, one after the other, while LogDCON listens on the line's port
        void LogDCON(int cmdTimeout, params HostTraffic[] hosts)
        {
            // Opens the simulated port at 9600 baud for LogDCON to listen on.
            IOAPI.uart_Open(line.Port, 9600, 8, 0, 1);
            CIO io = new CIO();
            io.usePort = line.Port;
            io.useInterface = 0;
            // LogDCON keeps reading until the port is closed, so it runs on its own thread while
            // the hosts send. Closing the port after the hosts finish is what ends it.
            Thread logger = new Thread(() =>
            {
                try
                {
                    IOAPI.LogDCON(io, cmdTimeout, 1000, true);
                }
                catch (InvalidOperationException)
                {
                    // the port was closed between the loop's IsOpen and its read
                }
            });
            logger.Start();
            foreach (HostTraffic host in hosts)
            {
                // Hosts run one after another, each waited for and stopped before the next starts.
                host.Start(SimulatorPath, line.Sim.Modules);
                host.Wait();
                host.Stop();
            }
            IOAPI.uart_Close(line.Port);
            logger.Join();
        }

        [Fact]
        public void TheLoggerPlugInLogsEachCommandOfTheHostsTrafficWithItsReplyAndResponseTimes()
        {
            line.Hold(new AnalogInputModule("7017", 1, 8), new DigitalIOModule("7050", 2, 7));
            // sOption is static and line.Option below changes the search options, so it is saved
            // here and put back in finally.
            SearchComportOption saved = Utility.sOption;
            line.Option(0, 0);
            HostTraffic host = new HostTraffic(N81, 100, new[] { "$01M", "#01", "$02M", "@02", "$01F" }) { Rounds = 1 };
            LogTail dcon = new LogTail("DCON");
            List<string> shown = new List<string>();
            Exception failure = null;
            // LoadDLL doesn't return while the logger window is open, so this timer's Tick drives
            // the window. It waits for the Logger_W32 form, sets a 300 ms command timeout and
            // starts logging. It then plays the host traffic, stops, copies the shown lines and
            // closes the window.
            System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer { Interval = 100 };
            driver.Tick += delegate
            {
                Form logger = Application.OpenForms["Logger_W32"];
                if (logger == null)
                    return;
                driver.Stop();
                try
                {
                    Find<NumericUpDown>(logger, "cmdTimeout").Value = 300;
                    Find<Button>(logger, "start").PerformClick();
                    host.Start(SimulatorPath, line.Sim.Modules);
                    host.Wait();
                    host.Stop();
                    Find<Button>(logger, "stop").PerformClick();
                    shown.AddRange(Find<ListBox>(logger, "lines").Items.Cast<string>());
                }
                catch (Exception e)
                {
                    // The exception is kept and asserted null after LoadDLL returns. The window is
                    // still closed below, so LoadDLL can return.
                    failure = e;
                }
                logger.Close();
            };
            driver.Start();
            bool loaded;
            try
            {
                loaded = Utility.LoadDLL(Platform.GetAppPath() + @"\system\ioLib\WES_Logger.dll", "LANNOTRA", "Logger_W32");
            }
            finally
            {
                driver.Dispose();
                Utility.sOption = saved;
            }

            Assert.True(loaded);
            Assert.Null(failure);
            List<string> logged = dcon.NewLines();
            // Five commands are sent, but only these four exchanges are expected and $01F doesn't
            // appear. Each command is followed by two spaces, its reply, and two more spaces. #01
            // returns eight +00.000 readings, one per channel of the 7017.
            Assert.Equal(new[] { "$01M  !017017  ", "#01  >" + string.Concat(Enumerable.Repeat("+00.000", 8)) + "  ", "$02M  !027050  ", "@02  >0000  " },
                logged.Select(Exchange));
            foreach (string l in logged)
            {
                Match m = cycle.Match(l);
                // a command and its reply read in one piece (a busy machine) give a dT0 near 0
                Assert.InRange(double.Parse(m.Groups[2].Value), 0, double.Parse(m.Groups[3].Value));
            }
            // The window shows each line as "DCON: " (six characters), its time and "-> ". Cutting
            // the time out leaves the file's text, so the window and the file must list the same
            // exchanges in the same order.
            Assert.Equal(logged.Select(l => "DCON: " + l), shown.Select(s => s.Substring(0, 6) + s.Substring(s.IndexOf("-> ") + 3)));
        }

        [Fact]
        public void ACommandWithNoReplyWithinTheTimeoutIsLoggedAsCmdTimeout()
        {
            line.Hold(new AnalogInputModule("7017", 1, 8));
            LogTail dcon = new LogTail("DCON");
            LogTail timeouts = new LogTail("Cmd_Timeout_DCON");

            // The first host's $01M is answered after 10 ms, and no module answers $09M. The
            // second host's replies arrive 200 ms late, beyond the 80 ms timeout. So only the
            // first $01M reaches the DCON log, while $09M and one late $01M go to
            // Cmd_Timeout_DCON.
            LogDCON(80, new HostTraffic(N81, 300, new[] { "$01M", "$09M" }) { Rounds = 1, ReplyDelay = 10 },
                new HostTraffic(N81, 300, new[] { "$01M", "$01M" }) { Rounds = 1, ReplyDelay = 200 });

            Assert.Equal(new[] { "$01M  !017017  " }, dcon.NewLines().Select(Exchange));
            Assert.Equal(new[] { "$09M  ", "$01M  !017017  " }, timeouts.NewLines().Select(Exchange));
        }

        [Fact]
        public void AnErrorReplyBesideAValidReplyIsLoggedAsResultStringError()
        {
            // two modules at address 1: the analog module reads its channels, the digital one refuses "#01"
            line.Hold(new AnalogInputModule("7017", 1, 1), new DigitalIOModule("7050", 1, 7));
            LogTail errors = new LogTail("Result_String_Error_Cmd_DCON");

            // #01 draws two replies, the 7017's reading and the "?01" refusal. That pair is what
            // the error log is expected to hold.
            LogDCON(300, new HostTraffic(N81, 100, new[] { "#01", "$01F" }) { Rounds = 1 });

            Assert.Equal(new[] { "#01  >+00.000  ?01  " }, errors.NewLines().Select(Exchange));
        }
    }
}
