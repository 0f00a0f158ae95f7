/*
 * The remote I/O INIT* quick configuration plug-in (system\ioLib\UI_Remote.dll, class
 * LANNOTRA.RemoteConfig). The program's toolbar button "remoteconfig" loads it through
 * Utility.LoadDLL, which calls Execute(null, false): a modal window that configures one remote
 * DCON module started with INIT* grounded (INIT mode: it answers at address 00, 9600 N,8,1, an
 * 87K module at 115200, without checksum, and takes new line settings there for normal mode).
 *   1. Search: Utility.SearchINITIO finds the module on the chosen port and proves that its
 *      settings can be changed; the window shows its ID, firmware and protocol.
 *   2. A configuration file from Document.remoteConfigPath (remote_config\R0_<ID>.ini, the
 *      layout OffLineIO.SaveSlotConfig writes): its comment (OffLineIO.LoadRemoteComment), the
 *      settings it gives (OffLineIO.GetOfflineIOFromFile) and its commands. A command whose
 *      format is bad (not hex, a lead other than @ # $ ~ %, a reply other than ! or >, as
 *      Document.LoadAutoConfigCmd checks a slot's) is reported and the file is not sent.
 *   3. Apply: OffLineIO.RemoteConfig, refused when the module is not in INIT mode
 *      (Protocol.GetINIPin), sends the protocol and each command; the window shows the result of
 *      each. The new settings take effect once INIT* is released and the power is reset.
 * While it is open it listens to EventCenter.ExceptionEvent and IOExceptionEvent (a failed set
 * command of a remote module raises the latter) and lists what they report.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class RemoteConfig : IPlugin
    {
        Form window;
        ComboBox port;
        ComboBox baud;
        Button search;
        Label module;
        ComboBox files;
        TextBox comment;
        Button apply;
        ListBox results;
        Label status;
        CIO found;              // the module SearchINITIO found, at the INIT settings
        /// <summary>
        /// The ID the search reported: ShowFile compares each file's ID against it, and OnApply
        /// puts it back into found.module.ID after sending.
        /// </summary>
        string foundID = string.Empty;

        /// <summary>
        /// Both arguments are ignored. The window is built and the handlers attached, then
        /// ShowDialog blocks until the window closes; the finally detaches the handlers and
        /// disposes the window even when ShowDialog throws.
        /// </summary>
        public void Execute(CIO io, bool ifOffline)
        {
            window = new Form();
            window.Name = "RemoteConfig";
            window.Text = "Remote I/O INIT* Quick Configuration";
            window.Size = new Size(700, 640);
            window.StartPosition = FormStartPosition.CenterScreen;

            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 330;
            AddLabel(top, "1. Connect INIT* to GND (or set the DIP switch to INIT), reset the power, then search.", 10, 8, 660);
            AddLabel(top, "Port", 10, 38, 40);
            port = new ComboBox();
            port.Name = "port";
            port.DropDownStyle = ComboBoxStyle.DropDownList;
            port.SetBounds(50, 35, 100, 24);
            // The port matching Utility.sOption.portNumber is preselected. Otherwise the first
            // port is chosen, and with an empty list nothing is selected.
            foreach (pacCOM pc in IOAPI.pacPortList)
            {
                port.Items.Add(pc.portName);
                if (pc.portNum == Utility.sOption.portNumber)
                    port.SelectedIndex = port.Items.Count - 1;
            }
            if (port.SelectedIndex < 0 && port.Items.Count > 0)
                port.SelectedIndex = 0;
            top.Controls.Add(port);
            AddLabel(top, "INIT baud rate", 170, 38, 100);
            baud = new ComboBox();
            baud.Name = "baud";
            baud.DropDownStyle = ComboBoxStyle.DropDownList;
            baud.SetBounds(270, 35, 130, 24);
            baud.Items.Add("9600");
            // The item order matters: OnSearch maps index 0 to 9600 and any other index to 115200.
            baud.Items.Add("115200 (87K)");
            baud.SelectedIndex = 0;
            top.Controls.Add(baud);
            search = new Button();
            search.Name = "search";
            search.Text = "Search";
            search.SetBounds(420, 33, 90, 26);
            search.Click += OnSearch;
            top.Controls.Add(search);
            // This label is kept so that OnSearch can show the progress and outcome of each search
            // in it.
            module = AddLabel(top, "No module searched yet.", 10, 66, 660);
            module.Name = "module";

            AddLabel(top, "2. Configuration file in " + Document.remoteConfigPath, 10, 96, 660);
            files = new ComboBox();
            files.Name = "files";
            files.DropDownStyle = ComboBoxStyle.DropDownList;
            files.SetBounds(10, 120, 300, 24);
            // Each change of file rebuilds the comment text and the Apply state through ShowFile.
            files.SelectedIndexChanged += delegate { ShowFile(); };
            top.Controls.Add(files);
            apply = new Button();
            apply.Name = "apply";
            apply.Text = "Apply";
            apply.SetBounds(330, 118, 90, 26);
            // Only ShowFile enables Apply, and only once a search has found a module and the
            // chosen file has loaded.
            apply.Enabled = false;
            apply.Click += OnApply;
            top.Controls.Add(apply);
            comment = new TextBox();
            comment.Name = "comment";
            comment.Multiline = true;
            comment.ReadOnly = true;
            comment.ScrollBars = ScrollBars.Both;
            comment.WordWrap = false;
            comment.Font = new Font(FontFamily.GenericMonospace, 9);
            comment.SetBounds(10, 150, 665, 175);
            top.Controls.Add(comment);

            results = new ListBox();
            results.Name = "results";
            results.Dock = DockStyle.Fill;
            results.HorizontalScrollbar = true;
            // Both lists share the monospace font, so the padded columns of the format strings
            // line up.
            results.Font = comment.Font;
            status = new Label();
            status.Name = "status";
            status.Dock = DockStyle.Bottom;
            status.Height = 90;
            // WinForms docks the controls added last first, so results, added first, fills
            // whatever space top and status leave.
            window.Controls.Add(results);
            window.Controls.Add(top);
            window.Controls.Add(status);

            // The handlers are attached before ListFiles, because selecting the first file already
            // runs ShowFile and LoadFile, which can report errors.
            EventCenter.ExceptionEvent += OnException;
            EventCenter.IOExceptionEvent += OnIOException;
            try
            {
                ListFiles();
                window.ShowDialog();
            }
            finally
            {
                EventCenter.ExceptionEvent -= OnException;
                EventCenter.IOExceptionEvent -= OnIOException;
                window.Dispose();
            }
        }

        static Label AddLabel(Control parent, string text, int x, int y, int width)
        {
            Label l = new Label();
            l.Text = text;
            l.SetBounds(x, y, width, 20);
            parent.Controls.Add(l);
            return l;
        }

        // the configuration files of remote modules: R0_<ID>.ini (SaveSlotConfig writes .INI)
        void ListFiles()
        {
            files.Items.Clear();
            // When the folder is missing, the list stays empty, nothing is selected and Apply
            // stays disabled.
            if (!Directory.Exists(Document.remoteConfigPath))
                return;
            List<string> names = new List<string>();
            // The pattern narrows the list to R0_ names, and the case-insensitive extension test
            // accepts both .ini and .INI.
            foreach (string f in Directory.GetFiles(Document.remoteConfigPath, "R0_*"))
                if (f.EndsWith(".ini", StringComparison.OrdinalIgnoreCase))
                    names.Add(Path.GetFileName(f));
            // Sorting gives a fixed order that does not depend on how the directory enumerates its
            // files.
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names)
                files.Items.Add(name);
            // Setting the index raises SelectedIndexChanged, which shows the first file.
            if (files.Items.Count > 0)
                files.SelectedIndex = 0;
        }

        void OnSearch(object sender, EventArgs e)
        {
            // An earlier result is cleared first, so a failed search leaves Apply disabled and
            // GetIO returning null.
            results.Items.Clear();
            found = null;
            apply.Enabled = false;
            pacCOM pc = IOAPI.GetPacCOM((string)port.SelectedItem);
            if (pc == null)
            {
                module.Text = "No port chosen.";
                return;
            }
            // These are the fixed INIT-mode line settings: N,8,1, no checksum, a 300 timeout and
            // one retry. Only the baud rate comes from the window.
            CIO io = new CIO();
            io.usePort = pc.portNum;
            io.useBaudrate = baud.SelectedIndex == 0 ? (int)Var.Baudrate.BAUDRATE_9600 : (int)Var.Baudrate.BAUDRATE_115200;
            io.useDataBit = 8;
            io.useParity = Var.PARITY_NONE;
            io.useStopBit = Var.STOP_BIT_1;
            io.useChecksum = Var.USE_CHECKSUM_DISABLED;
            io.useInterface = 0;
            io.useTimeout = 300;
            io.retry = 1;
            io.isRemote = true;
            string id = string.Empty;
            int err = 0;
            module.Text = "Searching " + pc.portName + " at " + Var.BaudRateSelection[io.useBaudrate] + " N,8,1, address 00 ...";
            window.Cursor = Cursors.WaitCursor;
            // Refresh paints the searching text and the wait cursor before the search blocks the
            // UI thread.
            window.Refresh();
            bool ok = Utility.SearchINITIO(io, ref id, ref err);
            window.Cursor = Cursors.Default;
            if (!ok)
            {
                // err is used as an index into Var.ErrorCodeStr to name the failure.
                module.Text = "No module in INIT mode found on " + pc.portName + " (" + Var.ErrorCodeStr[err] + ").";
                status.Text = Var.remoteINIConfigError;
                return;
            }
            // found is set only on success, so it never holds a module that did not answer.
            found = io;
            foundID = id;
            io.module.ID = id;
            module.Text = "Found: ID " + id + "   Firmware " + io.module.Firmware + "   Protocol DCON"
                + (io.supportedProtocol > 0 ? " (can be set to Modbus RTU)" : "");
            status.Text = "Choose the configuration file for " + id + " and apply it.";
            // For ID 7017, this looks for R0_7017.ini. Selecting that file raises ShowFile.
            // Otherwise ShowFile is called directly, so Apply is re-enabled now that found is set.
            int index = files.FindStringExact("R0_" + id + ".ini");
            if (index >= 0 && index != files.SelectedIndex)
                files.SelectedIndex = index;
            else
                ShowFile();
        }

        // Reads the chosen file: the settings it gives, or null when it can not be used.
        CIO LoadFile(string file)
        {
            // Each read gets a fresh CIO, which carries the found module's firmware, or an empty
            // string before any search, into GetOfflineIOFromFile.
            CIO settings = new CIO();
            settings.isRemote = true;
            settings.module.Firmware = found != null ? found.module.Firmware : string.Empty;
            string iniID = string.Empty;
            try
            {
                // Any exception is reported and turned into null, which ShowFile and OnApply both
                // treat as an unusable file.
                return OffLineIO.GetOfflineIOFromFile(settings, Document.remoteConfigPath, file, ref iniID);
            }
            catch (Exception ex)
            {
                Report("Can not read " + file + ": " + ex.Message);
                return null;
            }
        }

        // as Document.LoadAutoConfigCmd checks a slot's commands: hex lead and reply characters,
        // a DCON lead, and "!" or ">" as the reply expected
        static bool WellFormed(string cmd)
        {
            try
            {
                // For "2501080A0021F", the first two characters, "25", give '%', and Substring(10,
                // 2), "21", gives '!', so the command is accepted. A string that is too short or
                // not hex throws and is counted as bad.
                char lead = Convert.ToChar(Convert.ToInt16(cmd.Substring(0, 2), 16));
                char reply = Convert.ToChar(Convert.ToInt16(cmd.Substring(cmd.Length - 3, 2), 16));
                return "@#$~%".IndexOf(lead) >= 0 && (reply == '!' || reply == '>');
            }
            catch (Exception)
            {
                return false;
            }
        }

        // the command as RemoteConfig sends it, at address 00
        static string Sent(string cmd)
        {
            // The command character is followed by address 00, then the body without the last
            // three characters: "2501080A0021F" becomes "%0001080A00".
            return Convert.ToChar(Convert.ToInt16(cmd.Substring(0, 2), 16)).ToString() + "00" + cmd.Substring(2, cmd.Length - 5);
        }

        /// <summary>
        /// This reads slot 0's title table, the same index the commands come from. A null table or
        /// an index past its end gets the placeholder.
        /// </summary>
        static string Title(int i)
        {
            List<string> titles = OffLineIO.AutoConfigTitle[0];
            return titles != null && i < titles.Count ? titles[i] : "(not in the module's table)";
        }

        void ShowFile()
        {
            comment.Text = string.Empty;
            apply.Enabled = false;
            string file = (string)files.SelectedItem;
            if (file == null)
                return;
            // The file's comment lines come first; the settings and commands are appended below
            // them.
            List<string> text = OffLineIO.LoadRemoteComment(Document.remoteConfigPath, file);
            CIO settings = LoadFile(file);
            if (settings == null)
            {
                text.Add("This file can not be used (see the messages below).");
                comment.Lines = text.ToArray();
                return;
            }
            text.Add("");
            text.Add("Settings for " + settings.module.ID + " after INIT* is released and the power is reset:");
            // The address is shown in hex and decimal, so 1 reads "01h (1)". The checksum state is
            // bit 0x40 of FF.
            text.Add(string.Format("   Address {0:X2}h ({0}), {1}, {2}, checksum {3}, type code {4:X2}h, protocol {5}",
                settings.netAddress, Var.BaudRateSelection[settings.useBaudrate], Format(settings),
                (settings.FF & 0x40) != 0 ? "enabled" : "disabled", settings.TT, settings.wantSetProtocol == 0 ? "DCON" : "Modbus RTU"));
            text.Add("Commands:");
            // This must follow LoadFile, which has just filled the table being read here.
            List<string> cmds = OffLineIO.AutoConfigCmd[0];
            for (int i = 0; i < cmds.Count; i++)
                text.Add(string.Format("   C{0:X2}  {1,-24} {2}", i, Title(i), WellFormed(cmds[i]) ? Sent(cmds[i]) : cmds[i] + "   <- bad format"));
            comment.Lines = text.ToArray();
            // A different ID only produces a warning here; Apply stays enabled, and RemoteConfig
            // itself refuses the mismatch.
            if (found != null && settings.module.ID != foundID)
                status.Text = file + " is for " + settings.module.ID + ", the module found is " + foundID + ".";
            apply.Enabled = found != null;
        }

        static string Format(CIO io)
        {
            // Two stop bits take precedence, so such a file shows N,8,2 whatever its parity.
            return io.useStopBit == 2 ? "N,8,2" : io.useParity == Var.PARITY_EVEN ? "E,8,1" : io.useParity == Var.PARITY_ODD ? "O,8,1" : "N,8,1";
        }

        void OnApply(object sender, EventArgs e)
        {
            results.Items.Clear();
            string file = (string)files.SelectedItem;
            CIO settings = LoadFile(file);      // read again: the file may have changed since it was shown
            if (settings == null)
            {
                status.Text = file + " can not be used: nothing was sent.";
                return;
            }
            // The list is copied, so the commands checked here are the ones Sent formats after the
            // run.
            List<string> cmds = new List<string>(OffLineIO.AutoConfigCmd[0]);
            int bad = 0;
            // Every command is checked before anything is sent, so a single bad entry blocks the
            // whole file.
            for (int i = 0; i < cmds.Count; i++)
            {
                if (!WellFormed(cmds[i]))
                {
                    Report(string.Format("C{0:X2}  {1}  {2}: bad format, not sent", i, Title(i), cmds[i]));
                    bad++;
                }
            }
            if (bad > 0)
            {
                status.Text = bad + " command(s) of " + file + " have a bad format: nothing was sent.";
                return;
            }
            found.module.ID = settings.module.ID;     // RemoteConfig refuses a module of another ID
            found.wantSetProtocol = settings.wantSetProtocol;
            short cnt = 0;
            // cnt, not the array length, decides how many results are listed.
            short[] cmdStatus = new short[0];
            short ret;
            window.Cursor = Cursors.WaitCursor;
            try
            {
                // The protocol comes from the file, and the module's own line settings are those
                // of the search.
                ret = OffLineIO.RemoteConfig(found, (byte)settings.wantSetProtocol, ref cnt, ref cmdStatus);
            }
            catch (Exception ex)
            {
                // After an exception the port is closed, so the user has to search again before
                // applying.
                IOAPI.uart_Close(found.usePort);
                Report("Configuration stopped: " + ex.Message);
                status.Text = "Configuration stopped; check the file and search again.";
                return;
            }
            finally
            {
                // The finally restores the searched ID on every path, including the exception and
                // its return.
                found.module.ID = foundID;
                window.Cursor = Cursors.Default;
            }
            // Only the first cnt commands get a result line, each paired with its status from
            // cmdStatus.
            for (int i = 0; i < cnt; i++)
                results.Items.Add(string.Format("C{0:X2}  {1,-24} {2,-16} {3}", i, Title(i), Sent(cmds[i]), CommandStatus(cmdStatus[i])));
            status.Text = SlotStatus(ret, settings);
        }

        static string CommandStatus(short s)
        {
            // Any code not listed here is shown as "Not executed".
            if (s == OffLineIO.CMDOK)
                return "OK";
            if (s == OffLineIO.CMDFAILED)
                return "Failed (the module answered ?)";
            if (s == OffLineIO.CMDNORESPONSE)
                return "No response";
            if (s == OffLineIO.CMDNOTSUPPORT)
                return "Unexpected reply";
            if (s == OffLineIO.CMDCHECKSUMERROR)
                return "Checksum error";
            return "Not executed";
        }

        string SlotStatus(short ret, CIO settings)
        {
            // Any return not listed here is reported as failed commands.
            if (ret == OffLineIO.SLOTOK)
                return Var.remoteConfigInfo;
            if (ret == OffLineIO.SLOTINITFAIL)
                return "The module does not answer in INIT mode.\n" + Var.remoteINIConfigError;
            if (ret == OffLineIO.SLOTWRONGID)
                return "The module in INIT mode is not a " + settings.module.ID + ": nothing was sent.";
            if (ret == OffLineIO.PROTOCOLNOTSUPPORT)
                return "The module can not be set to this protocol: nothing else was sent.";
            if (ret == OffLineIO.SLOTCMDFORMATERR)
                return "A command got an unexpected reply (see above).";
            return "Some commands failed (see above).";
        }

        // what the library reports while the window is open
        void Report(string text)
        {
            // Library events may be raised off the UI thread, so the addition is queued to the
            // window's thread when needed.
            if (window.InvokeRequired)
                window.BeginInvoke(new MethodInvoker(delegate { results.Items.Add(text); }));
            else
                results.Items.Add(text);
        }

        void OnException(string exceptionSource, string msg) { Report("! " + exceptionSource + " " + msg); }

        /// <summary>
        /// Newlines in the source are replaced with spaces, so each report stays on one list line.
        /// </summary>
        void OnIOException(CIO io, string exceptionSource, string msg) { Report("! " + msg + ": " + exceptionSource.Replace("\n", " ")); }

        /// <summary>
        /// With CanUpdate returning false, there is no periodic work to do here.
        /// </summary>
        public void Update() { }

        public bool CanUpdate() { return false; }

        /// <summary>
        /// Shutdown is always allowed, since closing the dialog ends Execute, whose finally cleans
        /// up.
        /// </summary>
        public bool CanShutDown() { return true; }

        /// <summary>
        /// Closing ends ShowDialog, so Execute's finally detaches the handlers and disposes the
        /// window.
        /// </summary>
        public void Shutdown()
        {
            window.Close();
        }

        public void OnExceptionMessage(string exceptionSource, string msg) { Report("! " + exceptionSource + " " + msg); }

        /// <summary>
        /// Configuration events are ignored by this window.
        /// </summary>
        public void OnConfigEvent(int grade, string title, string message) { }

        /// <summary>
        /// This is null until a search succeeds.
        /// </summary>
        public CIO GetIO() { return found; }
    }
}
