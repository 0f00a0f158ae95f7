/*
 * The backplane backup and restore plug-in (system\ioLib\WES_AutoConfig.dll, class
 * LANNOTRA.Auto_Config_W32). On a controller (Platform.GetPlatForm() not 0) the program's toolbar
 * button "backplaneconfig" loads it through Utility.LoadDLL, which calls Execute(null, false): a
 * modal window that lists the backplane's slots (Platform.GetSlotCount, IsSlot, ChangeToSlot,
 * which names a parallel card; a serial slot module answers its name on the backplane port):
 * slots 0 to GetSlotCount() - 1, the ones LoadAutoConfigCmd walks (the search walks 1 to
 * GetSlotCount()).
 * Back Up reads the configuration of each serial slot module: of the commands in the module's
 * offline table (OffLineIO.GetOffLineIO), those whose present value the module reports. It
 * writes them through Document.configArr and Document.SaveSlotAutoConfigCmd to a file in
 * Document.autoConfigPath, after the unit and a description, and reads each slot back with
 * Document.GetSlotAutoConfigCmd. Restore shows a chosen file's comments
 * (Document.LoadConfigComments) and sends its commands to the slots with
 * Document.LoadAutoConfigCmd, which raises EventCenter.AutoConfigEvent once per slot: the window
 * shows each slot's result and each command's reply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class Auto_Config_W32 : IPlugin
    {
        Form window;
        ListView slots;
        TextBox file;
        TextBox description;
        ComboBox files;
        ListBox details;
        Label status;
        short port;

        public void Execute(CIO io, bool ifOffline)
        {
            window = new Form();
            window.Name = "Auto_Config_W32";
            window.Text = "Backplane Configuration: Backup and Restore";
            window.Size = new Size(700, 600);
            window.StartPosition = FormStartPosition.CenterScreen;

            Label info = new Label();
            info.Name = "info";
            info.Dock = DockStyle.Top;
            info.Height = 40;
            slots = new ListView();
            slots.Name = "slots";
            slots.View = View.Details;
            slots.FullRowSelect = true;
            slots.Dock = DockStyle.Top;
            slots.Height = 190;
            slots.Columns.Add("Slot", 60);
            slots.Columns.Add("Module", 90);
            slots.Columns.Add("Backup", 230);
            slots.Columns.Add("Restore", 290);

            Panel actions = new Panel();
            actions.Dock = DockStyle.Top;
            actions.Height = 100;
            AddLabel(actions, "Backup file", 10, 12, 90);
            file = new TextBox();
            file.Name = "file";
            file.SetBounds(100, 9, 180, 24);
            file.Text = string.Format("WES_{0:yyyyMMdd_HHmmss}.ini", DateTime.Now);
            actions.Controls.Add(file);
            AddLabel(actions, "Description", 290, 12, 80);
            description = new TextBox();
            description.Name = "description";
            description.SetBounds(370, 9, 200, 24);
            description.Text = "Backup of " + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            actions.Controls.Add(description);
            AddButton(actions, "backup", "Back Up", 580, 8, OnBackup);
            AddLabel(actions, "Restore file", 10, 46, 90);
            files = new ComboBox();
            files.Name = "files";
            files.DropDownStyle = ComboBoxStyle.DropDownList;
            files.SetBounds(100, 43, 300, 24);
            files.SelectedIndexChanged += delegate { ShowComments(); };
            actions.Controls.Add(files);
            AddButton(actions, "restore", "Restore", 410, 42, OnRestore);
            AddButton(actions, "list", "List Slots", 495, 42, delegate { ListSlots(); });
            AddButton(actions, "close", "Close", 580, 42, delegate { window.Close(); });

            details = new ListBox();
            details.Name = "details";
            details.Dock = DockStyle.Fill;
            details.HorizontalScrollbar = true;
            status = new Label();
            status.Name = "status";
            status.Dock = DockStyle.Bottom;
            status.Height = 22;
            window.Controls.Add(details);
            window.Controls.Add(actions);
            window.Controls.Add(slots);
            window.Controls.Add(info);
            window.Controls.Add(status);

            EventCenter.AutoConfigEvent += OnAutoConfig;
            EventCenter.ExceptionEvent += OnException;
            try
            {
                Utility.OpenBackPlaneCom(ref port);
                info.Text = string.Format("{0} slots, backplane port COM{1}\nFiles: {2}", Platform.GetSlotCount(), port, Document.autoConfigPath);
                for (int i = 0; i < Platform.GetSlotCount(); i++)
                    slots.Items.Add(new ListViewItem(new string[] { "Slot" + i, "", "", "" }));
                ListFiles();
                window.Shown += delegate { ListSlots(); };
                window.ShowDialog();
            }
            finally
            {
                EventCenter.AutoConfigEvent -= OnAutoConfig;
                EventCenter.ExceptionEvent -= OnException;
                Utility.CloseBackPlaneCom();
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

        static void AddButton(Control parent, string name, string text, int x, int y, EventHandler click)
        {
            Button b = new Button();
            b.Name = name;
            b.Text = text;
            b.SetBounds(x, y, 80, 26);
            b.Click += click;
            parent.Controls.Add(b);
        }

        void Show(int slot, int column, string text)
        {
            slots.Items[slot].SubItems[column].Text = text;
            Application.DoEvents();
        }

        // The backplane port at 115200 N81, the module in the slot at address 00.
        CIO SlotIO(short slot)
        {
            CIO io = new CIO();
            io.usePort = port;
            io.useBaudrate = Var.USE_BAUDRATE_115200;
            io.useDataBit = 8;
            io.useParity = Var.PARITY_NONE;
            io.useStopBit = Var.STOP_BIT_1;
            io.netAddress = 0;
            io.retry = 1;
            io.useTimeout = 200;
            io.slotLocate = slot;
            return io;
        }

        // The name of a parallel card, or of the serial module that answers in the slot; "" for none.
        string ReadSlot(short slot, ref CIO io, ref bool parallel)
        {
            io = SlotIO(slot);
            parallel = false;
            if (!Platform.IsSlot(slot))
                return string.Empty;
            string card = Platform.ChangeToSlot((byte)slot);
            if (card != string.Empty)
            {
                parallel = true;
                return card;
            }
            if (Protocol.GetModuleName(slot, ref io) == (short)ErrorCode.NoError)
                return io.module.ID;
            return string.Empty;
        }

        void ListSlots()
        {
            Utility.OpenBackPlaneCom(ref port);
            for (short i = 0; i < slots.Items.Count; i++)
            {
                CIO io = null;
                bool parallel = false;
                string id = ReadSlot(i, ref io, ref parallel);
                Show(i, 1, id == string.Empty ? (Platform.IsSlot(i) ? "(no answer)" : "(empty)") : id);
            }
            status.Text = "Slots listed";
        }

        void ListFiles()
        {
            files.Items.Clear();
            if (Directory.Exists(Document.autoConfigPath))
                foreach (string f in Directory.GetFiles(Document.autoConfigPath, "*.ini"))
                    files.Items.Add(Path.GetFileName(f));
            if (files.Items.Count > 0)
                files.SelectedIndex = files.Items.Count - 1;
        }

        void ShowComments()
        {
            details.Items.Clear();
            if (files.SelectedItem != null)
                foreach (string line in Document.LoadConfigComments((string)files.SelectedItem))
                    details.Items.Add(line);
        }

        // The unit written to [SYSTEM], as OffLineIO.SaveSlotConfig names it.
        static string Unit()
        {
            switch (Utility.OSPlatform)
            {
                case 1: return "WINPAC";
                case 2: return "XPAC-CE6";
                case 3: return "XPAC-WES";
                case 4: return "VP-6000";
            }
            return "PC";
        }

        /// <summary>
        /// The set command of an offline table entry with the module's present value, or null
        /// when the module does not report it. Table commands are hex of the command character,
        /// the body after the address, hex of the reply character and the command type
        /// ("2501080A0021F" is "%AA01080A00", reply '!'). The read's reply after "!AA" is the body
        /// after a head: MODULE_CONFIG "$AA2" gives TTCCFF of "%AANNTTCCFF" (NN 00, the address in
        /// a slot), CHANNEL_ENABLE_STATUS "$AA6" gives VV of "$AA5VV", CHn_INPUT_RANGE "$AA8Cn"
        /// gives CnRrr of "$AA7CnRrr".
        /// </summary>
        static string ReadCommand(CIO io, string title, string tableCmd)
        {
            string read, head;
            if (title == "MODULE_CONFIG")
            {
                read = "$002";
                head = "00";
            }
            else if (title == "CHANNEL_ENABLE_STATUS")
            {
                read = "$006";
                head = "5";
            }
            else if (title.StartsWith("CH") && title.EndsWith("_INPUT_RANGE"))
            {
                read = "$008C" + title.Substring(2, title.IndexOf('_') - 2);
                head = "7";
            }
            else
                return null;
            CmdDebug p = new CmdDebug(title);
            short cnt = 0, wT = 0;
            string rec = string.Empty;
            if (IOAPI.doDCONCmd(io, p, ref cnt, read, ref rec, ref wT) != (short)ErrorCode.NoError || rec.Length < 4 || rec[0] != '!')
                return null;
            return tableCmd.Substring(0, 2) + head + rec.Substring(3) + tableCmd.Substring(tableCmd.Length - 3);
        }

        // One slot module's commands, with the table's comment on each; null when there is none to save.
        AutoConfigStruct BackupSlot(short slot)
        {
            CIO io = null;
            bool parallel = false;
            string id = ReadSlot(slot, ref io, ref parallel);
            Show(slot, 1, id == string.Empty ? "(empty)" : id);
            if (id == string.Empty || parallel)
            {
                Show(slot, 2, parallel ? "parallel card: no configuration to save" : "-");
                return null;
            }
            string fw = string.Empty;
            if (Protocol.GetFirmware(io, ref fw) == (short)ErrorCode.NoError)
                io.module.Firmware = fw;
            OffLineIO.RemoveOfflineIO(slot);
            if (!OffLineIO.GetOffLineIO(io))
            {
                Show(slot, 2, "not supported");
                return null;
            }
            List<string> titles = new List<string>(), cmds = new List<string>();
            for (int k = 0; k < OffLineIO.AutoConfigTitle[slot].Count; k++)
            {
                string cmd = ReadCommand(io, OffLineIO.AutoConfigTitle[slot][k], OffLineIO.AutoConfigCmd[slot][k]);
                if (cmd == null)
                    continue;
                titles.Add(OffLineIO.AutoConfigTitle[slot][k]);
                cmds.Add(cmd);
            }
            if (cmds.Count == 0)
            {
                Show(slot, 2, "no setting could be read");
                return null;
            }
            // the offline table now holds what was read: IOConfigComment describes it
            OffLineIO.AutoConfigTitle[slot] = titles;
            OffLineIO.AutoConfigCmd[slot] = cmds;
            AutoConfigStruct s = new AutoConfigStruct();
            s.ConfigID = id;
            s.ConfigCmd.AddRange(cmds);
            List<string> comments = OffLineIO.IOConfigComment(slot, io);
            for (int k = 0; k < titles.Count && k + 3 < comments.Count; k++)
            {
                // one line, without '=': the INI keeps a value to its end of line and first '='
                string text = Regex.Replace(string.Join("; ", comments[k + 3].Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)).Replace("\t", ""), @"\s*=\s*", ": ").Trim();
                if (text.Length > 0)
                {
                    s.ConfigDescrName.Add(titles[k]);
                    s.ConfigDescr.Add(text);
                }
            }
            return s;
        }

        void OnBackup(object sender, EventArgs e)
        {
            string name = file.Text.Trim();
            if (name == string.Empty)
            {
                status.Text = "Enter a file name";
                return;
            }
            if (Path.GetExtension(name) == string.Empty)
                name += ".ini";
            Directory.CreateDirectory(Document.autoConfigPath);
            Utility.OpenBackPlaneCom(ref port);
            Document.configArr = new AutoConfigStruct[8];       // SaveSlotAutoConfigCmd walks slots 0 to 7
            int saved = 0;
            for (short i = 0; i < slots.Items.Count; i++)
            {
                Document.configArr[i] = BackupSlot(i);
                if (Document.configArr[i] != null)
                    saved++;
            }
            string path = Document.autoConfigPath + name;
            File.Delete(path);
            INI ini = new INI(path, false);
            ini.WriteINI("SYSTEM", "UNIT", Unit());
            // an empty value would take in the lines after it
            ini.WriteINI("COMMENTS", "Description", description.Text.Trim() == string.Empty ? "-" : description.Text.Trim());
            ini.Save(path);
            Document.SaveSlotAutoConfigCmd(name);
            ListFiles();
            files.SelectedItem = name;          // shows the file's comments
            for (short i = 0; i < slots.Items.Count; i++)
            {
                if (Document.configArr[i] == null)
                    continue;
                string id = string.Empty;
                string[] cmds = new string[Document.configArr[i].ConfigCmd.Count];
                short n = Document.GetSlotAutoConfigCmd(name, i, ref id, cmds);
                Show(i, 2, string.Format("{0}: {1} command(s) saved", id, n));
                foreach (string c in cmds)
                    details.Items.Add(string.Format("Slot{0} {1}: {2}00{3}  ({4})", i, id,
                        (char)Convert.ToByte(c.Substring(0, 2), 16), c.Substring(2, c.Length - 5), c));
            }
            Utility.CloseBackPlaneCom();
            status.Text = string.Format("{0} slot(s) backed up to {1}", saved, path);
        }

        void OnRestore(object sender, EventArgs e)
        {
            if (files.SelectedItem == null)
            {
                status.Text = "No file to restore in " + Document.autoConfigPath;
                return;
            }
            foreach (ListViewItem item in slots.Items)
                item.SubItems[3].Text = "";
            ShowComments();
            status.Text = "Restoring " + files.SelectedItem + " ...";
            Application.DoEvents();
            Document.configArr = null;          // LoadAutoConfigCmd does nothing while an earlier array is kept
            if (Document.LoadAutoConfigCmd((string)files.SelectedItem))
                status.Text = "Restored " + files.SelectedItem;
            else
                status.Text = "Restore of " + files.SelectedItem + " failed";
        }

        static string SlotResult(AutoConfigStruct s)
        {
            if (s.SlotStatus == AutoConfig.SLOTCMDFORMATERR)
                return "command format error: nothing sent";
            if (s.SlotStatus == AutoConfig.SLOTCMDFAIL)
                return "a command failed";
            if (s.SlotStatus == AutoConfig.SLOTLOSTIO)
                return "module " + s.ConfigID + " missing";
            if (s.SlotStatus == AutoConfig.SLOTWRONGID)
                return string.Format("wrong module: {0} in the file, {1} in the slot", s.ConfigID, s.ScanedID);
            if (s.SlotStatus == AutoConfig.SLOTEMPTY)
                return "nothing in the file for " + s.ScanedID;
            if (s.SlotStatus == AutoConfig.SLOTOK)
            {
                int ok = 0;
                foreach (short c in s.CmdExecuteStatus)
                    if (c == AutoConfig.CMDOK)
                        ok++;
                return s.ConfigCmd.Count == 0 ? "OK (nothing to restore)" : string.Format("OK: {0} of {1} command(s)", ok, s.ConfigCmd.Count);
            }
            return "status " + s.SlotStatus;
        }

        static string CmdResult(short c)
        {
            if (c == AutoConfig.CMDOK) return "OK";
            if (c == AutoConfig.CMDFAILED) return "failed";
            if (c == AutoConfig.CMDNORESPONSE) return "no response";
            if (c == AutoConfig.CMDNOTSUPPORT) return "not supported";
            if (c == AutoConfig.CMDCHECKSUMERROR) return "checksum error";
            if (c == AutoConfig.CMDDIDNOTRUN) return "did not run";
            return "not sent";
        }

        void OnAutoConfig(short slot, AutoConfigStruct s)
        {
            if (slot < slots.Items.Count)
                Show(slot, 3, SlotResult(s));
            for (int k = 0; k < s.DebugCmd.Count; k++)
                details.Items.Add(string.Format("Slot{0} {1} -> {2}  {3}", slot, s.DebugCmd[k], s.DebugRec[k], CmdResult(s.CmdExecuteStatus[k])));
        }

        // the library raises (message, title)
        void OnException(string message, string title)
        {
            status.Text = title + ": " + message;
        }

        public void Update()
        {
        }

        public bool CanShutDown()
        {
            return true;
        }

        public void Shutdown()
        {
            if (window != null && !window.IsDisposed)
                window.Close();
        }

        public void OnExceptionMessage(string exceptionSource, string msg)
        {
            status.Text = exceptionSource + ": " + msg;
        }

        public void OnConfigEvent(int grade, string title, string message)
        {
        }

        public CIO GetIO()
        {
            return null;
        }

        public bool CanUpdate()
        {
            return false;
        }
    }
}
