/*
 * The Modbus register table editor plug-in (system\ioLib\ModbusEditor.dll, class
 * LANNOTRA.ModEditor). With config.ini [SYSTEM] editor=True, Document.LoadModuleINI gives every
 * Modbus RTU module this plug-in instead of its own form, and the program loads it through
 * Utility.LoadIO when the module's row is opened; then its timer calls Update, one plug-in per
 * tick. Update runs the module's reads (the channel counts in its INI) through the library's
 * protocol calls, and IOAPI.doModbusCmd records each command in io.modPool; the window lists that
 * pool (command, function code, address). Save writes the pool as modbus\<ID>_ModbusTable.ini,
 * _ModbusTable.txt and _ModbusCode.txt (CIO.SaveModbusPool), the answered commands as
 * log_report\<ID>.csv and <ID>.cs (CIO.SaveServiceCmd), refreshes
 * log_report\modbus_support_table.csv (ModTable), and lists the files written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class ModEditor : IPlugin
    {
        CIO io;
        Form window;
        ListView pool;
        ListBox events;
        bool closed;
        bool busy;
        HiPerfTimer timer = new HiPerfTimer();

        public void Execute(CIO io, bool ifOffline)
        {
            this.io = io;
            io.isOffline = ifOffline;
            window = new Form();
            window.Text = "Modbus Table Editor - " + io.module.ID + (ifOffline ? " (offline)" : "");
            window.Size = new Size(560, 520);
            Label info = new Label();
            info.Dock = DockStyle.Top;
            info.Height = 30;
            info.Text = string.Format("{0}   Address {1} ({1:X2}h)   {2}   Baud Rate {3}", io.module.ioDescr,
                io.netAddress, Var.protocolStr[Math.Max((int)io.useProtocol, 0)], Var.BaudRateSelection[io.useBaudrate]);
            pool = new ListView();
            pool.View = View.Details;
            pool.Dock = DockStyle.Fill;
            pool.Columns.Add("Command", 220);
            pool.Columns.Add("Function Code", 110);
            pool.Columns.Add("Address", 110);
            Button save = new Button();
            save.Text = "Save";
            save.Dock = DockStyle.Bottom;
            save.Click += delegate { Save(); };
            events = new ListBox();
            events.Dock = DockStyle.Bottom;
            events.Height = 140;
            events.HorizontalScrollbar = true;
            window.Controls.Add(pool);
            window.Controls.Add(save);
            window.Controls.Add(events);
            window.Controls.Add(info);
            window.FormClosed += delegate { closed = true; };
            ShowPool();
            window.Show();
            EventCenter.ActivatedEvent(io.module.ID, window.Handle);
        }

        // One row per command in the pool; 0x46 commands have a sub-function instead of an address.
        void ShowPool()
        {
            pool.BeginUpdate();
            pool.Items.Clear();
            foreach (ModbusReg reg in io.modPool)
                pool.Items.Add(new ListViewItem(new string[] { reg.cmdName, "0x" + reg.funCode.ToString("X2"),
                    reg.funCode == 0x46 ? "sub 0x" + reg.subCode.ToString("X2") : reg.refAddr.ToString() }));
            pool.EndUpdate();
        }

        // Counts a failed exchange (10 in a row stop the updates); an answered command is kept
        // for SaveServiceCmd.
        bool Check(short ret, CmdDebug p)
        {
            if (ret == (short)ErrorCode.NoError)
            {
                io.failedCnt = 0;
                io.AddServiceCmd(p);
                return true;
            }
            io.failedCnt++;
            Log(p.cmdName + " [" + p.cmd + "] error " + ret);
            return false;
        }

        public void Update()
        {
            if (closed || io.isOffline)
                return;
            busy = true;
            double start = timer.GetTicks();
            CmdDebug p;
            if (io.module.diCh > 0)
            {
                uint di = 0;
                p = new CmdDebug("DI");
                Check(DIOProtocol.ReadDI(io, ref p, ref di, new byte[64]), p);
            }
            if (io.module.doCh > 0)
            {
                uint dout = 0;
                p = new CmdDebug("DO");
                Check(DIOProtocol.ReadDO(io, ref p, ref dout, new byte[64]), p);
            }
            for (short ch = 0; ch < io.module.aiCh; ch++)
            {
                float f = 0;
                short h = 0;
                p = new CmdDebug("");
                Check(AIProtocol.ReadAI(io, ref p, ch, (short)ReadingFormat.EngDec, io.TT, ref f, ref h), p);
            }
            for (short ch = 0; ch < io.module.aoCh; ch++)
            {
                float f = 0;
                int l = 0;
                p = new CmdDebug("");
                Check(AOProtocol.Read_AO(io, ref p, ch, 0, ref f, ref l), p);
            }
            for (short ch = 0; ch < io.module.cfCh; ch++)
            {
                int v = 0;
                p = new CmdDebug("");
                Check(CFProtocol.GetCounter_Freq_CF(io, ref p, ch, 0, ref v), p);
            }
            ShowPool();
            io.oneLoopTime = timer.GetTicks() - start;
            busy = false;
        }

        // Writes the table files and lists those there are.
        void Save()
        {
            string app = Platform.GetAppPath();
            string id = io.module.ID;
            try
            {
                io.SaveModbusPool(true);
                io.SaveServiceCmd(Document.logPath, id + ".csv", id);
                ModTable.UpdateModbusRegisterSupportModuleList();
            }
            catch (Exception e)
            {
                Log("Save: " + e.Message);
            }
            foreach (string file in new string[] { app + @"\modbus\" + id + "_ModbusTable.ini", app + @"\modbus\" + id + "_ModbusTable.txt",
                app + @"\modbus\" + id + "_ModbusCode.txt", Document.logPath + id + ".csv", Document.logPath + id + ".cs",
                Document.logPath + "modbus_support_table.csv" })
                if (File.Exists(file))
                    Log("Saved " + file + " " + File.GetLastWriteTime(file).ToLongTimeString());
        }

        void Log(string text)
        {
            events.Items.Add(text);
            events.TopIndex = events.Items.Count - 1;
        }

        public bool CanUpdate() { return !busy && !closed; }

        public bool CanShutDown() { return closed; }

        public void Shutdown()
        {
            if (!closed) window.Close();
        }

        public void OnExceptionMessage(string exceptionSource, string msg) { Log(exceptionSource + ": " + msg); }

        public void OnConfigEvent(int grade, string title, string message) { Log(title + " " + message); }

        public CIO GetIO() { return io; }
    }
}
