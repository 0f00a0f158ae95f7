/*
 * Runs a Windows Forms terminal that sends one command at a time to an I/O module and shows the
 * reply. Load fills the line-setting combos and the port list, then calls ChangePortOption, which
 * sets the form up for backplane slots or for serial addresses 0 to 255. The model, ID and
 * protocol combos then fill lstCmd, and picking an entry there writes its command text into
 * txtCmd. SendCmd reads every combo again into the shared CIO io, opens the UART, takes the DCON
 * or the Modbus path, and closes the port, so no port stays open between commands. EventCenter log
 * lines and error messages reach the form only while activated is set.
 */
namespace DCON_Utility_PC
{
    using LANNOTRA;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmTerminal : Form
    {
        /// <summary>
        /// Port chosen in cboComport, set by Load and by ChangePortOption. Its isBackplaneCOM flag
        /// picks slot handling or address handling throughout. cboSlot_SelectedIndexChanged reads
        /// it, so it must be assigned before cboSlot gets a selection.
        /// </summary>
        private LANNOTRA.pacCOM currCom;
        private ComboBox cboSlot;
        private ComboBox cboTimeout;
        /// <summary>
        /// Holds only the tool settings and the UI language pairs (uiName/uiValue); commands go
        /// through io instead.
        /// </summary>
        private CIO gIO = new CIO();
        private Label label2;
        private ComboBox cboComport;
        private Label lbTimeUnit;
        private Label lbRec;
        private Label lbCmd;
        private TextBox txtRec;
        private Label lbSlot;
        private Button btnSendCmd;
        private ListBox lstCmd;
        private TextBox txtCmd;
        private Label lbTimeout;
        private Label lbParity;
        private Label lbChecksum;
        private Label lbBaudrate;
        private Label lbProtocol;
        private ComboBox cboChecksum;
        private ComboBox cboParity;
        private ComboBox cboProtocol;
        private ComboBox cboBaudrate;
        private Button btnSaveEvent;
        private ListBox lstEvent;
        private Button btnClrRec;
        /// <summary>
        /// Added to every slot index before that index reaches Platform or io.slotLocate. Nothing
        /// in this class changes it from 0, so list position 0 means slot 0.
        /// </summary>
        private byte slotOffset = 0;
        /// <summary>
        /// Set on activation and cleared on closing. It gates cboComport_SelectedIndexChanged and
        /// both EventCenter handlers, so the port selection made during Load does not run
        /// ChangePortOption a second time.
        /// </summary>
        private bool activated = false;
        /// <summary>
        /// Shared with every send: SendCmd passes it to the IOAPI calls, sets p.cmd for Modbus, and
        /// reads the Modbus reply text back from p.rec.
        /// </summary>
        private CmdDebug p = new CmdDebug("");
        /// <summary>
        /// Carries the line and module settings for the next command. Handlers update parts of it,
        /// and SendCmd rewrites most of its fields just before sending.
        /// </summary>
        private CIO io = new CIO();
        /// <summary>
        /// readCnt, wT and recStr are filled through ref by IOAPI.doDCONCmd and doModbusCmd; recStr
        /// holds the DCON reply text.
        /// </summary>
        private short readCnt = 0;
        private short wT = 0;
        private string recStr = string.Empty;
        /// <summary>
        /// Copied from Utility.sOption on load; SendCmd takes its timeout from cboTimeout instead,
        /// and uses this one only when the cboTimeout text is not a number.
        /// </summary>
        private short useTimeout = 200;
        /// <summary>
        /// Parallel lists filled by ModbusCmdList.LoadRTUCmd. titleList fills lstCmd, and the same
        /// position in rtuList or asciiList gives that entry's command text, so the lists must stay
        /// in step.
        /// </summary>
        private List<string> rtuList = new List<string>();
        private List<string> asciiList = new List<string>();
        private List<string> titleList = new List<string>();
        private List<string> modRecList = new List<string>();
        private ComboBox cboIOList;
        private Label lbSelIO;
        private ComboBox cboModel;
        private IContainer components = null;
        private EventCenter.ForIOConfigEventHandler ioConfigHandler;

        public frmTerminal()
        {
            // The ID is set before Document.LoadToolINI reads into gIO, so the loader sees this
            // tool's ID.
            this.gIO.module.ID = "Terminal";
            Document.LoadToolINI(ref this.gIO);
            this.InitializeComponent();
            // Subscribes to static EventCenter events; the handlers do nothing until the form has
            // been activated. IOAPI reports each exchange of this window's io on doIOConfigEvent.
            EventCenter.doConfigEvent += new EventCenter.ConfigEventHandler(this.OnConfigEvent);
            this.ioConfigHandler = (sent, grade, title, message) => { if (sent == this.io) this.OnConfigEvent(grade, title, message); };
            EventCenter.doIOConfigEvent += this.ioConfigHandler;
            EventCenter.ExceptionEvent += new EventCenter.ExceptionHandler(this.OnExceptionMessage);
        }

        /// <summary>
        /// Clears only the on-screen log; lines already written by btnSaveEvent_Click stay in the
        /// log file.
        /// </summary>
        private void btnClrRec_Click(object sender, EventArgs e)
        {
            this.lstEvent.Items.Clear();
        }

        private void btnSaveEvent_Click(object sender, EventArgs e)
        {
            try
            {
                // Writes each log line as its own Document.TLog entry under one title, in list
                // order. Any exception stops the loop and is reported through EventCenter.
                for (int i = 0; i < this.lstEvent.Items.Count; i++)
                {
                    Document.TLog("Command_Line_Result", this.lstEvent.Items[i].ToString());
                }
            }
            catch (Exception exception)
            {
                EventCenter.Raise(exception.Message, "Exception at Command Line Result");
            }
        }

        /// <summary>
        /// Checks the command's shape for the chosen protocol and calls SendCmd only if it fits; an
        /// empty text box sends nothing.
        /// </summary>
        private void btnSendCmd_Click(object sender, EventArgs e)
        {
            bool flag = false;
            string text = this.txtCmd.Text;
            if (text.Length > 0)
            {
                char[] separator = new char[1];
                separator[0] = ' ';
                string[] strArray = text.Split(separator);
                // ASCII command mode needs a single token with no spaces, such as "$01M".
                if (this.cboProtocol.SelectedIndex == 0)
                {
                    if (strArray.Length == 1)
                    {
                        flag = true;
                    }
                }
                else if (this.cboProtocol.SelectedIndex == 1)
                {
                    // Modbus RTU needs at least three space-separated hex bytes: "01 46 00" splits
                    // into 3 parts and passes, while "01 46" does not.
                    if (strArray.Length >= 3)
                    {
                        flag = true;
                    }
                }
                else if ((strArray.Length == 1) && (text.Substring(0, 1) == ":"))
                {
                    flag = true;
                }
                if (flag)
                {
                    this.SendCmd();
                }
            }
        }

        private void cboBaudrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores SelectedIndex + 10. SendCmd later overwrites useBaudrate with 10 -
            // SelectedIndex, so the value stored here only lasts until the next send.
            this.io.useBaudrate = (short) (this.cboBaudrate.SelectedIndex + 10);
        }

