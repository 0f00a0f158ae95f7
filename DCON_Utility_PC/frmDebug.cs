/*
 * Runs a two-step communication check against a serial module on the port chosen in the combo box.
 * The first button opens the port with fixed settings, sends $00M, $00F, $002 and $00P in that
 * order, and decodes the replies into normalIO. Only a full success enables the second button. The
 * second button reopens the port with normalIO's decoded settings and reads the module name 100
 * times, logging each reply time or error code. At load, the form records its default control
 * texts into gIO and then replaces them with translated texts from the same name/value tables.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;
using System.Management;

namespace DCON_Utility_PC
{
    public class frmDebug : System.Windows.Forms.Form
    {
        /// <summary>
        /// Port descriptor for the current combo selection. Its portNum is the port that test 1
        /// opens and that FormClosing closes.
        /// </summary>
        private LANNOTRA.pacCOM currCom;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboComport;
        private System.Windows.Forms.Button btnINITTest;
        private System.Windows.Forms.ListBox lstEvent1;
        private System.Windows.Forms.ListBox lstEvent2;
        private System.Windows.Forms.Button btnNormalTest;
        private System.Windows.Forms.RadioButton rdo87K;
        private System.Windows.Forms.RadioButton rdo7K;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdoOther;
        private Button btnSaveEvent1;
        private Button btnClrT1;
        private Button btnSaveEvent2;
        private Button btnClrT2;

        /// <summary>
        /// Set to 1 by test 1 and 2 by test 2, and read only by OnConfigEvent.
        /// </summary>
        int testAction = -1;
 
        /// <summary>
        /// Stays false until the first Activated event and is never reset. It stops the combo-box
        /// handler and the event-center handlers from acting while Load is still filling and
        /// selecting controls.
        /// </summary>
        bool activated = false;
        /// <summary>
        /// Holds this form's tool settings and the parallel uiName/uiValue text tables that
        /// GetUIText fills and LoadUIText reads.
        /// </summary>
        LANNOTRA.CIO gIO = new LANNOTRA.CIO();
        /// <summary>
        /// Reused on every Protocol.CheckModuleName call in test 2, which fills its cmd and rec
        /// fields for the log line.
        /// </summary>
        LANNOTRA.CmdDebug p = new LANNOTRA.CmdDebug("");
        
        /// <summary>
        /// Settings for test 1. ChangePortOption writes defaults here, and btnINITTest_Click sets
        /// every field again before opening the port.
        /// </summary>
        private LANNOTRA.CIO io = new LANNOTRA.CIO();
        /// <summary>
        /// Communication settings decoded from test 1's replies. Test 2 opens the port with these,
        /// so test 2 is only meaningful after test 1 succeeds.
        /// </summary>
        private LANNOTRA.CIO normalIO = new LANNOTRA.CIO();

        /// <summary>
        /// True while the 100-read loop of test 2 runs. FormClosing clears it to end the loop
        /// early.
        /// </summary>
        bool testFlag = false;
        bool opened = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The tool settings must load into gIO before the designer builds the controls. The two
        /// static event subscriptions route library messages to this form.
        /// </summary>
        public frmDebug()
        {
            // LoadToolINI reads settings under this ID, so it has to be set first.
            gIO.module.ID = "ModuleDebug";
            LANNOTRA.Document.LoadToolINI(ref gIO);

            InitializeComponent();

            LANNOTRA.EventCenter.doConfigEvent += new LANNOTRA.EventCenter.ConfigEventHandler(OnConfigEvent);
            LANNOTRA.EventCenter.ExceptionEvent += new LANNOTRA.EventCenter.ExceptionHandler(OnExceptionMessage);
        }

        private void UnsubscribeEvents()
        {
            LANNOTRA.EventCenter.doConfigEvent -= new LANNOTRA.EventCenter.ConfigEventHandler(OnConfigEvent);
            LANNOTRA.EventCenter.ExceptionEvent -= new LANNOTRA.EventCenter.ExceptionHandler(OnExceptionMessage);
        }
        /// <summary>
        /// Fills the port list, selects the current port, then builds and applies the UI text
        /// tables. GetUIText has to run before LoadUIText, because it captures the untranslated
        /// texts that LoadUIText later matches.
        /// </summary>
        private void frmDebug_Load(object sender, System.EventArgs e)
        {
            // The starting port comes from the shared search options, not from anything chosen on
            // this form.
            LANNOTRA.SearchComportOption c = LANNOTRA.Utility.sOption;
            // COM Port
            currCom = LANNOTRA.IOAPI.GetPacCOM(c.portNumber);
            string currComPort = currCom.portName;

            // j counts items added so far, so it equals the combo index of the port being added.
            // This index is used to preselect the current port.
            int j = 0;
            if (LANNOTRA.IOAPI.pacPortList.Count > 0)
            {
                // Backplane ports get a "[Backplane]" suffix in the list.
                // cboComport_SelectedIndexChanged strips it again by splitting at '['.
                foreach (LANNOTRA.pacCOM i in LANNOTRA.IOAPI.pacPortList) //同PacCOM類別
                {
                    if (i.isBackplaneCOM)
                        cboComport.Items.Add(i.portName + "[Backplane]");
                    else
                        cboComport.Items.Add(i.portName);

                    // Setting SelectedIndex here raises SelectedIndexChanged. While activated is
                    // still false, that handler does nothing.
                    if (i.portName == currComPort)
                        cboComport.SelectedIndex = j;

                    j++;
                }
                // If no listed port matches the current one, the first entry is selected. An empty
                // port list leaves the combo box empty and unselected.
                if (cboComport.SelectedIndex == -1)
                {
                    cboComport.SelectedIndex = 0;
                    currComPort = LANNOTRA.IOAPI.pacPortList[0].portName;
                    currCom = LANNOTRA.IOAPI.pacPortList[0];
                }
            }

            GetUIText();

            // On the first run, the default texts just collected are saved as the English set,
            // before LoadUIText reads the tables.
            if (gIO.LangSaved == false)
            {
                gIO.LangSaved = true;
                LANNOTRA.Document.SaveUILanguage(gIO, "English",gIO.uiName, gIO.uiValue, false);
            }
            LoadUIText();
            // Test 2 depends on normalIO, which only a successful test 1 fills. Test 1 re-enables
            // this button.
            btnNormalTest.Enabled = false;
        }

        /// <summary>
        /// Replaces the text of each control whose trimmed text equals an entry in gIO.uiName with
        /// the uiValue at the same index. Controls with no match keep their text. It walks
        /// top-level controls, the pages of any TabControl, and one more level of nested TabControl
        /// pages, skipping input and list controls. Any exception is reported through EventCenter
        /// instead of being thrown.
        /// </summary>
        void LoadUIText()
        {
            int i = 0;
            // This refreshes gIO.uiName and gIO.uiValue. The lookups below depend on both lists
            // staying index-aligned.
            LANNOTRA.Document.LoadUIText(ref gIO);

            try
            {
                foreach (Control ctl in this.Controls)
                {
                    // Combo boxes, text boxes and rich text boxes hold data rather than captions,
                    // so their text is never translated.
                    if (ctl is ComboBox)
                        continue;
                    if (ctl is TextBox)
                        continue;
                    if (ctl is RichTextBox)
                        continue;
                    if (ctl is TabControl)
                    {
                        TabControl tabctl = (TabControl)ctl;
                        for (int j = 0; j < tabctl.TabPages.Count; j++)
                        {
                            string tmp;

                            // i must restart at 0 for each lookup, because it is the position in
                            // uiName that selects the matching uiValue. For example, a match on
                            // the third name uses uiValue[2].
                            i = 0;
                            foreach (string str1 in gIO.uiName)
                            {
                                tmp = str1;
                                if (tabctl.TabPages[j].Text.Trim() == tmp)
                                {
                                    tabctl.TabPages[j].Text = gIO.uiValue[i];
                                    break;
                                }
                                else
                                    i += 1;
                            }
                            // Inside tab pages, NumericUpDown and ListBox are skipped as well. At
                            // top level, ListBox is skipped in the else branch and NumericUpDown
                            // is not skipped.
                            foreach (Control subctl in tabctl.TabPages[j].Controls)
                            {
                                if (subctl is ComboBox)
                                    continue;
                                if (subctl is TextBox)
                                    continue;
                                if (subctl is NumericUpDown)
                                    continue;
                                if (subctl is ListBox)
                                    continue;

                                // A tab page holding another TabControl is walked one level
                                // deeper. Controls nested beyond that level are not visited.
                                if (subctl is TabControl)
                                {
                                    TabControl subtabctl = (TabControl)subctl;
                                    for (int k = 0; k < subtabctl.TabPages.Count; k++)
                                    {
                                        i = 0;
                                        foreach (string str1 in gIO.uiName)
                                        {
                                            tmp = str1;
                                            if (subtabctl.TabPages[k].Text.Trim() == tmp)
                                            {
                                                subtabctl.TabPages[k].Text = gIO.uiValue[i];
                                                break;
                                            }
                                            else
                                                i += 1;
                                        }
                                        foreach (Control subsubctl in subtabctl.TabPages[k].Controls)
                                        {
                                            if (subsubctl is ComboBox)
                                                continue;
                                            if (subsubctl is TextBox)
                                                continue;
                                            if (subsubctl is NumericUpDown)
                                                continue;
                                            if (subsubctl is ListBox)
                                                continue;

                                            i = 0;
                                            foreach (string str1 in gIO.uiName)
                                            {
                                                tmp = str1;
                                                if (subsubctl.Text.Trim() == tmp)
                                                {
                                                    subsubctl.Text = gIO.uiValue[i];
                                                    break;
                                                }
                                                else
                                                    i += 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    i = 0;
                                    foreach (string str1 in gIO.uiName)
                                    {
                                        tmp = str1;
                                        if (subctl.Text.Trim() == tmp)
                                        {
                                            subctl.Text = gIO.uiValue[i];
                                            break;
                                        }
                                        else
                                            i += 1;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Top-level list boxes hold log lines, so their contents must not be
                        // translated.
                        if (ctl is ListBox)
                            continue;

                        i = 0;
                        foreach (string str1 in gIO.uiName)
                        {
                            string tmp;
                            tmp = str1;
                            if (ctl.Text.Trim() == tmp)
                            {
                                ctl.Text = gIO.uiValue[i];
                                break;
                            }
                            else
                                i += 1;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The caption names the language step so the reported message identifies where the
                // exception arose.
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }


        /// <summary>
        /// Mirrors LoadUIText's walk over the same controls, but in the other direction. It records
        /// each control's name and trimmed text into gIO through AddUITextToIO. Controls with empty
        /// text are skipped, while tab page captions are always recorded. Any exception is reported
        /// through EventCenter.
        /// </summary>
        void GetUIText()
        {
            string n = string.Empty;
            string txtname = string.Empty;
            string txt = string.Empty;
            try
            {
                n = string.Empty;
                // The skip rules below must match LoadUIText's. Otherwise texts would be recorded
                // for controls that are never translated, or the reverse.
                foreach (Control ctl in this.Controls)
                {
                    if (ctl is ComboBox)
                        continue;
                    if (ctl is TextBox)
                        continue;
                    if (ctl is RichTextBox)
                        continue;
                    if (ctl is TabControl)
                    {
                        TabControl tabctl = (TabControl)ctl;
                        for (int j = 0; j < tabctl.TabPages.Count; j++)
                        {
                            // Tab page captions are added even when empty, unlike ordinary
                            // controls, which need non-empty text.
                            n = tabctl.TabPages[j].Name.Trim();
                            txt = tabctl.TabPages[j].Text.Trim();
                            LANNOTRA.Document.AddUITextToIO(n, txt,gIO);

                            foreach (Control subctl in tabctl.TabPages[j].Controls)
                            {
                                if (subctl is ComboBox)
                                    continue;
                                if (subctl is TextBox)
                                    continue;
                                if (subctl is NumericUpDown)
                                    continue;
                                if (subctl is ListBox)
                                    continue;

                                if (subctl is TabControl)
                                {
                                    TabControl subtabctl = (TabControl)subctl;
                                    for (int k = 0; k < subtabctl.TabPages.Count; k++)
                                    {
                                        n = subtabctl.TabPages[k].Name.Trim();
                                        txt = subtabctl.TabPages[k].Text.Trim();
                                        LANNOTRA.Document.AddUITextToIO(n, txt,gIO);
                                        foreach (Control subsubctl in subtabctl.TabPages[k].Controls)
                                        {
                                            if (subsubctl is ComboBox)
                                                continue;
                                            if (subsubctl is TextBox)
                                                continue;
                                            if (subsubctl is NumericUpDown)
                                                continue;
                                            if (subsubctl is ListBox)
                                                continue;

                                            n = subsubctl.Name.Trim();
                                            txt = subsubctl.Text.Trim();
                                            // An empty caption is left out, so an empty string
                                            // never becomes a lookup key in the table.
                                            if (txt != "" && txt != null)
                                            {
                                                LANNOTRA.Document.AddUITextToIO(n, txt,gIO);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    n = subctl.Name.Trim();
                                    txt = subctl.Text.Trim();
                                    if (txt != "" && txt != null)
                                    {
                                        LANNOTRA.Document.AddUITextToIO(n, txt,gIO);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ctl is ListBox)
                            continue;

                        n = ctl.Name.Trim();
                        txt = ctl.Text.Trim();
                        if (txt != "" && txt != null)
                        {
                            LANNOTRA.Document.AddUITextToIO(n, txt,gIO);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }


        /// <summary>
        /// 作事件回圈 (Exception event)
        /// </summary>
        /// <param name="exceptionSource">Exception source</param>
        /// <param name="msg">Exception detail</param>
        void OnExceptionMessage(string exceptionSource, string msg)
        {
            // Exception messages appear as message boxes only after the form has been activated at
            // least once.
            if (activated == true)
                MessageBox.Show(exceptionSource, msg);
        }

        void OnConfigEvent(int grade, string title, string message) //event中                      
        {
            if (activated == true)
            {
                switch (testAction)
                {
                    case 1:
                        break;

                    case 2:
                        break;

                }
            }


        }

        private void frmDebug_Activated(object sender, EventArgs e)
        {
            // From here on, combo-box changes reconfigure the port, and event-center messages may
            // show dialogs.
            activated = true;
        }

        /// <summary>
        /// Test 1 sends four commands in sequence. Each runs only if the previous one returned 0,
        /// and their replies fill normalIO. A failed $00M is reported in the log and a dialog. A
        /// failed $00F or $002 ends the chain with no further message. The port is closed on every
        /// path.
        /// </summary>
        private void btnINITTest_Click(object sender, EventArgs e)
        {
            // Every setting is forced here, so test 1 does not depend on what ChangePortOption
            // last wrote into io.
            testAction = 1;
            io.useInterface = 0;
            io.doModel = true;
            io.useTimeout = 1000;
            io.usePort = currCom.portNum;
            io.netAddress = 0;
            io.useProtocol = 0;
            // The radio buttons choose an index into Var.BaudRateSelection. Any choice other than
            // rdo87K, including rdoOther, uses index 6.
            if (rdo87K.Checked == true)
                io.useBaudrate = 10;
            else
                io.useBaudrate = 6;
            io.useChecksum = 0;
            io.useParity = 0;
            io.useDataBit = 8;
            io.useStopBit = 1;

            short comval = -1;
            short ret = -1;
            short RecLen = 0;
            short timeSpan = 0;
            byte addr = 0;
            byte proto = 0;
            byte formatByte = 0;
            byte ckS = 0;
            byte dfS = 0;
            string m = string.Empty;

            // uart_Open gets the baud value looked up by index, not the index itself. A non-zero
            // return skips all commands and goes straight to the close below.
            try
            {
            ret = LANNOTRA.IOAPI.uart_Open((short)io.usePort, LANNOTRA.Var.BaudRateSelection[io.useBaudrate], (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
            if (ret == 0)
            {


                //Start test
                this.opened = true;

                LANNOTRA.CmdDebug testCmd_debug = new LANNOTRA.CmdDebug("GetModuleName");
                // doDCONCmd returns 0 on success and fills the reply m, the received length RecLen
                // and the elapsed timeSpan by ref.
                comval = LANNOTRA.IOAPI.doDCONCmd(io, testCmd_debug, ref RecLen, "$00M", ref m, ref timeSpan);

                if (comval == 0)
                {
                    this.lstEvent1.Items.Add("INIT* to GND test $00M OK! rec length = " + RecLen.ToString()
                        + " rec = " + m + " time = " + timeSpan.ToString() + "ms");
                    this.normalIO = new LANNOTRA.CIO();
                    this.normalIO.useInterface = io.useInterface;
                    this.normalIO.doModel = io.doModel;
                    this.normalIO.useTimeout = io.useTimeout;
                    this.normalIO.usePort = io.usePort;
                    this.normalIO.netAddress = io.netAddress;
                    this.normalIO.useProtocol = io.useProtocol;
                    this.normalIO.useBaudrate = io.useBaudrate;
                    this.normalIO.useChecksum = io.useChecksum;
                    this.normalIO.useParity = io.useParity;
                    this.normalIO.useDataBit = io.useDataBit;
                    this.normalIO.useStopBit = io.useStopBit;
                    // The module ID is the reply with its first three characters removed. For
                    // example, a reply "!00ABC" gives "ABC".
                    this.normalIO.module.ID = m.Substring(3);

                    // Resetting comval before each command keeps an earlier success from being
                    // read as the result of the next one.
                    comval = -1;

                    testCmd_debug = new LANNOTRA.CmdDebug("GetModuleFirmware");
                    comval = LANNOTRA.IOAPI.doDCONCmd(io, testCmd_debug, ref RecLen, "$00F", ref m, ref timeSpan);
                    if (comval == 0)
                    {
                        // The firmware text is cut the same way as the module ID, after the first
                        // three characters.
                        this.normalIO.module.Firmware = m.Substring(3);
                        this.lstEvent1.Items.Add("INIT* to GND test $00F OK! rec length = " + RecLen.ToString()
                        + " rec = " + m + " time = " + timeSpan.ToString() + "ms");

                        comval = -1;

                        testCmd_debug = new LANNOTRA.CmdDebug("GetModuleConfig");
                        comval = LANNOTRA.IOAPI.doDCONCmd(io, testCmd_debug, ref RecLen, "$002", ref m, ref timeSpan);
                        if (comval == 0)
                        {
                            // The $002 reply carries four two-hex-digit fields after the first
                            // character: address, protocol/type, baud and data format, and
                            // checksum flags. Convert.ToByte with base 16 throws if a field is not
                            // hex.
                            addr = Convert.ToByte(m.Substring(1, 2), 16);
                            proto = Convert.ToByte(m.Substring(3, 2), 16);
                            formatByte = Convert.ToByte(m.Substring(5, 2), 16);
                            // The top two bits of the baud/format byte give the data-format code.
                            // For example, 0x86 >> 6 = 2, which selects even/odd parity case 2
                            // below. A byte shifted right by 6 is always 0 to 3, so the switch
                            // covers every value.
                            dfS = (byte)(formatByte >> 6);
                            ckS = Convert.ToByte(m.Substring(7, 2), 16);
                            this.lstEvent1.Items.Add("INIT* to GND test $002 OK! rec length = " + RecLen.ToString()
                        + " rec = " + m + " time = " + timeSpan.ToString() + "ms");

                            comval = -1;

                            testCmd_debug = new LANNOTRA.CmdDebug("GetModuleProtocol");
                            comval = LANNOTRA.IOAPI.doDCONCmd(io, testCmd_debug, ref RecLen, "$00P", ref m, ref timeSpan);
                            if (comval == 0)
                            {
                                this.lstEvent1.Items.Add("INIT* to GND test $00P OK! rec length = " + RecLen.ToString()
                            + " rec = " + m + " time = " + timeSpan.ToString() + "ms");

                                // The fifth reply character is read as a decimal digit and used as
                                // an index into Var.protocolStr. For example, '1' gives protocol
                                // 1.
                                this.normalIO.useProtocol = Convert.ToInt16(m.Substring(4, 1));
                            }
                            else
                            {
                                // If the protocol query fails, protocol 0 is assumed and the
                                // decoding still goes on.
                                this.normalIO.useProtocol = 0;
                            }

                            this.normalIO.netAddress = addr;
                            // The low four bits give the baud index. For example, 0x86 & 0x0F = 6.
                            this.normalIO.useBaudrate = formatByte & 0x0F;
                            // The data bit count is not decoded from the reply and is always 8.
                            this.normalIO.useDataBit = 8;

                            switch (dfS)
                            {
                                case 0:
                                    this.normalIO.useStopBit = 1;
                                    this.normalIO.useParity = 0;
                                    break;

                                case 1:
                                    this.normalIO.useStopBit = 2;
                                    this.normalIO.useParity = 0;
                                    break;

                                case 2:
                                    this.normalIO.useParity = 2;
                                    this.normalIO.useStopBit = 1;
                                    break;

                                case 3:
                                    this.normalIO.useParity = 1;
                                    this.normalIO.useStopBit = 1;
                                    break;
                            }
                            // Bit 6 of the checksum byte gives the checksum flag. For example,
                            // 0x40 gives (0x40 >> 6) & 1 = 1, and 0x80 gives 0.
                            this.normalIO.useChecksum = (byte)((ckS >> 6) & 0x01);

                            // The same lines go to the dialog text and to lstEvent1, so a saved
                            // log holds everything the dialog showed.
                            string msg = "Check module " + normalIO.module.ID + " communication parameters as below\n\n";
                            this.lstEvent1.Items.Add("Check module " + normalIO.module.ID + " communication parameters as below");
                            msg = msg + "Module Firmware = " + normalIO.module.Firmware + "\n";
                            this.lstEvent1.Items.Add("Module Firmware = " + normalIO.module.Firmware);
                            msg = msg + "Protocol = " + LANNOTRA.Var.protocolStr[normalIO.useProtocol] + "\n";
                            this.lstEvent1.Items.Add("Protocol = " + LANNOTRA.Var.protocolStr[normalIO.useProtocol]);
                            msg = msg + "Net Address = " + normalIO.netAddress.ToString() + "[" + normalIO.netAddress.ToString("X2") + "h]\n";
                            this.lstEvent1.Items.Add("Net Address = " + normalIO.netAddress.ToString() + "[" + normalIO.netAddress.ToString("X2") + "h]");
                            msg = msg + "Baudrate = " + LANNOTRA.Var.BaudRateSelection[normalIO.useBaudrate].ToString() + "\n";
                            this.lstEvent1.Items.Add("Baudrate = " + LANNOTRA.Var.BaudRateSelection[normalIO.useBaudrate].ToString());
                            msg = msg + "Data format = " + LANNOTRA.Var.parityS[dfS] + "\n";
                            this.lstEvent1.Items.Add("Data format = " + LANNOTRA.Var.parityS[dfS]);

                            // The checksum line is shown only for protocol 0.
                            if (normalIO.useProtocol < 1)
                            {
                                msg = msg + "Checksum = " + LANNOTRA.Var.checksumStr[normalIO.useChecksum] + "\n";
                                this.lstEvent1.Items.Add("Checksum = " + LANNOTRA.Var.checksumStr[normalIO.useChecksum]);
                            }

                            msg += "\nGo to Test 2: INIT* to Normal, Reset the Power then Click";
                            this.lstEvent1.Items.Add("Go to Test 2: INIT* to Normal, Reset the Power then Click");

                            MessageBox.Show(msg, "INIT* to GND test OK!");

                            lstEvent1.Items.Add("INIT* to GND test OK!");

                            // Only this fully successful path enables test 2.
                            btnNormalTest.Enabled = true;
                        }
                    }

                }
                else
                {
                    // This branch runs only when $00M fails. comval then holds that command's
                    // error code.
                    string msg = "rec length = " + RecLen.ToString() + " Error code = " + comval.ToString()
                    + " time = " + timeSpan.ToString() + "ms\n";
                    this.lstEvent1.Items.Add("rec length = " + RecLen.ToString() + " Error code = " + comval.ToString()
                    + " time = " + timeSpan.ToString() + "ms");
                    msg += "Check INIT* to GND state and reset the power, then try again";
                    this.lstEvent1.Items.Add("Check INIT* to GND state and reset the power, then try again");
                    this.lstEvent1.Items.Add("INIT* to GND test failed!");

                    MessageBox.Show(msg, "INIT* to GND test failed!");
                }
            }
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at INIT* to GND test");
            }

            // The port is closed even when the open failed or the chain stopped early.
            LANNOTRA.IOAPI.uart_Close(io.usePort);

            return;
        }

        /// <summary>
        /// Before activation, selection changes come from Load and are ignored. Afterwards the
        /// "[Backplane]" suffix is removed, so ChangePortOption gets the bare port name.
        /// </summary>
        private void cboComport_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (activated == true)
            {
                string s = (string)cboComport.Items[cboComport.SelectedIndex];

                // Splitting "COM3[Backplane]" at '[' gives "COM3" and "Backplane]". A name with no
                // '[' gives one element.
                string[] portStr = s.Split(new char[] { '[' });
                if (portStr.Length > 1) // [Backplane]
                    ChangePortOption(portStr[0]);
                else
                    ChangePortOption(s);
            }
        }

        /// <summary>
        /// Looks up the port descriptor for the name and writes fixed defaults into io: address 0,
        /// protocol 0, baud index 10, no checksum, no parity, 8 data bits and 1 stop bit.
        /// </summary>
        private void ChangePortOption(string comport) //event中
        {
            this.currCom = LANNOTRA.IOAPI.GetPacCOM(comport);

            // Backplane ports always get the defaults.
            if (currCom.isBackplaneCOM)//背板出來
            {
                io.netAddress = 0;
                io.useProtocol = 0;
                io.useBaudrate = 10;
                io.useChecksum = 0;
                io.useParity = 0;
                io.useDataBit = 8;
                io.useStopBit = 1;
            }
            else
            {
                // For other ports, when PacName contains this substring, io is left as it was and
                // only currCom changes.
                if (LANNOTRA.Utility.PacName.IndexOf("WP5231") >= 0)
                {
                    ;
                }
                else
                {
                    io.netAddress = 0;
                    io.useProtocol = 0;
                    io.useBaudrate = 10;
                    io.useChecksum = 0;
                    io.useParity = 0;
                    io.useDataBit = 8;
                    io.useStopBit = 1;
                }
            }
        }

        /// <summary>
        /// Reads the module name 100 times with the settings test 1 decoded. Each reply time or
        /// error code is logged to lstEvent2, and a summary with total time and failure count is
        /// shown at the end. If the port fails to open, the loop is skipped and the summary reports
        /// zero errors.
        /// </summary>
        private void btnNormalTest_Click(object sender, EventArgs e)
        {
            testAction = 2;
            short comval = -1;
            short ret = -1;
            short failCount = 0;
            string m = "$01M";
            string ans = string.Empty;
            string id = string.Empty;
            string Log = string.Empty;

            double TimeSpan;
            double TimeNow = 0;
            double TimeSpend = 0;

            // The total time is measured from before the port is opened, so it includes opening,
            // logging and UI pumping as well as the 100 reads.
            TimeSpan = normalIO.GetTicks();

            ret = LANNOTRA.IOAPI.uart_Open((short)normalIO.usePort, LANNOTRA.Var.BaudRateSelection[normalIO.useBaudrate], (byte)normalIO.useDataBit, (byte)normalIO.useParity, (byte)normalIO.useStopBit);

            if (ret == 0)
            {
                int i = 0;
                testFlag = true;
                
                // The loop stops after 100 iterations, or sooner if FormClosing clears testFlag
                // during Application.DoEvents.
                while (testFlag == true)
                {
                    id = string.Empty;
                    TimeNow = normalIO.GetTicks();
                    // CheckModuleName uses normalIO's address and settings, returns 0 on success,
                    // and fills id and the shared p.
                    comval = LANNOTRA.Protocol.CheckModuleName(normalIO, ref p, ref id);
                    if (comval == 0)
                    {
                        TimeSpend = normalIO.GetTicks() - TimeNow;
                        // Only the time of successful reads is logged. {4:00.000} formats 3.5 as
                        // "03.500".
                        Log = string.Format("[{0}] id = {1} cmd = {2} rec = {3} time = {4:00.000}ms, OK", i, id, p.cmd, p.rec, TimeSpend);
                        lstEvent2.Items.Add(Log);
                    }
                    else
                    {
                        // A failed read logs its index and error code and adds one to failCount.
                        Log = string.Format("[{0}] error = {1}", i, comval);
                        lstEvent2.Items.Add(Log);
                        failCount += 1;
                    }

                    i += 1;

                    // i counts 0 to 99, so exactly 100 reads run when nothing stops the loop.
                    if (i >= 100)
                        testFlag = false;

                    // Pumping messages keeps the window responsive and lets FormClosing run during
                    // the loop.
                    Application.DoEvents();
                }
            }

            // GetTicks values are treated as milliseconds in the result text.
            TimeSpan = normalIO.GetTicks() - TimeSpan;
            string msg = "Test 100 loops of read module id spend " + TimeSpan.ToString() + "ms\n";
            msg = msg + "ret error count = " + failCount.ToString() + "\n";
            // The reference text is added only when at least one read failed.
            if (failCount != 0)
            {
                msg += "Please refer to FAQ communication_problem_on_rs-485_network_en.pdf";
            }

            MessageBox.Show(msg, "Test Result");
            LANNOTRA.IOAPI.uart_Close(normalIO.usePort);
        }

        private void btnClrT1_Click(object sender, EventArgs e)
        {
            this.lstEvent1.Items.Clear();
        }

        private void btnClrT2_Click(object sender, EventArgs e)
        {
            this.lstEvent2.Items.Clear();
        }

        /// <summary>
        /// Writes every line of the test 1 log through TLog under the INIT_GND_TEST1 tag, in list
        /// order. The first exception stops the loop and is reported through EventCenter.
        /// </summary>
        private void btnSaveEvent1_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < lstEvent1.Items.Count; i++)
                {
                    LANNOTRA.Document.TLog("INIT_GND_TEST1", lstEvent1.Items[i].ToString());
                }
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at Command Line Result");
            }
        }

        /// <summary>
        /// Same as btnSaveEvent1_Click, but for the test 2 log and under the INIT_OPEN_TEST2 tag.
        /// </summary>
        private void btnSaveEvent2_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < lstEvent2.Items.Count; i++)
                {
                    LANNOTRA.Document.TLog("INIT_OPEN_TEST2", lstEvent2.Items[i].ToString());
                }
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at Command Line Result");
            }
        }

        /// <summary>
        /// This handler runs only if test 2's loop is active. Clearing testFlag makes that loop end
        /// once control returns to it after Application.DoEvents.
        /// </summary>
        private void frmDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(testFlag ==true)
            {
                testFlag = false;
                Thread.Sleep(500);
                LANNOTRA.IOAPI.uart_Close(this.currCom.portNum);
            }
        }

        /// <summary>
        /// Standard designer dispose. It releases the components container when disposing from
        /// code.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                UnsubscribeEvents();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The order of Controls.Add calls sets the order in which GetUIText and
        /// LoadUIText visit the top-level controls, and rdo7K starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.cboComport = new System.Windows.Forms.ComboBox();
            this.btnINITTest = new System.Windows.Forms.Button();
            this.lstEvent1 = new System.Windows.Forms.ListBox();
            this.lstEvent2 = new System.Windows.Forms.ListBox();
            this.btnNormalTest = new System.Windows.Forms.Button();
            this.rdo87K = new System.Windows.Forms.RadioButton();
            this.rdo7K = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rdoOther = new System.Windows.Forms.RadioButton();
            this.btnSaveEvent1 = new System.Windows.Forms.Button();
            this.btnClrT1 = new System.Windows.Forms.Button();
            this.btnSaveEvent2 = new System.Windows.Forms.Button();
            this.btnClrT2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F);
            this.label2.Location = new System.Drawing.Point(9, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 21);
            this.label2.TabIndex = 240;
            this.label2.Text = "COM Port";
            // 
            // cboComport
            // 
            this.cboComport.Font = new System.Drawing.Font("Tahoma", 12F);
            this.cboComport.Location = new System.Drawing.Point(106, 6);
            this.cboComport.Name = "cboComport";
            this.cboComport.Size = new System.Drawing.Size(124, 27);
            this.cboComport.TabIndex = 237;
            this.cboComport.SelectedIndexChanged += new System.EventHandler(this.cboComport_SelectedIndexChanged);
            // 
            // btnINITTest
            // 
            this.btnINITTest.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnINITTest.ForeColor = System.Drawing.Color.Black;
            this.btnINITTest.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.btnINITTest.Location = new System.Drawing.Point(12, 50);
            this.btnINITTest.Name = "btnINITTest";
            this.btnINITTest.Size = new System.Drawing.Size(385, 31);
            this.btnINITTest.TabIndex = 236;
            this.btnINITTest.Text = "Test 1: INIT* to GND, Reset the Power then Click";
            this.btnINITTest.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnINITTest.Click += new System.EventHandler(this.btnINITTest_Click);
            // 
            // lstEvent1
            // 
            this.lstEvent1.FormattingEnabled = true;
            this.lstEvent1.ItemHeight = 12;
            this.lstEvent1.Location = new System.Drawing.Point(14, 96);
            this.lstEvent1.Name = "lstEvent1";
            this.lstEvent1.Size = new System.Drawing.Size(410, 436);
            this.lstEvent1.TabIndex = 242;
            // 
            // lstEvent2
            // 
            this.lstEvent2.FormattingEnabled = true;
            this.lstEvent2.ItemHeight = 12;
            this.lstEvent2.Location = new System.Drawing.Point(440, 96);
            this.lstEvent2.Name = "lstEvent2";
            this.lstEvent2.Size = new System.Drawing.Size(492, 436);
            this.lstEvent2.TabIndex = 243;
            // 
            // btnNormalTest
            // 
            this.btnNormalTest.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNormalTest.ForeColor = System.Drawing.Color.Black;
            this.btnNormalTest.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.btnNormalTest.Location = new System.Drawing.Point(440, 51);
            this.btnNormalTest.Name = "btnNormalTest";
            this.btnNormalTest.Size = new System.Drawing.Size(385, 30);
            this.btnNormalTest.TabIndex = 244;
            this.btnNormalTest.Text = "Test 2: INIT* to Normal, Reset the Power then Click";
            this.btnNormalTest.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnNormalTest.Click += new System.EventHandler(this.btnNormalTest_Click);
            // 
            // rdo87K
            // 
            this.rdo87K.Location = new System.Drawing.Point(380, 12);
            this.rdo87K.Name = "rdo87K";
            this.rdo87K.Size = new System.Drawing.Size(103, 19);
            this.rdo87K.TabIndex = 246;
            this.rdo87K.Text = "I-87K/ZT series";
            // 
            // rdo7K
            // 
            this.rdo7K.Checked = true;
            this.rdo7K.Location = new System.Drawing.Point(256, 12);
            this.rdo7K.Name = "rdo7K";
            this.rdo7K.Size = new System.Drawing.Size(104, 19);
            this.rdo7K.TabIndex = 245;
            this.rdo7K.TabStop = true;
            this.rdo7K.Text = "I-7K/tM Series";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 594);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(789, 26);
            this.label1.TabIndex = 248;
            this.label1.Text = "If Test1 or Test2 Failed, please send the log to service@support.example";
            // 
            // rdoOther
            // 
            this.rdoOther.Location = new System.Drawing.Point(506, 12);
            this.rdoOther.Name = "rdoOther";
            this.rdoOther.Size = new System.Drawing.Size(103, 19);
            this.rdoOther.TabIndex = 249;
            this.rdoOther.Text = "Others";
            // 
            // btnSaveEvent1
            // 
            this.btnSaveEvent1.Font = new System.Drawing.Font("Tahoma", 12F);
            this.btnSaveEvent1.Location = new System.Drawing.Point(134, 547);
            this.btnSaveEvent1.Name = "btnSaveEvent1";
            this.btnSaveEvent1.Size = new System.Drawing.Size(290, 26);
            this.btnSaveEvent1.TabIndex = 251;
            this.btnSaveEvent1.Text = "Save to path\\log_report\\";
            this.btnSaveEvent1.Click += new System.EventHandler(this.btnSaveEvent1_Click);
            // 
            // btnClrT1
            // 
            this.btnClrT1.Font = new System.Drawing.Font("Tahoma", 12F);
            this.btnClrT1.Location = new System.Drawing.Point(15, 545);
            this.btnClrT1.Name = "btnClrT1";
            this.btnClrT1.Size = new System.Drawing.Size(111, 28);
            this.btnClrT1.TabIndex = 250;
            this.btnClrT1.Text = "Clear";
            this.btnClrT1.Click += new System.EventHandler(this.btnClrT1_Click);
            // 
            // btnSaveEvent2
            // 
            this.btnSaveEvent2.Font = new System.Drawing.Font("Tahoma", 12F);
            this.btnSaveEvent2.Location = new System.Drawing.Point(559, 549);
            this.btnSaveEvent2.Name = "btnSaveEvent2";
            this.btnSaveEvent2.Size = new System.Drawing.Size(290, 26);
            this.btnSaveEvent2.TabIndex = 253;
            this.btnSaveEvent2.Text = "Save to path\\log_report\\";
            this.btnSaveEvent2.Click += new System.EventHandler(this.btnSaveEvent2_Click);
            // 
            // btnClrT2
            // 
            this.btnClrT2.Font = new System.Drawing.Font("Tahoma", 12F);
            this.btnClrT2.Location = new System.Drawing.Point(440, 547);
            this.btnClrT2.Name = "btnClrT2";
            this.btnClrT2.Size = new System.Drawing.Size(111, 28);
            this.btnClrT2.TabIndex = 252;
            this.btnClrT2.Text = "Clear";
            this.btnClrT2.Click += new System.EventHandler(this.btnClrT2_Click);
            // 
            // frmDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(944, 629);
            this.Controls.Add(this.btnSaveEvent2);
            this.Controls.Add(this.btnClrT2);
            this.Controls.Add(this.btnSaveEvent1);
            this.Controls.Add(this.btnClrT1);
            this.Controls.Add(this.rdoOther);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rdo87K);
            this.Controls.Add(this.rdo7K);
            this.Controls.Add(this.btnNormalTest);
            this.Controls.Add(this.lstEvent2);
            this.Controls.Add(this.lstEvent1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cboComport);
            this.Controls.Add(this.btnINITTest);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmDebug";
            this.Text = "Module Communication Test";
            this.Load += new System.EventHandler(this.frmDebug_Load);
            this.Activated += new System.EventHandler(this.frmDebug_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDebug_FormClosing);
            this.ResumeLayout(false);

        }

    }
}
