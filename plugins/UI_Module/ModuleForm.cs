/*
 * The module plug-in (system\ioLib\UI_Module.dll, class LANNOTRA.ModuleForm). The program loads
 * it from a module's system\module\<ID>.ini (FORMDLL/NAMESPACE/CLASS) through Utility.LoadIO
 * when a found module's row is opened, or from frm87Pn for an offline unit; then its timer calls
 * Update, one plug-in per tick. The window shows the module's channels (the counts in its INI)
 * read through the library's protocol calls, and lets a DO channel be switched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class ModuleForm : IPlugin
    {
        protected CIO io;
        protected Form window;
        ListView values;
        protected ListBox events;
        FlowLayoutPanel doPanel;
        bool closed;
        bool busy;
        bool raised;                // offline: the window has been brought to the front once
        int doWrite = -1;           // DO value to write at the next Update, -1 for none
        uint doValue;
        HiPerfTimer timer = new HiPerfTimer();

        public virtual void Execute(CIO io, bool ifOffline)
        {
            this.io = io;
            io.isOffline = ifOffline;
            io.failedCnt = 0;           // a row reopened after its updates were stopped starts afresh
            io.stopUpdate = false;
            window = new Form();
            window.Text = io.module.ID + (ifOffline ? " (offline)" : "") + " - " + io.module.ioDescr;
            window.Size = new Size(520, 480);
            Label info = new Label();
            info.Dock = DockStyle.Top;
            info.Height = 40;
            info.Text = string.Format("Address {0} ({0:X2}h)   {1}   Baud Rate {2}   {3}   Checksum {4}",
                io.netAddress, Var.protocolStr[Math.Max((int)io.useProtocol, 0)], Var.BaudRateSelection[io.useBaudrate],
                Var.parityS[io.parityIndex], io.useChecksum == Var.USE_CHECKSUM_ENABLED ? "Enable" : "Disable")
                + (io.module.slotCount > 0 ? "   Slots " + io.module.slotCount : "");
            values = new ListView();
            values.View = View.Details;
            values.Dock = DockStyle.Fill;
            values.Columns.Add("Channel", 150);
            values.Columns.Add("Value", 200);
            doPanel = new FlowLayoutPanel();
            doPanel.Dock = DockStyle.Bottom;
            doPanel.Height = 60;
            for (int ch = 0; ch < io.module.doCh; ch++)
            {
                CheckBox box = new CheckBox();
                box.Text = "DO" + ch;
                box.Width = 60;
                box.Tag = ch;
                box.Click += OnDOClick;
                doPanel.Controls.Add(box);
            }
            events = new ListBox();
            events.Dock = DockStyle.Bottom;
            events.Height = 100;
            AddRows("DI", io.module.diCh);
            AddRows("DO", io.module.doCh);
            AddRows("AI", io.module.aiCh);
            AddRows("AO", io.module.aoCh);
            AddRows("Counter", io.module.cfCh);
            window.Controls.Add(values);
            window.Controls.Add(doPanel);
            window.Controls.Add(events);
            window.Controls.Add(info);
            window.FormClosed += delegate { closed = true; };
            window.Show();
            EventCenter.ActivatedEvent(io.module.ID, window.Handle);
        }

        void AddRows(string kind, int count)
        {
            for (int ch = 0; ch < count; ch++)
                values.Items.Add(new ListViewItem(new string[] { kind + ch, io.isOffline ? "offline" : "" })).Name = kind + ch;
        }

        void Show(string row, string text)
        {
            ListViewItem item = values.Items[row];
            if (item != null) item.SubItems[1].Text = text;
        }

        void OnDOClick(object sender, EventArgs e)
        {
            uint v = 0;
            foreach (CheckBox box in doPanel.Controls)
                if (box.Checked) v |= 1u << (int)box.Tag;
            doWrite = (int)v;
        }

        // Counts a failed exchange (10 in a row stop the updates) or clears the count.
        protected virtual bool Check(short ret, CmdDebug p)
        {
            if (ret == (short)ErrorCode.NoError)
            {
                io.failedCnt = 0;
                return true;
            }
            io.failedCnt++;
            Log(p.cmdName + " [" + p.cmd + "] error " + ret);
            return false;
        }

        public virtual void Update()
        {
            if (closed || io.isOffline)
            {
                // frm87Pn closes after Execute and the main window comes up over this one
                if (!closed && !raised)
                    window.Activate();
                raised = true;
                return;
            }
            busy = true;
            double start = timer.GetTicks();
            CmdDebug p = new CmdDebug("");
            if (doWrite >= 0)
            {
                p = new CmdDebug("DO");
                Check(DIOProtocol.WriteDO(io, ref p, (uint)doWrite), p);
                doWrite = -1;
            }
            if (io.module.diCh > 0)
            {
                uint di = 0;
                byte[] bits = new byte[64];
                p = new CmdDebug("DI");
                if (Check(DIOProtocol.ReadDI(io, ref p, ref di, bits), p))
                    for (int ch = 0; ch < io.module.diCh; ch++) Show("DI" + ch, bits[ch] != 0 ? "ON" : "OFF");
            }
            if (io.module.doCh > 0)
            {
                byte[] bits = new byte[64];
                p = new CmdDebug("DO");
                if (Check(DIOProtocol.ReadDO(io, ref p, ref doValue, bits), p))
                    for (int ch = 0; ch < io.module.doCh; ch++)
                    {
                        Show("DO" + ch, bits[ch] != 0 ? "ON" : "OFF");
                        ((CheckBox)doPanel.Controls[ch]).Checked = bits[ch] != 0;
                    }
            }
            for (short ch = 0; ch < io.module.aiCh; ch++)
            {
                float f = 0;
                short h = 0;
                if (Check(AIProtocol.ReadAI(io, ref p, ch, (short)ReadingFormat.EngDec, io.TT, ref f, ref h), p))
                    Show("AI" + ch, f.ToString("0.000", Var.provider));
            }
            for (short ch = 0; ch < io.module.aoCh; ch++)
            {
                float f = 0;
                int l = 0;
                if (Check(AOProtocol.Read_AO(io, ref p, ch, 0, ref f, ref l), p))
                    Show("AO" + ch, f.ToString("0.000", Var.provider));
            }
            for (short ch = 0; ch < io.module.cfCh; ch++)
            {
                int v = 0;
                if (Check(CFProtocol.GetCounter_Freq_CF(io, ref p, ch, 0, ref v), p))
                    Show("Counter" + ch, v.ToString());
            }
            io.oneLoopTime = timer.GetTicks() - start;
            busy = false;
        }

        protected void Log(string text)
        {
            if (closed)
                return;
            events.Items.Add(text);
            events.TopIndex = events.Items.Count - 1;
        }

        public bool CanUpdate() { return !busy && !closed; }

        public bool CanShutDown() { return closed; }

        public void Shutdown()
        {
            if (!closed) window.Close();
        }

        // Raise's callers pass the text first and the title second (frmTerminal shows them as a message box's text and caption).
        public void OnExceptionMessage(string exceptionSource, string msg) { Log(msg + ": " + exceptionSource); }

        public void OnConfigEvent(int grade, string title, string message) { Log(title + " " + message); }

        public CIO GetIO() { return io; }
    }
}
