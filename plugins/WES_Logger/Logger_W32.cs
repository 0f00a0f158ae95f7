/*
 * The data logger plug-in (system\ioLib\WES_Logger.dll, class LANNOTRA.Logger_W32). The program's
 * toolbar button "logger" loads it through Utility.LoadDLL, which calls Execute(null, false): a
 * modal window that listens, sending nothing, to the DCON traffic between a host and its modules
 * on the port of the search options (Utility.sOption). Start opens the port (IOAPI.uart_Open) and
 * runs IOAPI.LogDCON (each command with its reply and response times) or IOAPI.LogDCONResp (each
 * reply) on a worker thread; Stop closes the port, which ends the loop. The library writes the
 * log files through Document.TLog into Document.logPath; the window shows that folder and the
 * lines written there since Start.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LANNOTRA
{
    /// <summary>
    /// Holds one modal logging window per Execute call. Start hands the loop to a worker thread,
    /// and a 500 ms UI timer tails the log files that loop writes. Stop, or the loop ending on its
    /// own, brings everything back to Stopped on the UI thread. The worker field is the shared
    /// "running" flag.
    /// </summary>
    public class Logger_W32 : IPlugin
    {
        // the TLog files each call writes, <tag>_Log_<month>_<day>_<hour>.txt
        static readonly string[] cycleTags = { "DCON", "Cmd_Timeout_DCON", "Timeout_Between_Cmds_DCON", "Result_String_Error_Cmd_DCON" };
        /// <summary>
        /// Reply-mode tags; OnStart picks these instead of cycleTags when Replies is checked, so
        /// only that mode's files are scanned.
        /// </summary>
        static readonly string[] replyTags = { "OK", "Timeout", "Error Response" };

        Form window;
        ComboBox baud;
        ComboBox format;
        RadioButton cycles;
        RadioButton replies;
        NumericUpDown cmdTimeout;
        NumericUpDown betweenCmds;
        NumericUpDown timeoutLimit;
        CheckBox logAll;
        Button start;
        Button stop;
        ListBox lines;
        Label status;
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so ReadLines can touch the controls directly.
        /// </summary>
        System.Windows.Forms.Timer poll;
        /// <summary>
        /// Non-null exactly from OnStart until Stopped; CanShutDown, FormClosing, Stopped and the
        /// status text all test it.
        /// </summary>
        Thread worker;
        volatile bool stopping;     // Stop closes the port: the read it breaks is no error to show
        /// <summary>
        /// Read once in Execute, so the title, Start and both closes always use the same port.
        /// </summary>
        short port;
        /// <summary>
        /// Fixed at Start, so the files scanned belong to the mode that is running.
        /// </summary>
        string[] tags = cycleTags;
        /// <summary>
        /// Counts only the log lines shown, not the "! " error lines.
        /// </summary>
        int written;
        /// <summary>
        /// Kept so each ReadLines can rebuild the status text while running.
        /// </summary>
        string listening = string.Empty;
        /// <summary>
        /// A file missing from the map reads as offset 0, so a file created after Start is shown
        /// from its first line.
        /// </summary>
        Dictionary<string, long> shown = new Dictionary<string, long>();     // log file -> bytes already shown

        /// <summary>
        /// The window is built here and ShowDialog blocks until it closes. The finally block
        /// unhooks the event handlers even if the dialog throws, so the event center keeps no
        /// reference to the disposed window.
        /// </summary>
        public void Execute(CIO io, bool ifOffline)
        {
            port = Utility.sOption.portNumber;
            window = new Form();
            window.Name = "Logger_W32";
            window.Text = "Data Logger (DCON) - COM" + port;
            window.Size = new Size(640, 560);
            window.StartPosition = FormStartPosition.CenterScreen;

            Panel settings = new Panel();
            settings.Dock = DockStyle.Top;
            settings.Height = 190;
            AddLabel(settings, "Port:  COM" + port + "  (from the search options)", 10, 10, 400);

            AddLabel(settings, "Baud Rate", 10, 40, 90);
            baud = new ComboBox();
            baud.Name = "baud";
            baud.DropDownStyle = ComboBoxStyle.DropDownList;
            baud.SetBounds(100, 37, 100, 24);
            // Entries 3 to 10 are added as text; OnStart turns the chosen text back into a number
            // with Convert.ToInt32.
            for (int code = 3; code <= 10; code++)
                baud.Items.Add(Var.BaudRateSelection[code].ToString());
            // This selects an entry only if one entry's text is exactly "9600".
            baud.SelectedItem = "9600";
            settings.Controls.Add(baud);

            AddLabel(settings, "Format", 220, 40, 60);
            format = new ComboBox();
            format.Name = "format";
            format.DropDownStyle = ComboBoxStyle.DropDownList;
            format.SetBounds(280, 37, 80, 24);
            format.Items.AddRange(Var.parityS);
            // OnStart decodes the parity and stop bits from this index, so the order of
            // Var.parityS matters.
            format.SelectedIndex = 0;
            settings.Controls.Add(format);

            cycles = new RadioButton();
            cycles.Name = "cycles";
            cycles.Text = "Command cycles (each command, its reply, response times)";
            cycles.SetBounds(10, 70, 420, 22);
            cycles.Checked = true;
            // Checking Replies unchecks Cycles, since both sit in the same panel, so this one
            // handler covers both buttons.
            cycles.CheckedChanged += delegate { ShowChoices(); };
            settings.Controls.Add(cycles);
            replies = new RadioButton();
            replies.Name = "replies";
            replies.Text = "Replies (OK, timeout, error response)";
            replies.SetBounds(10, 94, 420, 22);
            settings.Controls.Add(replies);

            AddLabel(settings, "Command timeout (ms)", 10, 126, 150);
            // Setting Value throws unless useTimeout lies between 0 and 60000.
            cmdTimeout = AddNumber(settings, "cmdTimeout", 160, 123, Utility.sOption.useTimeout, 60000);
            AddLabel(settings, "Between commands (ms)", 250, 126, 150);
            betweenCmds = AddNumber(settings, "betweenCmds", 400, 123, 1000, 600000);
            logAll = new CheckBox();
            logAll.Name = "logAll";
            logAll.Text = "Log all commands";
            logAll.SetBounds(490, 124, 140, 22);
            logAll.Checked = true;
            settings.Controls.Add(logAll);
            AddLabel(settings, "Timeouts before it stops", 10, 156, 150);
            timeoutLimit = AddNumber(settings, "timeoutLimit", 160, 153, 10, 100000);

            start = new Button();
            start.Name = "start";
            start.Text = "Start";
            start.SetBounds(440, 8, 80, 26);
            start.Click += OnStart;
            settings.Controls.Add(start);
            stop = new Button();
            stop.Name = "stop";
            stop.Text = "Stop";
            stop.SetBounds(530, 8, 80, 26);
            stop.Enabled = false;
            stop.Click += OnStop;
            settings.Controls.Add(stop);

            Label logPath = new Label();
            logPath.Name = "logPath";
            logPath.Dock = DockStyle.Top;
            logPath.Height = 22;
            logPath.Text = "Log files: " + Document.logPath;
            lines = new ListBox();
            lines.Name = "lines";
            lines.Dock = DockStyle.Fill;
            lines.HorizontalScrollbar = true;
            status = new Label();
            status.Name = "status";
            status.Dock = DockStyle.Bottom;
            status.Height = 22;
            status.Text = "Stopped";
            // Docking runs from the last added control to the first: status takes the bottom,
            // settings the top, logPath the strip under it, and lines, added first, fills the
            // rest.
            window.Controls.Add(lines);
            window.Controls.Add(logPath);
            window.Controls.Add(settings);
            window.Controls.Add(status);
            ShowChoices();

            poll = new System.Windows.Forms.Timer();
            poll.Interval = 500;
            poll.Tick += delegate { ReadLines(); };
            // Closing while running stops and joins the worker first, so the port is closed before
            // the window goes away.
            window.FormClosing += delegate { if (worker != null) OnStop(null, EventArgs.Empty); };
            EventCenter.ExceptionEvent += OnException;
            EventCenter.IOExceptionEvent += OnIOException;
            try
            {
                window.ShowDialog();
            }
            finally
            {
                EventCenter.ExceptionEvent -= OnException;
                EventCenter.IOExceptionEvent -= OnIOException;
                poll.Dispose();
                window.Dispose();
            }
        }

        static void AddLabel(Control parent, string text, int x, int y, int width)
        {
            Label l = new Label();
            l.Text = text;
            l.SetBounds(x, y, width, 20);
            parent.Controls.Add(l);
        }

        static NumericUpDown AddNumber(Control parent, string name, int x, int y, int value, int max)
        {
            NumericUpDown n = new NumericUpDown();
            n.Name = name;
            // Maximum is set before Value because Value must lie within Minimum..Maximum, and the
            // default Maximum is 100.
            n.Maximum = max;
            n.Value = value;
            n.SetBounds(x, y, 80, 24);
            parent.Controls.Add(n);
            return n;
        }

        // LogDCON takes the time between commands and the log-all choice, LogDCONResp the count of timeouts
        void ShowChoices()
        {
            betweenCmds.Enabled = logAll.Enabled = cycles.Checked;
            timeoutLimit.Enabled = !cycles.Checked;
        }

        void OnStart(object sender, EventArgs e)
        {
            int rate = Convert.ToInt32(baud.SelectedItem);
            // Var.parityS: N,8,1  N,8,2  E,8,1  O,8,1; uart_Open's parity: 0 none, 1 odd, 2 even
            byte parity = (byte)(format.SelectedIndex == 2 ? 2 : format.SelectedIndex == 3 ? 1 : 0);
            // Index 1 (N,8,2) gives 2 stop bits. For example, E,8,1 is index 2, which gives parity
            // 2 (even) and 1 stop bit.
            byte stopBits = (byte)(format.SelectedIndex == 1 ? 2 : 1);
            // Creates the folder for the log files if it is absent, and does nothing if it exists.
            Directory.CreateDirectory(Document.logPath);
            // A nonzero return means the port did not open; nothing has changed yet, so the window
            // stays stopped.
            if (IOAPI.uart_Open(port, rate, 8, parity, stopBits) != 0)
            {
                status.Text = "Can not open COM" + port;
                return;
            }
            CIO io = new CIO();
            io.usePort = port;
            io.useInterface = 0;
            io.useProtocol = Protocol.DCON;
            // The control values are copied here on the UI thread because the worker must not read
            // WinForms controls.
            bool allCycles = cycles.Checked;
            int timeout = (int)cmdTimeout.Value;
            int between = (int)betweenCmds.Value;
            int limit = (int)timeoutLimit.Value;
            bool all = logAll.Checked;
            // Tags are set before MarkShown, so the start offsets are taken for this mode's files.
            tags = allCycles ? cycleTags : replyTags;
            MarkShown();
            written = 0;
            lines.Items.Clear();
            worker = new Thread(delegate() { Run(io, allCycles, timeout, between, all, limit); });
            worker.IsBackground = true;
            // Cleared before the thread starts, so I/O errors from the new loop are reported.
            stopping = false;
            worker.Start();
            listening = string.Format("Listening on COM{0} at {1} {2}", port, rate, format.SelectedItem);
            status.Text = listening;
            SetRunning(true);
            poll.Start();
        }

        /// <summary>
        /// Runs on the worker thread. It posts Stopped with BeginInvoke, not Invoke, because OnStop
        /// blocks the UI thread in Join and Invoke would deadlock. The queued call then finds
        /// worker already null and returns.
        /// </summary>
        void Run(CIO io, bool allCycles, int timeout, int between, bool all, int limit)
        {
            try
            {
                if (allCycles)
                    IOAPI.LogDCON(io, timeout, between, all);
                else
                    IOAPI.LogDCONResp(io, timeout, limit);
            }
            catch (InvalidOperationException)
            {
                // the port was closed between the loop's IsOpen and its read
            }
            window.BeginInvoke(new MethodInvoker(Stopped));
        }

        void OnStop(object sender, EventArgs e)
        {
            // Set before the close, so the I/O error raised by the interrupted read is not shown.
            stopping = true;
            IOAPI.uart_Close(port);
            // Join waits for the loop to end, so the Stopped call below reads the final lines with
            // no writer left.
            worker.Join();
            Stopped();
        }

        // the loop has ended: by Stop, or LogDCONResp after its count of timeouts
        void Stopped()
        {
            // Returns early on a second call, as when Run's queued Stopped arrives after OnStop
            // has already run.
            if (worker == null)
                return;
            worker = null;
            // When the loop ended on its own, nothing has closed the port yet.
            IOAPI.uart_Close(port);
            poll.Stop();
            // Picks up any lines written between the last tick and the end of the loop.
            ReadLines();
            SetRunning(false);
        }

        void SetRunning(bool running)
        {
            start.Enabled = !running;
            stop.Enabled = running;
            // While running, all inputs are locked; on stop, ShowChoices restores the enabled
            // state for the selected mode.
            baud.Enabled = format.Enabled = cycles.Enabled = replies.Enabled = cmdTimeout.Enabled = !running;
            if (running)
                betweenCmds.Enabled = logAll.Enabled = timeoutLimit.Enabled = false;
            else
                ShowChoices();
        }

        string[] LogFiles(string tag)
        {
            // A missing folder yields an empty list rather than an exception. The pattern is
            // anchored at the name's start, so "DCON_Log_*.txt" does not match
            // "Cmd_Timeout_DCON_Log_…".
            return Directory.Exists(Document.logPath) ? Directory.GetFiles(Document.logPath, tag + "_Log_*.txt") : new string[0];
        }

        // only the lines written from now on are shown
        void MarkShown()
        {
            // Cleared so offsets from the other mode's files do not linger; each file that already
            // exists starts at its current length.
            shown.Clear();
            foreach (string tag in tags)
                foreach (string file in LogFiles(tag))
                    shown[file] = new FileInfo(file).Length;
        }

        // the whole lines the log files have gained since they were last read
        void ReadLines()
        {
            foreach (string tag in tags)
            {
                foreach (string file in LogFiles(tag))
                {
                    long from;
                    // A file not in the map leaves from at 0.
                    shown.TryGetValue(file, out from);
                    byte[] added;
                    // FileShare.ReadWrite lets the file open while the library still holds it for
                    // writing.
                    using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // Skips the file when nothing is new or it has shrunk; continue still
                        // disposes the stream.
                        if (fs.Length <= from)
                            continue;
                        fs.Seek(from, SeekOrigin.Begin);
                        added = new byte[fs.Length - from];
                        // Read may return fewer bytes than asked, so the buffer is cut to the
                        // count actually read.
                        Array.Resize(ref added, fs.Read(added, 0, added.Length));
                    }
                    // Only whole lines are consumed. If from is 100 and 30 bytes arrive with the
                    // last '\n' at index 19, end is 20 and the offset becomes 120, so the 10-byte
                    // tail is read again next tick. With no '\n', end is 0 and nothing advances.
                    int end = Array.LastIndexOf(added, (byte)'\n') + 1;
                    shown[file] = from + end;
                    // Splitting on both CR and LF with RemoveEmptyEntries drops the empty piece
                    // between a CR and its LF.
                    foreach (string line in Encoding.Default.GetString(added, 0, end).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        Add(tag + ": " + line);
                }
            }
            status.Text = (worker != null ? listening + "  |  " : "Stopped:  ") + written + " lines written";
        }

        void Add(string text)
        {
            // Lines starting with "! " come from Report and are not log lines.
            if (!text.StartsWith("! "))
                written++;
            lines.Items.Add(text);
            // Scrolls so the newest line stays in view.
            lines.TopIndex = lines.Items.Count - 1;
        }

        // errors the library raises while the port is opened or read
        void Report(string text)
        {
            // Library events may arrive on the worker thread, so the line is marshalled to the UI
            // thread. BeginInvoke throws if the window has no handle, hence the check.
            if (window.IsHandleCreated)
                window.BeginInvoke(new MethodInvoker(delegate { Add("! " + text); }));
        }

        void OnException(string exceptionSource, string msg) { Report(exceptionSource + " " + msg); }

        void OnIOException(CIO io, string exceptionSource, string msg)
        {
            if (!stopping)
                Report(exceptionSource + " " + msg);
        }

        public void Update() { }

        public bool CanUpdate() { return false; }

        /// <summary>
        /// The host may shut down only while no loop is running.
        /// </summary>
        public bool CanShutDown() { return worker == null; }

        public void Shutdown()
        {
            // Closing fires FormClosing, which stops a running worker first.
            window.Close();
        }

        public void OnExceptionMessage(string exceptionSource, string msg) { Report(exceptionSource + " " + msg); }

        public void OnConfigEvent(int grade, string title, string message) { }

        public CIO GetIO() { return null; }
    }
}