        private void cboComport_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = 0;
            // Ignored until activation, so the selection Load makes does not repeat the
            // ChangePortOption call that Load makes itself.
            if (this.activated)
            {
                string text = (string) this.cboComport.Items[this.cboComport.SelectedIndex];
                char[] separator = new char[1];
                separator[0] = '[';
                // Strips the "[Backplane]" tag that Load adds to backplane entries, so that
                // "COM1[Backplane]" becomes "COM1" before the port lookup.
                string[] parts = text.Split(separator);
                if (parts.Length > 1)
                {
                    this.ChangePortOption(parts[0]);
                }
                else
                {
                    this.ChangePortOption(text);
                }
            }
        }

        private void cboIOList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // useProtocol 0 is the ASCII command set; any other value loads the Modbus command
            // tables for the chosen module.
            if (this.io.useProtocol < 1)
            {
                if (this.cboIOList.SelectedIndex != -1)
                {
                    // The full combo text becomes the module ID, including any channel suffix such
                    // as "/10Ch" added by cboModel_SelectedIndexChanged.
                    this.io.module.ID = this.cboIOList.Text;
                }
                this.lstCmd.Items.Clear();
                List<string> source = new List<string>();
                // Replaces the list with the module's command names only when CmdParser reports
                // success; on failure the list stays empty because of the clear above.
                if (OffLineIO.LoadSupportCmdName(this.io, source))
                {
                    this.lstCmd.Items.Clear();
                    using (IEnumerator<string> enumerator = source.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            string current = enumerator.Current;
                            this.lstCmd.Items.Add(current);
                        }
                    }
                }
            }
            else
            {
                if (this.cboIOList.SelectedIndex != -1)
                {
                    this.io.module.ID = this.cboIOList.Text;
                }
                // Refills all four parallel Modbus lists at once, and only titleList is shown.
                // lstCmd_SelectedIndexChanged then uses the same index into rtuList or asciiList.
                ModbusTool.LoadRTUCmd(this.io, this.titleList, this.rtuList, this.asciiList, this.modRecList);
                this.lstCmd.Items.Clear();
                foreach (string str2 in this.titleList)
                {
                    this.lstCmd.Items.Add(str2);
                }
            }
        }

        /// <summary>
        /// Picks an ID list by combo position: index 0 is the 87K list, 1 the 7K list, 2 tM, 3
        /// ZT, 4 BA and 5 others, and an entry named "Others" always picks the others list. The
        /// entries ChangePortOption adds decide which positions can be selected.
        /// </summary>
        private void cboModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cboIOList.Items.Clear();
            List<string> str = new List<string>();
            if (this.cboModel.SelectedIndex == 0)
            {
                str = IOList.Load87KList();
            }
            else if (this.cboModel.SelectedIndex == 1)
            {
                str = IOList.Load7KList();
            }
            else if (this.cboModel.SelectedIndex == 2)
            {
                str = IOList.LoadtMList();
            }
            else if ((this.cboModel.SelectedIndex == 3) && !"Others".Equals(this.cboModel.SelectedItem))
            {
                str = IOList.LoadZTList();
            }
            else if (this.cboModel.SelectedIndex == 4)
            {
                str = IOList.LoadBAList();
            }
            else if ((this.cboModel.SelectedIndex == 5) || "Others".Equals(this.cboModel.SelectedItem))
            {
                str = IOList.LoadOthers();
            }
            // An index outside 0 to 5 leaves the list empty, so cboIOList ends up empty.
            using (IEnumerator<string> enumerator = str.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    // These IDs get one entry per channel mode, so "7017Z" becomes "7017Z/10Ch"
                    // and "7017Z/20Ch", and "87017D" becomes "/8Ch" and "/16Ch".
                    if ((current == "7017Z") || (current == "87017Z"))
                    {
                        this.cboIOList.Items.Add(current + "/10Ch");
                        this.cboIOList.Items.Add(current + "/20Ch");
                    }
                    else if (current == "87017D")
                    {
                        this.cboIOList.Items.Add(current + "/8Ch");
                        this.cboIOList.Items.Add(current + "/16Ch");
                    }
                    else
                    {
                        this.cboIOList.Items.Add(current);
                    }
                }
            }
        }

        /// <summary>
        /// Sets useProtocol and a sample command for the chosen protocol, then reloads lstCmd for
        /// the selected ID. Checksum can be chosen only in ASCII command mode.
        /// </summary>
        private void cboProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cboProtocol.SelectedIndex == 0)
            {
                this.cboChecksum.Enabled = true;
                this.io.useProtocol = 0;
                this.txtCmd.Text = "$01M";
            }
            else if (this.cboProtocol.SelectedIndex == 1)
            {
                this.cboChecksum.Enabled = false;
                this.io.useProtocol = 1;
                this.txtCmd.Text = "01 46 00";
            }
            else
            {
                // Stores 2 for Modbus ASCII. SendCmd stores 3 for the same combo entry, and
                // lstCmd_SelectedIndexChanged treats any value other than 0 or 1 as Modbus ASCII.
                this.io.useProtocol = 2;
                this.cboChecksum.Enabled = false;
                this.txtCmd.Text = ":014600";
            }
            this.lstCmd.Items.Clear();
            // With no ID selected, the command list stays empty until
            // cboIOList_SelectedIndexChanged fills it.
            if (this.cboIOList.SelectedIndex != -1)
            {
                string text = this.cboIOList.Text;
                this.io.module.ID = text;
                if (this.io.useProtocol < 1)
                {
                    List<string> source = new List<string>();
                    if (OffLineIO.LoadSupportCmdName(this.io, source))
                    {
                        this.lstCmd.Items.Clear();
                        using (IEnumerator<string> enumerator = source.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                string current = enumerator.Current;
                                this.lstCmd.Items.Add(current);
                            }
                        }
                    }
                }
                else
                {
                    ModbusTool.LoadRTUCmd(this.io, this.titleList, this.rtuList, this.asciiList, this.modRecList);
                    this.lstCmd.Items.Clear();
                    using (List<string>.Enumerator enumerator2 = this.titleList.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            string current = enumerator2.Current;
                            this.lstCmd.Items.Add(current);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the form up for the named port. currCom is assigned first because setting
        /// cboSlot.SelectedIndex below fires cboSlot_SelectedIndexChanged, which reads
        /// currCom.isBackplaneCOM.
        /// </summary>
        private void ChangePortOption(string comport)
        {
            this.currCom = IOAPI.GetPacCOM(comport);
            // Backplane ports address modules by slot: the address is fixed at 0, line settings
            // and protocol are locked, and only the 87K series is offered.
            if (this.currCom.isBackplaneCOM)
            {
                this.cboModel.Items.Clear();
                this.io.netAddress = 0;
                this.lbSlot.Text = "Slot";
                this.cboParity.Enabled = false;
                // Setting the index fires cboBaudrate_SelectedIndexChanged before the combo is
                // disabled.
                this.cboBaudrate.SelectedIndex = 0;
                this.cboBaudrate.Enabled = false;
                this.cboChecksum.Enabled = false;
                this.cboProtocol.Enabled = false;
                this.cboSlot.Items.Clear();
                this.cboModel.Items.Add("87K Series");
                // One entry per platform slot, each labelled with slotOffset added; with offset 0
                // and four slots the entries are "Slot 0" to "Slot 3".
                for (int i = 0; i < Platform.GetSlotCount(); i++)
                {
                    this.cboSlot.Items.Add("Slot " + ((int) (i + this.slotOffset)));
                }
                // Fires cboSlot_SelectedIndexChanged, which switches the platform to the first
                // slot straight away.
                this.cboSlot.SelectedIndex = 0;
                this.cboSlot.Enabled = true;
                this.txtCmd.Text = "$00M";
            }
            else if (Utility.PacName.IndexOf("WP5231") >= 0)
            {
                this.cboProtocol.SelectedIndex = 1;
                this.lbSlot.Text = "Address";
                this.cboModel.Items.Add("XV Series");
                this.cboSlot.Items.Add("1");
                this.cboSlot.SelectedIndex = 0;
                this.txtCmd.Text = "01 46 00";
                this.cboModel.SelectedIndex = 0;
                this.cboParity.Enabled = false;
                this.cboBaudrate.SelectedIndex = 0;
                this.cboBaudrate.Enabled = false;
                this.cboChecksum.Enabled = false;
                this.cboProtocol.Enabled = false;
            }
            else
            {
                this.cboModel.Items.Clear();
                this.cboModel.Items.Add("87K Series");
                this.cboModel.Items.Add("7K Series");
                this.cboModel.Items.Add("tM Series");
                this.cboModel.Items.Add("Others");
                this.io.netAddress = 1;
                this.lbSlot.Text = "Address";
                this.cboSlot.Items.Clear();
                // Adds 0x100 entries "0" to "255", so a list position equals the module address.
                for (int i = 0; i < 0x100; i++)
                {
                    this.cboSlot.Items.Add(i.ToString());
                }
                // Index 1 makes address 1 the default, and cboSlot_SelectedIndexChanged stores it
                // in io.netAddress.
                this.cboSlot.SelectedIndex = 1;
                this.cboParity.Enabled = true;
                this.cboBaudrate.Enabled = true;
                this.cboChecksum.Enabled = true;
                this.cboProtocol.Enabled = true;
                this.txtCmd.Text = "$01M";
            }
        }

        private void cboSlot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // On a backplane port the platform changes slot on selection, before any command is
            // sent. On a serial port the list position is the address itself, because the entries
            // run 0 to 255.
            if (this.currCom.isBackplaneCOM)
            {
                this.io.netAddress = 0;
                Platform.ChangeToSlot((byte) (this.cboSlot.SelectedIndex + this.slotOffset));
            }
            else
            {
                this.io.netAddress = (short) this.cboSlot.SelectedIndex;
            }
        }

        /// <summary>
        /// Standard designer disposal of the component container, then the form's handlers are
        /// taken off the static EventCenter events, before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing)
            {
                EventCenter.doConfigEvent -= new EventCenter.ConfigEventHandler(this.OnConfigEvent);
                EventCenter.doIOConfigEvent -= this.ioConfigHandler;
                EventCenter.ExceptionEvent -= new EventCenter.ExceptionHandler(this.OnExceptionMessage);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Allows the port combo and EventCenter handlers to act once the form has been shown.
        /// </summary>
        private void frmTerminal_Activated(object sender, EventArgs e)
        {
            this.activated = true;
        }

        private void frmTerminal_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the flag first, so EventCenter messages raised while closing are ignored. The
            // port is closed by port number; SendCmd also closes it after every command.
            this.activated = false;
            IOAPI.uart_Close(this.currCom.portNum);
        }

        /// <summary>
        /// KeyPreview is set, so Enter (code 13) from any focused control reaches this handler and
        /// sends the command without the shape check in btnSendCmd_Click. The key is then marked
        /// handled, so txtCmd_KeyPress does not send it a second time.
        /// </summary>
        private void frmTerminal_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Convert.ToInt16(e.KeyChar) == 13)
            {
                this.SendCmd();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds the option lists, selects the saved port, sets up the form for it, then gathers
        /// and applies UI text. The handlers fired by SelectedIndex changes here run before
        /// activated is set.
        /// </summary>
        private void frmTerminal_Load(object sender, EventArgs e)
        {
            SearchComportOption sOption = Utility.sOption;
            this.currCom = IOAPI.GetPacCOM(sOption.portNumber);
            this.useTimeout = sOption.useTimeout;
            // Index 0 of cboTimeout is "100", so each command starts with a 100 ms timeout.
            this.cboTimeout.SelectedIndex = 0;
            // Only protocolStr entries 0, 1 and 3 are offered, so cboProtocol positions 0, 1 and 2
            // map to those entries; SendCmd relies on this order.
            this.cboProtocol.Items.Add(Var.protocolStr[0]);
            this.cboProtocol.Items.Add(Var.protocolStr[1]);
            this.cboProtocol.Items.Add(Var.protocolStr[3]);
            this.io.netAddress = 1;
            int index = 0;
            int num2 = -1;
            string portName = this.currCom.portName;
            // Adds entries 10 down to 3 of Var.BaudRateSelection, so combo position k stands for
            // table entry 10 - k. Position 0 is entry 10 and position 7 is entry 3, the same
            // mapping SendCmd uses.
            for (int i = 10; i >= 3; i--)
            {
                this.cboBaudrate.Items.Add(Var.BaudRateSelection[i].ToString());
            }
            this.cboChecksum.Items.Add(Var.checksumStr[0]);
            this.cboChecksum.Items.Add(Var.checksumStr[1]);
            for (int i = 0; i < 4; i++)
            {
                // Four line formats, each shown as the parityS code, a dash and the parityString
                // text; SendCmd maps positions 0 to 3 to data, parity and stop bits.
                this.cboParity.Items.Add(Var.parityS[i] + "-" + Var.parityString[i]);
            }
            // Fires cboProtocol_SelectedIndexChanged, which writes "$01M" into txtCmd. No ID is
            // selected yet, so lstCmd stays empty.
            this.cboProtocol.SelectedIndex = 0;
            this.cboBaudrate.SelectedIndex = 0;
            this.cboChecksum.SelectedIndex = 0;
            this.cboParity.SelectedIndex = 0;
            if (IOAPI.pacPortList.Count > 0)
            {
                using (List<pacCOM>.Enumerator enumerator = IOAPI.pacPortList.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        pacCOM current = enumerator.Current;
                        if (current.isBackplaneCOM)
                        {
                            this.cboComport.Items.Add(current.portName + "[Backplane]");
                        }
                        else
                        {
                            this.cboComport.Items.Add(current.portName);
                        }
                        // Selects the port saved in sOption by name; index counts every port
                        // added, so it matches the combo position.
                        if (current.portName == portName)
                        {
                            this.cboComport.SelectedIndex = index;
                        }
                        index++;
                    }
                }
                // If the saved port is not in the list, the first port is used instead. With an
                // empty list, portName stays the one from sOption.
                if (this.cboComport.SelectedIndex == -1)
                {
                    this.cboComport.SelectedIndex = 0;
                    portName = IOAPI.pacPortList[0].portName;
                }
            }
            // Called directly, because cboComport_SelectedIndexChanged ignores selections made
            // before activation.
            this.ChangePortOption(portName);
            this.Text = "Terminal Command Line Tool";
            // GetUIText must run before LoadUIText so the untranslated captions are recorded. The
            // English set is saved only once, guarded by LangSaved.
            this.GetUIText();
            if (!this.gIO.LangSaved)
            {
                this.gIO.LangSaved = true;
                Document.SaveUILanguage(this.gIO, "English", this.gIO.uiName, this.gIO.uiValue, false);
            }
            this.LoadUIText();
        }

        /// <summary>
        /// Records the name and trimmed text of each caption-bearing control into gIO, going down
        /// through up to two levels of TabControl pages. Input and list controls are skipped, and
        /// so are controls whose text is empty. Any exception is reported through EventCenter and
        /// stops the walk.
        /// </summary>
        private void GetUIText()
        {
            string value = string.Empty;
            string str2 = string.Empty;
            string str3 = string.Empty;
            try
            {
                foreach (Control control in base.Controls)
                {
                    // The empty branch means top-level ComboBoxes are skipped, just as the
                    // continue statements skip the other types.
                    if (control is ComboBox)
                    {
                    }
                    else
                    {
                        if (control is TextBox)
                        {
                            continue;
                        }
                        if (control is RichTextBox)
                        {
                            continue;
                        }
                        if (control is TabControl)
                        {
                            TabControl control2 = (TabControl) control;
                            for (int i = 0; i < control2.TabPages.Count; i++)
                            {
                                // Tab page captions are recorded as well as the controls on each
                                // page.
                                value = control2.TabPages[i].Name.Trim();
                                str2 = control2.TabPages[i].Text.Trim();
                                Document.AddUITextToIO(value, str2, this.gIO);
                                foreach (Control control3 in control2.TabPages[i].Controls)
                                {
                                    if (control3 is ComboBox)
                                    {
                                    }
                                    else
                                    {
                                        if (control3 is TextBox)
                                        {
                                            continue;
                                        }
                                        if (control3 is NumericUpDown)
                                        {
                                            continue;
                                        }
                                        if (control3 is ListBox)
                                        {
                                            continue;
                                        }
                                        if (control3 is TabControl)
                                        {
                                            TabControl control4 = (TabControl) control3;
                                            for (int j = 0; j < control4.TabPages.Count; j++)
                                            {
                                                value = control4.TabPages[j].Name.Trim();
                                                str2 = control4.TabPages[j].Text.Trim();
                                                Document.AddUITextToIO(value, str2, this.gIO);
                                                foreach (Control control5 in control4.TabPages[j].Controls)
                                                {
                                                    if (control5 is ComboBox)
                                                    {
                                                        continue;
                                                    }
                                                    if (control5 is TextBox)
                                                    {
                                                        continue;
                                                    }
                                                    if (control5 is NumericUpDown)
                                                    {
                                                        continue;
                                                    }
                                                    if (control5 is ListBox)
                                                    {
                                                        continue;
                                                    }
                                                    value = control5.Name.Trim();
                                                    str2 = control5.Text.Trim();
                                                    if ((str2 != "") && (str2 != null))
                                                    {
                                                        Document.AddUITextToIO(value, str2, this.gIO);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            value = control3.Name.Trim();
                                            str2 = control3.Text.Trim();
                                            if ((str2 != "") && (str2 != null))
                                            {
                                                Document.AddUITextToIO(value, str2, this.gIO);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (control is ListBox)
                            {
                                continue;
                            }
                            // Reached for top-level labels and buttons, so on this form pairs such
                            // as lbRec with "Response" are recorded.
                            value = control.Name.Trim();
                            str2 = control.Text.Trim();
                            if ((str2 != "") && (str2 != null))
                            {
                                Document.AddUITextToIO(value, str2, this.gIO);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                EventCenter.Raise(exception.Message, "Exception at SaveUILanguage");
            }
        }

        /// <summary>
        /// Creates and places the controls and wires their handlers. KeyPreview lets the form see
        /// key presses before the focused control does. cboSlot starts with the same values as
        /// cboTimeout; ChangePortOption clears it and refills it for backplane and plain serial
        /// ports.
        /// </summary>
        private void InitializeComponent()
        {
            this.cboSlot = new System.Windows.Forms.ComboBox();
            this.cboTimeout = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cboComport = new System.Windows.Forms.ComboBox();
            this.lbTimeUnit = new System.Windows.Forms.Label();
            this.lbRec = new System.Windows.Forms.Label();
            this.lbCmd = new System.Windows.Forms.Label();
            this.txtRec = new System.Windows.Forms.TextBox();
            this.lbSlot = new System.Windows.Forms.Label();
            this.btnSendCmd = new System.Windows.Forms.Button();
            this.lstCmd = new System.Windows.Forms.ListBox();
            this.txtCmd = new System.Windows.Forms.TextBox();
            this.lbTimeout = new System.Windows.Forms.Label();
            this.lbParity = new System.Windows.Forms.Label();
            this.lbChecksum = new System.Windows.Forms.Label();
            this.lbBaudrate = new System.Windows.Forms.Label();
            this.lbProtocol = new System.Windows.Forms.Label();
            this.cboChecksum = new System.Windows.Forms.ComboBox();
            this.cboParity = new System.Windows.Forms.ComboBox();
            this.cboProtocol = new System.Windows.Forms.ComboBox();
            this.cboBaudrate = new System.Windows.Forms.ComboBox();
            this.btnSaveEvent = new System.Windows.Forms.Button();
            this.lstEvent = new System.Windows.Forms.ListBox();
            this.btnClrRec = new System.Windows.Forms.Button();
            this.cboIOList = new System.Windows.Forms.ComboBox();
            this.lbSelIO = new System.Windows.Forms.Label();
            this.cboModel = new System.Windows.Forms.ComboBox();
            base.SuspendLayout();
            this.cboSlot.Font = new Font("PMingLiU", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            ComboBox.ObjectCollection items = this.cboSlot.Items;
            object[] objArray1 = new object[] { "100", "200", "300", "500", "1000", "1500", "2000", "5000" };
            items.AddRange(objArray1);
            this.cboSlot.Location = new Point(0x153, 0x41);
            this.cboSlot.Name = "cboSlot";
            this.cboSlot.Size = new Size(0x41, 0x18);
            this.cboSlot.TabIndex = 0xdb;
            this.cboSlot.SelectedIndexChanged += new EventHandler(this.cboSlot_SelectedIndexChanged);
            this.cboTimeout.Font = new Font("PMingLiU", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            ComboBox.ObjectCollection objects2 = this.cboTimeout.Items;
            object[] objArray2 = new object[] { "100", "200", "300", "500", "1000", "1500", "2000", "5000" };
            objects2.AddRange(objArray2);
            this.cboTimeout.Location = new Point(0x6d, 0x5e);
            this.cboTimeout.Name = "cboTimeout";
            this.cboTimeout.Size = new Size(0x62, 0x18);
            this.cboTimeout.TabIndex = 0xda;
            this.label2.Font = new Font("Tahoma", 12f);
            this.label2.Location = new Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x5b, 0x15);
            this.label2.TabIndex = 0xdd;
            this.label2.Text = "COM Port";
            this.cboComport.Font = new Font("Tahoma", 12f);
            this.cboComport.Location = new Point(0x6d, 3);
            this.cboComport.Name = "cboComport";
            this.cboComport.Size = new Size(0x7c, 0x1b);
            this.cboComport.TabIndex = 0xd9;
            this.cboComport.SelectedIndexChanged += new EventHandler(this.cboComport_SelectedIndexChanged);
            this.lbTimeUnit.Font = new Font("Tahoma", 12f);
            this.lbTimeUnit.Location = new Point(0xd5, 0x61);
            this.lbTimeUnit.Name = "lbTimeUnit";
            this.lbTimeUnit.Size = new Size(0x23, 20);
            this.lbTimeUnit.TabIndex = 0xde;
            this.lbTimeUnit.Text = "ms";
            this.lbRec.Font = new Font("Tahoma", 11f);
            this.lbRec.Location = new Point(12, 0x9f);
            this.lbRec.Name = "lbRec";
            this.lbRec.Size = new Size(0x4c, 0x12);
            this.lbRec.TabIndex = 0xe0;
            this.lbRec.Text = "Response";
            this.lbCmd.Font = new Font("Tahoma", 11f);
            this.lbCmd.Location = new Point(12, 0x83);
            this.lbCmd.Name = "lbCmd";
            this.lbCmd.Size = new Size(0x5b, 0x12);
            this.lbCmd.TabIndex = 0xe1;
            this.lbCmd.Text = "Command";
            this.txtRec.Font = new Font("Tahoma", 11f);
            this.txtRec.Location = new Point(0x6d, 0x9f);
            this.txtRec.Name = "txtRec";
            this.txtRec.Size = new Size(0x288, 0x19);
            this.txtRec.TabIndex = 0xd7;
            this.lbSlot.Font = new Font("Tahoma", 12f);
            this.lbSlot.Location = new Point(0xfe, 0x41);
            this.lbSlot.Name = "lbSlot";
            this.lbSlot.Size = new Size(0x4f, 0x11);
            this.lbSlot.TabIndex = 0xe2;
            this.lbSlot.Text = "Slot";
            this.btnSendCmd.Font = new Font("Arial", 14f, FontStyle.Bold);
            this.btnSendCmd.Location = new Point(0x21b, 6);
            this.btnSendCmd.Name = "btnSendCmd";
            this.btnSendCmd.Size = new Size(0xda, 0x6f);
            this.btnSendCmd.TabIndex = 0xd5;
            this.btnSendCmd.Text = "Send";
            this.btnSendCmd.Click += new EventHandler(this.btnSendCmd_Click);
            this.lstCmd.Font = new Font("Tahoma", 11f);
            this.lstCmd.HorizontalScrollbar = true;
            this.lstCmd.ItemHeight = 0x12;
            this.lstCmd.Location = new Point(10, 0xc1);
            this.lstCmd.Name = "lstCmd";
            this.lstCmd.ScrollAlwaysVisible = true;
            this.lstCmd.Size = new Size(0x126, 0xee);
            this.lstCmd.TabIndex = 0xd4;
            this.lstCmd.SelectedIndexChanged += new EventHandler(this.lstCmd_SelectedIndexChanged);
            this.txtCmd.Font = new Font("Tahoma", 11f);
            this.txtCmd.Location = new Point(0x6d, 130);
            this.txtCmd.Name = "txtCmd";
            this.txtCmd.Size = new Size(0x288, 0x19);
            this.txtCmd.TabIndex = 0xd3;
            this.txtCmd.TextChanged += new EventHandler(this.txtCmd_TextChanged);
            this.txtCmd.KeyPress += new KeyPressEventHandler(this.txtCmd_KeyPress);
            this.lbTimeout.Font = new Font("Tahoma", 12f);
            this.lbTimeout.Location = new Point(0xf, 0x5f);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new Size(70, 0x12);
            this.lbTimeout.TabIndex = 0xe3;
            this.lbTimeout.Text = "Timeout";
            this.lbParity.Font = new Font("Tahoma", 12f);
            this.lbParity.Location = new Point(0xfc, 0x25);
            this.lbParity.Name = "lbParity";
            this.lbParity.Size = new Size(0x42, 0x13);
            this.lbParity.TabIndex = 0xe4;
            this.lbParity.Text = "Format";
            this.lbChecksum.Font = new Font("Tahoma", 12f);
            this.lbChecksum.Location = new Point(12, 0x42);
            this.lbChecksum.Name = "lbChecksum";
            this.lbChecksum.Size = new Size(0x5b, 0x17);
            this.lbChecksum.TabIndex = 0xe5;
            this.lbChecksum.Text = "Checksum";
            this.lbBaudrate.Font = new Font("Tahoma", 12f);
            this.lbBaudrate.Location = new Point(12, 0x25);
            this.lbBaudrate.Name = "lbBaudrate";
            this.lbBaudrate.Size = new Size(0x5b, 0x15);
            this.lbBaudrate.TabIndex = 230;
            this.lbBaudrate.Text = "Baud Rate";
            this.lbProtocol.Font = new Font("Tahoma", 12f);
            this.lbProtocol.Location = new Point(0xfc, 7);
            this.lbProtocol.Name = "lbProtocol";
            this.lbProtocol.Size = new Size(0x4b, 0x19);
            this.lbProtocol.TabIndex = 0xe7;
            this.lbProtocol.Text = "Protocol";
            this.cboChecksum.Font = new Font("Tahoma", 12f);
            this.cboChecksum.Location = new Point(0x6d, 0x40);
            this.cboChecksum.Name = "cboChecksum";
            this.cboChecksum.Size = new Size(0x7c, 0x1b);
            this.cboChecksum.TabIndex = 210;
            this.cboParity.Font = new Font("Tahoma", 12f);
            this.cboParity.Location = new Point(0x153, 0x20);
            this.cboParity.Name = "cboParity";
            this.cboParity.Size = new Size(0xaf, 0x1b);
            this.cboParity.TabIndex = 0xd1;
            this.cboProtocol.Font = new Font("Tahoma", 12f);
            this.cboProtocol.Location = new Point(0x153, 1);
            this.cboProtocol.Name = "cboProtocol";
            this.cboProtocol.Size = new Size(0xaf, 0x1b);
            this.cboProtocol.TabIndex = 0xd0;
            this.cboProtocol.SelectedIndexChanged += new EventHandler(this.cboProtocol_SelectedIndexChanged);
            this.cboBaudrate.Font = new Font("Tahoma", 12f);
            this.cboBaudrate.Location = new Point(0x6d, 0x22);
            this.cboBaudrate.Name = "cboBaudrate";
            this.cboBaudrate.Size = new Size(0x7c, 0x1b);
            this.cboBaudrate.TabIndex = 0xcf;
            this.cboBaudrate.SelectedIndexChanged += new EventHandler(this.cboBaudrate_SelectedIndexChanged);
            this.btnSaveEvent.Font = new Font("Tahoma", 12f);
            this.btnSaveEvent.Location = new Point(0x1ee, 0x195);
            this.btnSaveEvent.Name = "btnSaveEvent";
            this.btnSaveEvent.Size = new Size(0x107, 0x1a);
            this.btnSaveEvent.TabIndex = 0xce;
            this.btnSaveEvent.Text = "Save to path\\log_report\\";
            this.btnSaveEvent.Click += new EventHandler(this.btnSaveEvent_Click);
            this.lstEvent.Font = new Font("Tahoma", 11f);
            this.lstEvent.HorizontalScrollbar = true;
            this.lstEvent.ItemHeight = 0x12;
            this.lstEvent.Location = new Point(310, 0xc1);
            this.lstEvent.Name = "lstEvent";
            this.lstEvent.ScrollAlwaysVisible = true;
            this.lstEvent.Size = new Size(0x1bf, 0xca);
            this.lstEvent.TabIndex = 0xcd;
            this.lstEvent.SelectedIndexChanged += new EventHandler(this.lstEvent_SelectedIndexChanged);
            this.btnClrRec.Font = new Font("Tahoma", 12f);
            this.btnClrRec.Location = new Point(310, 0x193);
            this.btnClrRec.Name = "btnClrRec";
            this.btnClrRec.Size = new Size(178, 0x1c);
            this.btnClrRec.TabIndex = 0xcc;
            this.btnClrRec.Text = "Clear";
            this.btnClrRec.Click += new EventHandler(this.btnClrRec_Click);
            this.cboIOList.Font = new Font("PMingLiU", 12f, FontStyle.Bold, GraphicsUnit.Point, 0x88);
            this.cboIOList.FormattingEnabled = true;
            this.cboIOList.Location = new Point(0x153, 0x5f);
            this.cboIOList.Name = "cboIOList";
            this.cboIOList.Size = new Size(0xaf, 0x18);
            this.cboIOList.TabIndex = 0xe8;
            this.cboIOList.TabIndex = 0xe8;
            this.cboIOList.SelectedIndexChanged += new EventHandler(this.cboIOList_SelectedIndexChanged);
            this.lbSelIO.Font = new Font("Tahoma", 12f);
            this.lbSelIO.Location = new Point(0xfe, 0x5f);
            this.lbSelIO.Name = "lbSelIO";
            this.lbSelIO.Size = new Size(0x4f, 0x13);
            this.lbSelIO.TabIndex = 0xe9;
            this.lbSelIO.Text = "Select ID";
            this.cboModel.Font = new Font("PMingLiU", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.cboModel.Location = new Point(0x19a, 0x40);
            this.cboModel.Name = "cboModel";
            this.cboModel.Size = new Size(0x68, 0x18);
            this.cboModel.TabIndex = 0xea;
            this.cboModel.SelectedIndexChanged += new EventHandler(this.cboModel_SelectedIndexChanged);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x301, 0x1b6);
            base.Controls.Add(this.cboModel);
            base.Controls.Add(this.lbSelIO);
            base.Controls.Add(this.cboIOList);
            base.Controls.Add(this.cboSlot);
            base.Controls.Add(this.cboTimeout);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.cboComport);
            base.Controls.Add(this.lbTimeUnit);
            base.Controls.Add(this.lbRec);
            base.Controls.Add(this.lbCmd);
            base.Controls.Add(this.txtRec);
            base.Controls.Add(this.lbSlot);
            base.Controls.Add(this.btnSendCmd);
            base.Controls.Add(this.lstCmd);
            base.Controls.Add(this.txtCmd);
            base.Controls.Add(this.lbTimeout);
            base.Controls.Add(this.lbParity);
            base.Controls.Add(this.lbChecksum);
            base.Controls.Add(this.lbBaudrate);
            base.Controls.Add(this.lbProtocol);
            base.Controls.Add(this.cboChecksum);
            base.Controls.Add(this.cboParity);
            base.Controls.Add(this.cboProtocol);
            base.Controls.Add(this.cboBaudrate);
            base.Controls.Add(this.btnSaveEvent);
            base.Controls.Add(this.lstEvent);
            base.Controls.Add(this.btnClrRec);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmTerminal";
            this.Text = "Tool for Terminal Command ";
            base.Load += new EventHandler(this.frmTerminal_Load);
            base.Activated += new EventHandler(this.frmTerminal_Activated);
            base.KeyPress += new KeyPressEventHandler(this.frmTerminal_KeyPress);
            base.FormClosing += new FormClosingEventHandler(this.frmTerminal_FormClosing);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Loads the language table into gIO, then swaps each caption for its translation. A
        /// control's current trimmed text is compared with uiName, and on the first match the text
        /// is replaced by the uiValue at the same position; with no match the text stays. It walks
        /// the same control tree and skips the same input and list controls as GetUIText.
        /// </summary>
        private void LoadUIText()
        {
            int index = 0;
            Document.LoadUIText(ref this.gIO);
            try
            {
                foreach (Control control in base.Controls)
                {
                    if (control is ComboBox)
                    {
                        continue;
                    }
                    if (control is TextBox)
                    {
                        continue;
                    }
                    if (control is RichTextBox)
                    {
                        continue;
                    }
                    if (control is TabControl)
                    {
                        TabControl control2 = (TabControl) control;
                        for (int i = 0; i < control2.TabPages.Count; i++)
                        {
                            // index is reset for each caption, because it counts positions in
                            // uiName for the current search and then picks the uiValue at that
                            // position.
                            index = 0;
                            string str = string.Empty;
                            foreach (string str2 in this.gIO.uiName)
                            {
                                str = str2;
                                if (control2.TabPages[i].Text.Trim() == str)
                                {
                                    // uiValue must have an entry at every position where uiName
                                    // matches. Otherwise the exception is caught below and the
                                    // remaining controls keep their text.
                                    control2.TabPages[i].Text = this.gIO.uiValue[index];
                                    break;
                                }
                                index++;
                            }
                            foreach (Control control3 in control2.TabPages[i].Controls)
                            {
                                if (control3 is ComboBox)
                                {
                                    continue;
                                }
                                if (control3 is TextBox)
                                {
                                    continue;
                                }
                                if (control3 is NumericUpDown)
                                {
                                    continue;
                                }
                                if (control3 is ListBox)
                                {
                                    continue;
                                }
                                if (control3 is TabControl)
                                {
                                    TabControl control4 = (TabControl) control3;
                                    for (int j = 0; j < control4.TabPages.Count; j++)
                                    {
                                        index = 0;
                                        str = string.Empty;
                                        foreach (string str2 in this.gIO.uiName)
                                        {
                                            str = str2;
                                            if (control4.TabPages[j].Text.Trim() == str)
                                            {
                                                control4.TabPages[j].Text = this.gIO.uiValue[index];
                                                break;
                                            }
                                            index++;
                                        }
                                        foreach (Control control5 in control4.TabPages[j].Controls)
                                        {
                                            if (control5 is ComboBox)
                                            {
                                                continue;
                                            }
                                            if (control5 is TextBox)
                                            {
                                                continue;
                                            }
                                            if (control5 is NumericUpDown)
                                            {
                                                continue;
                                            }
                                            if (control5 is ListBox)
                                            {
                                                continue;
                                            }
                                            index = 0;
                                            str = string.Empty;
                                            foreach (string str2 in this.gIO.uiName)
                                            {
                                                str = str2;
                                                if (control5.Text.Trim() == str)
                                                {
                                                    control5.Text = this.gIO.uiValue[index];
                                                    break;
                                                }
                                                index++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    index = 0;
                                    str = string.Empty;
                                    foreach (string str2 in this.gIO.uiName)
                                    {
                                        str = str2;
                                        if (control3.Text.Trim() == str)
                                        {
                                            control3.Text = this.gIO.uiValue[index];
                                            break;
                                        }
                                        index++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (control is ListBox)
                        {
                            continue;
                        }
                        // Top-level labels and buttons are translated here. The match is on the
                        // text they show, not on their Name.
                        index = 0;
                        string str = string.Empty;
                        foreach (string str2 in this.gIO.uiName)
                        {
                            str = str2;
                            if (control.Text.Trim() == str)
                            {
                                control.Text = this.gIO.uiValue[index];
                                break;
                            }
                            index++;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                EventCenter.Raise(exception.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Writes the chosen command into txtCmd. ASCII commands come from CmdParser by name;
        /// Modbus commands are rebuilt with the current address as two hex digits.
        /// </summary>
        private void lstCmd_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.io.useProtocol < 1)
            {
                // This local p hides the field p, so the lookup never touches the CmdDebug that
                // SendCmd uses. With no selection, the new object's cmd is written unchanged.
                CmdDebug p = new CmdDebug("");
                if (this.lstCmd.SelectedIndex != -1)
                {
                    string str = this.lstCmd.Items[this.lstCmd.SelectedIndex].ToString();
                    p.cmdName = str;
                    OffLineIO.GetCmdByName(this.io, ref p);
                }
                this.txtCmd.Text = p.cmd;
            }
            else if (this.lstCmd.SelectedIndex != -1)
            {
                if (this.io.useProtocol == 1)
                {
                    // Replaces the first two characters of the stored RTU command with the
                    // address. With netAddress 5, "01 46 00" becomes "05 46 00".
                    this.txtCmd.Text = this.io.netAddress.ToString("X2") + this.rtuList[this.lstCmd.SelectedIndex].Substring(2);
                }
                else
                {
                    // The stored ASCII command begins with ':' and two address characters, and
                    // Substring(3) drops all three. With netAddress 18 (0x12), ":014600" becomes
                    // ":124600".
                    this.txtCmd.Text = ":" + this.io.netAddress.ToString("X2") + this.asciiList[this.lstCmd.SelectedIndex].Substring(3);
                }
            }
        }

        /// <summary>
        /// Wired in InitializeComponent but empty, so selecting a log line does nothing.
        /// </summary>
        private void lstEvent_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Appends "title==&gt;message" to the on-screen log and ignores grade. DoEvents repaints
        /// the list so lines appear while a long operation is still running.
        /// </summary>
        private void OnConfigEvent(int grade, string title, string message)
        {
            if (this.activated)
            {
                this.lstEvent.Items.Add(title + "==>" + message);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// The first argument is shown as the box text and the second as its caption.
        /// </summary>
        private void OnExceptionMessage(string exceptionSource, string msg)
        {
            if (this.activated)
            {
                MessageBox.Show(exceptionSource, msg);
            }
        }

        /// <summary>
        /// Rebuilds the line and protocol settings from the combos, opens the UART, sends one DCON
        /// or Modbus command, shows the reply or an error string, and closes the port. The close at
        /// the end runs even when the open fails.
        /// </summary>
        private void SendCmd()
        {
            if (this.txtCmd.Text != string.Empty)
            {
                short num = -1;
                this.io.useInterface = 0;
                this.io.doModel = true;
                // The combo text is read as milliseconds, so "1000" gives a 1000 ms timeout; text
                // that is not a short number gives the timeout copied from Utility.sOption.
                short timeout;
                this.io.useTimeout = short.TryParse(this.cboTimeout.Text, out timeout) ? timeout : this.useTimeout;
                this.io.useProtocol = 0;
                if (this.cboProtocol.SelectedIndex == 0)
                {
                    this.io.useProtocol = 0;
                }
                else if (this.cboProtocol.SelectedIndex == 1)
                {
                    this.io.useProtocol = 1;
                }
                else
                {
                    // Combo position 2 is Modbus ASCII, stored here as 3;
                    // cboProtocol_SelectedIndexChanged stores 2 for the same entry.
                    this.io.useProtocol = 3;
                }
                this.io.useChecksum = (short) this.cboChecksum.SelectedIndex;
                // Position k maps to table entry 10 - k, the same order Load used: position 0
                // gives BaudRateSelection[10] and position 7 gives entry 3. io.useBaudrate keeps
                // the table index rather than the rate.
                int num2 = Var.BaudRateSelection[10 - this.cboBaudrate.SelectedIndex];
                this.io.useBaudrate = (short) (10 - this.cboBaudrate.SelectedIndex);
                // Every format uses 8 data bits. Position 1 differs from 0 only by two stop bits,
                // and positions 2 and 3 set parity codes 2 and 1 with one stop bit. An index
                // outside 0 to 3 keeps io's earlier values.
                if (this.cboParity.SelectedIndex == 0)
                {
                    this.io.useDataBit = 8;
                    this.io.useParity = 0;
                    this.io.useStopBit = 1;
                }
                else if (this.cboParity.SelectedIndex == 1)
                {
                    this.io.useDataBit = 8;
                    this.io.useParity = 0;
                    this.io.useStopBit = 2;
                }
                else if (this.cboParity.SelectedIndex == 2)
                {
                    this.io.useDataBit = 8;
                    this.io.useParity = 2;
                    this.io.useStopBit = 1;
                }
                else if (this.cboParity.SelectedIndex == 3)
                {
                    this.io.useDataBit = 8;
                    this.io.useParity = 1;
                    this.io.useStopBit = 1;
                }
                this.io.usePort = this.currCom.portNum;
                // A return of 0 counts as success. On any other value nothing is sent, but the
                // port is still closed at the end.
                if (IOAPI.uart_Open(this.io.usePort, num2, (byte) this.io.useDataBit, (byte) this.io.useParity, (byte) this.io.useStopBit) == 0)
                {
                    string text;
                    if (this.cboProtocol.SelectedIndex == 0)
                    {
                        try
                        {
                            // On a backplane port the module is found by slot, with address 0. On
                            // a serial port slotLocate becomes -1 and the address is read from the
                            // command.
                            if (this.currCom.isBackplaneCOM)
                            {
                                this.io.netAddress = 0;
                                this.io.slotLocate = (byte) (this.cboSlot.SelectedIndex + this.slotOffset);
                            }
                            else
                            {
                                this.io.slotLocate = -1;
                                // Characters 1 and 2 are read as a hex address unless character 1
                                // is '*': "$01M" gives 1 and "$0AM" gives 10. A text too short for
                                // this throws, and the catch reports a format error, closes the
                                // port and returns.
                                if (this.txtCmd.Text.Substring(1, 1) != "*")
                                {
                                    this.io.netAddress = Convert.ToByte(this.txtCmd.Text.Substring(1, 2), 0x10);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            EventCenter.Raise("Command String Format Error", exception.Message);
                            IOAPI.uart_Close(this.io.usePort);
                            return;
                        }
                        // Changes the platform slot only for a local slot, and not when the module
                        // is flagged remote8K or ru87K.
                        if ((this.io.slotLocate >= 0) && !this.io.module.remote8K && !this.io.module.ru87K)
                        {
                            Platform.ChangeToSlot((byte) this.io.slotLocate);
                        }
                        num = IOAPI.doDCONCmd(this.io, this.p, ref this.readCnt, this.txtCmd.Text, ref this.recStr, ref this.wT);
                        // Codes 0 and 12 both show the reply text; any other code is shown as the
                        // matching Var.ErrorCodeStr entry.
                        if ((num == 0) || (num == 12))
                        {
                            this.txtRec.Text = this.recStr;
                        }
                        else
                        {
                            this.txtRec.Text = Var.ErrorCodeStr[num];
                        }
                    }
                    else
                    {
                        byte[] sendData;
                        try
                        {
                            text = string.Empty;
                            // RTU text is already space-separated hex. ASCII text drops ':' and is
                            // split into pairs, so ":014600" becomes "01 46 00 ". With an odd
                            // length the last character is lost, so ":01460" becomes "01 46 ".
                            if (this.io.useProtocol == 1)
                            {
                                text = this.txtCmd.Text;
                            }
                            else
                            {
                                string str2 = this.txtCmd.Text.Substring(1);
                                for (int i = 0; i < (str2.Length / 2); i++)
                                {
                                    text = text + str2.Substring(i * 2, 2) + " ";
                                }
                            }
                            sendData = Protocol.ModbusStrToByte(text);
                            this.p.cmd = this.txtCmd.Text;
                        }
                        catch (Exception exception2)
                        {
                            EventCenter.Raise("Command String Format Error", exception2.Message);
                            IOAPI.uart_Close(this.io.usePort);
                            return;
                        }
                        byte[] recData = new byte[0x400];
                        // The first byte of the frame is the slave address, so it replaces
                        // whatever address an earlier handler chose.
                        this.io.netAddress = sendData[0];
                        // Sends the whole frame; recData gives 1024 bytes for the raw reply, and
                        // the reply text is read from p.rec.
                        num = IOAPI.doModbusCmd(this.io, this.p, (short) sendData.Length, sendData, ref this.readCnt, recData, ref this.wT);
                        // On this path codes 0 and 13 count as a reply.
                        if ((num == 0) || (num == 13))
                        {
                            this.txtRec.Text = this.p.rec;
                        }
                        else
                        {
                            this.txtRec.Text = Var.ErrorCodeStr[num];
                        }
                    }
                }
                // Each command opens and closes the port, so settings changed in the combos take
                // effect on the next send.
                IOAPI.uart_Close(this.io.usePort);
            }
        }

        /// <summary>
        /// Enter sends the command, unless frmTerminal_KeyPress has already handled it. Lowercase
        /// 'a' to 'z' (0x61 to 0x7A) is shifted down by 0x20 to uppercase, so 'm' (0x6D) becomes
        /// 'M' (0x4D) as it is typed.
        /// </summary>
        private void txtCmd_KeyPress(object sender, KeyPressEventArgs e)
        {
            char ch = '\0';
            if (Convert.ToInt16(e.KeyChar) == 13)
            {
                this.SendCmd();
            }
            else if ((Convert.ToInt16(e.KeyChar) > 0x60) && (Convert.ToInt16(e.KeyChar) < 0x7b))
            {
                e.KeyChar = Convert.ToChar((byte) (Convert.ToByte(e.KeyChar) - 0x20));
            }
        }

        /// <summary>
        /// Wired to TextChanged but empty; editing the text triggers nothing.
        /// </summary>
        private void txtCmd_TextChanged(object sender, EventArgs e)
        {
        }
    }
}
