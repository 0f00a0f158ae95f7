/*
 * Searches a serial port or a controller backplane for I/O modules and lists each reply as a row.
 * Selecting a row opens that module's configuration plug-in. A timer polls the open plug-ins one
 * at a time. Search progress and results arrive through EventCenter events and are appended to
 * lstV and IOList in step, so a row index is also an IOList index. Selecting or activating a row
 * opens the port if needed and loads the module's DLL through Utility.LoadIO. timer1_Tick then
 * gives one plug-in in Utility.objList an Update per tick, round robin, and closes the port once
 * none remain. On load the designer captions are recorded, saved once as the English table and
 * then replaced by the chosen language, and preUIText keeps the shown text for later language
 * switches.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

namespace DCON_Utility_PC
{
    /// <summary>
    /// Form state is shared with the search code and the plug-ins through Utility.objList,
    /// Utility.PortOpen, sOption and the Var flags. The order in which the handlers below set and
    /// clear those flags decides whether polling, searching and port access overlap.
    /// </summary>
    public class frmMain : Form
    {
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.TextBox txtEnd;
        private System.Windows.Forms.Label lbEnd;
        private System.Windows.Forms.TextBox txtStart;
        private System.Windows.Forms.Label lbStart;
        private System.Windows.Forms.ProgressBar pBar;
        private System.Windows.Forms.ColumnHeader clmBaudrate;
        private System.Windows.Forms.ColumnHeader clmAddress;
        private System.Windows.Forms.ColumnHeader clmModule;
        private System.Windows.Forms.ListView lstV;
        private System.Windows.Forms.ColumnHeader clmChecksum;
        private System.Windows.Forms.ColumnHeader clmFormat;
        private System.Windows.Forms.ColumnHeader clmStatus;
        private System.Windows.Forms.ColumnHeader clmDescr;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.ToolBarButton tlRemoteConfig;
        private System.Windows.Forms.ToolBarButton tlRUConfig;
        private System.Windows.Forms.ToolBar searchBar;
        private System.Windows.Forms.ToolBarButton tlComport;
        private System.Windows.Forms.ToolBarButton tlStartSearch;
        private System.Windows.Forms.ToolBarButton tlStopSearch;
        private System.Windows.Forms.ToolBarButton tlTool;
        private System.Windows.Forms.ToolBarButton tlDebug;
        private System.Windows.Forms.ToolBarButton tlRemoteIO;
        private System.Windows.Forms.ToolBarButton tlBackplaneConfig;
        private System.Windows.Forms.ToolBarButton tlLogger;
        private System.Windows.Forms.ToolBarButton tlAbout;
        private System.Windows.Forms.ToolBarButton tlRUOffline;
        private System.Windows.Forms.Button btnModbusTable;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.StatusBarPanel statusBarPanel1;
        private System.Windows.Forms.StatusBarPanel statusBarPanel2;
        private System.Windows.Forms.StatusBarPanel statusBarPanel3;
        private System.Windows.Forms.StatusBarPanel statusBarPanel4;
        private System.Windows.Forms.CheckBox ckRUAddrMode;
        private System.Windows.Forms.ToolBarButton tlLanguage;
        private System.Windows.Forms.ToolBarButton tlAutoConfig;
        /// <summary>
        /// hTimer reading taken at the last poll or wait reset. timer1_Tick compares the current
        /// reading against it to decide when a waitFlag that was left set gets cleared.
        /// </summary>
        private double updateTicks;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Carries this form's tool settings and the language tables uiName and uiValue. The
        /// constructor names it "Main" and loads the INI settings into it before any control
        /// exists.
        /// </summary>
        private LANNOTRA.CIO gIO = new LANNOTRA.CIO();
        /// <summary>
        /// Text currently shown on each translated caption, in the order LoadUIText met the
        /// captions. RefreshUIText finds a caption by this text and replaces entry i with
        /// uiValue[preUIIndex[i]].
        /// </summary>
        private System.Collections.Generic.List<string> preUIText = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Position in uiName of the match behind each preUIText entry, kept in the same order.
        /// </summary>
        private System.Collections.Generic.List<int> preUIIndex = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Position in Utility.objList of the plug-in that timer1_Tick polls next. It is reset to 0
        /// by StartSearch, by StopSearch and when a polling round wraps.
        /// </summary>
        private int updateIndex = 0;
        private LANNOTRA.HiPerfTimer hTimer = new LANNOTRA.HiPerfTimer();
        
        /// <summary>
        /// CIO objects in the same order as the rows of lstV. OnSearchEvent appends to both, and
        /// StartSearch clears both, which keeps IOList[row] pointing at the module shown in that
        /// row.
        /// </summary>
        private ArrayList IOList = new ArrayList();
        /// <summary>
        /// Cursor captured when the form is constructed. It is put back when a module form reports
        /// activation or a load fails, which undoes the wait cursor the row handlers set before
        /// LoadIO.
        /// </summary>
        private Cursor current = Cursor.Current;
        private bool activated = false;
        /// <summary>
        /// Gates OnSearchChagneEvent and OnSearchEvent. StartSearch sets it just before a search
        /// begins and StopSearch clears it, so progress or result events that arrive after a stop
        /// change nothing on screen.
        /// </summary>
        private bool searchFlag = false;
        public string assemName = string.Empty;
        public string assemVer = string.Empty;
        /// <summary>
        /// Row last chosen in lstV_SelectedIndexChanged; OnUpdateAddress rewrites the Address cell
        /// of this row. Being static, the value is shared by every frmMain instance.
        /// </summary>
        private static int configIndex = 0;
        private static string VerStr = string.Empty;

        /// <summary>
        /// Port number that marks a search result as backplane slot I/O in OnSearchEvent. Rows from
        /// this port show the module ID and "Slot n"; all other rows show the alias.
        /// ShowSearchOption and StartSearch set it to 1 for a backplane search, and StartSearch
        /// sets it to -1 after a serial search.
        /// </summary>
        private short backplanePort = 0;
        /// <summary>
        /// Counts plug-in polls since timer1 was last started. Once no plug-in is open and the
        /// count is above zero, timer1_Tick closes the port and resets the count.
        /// </summary>
        private int tickLoop = 0;

        /// <summary>
        /// Loads the tool settings into gIO and fixes the registry entries for this assembly's
        /// name. It then builds the controls and initialises Utility. Finally it attaches this form
        /// to the six EventCenter events that deliver search progress, found modules, address
        /// changes, errors, form activation and configuration messages.
        /// </summary>
        public frmMain()
        {
            gIO.module.ID="Main";
            LANNOTRA.Document.LoadToolINI(ref gIO);
            Assembly assem = Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName aName = assem.GetName();

            assemName = aName.Name;
            assemVer = aName.Version.ToString();
            LANNOTRA.Utility.IEbrowserFix();
           
            InitializeComponent();

            LANNOTRA.Utility.Init();
            VerStr = "DCON Utility Pro V " + assemVer;

            LANNOTRA.EventCenter.SearchingEvent += new LANNOTRA.EventCenter.SearchingProgressHandler(OnSearchChagneEvent);
            LANNOTRA.EventCenter.FindIOEvent += new LANNOTRA.EventCenter.IOFoundEventHandler(OnSearchEvent);
            LANNOTRA.EventCenter.updateAddressEvent+=new LANNOTRA.EventCenter.ChangeAddressHandler(OnUpdateAddress);
            LANNOTRA.EventCenter.ExceptionEvent += new LANNOTRA.EventCenter.ExceptionHandler(OnExceptionMessage);
            LANNOTRA.EventCenter.FormActivatedEvent += new LANNOTRA.EventCenter.FormActivatedHandler(OnFormActivated);
            LANNOTRA.EventCenter.doIOConfigEvent += new LANNOTRA.EventCenter.ForIOConfigEventHandler(OnIOConfigEvent); 
        }

        /// <summary>
        /// Raised when a module form comes up. It sets activated, puts back the cursor saved in
        /// current (replacing the wait cursor set by the row handlers) and clears the "Wait for
        /// loading" text from the status bar.
        /// </summary>
        void OnFormActivated(string id,  IntPtr handle)
        {
            this.activated = true;
            Cursor.Current = current;
            statusBar.Text = "";
        }

        /// <summary>
        /// Shows a changed module address in decimal with a two-digit hex suffix in the Address
        /// column of row configIndex; for example, aa = 18 gives "18[12h]". If the list has been
        /// cleared since that row was chosen, the index lookup throws.
        /// </summary>
        private void OnUpdateAddress(byte aa)
        {
            lstV.Items[configIndex].SubItems[1].Text = aa.ToString() + String.Format("[{0:X2}h]", aa);
        }
        
        
        /// <summary>
        /// Turns each progress report of a running search into one status bar line and a progress
        /// bar position, but only while searchFlag is set. Each field is padded to a fixed width so
        /// successive lines keep their columns in the same place.
        /// </summary>
        private void OnSearchChagneEvent(LANNOTRA.CIO io)
		{
            string checkPort = String.Empty,
                   showText = String.Empty,
                   showChecksum = String.Empty,
                   showHostAddress = String.Empty,
                   showCRC = String.Empty;

            string step = String.Empty;

                if (searchFlag)
                {
                    int useParity = 0;
                    if (LANNOTRA.Utility.sOption.useN81)
                        useParity = 0;
                    else if (LANNOTRA.Utility.sOption.useN82)
                        useParity = 1;
                    else if (LANNOTRA.Utility.sOption.useEven)
                        useParity = 2;
                    else if (LANNOTRA.Utility.sOption.useOdd)
                        useParity = 3;
                    
                    checkPort = ("COM:" + LANNOTRA.Utility.sOption.portNumber.ToString()).PadRight(10, ' ');
                    showChecksum = LANNOTRA.Var.protocolStr[(int)io.useProtocol].PadRight(20, ' ');
                    showCRC = LANNOTRA.Var.parityS[(int)io.parityIndex].PadRight(12, ' ');
                    showText = ("Baud Rate:" + LANNOTRA.Var.BaudRateSelection[io.useBaudrate].ToString()).PadRight(20, ' ');
                    showHostAddress = ("Address:" + io.netAddress.ToString() + String.Format("[{0:X2}h]", io.netAddress)).PadRight(20, ' ');
                    string msg = checkPort;
                    // Slot probes use an eight-step bar whose Value is slot + 1; slot 3 gives 4 of
                    // 8 and the text "Slot:3[03h]". Address probes use a 0 to 255 bar whose Value
                    // is address + 1, so address 17 shows 18.
                    if (io.slotLocate >= 0)
                    {
                        pBar.Maximum = 8;
                        msg += " || Slot:" + io.slotLocate.ToString() + String.Format("[{0:X2}h]", io.slotLocate);
                        pBar.Value = io.slotLocate + 1;
                    }
                    else
                    {
                        pBar.Maximum = 255; 
                        // ProgressBar throws when Value exceeds Maximum, so address 255, which
                        // would give 256, is pinned at 255. On that one line the address text is
                        // left out.
                        if (io.netAddress + 1 > 255)
                        {
                            pBar.Value = 255;
                        }
                        else
                        {
                            pBar.Value = io.netAddress + 1;
                            msg += showHostAddress;
                        }
                    }
                    // The finished line reads: port, then slot or address, then baud rate, then
                    // the parity text, then the checksum, then the protocol text padded to 20
                    // characters.
                    msg += showText;
                    msg += showCRC;
                    msg += ("Checksum:" + LANNOTRA.Var.checksumStr[(int)io.useChecksum]).PadRight(20) + showChecksum;                    
                    statusBar.Text = msg;
                    // Lets pending window messages run so the new status text and bar position are
                    // painted, and clicks such as Stop Search are handled before control returns
                    // to the caller.
                    Application.DoEvents();
                }
        }
        
        /// <summary>
        /// Adds one lstV row per found module and appends the same CIO to IOList. Subitems are
        /// added in the column order ID, Address, Baud Rate, Checksum, Format, Status, Description.
        /// Results whose port equals backplanePort take the first branch; all other results take
        /// the second branch, which also handles modules reported under a remote unit.
        /// </summary>
        private void OnSearchEvent(LANNOTRA.CIO io)
        {
            if (searchFlag)
            {
                if (io.usePort == backplanePort)
                {
                    // Count before Add is the index the new row will get; later subitems are
                    // attached through this index.
                    int index = lstV.Items.Count;
                    ListViewItem lvItem = new ListViewItem();
                    lvItem.Text = io.module.ID;
                    lstV.Items.Add(lvItem);
             
                    ListViewItem.ListViewSubItem lvSubItem = new ListViewItem.ListViewSubItem();
                    // A slotLocate of -1 means the module answered on an address rather than in a
                    // slot. The hex suffix here is not padded: address 10 gives "10[Ah]" and
                    // address 18 gives "18[12h]".
                    if (io.slotLocate != -1)
                        lvSubItem.Text = string.Format("Slot{0}", io.slotLocate);
                    else
                        lvSubItem.Text = string.Format("{0}[{1:X}h]", io.netAddress, io.netAddress);

                    lstV.Items[index].SubItems.Add(lvSubItem);

                    // For moduleType 0, the Baud Rate, Checksum and Format columns each get "-" so
                    // that the Status and Description cells still land in their own columns.
                    if (io.module.moduleType == 0)
                    {
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text =  "-";
                        lstV.Items[index].SubItems.Add(lvSubItem);
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = lvSubItem.Text = "-";
                        lstV.Items[index].SubItems.Add(lvSubItem);
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = lvSubItem.Text = "-";
                        lstV.Items[index].SubItems.Add(lvSubItem);
                    }
                    else
                    {
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = LANNOTRA.Var.BaudRateSelection[io.useBaudrate].ToString();
                        lstV.Items[index].SubItems.Add(lvSubItem);
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = LANNOTRA.Var.checksumStr[(int)io.useChecksum];
                        lstV.Items[index].SubItems.Add(lvSubItem);
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        // The Format cell comes from parity and stop bits. Parity 0 with 1 stop
                        // bit uses parityS[0], and parity 0 with any other stop bit uses
                        // parityS[1]. Parity 1 uses parityS[3] and parity 2 uses parityS[2]. Only
                        // these three parity values add a Format cell.
                        if (io.useParity == 0)
                        {
                            if (io.useStopBit == 1)
                            {
                                lvSubItem.Text = LANNOTRA.Var.parityS[0];
                                lstV.Items[index].SubItems.Add(lvSubItem);
                            }
                            else
                            {
                                lvSubItem.Text = LANNOTRA.Var.parityS[1];
                                lstV.Items[index].SubItems.Add(lvSubItem);
                            }
                        }
                        else if (io.useParity == 1)
                        {
                            lvSubItem.Text = LANNOTRA.Var.parityS[3];
                            lstV.Items[index].SubItems.Add(lvSubItem);
                        }
                        else if (io.useParity == 2)
                        {
                            lvSubItem.Text = LANNOTRA.Var.parityS[2];
                            lstV.Items[index].SubItems.Add(lvSubItem);
                        }
                    }
                    lvSubItem = new ListViewItem.ListViewSubItem();
                    // In the backplane branch the Status column only tells slot modules from
                    // addressed ones.
                    if (io.slotLocate != -1)
                    {
                        lvSubItem.Text = "Slot I/O";
                    }
                    else
                        lvSubItem.Text = "Remote I/O";
                    lstV.Items[index].SubItems.Add(lvSubItem);
                    lvSubItem = new ListViewItem.ListViewSubItem();
                    // The Description prefix depends on the first two characters of the ID. IDs
                    // starting "80" or "81" get "[8KIO]", and those starting "90" or "91" get
                    // "[9KIO]". Any other ID gets its protocol name in brackets. Substring(0, 2)
                    // throws ArgumentOutOfRangeException for an ID shorter than two characters.
                    if (io.module.ID.Substring(0, 2) == "80" || io.module.ID.Substring(0, 2) == "81")
                        lvSubItem.Text = "[8KIO]" + io.module.ioDescr;
                    else if (io.module.ID.Substring(0, 2) == "90" || io.module.ID.Substring(0, 2) == "91")
                        lvSubItem.Text = "[9KIO]" + io.module.ioDescr;
                    else
                    {
                        lvSubItem.Text = "[" + LANNOTRA.Var.protocolStr[(int)io.useProtocol] + "]" + io.module.ioDescr;
                    }
                    lstV.Items[index].SubItems.Add(lvSubItem);
                    // Appending here, right after the row, keeps IOList and lstV.Items the same
                    // length and order. The row handlers rely on that when they look up
                    // IOList[selectedIndex].
                    IOList.Add(io);
                    Application.DoEvents();
                }
                else
                {
                    int index = lstV.Items.Count;
                    ListViewItem lvItem = new ListViewItem();
                    // Modules reported through a remote unit (ru87K or remote8K) are listed under
                    // it and indented with " -". A remote8K module of moduleType 1 also gets
                    // "(87K)". For example, alias "87017" gives " -87017(87K)" for type 1 and "
                    // -87017" for any other type.
                    if (io.module.ru87K || io.module.remote8K)
                    {
                        if (io.module.ru87K || (io.module.remote8K && io.module.moduleType != 1))
                            lvItem.Text = " -" + io.module.Aliases;
                        else
                            lvItem.Text = " -" + io.module.Aliases + "(87K)";
                    }
                    else
                    {
                        lvItem.Text = io.module.Aliases;
                    }
                    lstV.Items.Add(lvItem);
                    ListViewItem.ListViewSubItem lvSubItem = new ListViewItem.ListViewSubItem();
                    // An ru87K module shows its address even when it has a slot. Other slot
                    // modules show "Slot n", and modules without a slot show the address with its
                    // hex suffix.
                    if (io.slotLocate != -1)
                    {
                        if (io.module.ru87K)
                            lvSubItem.Text = string.Format("{0}[{1:X}h]", io.netAddress, io.netAddress);
                        else
                            lvSubItem.Text = string.Format("Slot{0}", io.slotLocate);
                    }
                    else
                        lvSubItem.Text = string.Format("{0}[{1:X}h]", io.netAddress, io.netAddress);

                    lstV.Items[index].SubItems.Add(lvSubItem);

                    if (io.module.moduleType == 0)
                    {
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text =  "-";
                        lstV.Items[index].SubItems.Add(lvSubItem);
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = lvSubItem.Text = "-";
                        lstV.Items[index].SubItems.Add(lvSubItem);
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = lvSubItem.Text = "-";
                        lstV.Items[index].SubItems.Add(lvSubItem);
                    }
                    else
                    {
                        // Outside the backplane branch the Format cell is taken straight from
                        // parityIndex rather than worked out from parity and stop bits.
                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = LANNOTRA.Var.BaudRateSelection[io.useBaudrate].ToString();
                        lstV.Items[index].SubItems.Add(lvSubItem);

                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = LANNOTRA.Var.checksumStr[(int)io.useChecksum];
                        lstV.Items[index].SubItems.Add(lvSubItem);

                        lvSubItem = new ListViewItem.ListViewSubItem();
                        lvSubItem.Text = LANNOTRA.Var.parityS[(int)io.parityIndex];
                        lstV.Items[index].SubItems.Add(lvSubItem);
                    }
                    lvSubItem = new ListViewItem.ListViewSubItem();
                    // The Status column is chosen in this order. First, ru87K modules show "87PN
                    // Slot n". Next, IDs containing "RU" or "USB" show their auto-config state
                    // with one mark per slot. Next, IDs containing "ET" are always shown as
                    // enabled. Everything else shows slot or remote I/O. An ID containing both
                    // "RU" and "ET" takes the earlier branch.
                    if (io.module.ru87K)
                        lvSubItem.Text = "87PN Slot " + io.slotLocate.ToString();
                    else if (io.module.ID.IndexOf("RU") >=0 || io.module.ID.IndexOf("USB") >= 0)
                    {
                        string s = string.Empty;
                        if (io.module.autoConfig)
                            s = "Auto Config. Enable[";
                        else
                            s = "Auto Config. Disable[";
                        
                       
                        // Each slot adds "O" when its status byte is 0x00 or 0x80 and "X"
                        // otherwise, separated by commas, with "]" after the last slot. For
                        // example, three slots with status bytes 0x00, 0x05 and 0x80 give "Auto
                        // Config. Enable[O,X,O]". With slotCount 0 the loop adds nothing and the
                        // bracket stays open.
                        for (short j = 0; j < io.module.slotCount; j++)
                        {
                            if (io.module.slotStatus[j] == 0x00 || io.module.slotStatus[j] == 0x80)
                            {
                                if(j == io.module.slotCount - 1)
                                    s += "O]";
                                else
                                    s += "O,";
                            }
                            else
                            {
                                if (j == io.module.slotCount - 1)
                                    s+="X]";
                                else
                                    s+="X,";
                            }
                        }
                        
                        lvSubItem.Text = s;
                    }
                    else if (io.module.ID.IndexOf("ET") >= 0)
                    {
                        // Same per-slot marks as above, but the prefix is always the enabled text,
                        // whatever autoConfig holds.
                        string s = string.Empty;
                        s = "Auto Config. Enable[";                                               
                        for (short j = 0; j < io.module.slotCount; j++)
                        {
                            if (io.module.slotStatus[j] == 0x00 || io.module.slotStatus[j] == 0x80)
                            {
                                if(j == io.module.slotCount - 1)
                                    s += "O]";
                                else
                                    s += "O,";
                            }
                            else
                            {
                                if (j == io.module.slotCount - 1)
                                    s+="X]";
                                else
                                    s+="X,";
                            }
                        }

                        lvSubItem.Text = s;
                    }
                    else
                    {
                        if (io.slotLocate != -1)
                        {
                            lvSubItem.Text = "Slot I/O";
                        }
                        else
                            lvSubItem.Text = "Remote I/O";
                    }
                    lstV.Items[index].SubItems.Add(lvSubItem);
                    lvSubItem = new ListViewItem.ListViewSubItem();
                    if (io.module.ID.Substring(0, 2) == "80" || io.module.ID.Substring(0, 2) == "81") 
                        lvSubItem.Text = "[8KIO]" + io.module.ioDescr;
                    else if (io.module.ID.Substring(0, 2) == "90" || io.module.ID.Substring(0, 2) == "91")
                        lvSubItem.Text = "[9KIO]" + io.module.ioDescr;
                    else
                    {
                        lvSubItem.Text = "[" + LANNOTRA.Var.protocolStr[(int)io.useProtocol] + "]" + io.module.ioDescr;
                    }
                    lstV.Items[index].SubItems.Add(lvSubItem);
                    IOList.Add(io);
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Loads the logger plug-in from system\ioLib through Utility.LoadDLL. It refuses while any
        /// module plug-in is open, because those plug-ins hold the port. activated is cleared while
        /// loading and set again afterwards, whether or not the load succeeded. Load failures are
        /// reported through EventCenter.Raise.
        /// </summary>
        private void showLogger()
        {
            if (LANNOTRA.Utility.objList.Count> 0)
                MessageBox.Show("Please close all activated form");
            else
            {
                activated = false;
                try
                {
                    string pathFileName = LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\WES_Logger.dll";

                    LANNOTRA.Utility.LoadDLL(pathFileName, "LANNOTRA", "Logger_W32");
                }
                catch (Exception ex)
                {
                    LANNOTRA.EventCenter.Raise(ex.Message, "Can not load Logger.dll");
                }
                activated = true;
            }
        }

        /// <summary>
        /// Same guard and activated handling as showLogger, but it loads the data center editor DLL
        /// under the type name DataCenter.
        /// </summary>
        private void showDataCenter()
        {
            if (LANNOTRA.Utility.objList.Count > 0)
                MessageBox.Show("Please close all activated form");
            else
            {
                activated = false;
                try
                {
                    string filename = LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\DataCenterEditor.dll";
                    LANNOTRA.Utility.LoadDLL(filename, "LANNOTRA", "DataCenter");   
                }
                catch (Exception ex)
                {
                    LANNOTRA.EventCenter.Raise(ex.Message, "Can not load Logger.dll");
                }
                activated = true;
            }
        }

        /// <summary>
        /// Shows the language dialog modally and then calls RefreshUIText whatever the dialog
        /// returned. The form therefore shows whichever language the tables hold once the dialog
        /// closes. Any exception is reported through EventCenter.Raise.
        /// </summary>
        private void showLanguage()
        {
            try
            {
                frmLanguage frm = new frmLanguage();
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                }
                frm.Dispose();
                RefreshUIText();
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Open Comport search option form exception");
            }
        }

        /// <summary>
        /// Handles language switches after the first load. It reloads uiName and uiValue and walks
        /// the same controls, in the same order, as LoadUIText. Each caption's current text is
        /// looked up in preUIText; on a match at position i, the caption shows uiValue[preUIIndex[i]]
        /// and preUIText[i] becomes that text. For example, if preUIText[2] is "Stop Search" and
        /// preUIIndex[2] is 3, the Stop button's tooltip becomes uiValue[3]. A caption with no match
        /// keeps its text.
        /// </summary>
        private void RefreshUIText()
        {
            int uiTextIndex = 0;
            LANNOTRA.Document.LoadUIText(ref gIO);
            try
            {
                foreach (Control wControl in this.Controls)
                {
                    // Input controls are skipped because their text is data, not a caption. The
                    // address range boxes are TextBoxes, and translating them would overwrite the
                    // numbers the search reads.
                    if (wControl is ComboBox)
                        continue;
                    if (wControl is TextBox)
                        continue;
                    // Toolbar buttons are translated through their tooltip text, because that is
                    // the caption the toolbar shows for them.
                    if (wControl is ToolBar)
                    {
                        ToolBar bt = (ToolBar)wControl;
                        for (int i = 0; i < bt.Buttons.Count; i++)
                        {
                            uiTextIndex = 0;
                            // uiTextIndex counts positions in preUIText. It is reset for each
                            // caption, so the index used on a match is the position of the
                            // matching entry.
                            foreach (string str in preUIText)
                            {
                                string s = (string)(str);

                                if (bt.Buttons[i].ToolTipText.Trim() == s)
                                {
                                    bt.Buttons[i].ToolTipText = gIO.uiValue[preUIIndex[uiTextIndex]];
                                    preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                    break;
                                }
                                uiTextIndex++;
                            }
                        }
                        continue;
                    }
                    if (wControl is RichTextBox)
                        continue;
                    if (wControl is ListView)
                    {
                        ListView lv = (ListView)wControl;
                        for (int j = 0; j < lv.Columns.Count; j++)
                        {
                            uiTextIndex = 0;
                            foreach (string str in preUIText)
                            {
                                string s = (string)(str);

                                if (lv.Columns[j].Text.Trim() == s)
                                {
                                    lv.Columns[j].Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                    preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                    break;
                                }
                                uiTextIndex++;
                            }
                        }
                        continue;
                    }
                    // Tab pages are handled two levels deep: the pages themselves, the controls on
                    // them, and the pages and controls of one TabControl nested inside. Anything
                    // nested deeper is not visited.
                    if (wControl is TabControl)
                    {
                        TabControl tabControl = (TabControl)wControl;

                        for (int i = 0; i < tabControl.TabPages.Count; i++)
                        {

                            uiTextIndex = 0;
                            foreach (string str in preUIText)
                            {
                                string s = (string)(str);

                                if (tabControl.TabPages[i].Text.Trim() == s)
                                {

                                    tabControl.TabPages[i].Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                    preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                    break;
                                }
                                uiTextIndex++;
                            }

                            foreach (Control c in tabControl.TabPages[i].Controls)
                            {
                                if (c is ComboBox)
                                    continue;
                                if (c is TextBox)
                                    continue;
                                if (c is NumericUpDown)
                                    continue;
                                if (c is ListBox)
                                    continue;
                                if (c is ListView)
                                {
                                    ListView lv = (ListView)c;
                                    for (int j = 0; j < lv.Columns.Count; j++)
                                    {
                                        uiTextIndex = 0;
                                        foreach (string str in preUIText)
                                        {
                                            string s = (string)(str);

                                            if (lv.Columns[j].Text.Trim() == s)
                                            {

                                                lv.Columns[j].Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                break;
                                            }
                                            uiTextIndex++;
                                        }
                                    }
                                    continue;
                                }
                                if (c is TabControl)
                                {
                                    TabControl subTable = (TabControl)c;
                                    for (int j = 0; j < subTable.TabPages.Count; j++)
                                    {
                                        uiTextIndex = 0;
                                        foreach (string str in preUIText)
                                        {
                                            string s = (string)(str);

                                            if (subTable.TabPages[j].Text.Trim() == s)
                                            {

                                                subTable.TabPages[j].Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                break;
                                            }
                                            uiTextIndex++;
                                        }
                                        foreach (Control sc in subTable.TabPages[j].Controls)
                                        {
                                            if (sc is ComboBox)
                                                continue;
                                            if (sc is TextBox)
                                                continue;
                                            if (sc is NumericUpDown)
                                                continue;
                                            if (sc is ListBox)
                                                continue;
                                            if (sc is ListView)
                                            {
                                                ListView lv = (ListView)sc;
                                                for (int k = 0; k < lv.Columns.Count; k++)
                                                {
                                                    uiTextIndex = 0;
                                                    foreach (string str in preUIText)
                                                    {
                                                        string s = (string)(str);

                                                        if (lv.Columns[k].Text.Trim() == s)
                                                        {

                                                            lv.Columns[k].Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                            preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                            break;
                                                        }
                                                        uiTextIndex++;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                uiTextIndex = 0;
                                                foreach (string str in preUIText)
                                                {
                                                    string s = (string)(str);

                                                    if (sc.Text.Trim() == s)
                                                    {

                                                        sc.Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                        preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                                        break;
                                                    }
                                                    uiTextIndex++;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    uiTextIndex = 0;
                                    foreach (string str in preUIText)
                                    {
                                        string s = (string)(str);

                                        if (c.Text.Trim() == s)
                                        {

                                            c.Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                                            preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                                            break;
                                        }
                                        uiTextIndex++;
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    if (wControl is ListBox)
                        continue;
                    
                    // All remaining top-level controls are matched by their own Text. These
                    // include the labels, the check box, the hidden button and the status bar.
                    uiTextIndex = 0;
                    foreach (string str in preUIText)
                    {
                        string s = (string)(str);

                        if (wControl.Text.Trim() == s)
                        {

                            wControl.Text = gIO.uiValue[preUIIndex[uiTextIndex]];
                            preUIText[uiTextIndex] = gIO.uiValue[preUIIndex[uiTextIndex]];
                            break;
                        }
                        uiTextIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Opens the port options dialog modally unless a plug-in is open. The toolbar handler
        /// calls ShowSearchOption afterwards so the address range follows the port chosen in the
        /// dialog.
        /// </summary>
        private void showCOMOption()
        {
            try
            {
                if (LANNOTRA.Utility.objList.Count > 0)
                {
                    MessageBox.Show("Please close all activated form");
                    return;
                }
                frmComportOption frm = new frmComportOption();
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                { 
                }
                frm.Dispose();
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Open Comport search option form exception");
            }
        }

        /// <summary>
        /// Opens the command terminal modally. It uses the same plug-in guard and activated
        /// handling as the other tools.
        /// </summary>
        private void showTool()
        {
            if (LANNOTRA.Utility.objList.Count > 0)
                MessageBox.Show("Please close all activated form");
            else
            {
                activated = false;
                DCON_Utility_PC.frmTerminal frm = new DCON_Utility_PC.frmTerminal();
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                { 
                }
                frm.Dispose();
                activated = true;
            }
        }
       
        /// <summary>
        /// Opens the offline configuration form modally, behind the same plug-in guard.
        /// </summary>
        private void ShowOffline()
        {
            if (LANNOTRA.Utility.objList.Count > 0)
                MessageBox.Show("Please close all activated form");
            else
            {
                activated = false;
                if (!timer1.Enabled)
                {
                    timer1.Interval = (int)LANNOTRA.Var.maxLooptime;
                    timer1.Enabled = true;
                    tickLoop = 0;
                }
                LANNOTRA.frm87Pn frm = new LANNOTRA.frm87Pn();
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                }
                frm.Dispose();
                activated = true; 
            }
        }

        /// <summary>
        /// Opens the FAQ window modelessly on the FAQ folder under the application path. Unlike the
        /// other tools it is not blocked by open plug-ins.
        /// </summary>
        private void showAbout()
        {
                string first = LANNOTRA.Platform.GetAppPath() + @"\FAQ\";

                frmWhatsNew w = new frmWhatsNew("FAQ", first);
                w.Show();
        }

        /// <summary>
        /// Loads the backplane backup and restore tool from system\ioLib, behind the same plug-in
        /// guard and activated handling as showLogger.
        /// </summary>
        private void ShowAutoConfig()
        {
            if (LANNOTRA.Utility.objList.Count > 0)
                MessageBox.Show("Please close all activated form");
            else
            {
                activated = false;
                try
                {
                    string pathFileName = LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\WES_AutoConfig.dll";

                    LANNOTRA.Utility.LoadDLL(pathFileName, "LANNOTRA", "Auto_Config_W32");
                }
                catch (Exception ex)
                {
                    LANNOTRA.EventCenter.Raise(ex.Message, "Can not load UI_AutoConfig.dll");
                }
                activated = true;
            }
        }

        /// <summary>
        /// Loads the remote I/O configuration DLL with timer1 running at 1000 ms. Timer ticks are
        /// delivered by whatever message loop runs inside LoadDLL. The timer is disabled once
        /// LoadDLL returns; if LoadDLL throws, the disable line is skipped and the timer keeps
        /// running after the error is reported.
        /// </summary>
        private void ShowRemoteConfig(){
            if (LANNOTRA.Utility.objList.Count > 0)
                MessageBox.Show("Please close all activated form");
            else
            {
                activated = false;
                try
                {
                    timer1.Interval = 1000;
                    timer1.Enabled = true;
                    tickLoop = 0;

                    string pathFileName = LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\UI_Remote.dll";

                    LANNOTRA.Utility.LoadDLL(pathFileName, "LANNOTRA", "RemoteConfig");

                    timer1.Enabled = false;
                }
                catch (Exception ex)
                {
                    LANNOTRA.EventCenter.Raise(ex.Message, "Can not load UI_AutoConfig.dll");
                }
                activated = true;
            }
        }

        /// <summary>
        /// Every toolbar click calls StopSearch first, so a running search ends before any tool
        /// opens; StopSearch does nothing while a plug-in is open. The case labels must match the
        /// Tag strings set in InitializeComponent. A tag with no case only stops the search.
        /// </summary>
        private void searchBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            StopSearch();
            switch (e.Button.Tag.ToString())
            {
                case "comport":
                    // The chosen port can change which address range applies, so the range boxes
                    // are refilled after the dialog closes.
                    showCOMOption();
                    ShowSearchOption();
                    break;
                case "startsearch":
                    StartSearch();
                    break;
                case "stopsearch":
                    StopSearch();
                    break;
                case "terminal":
                    showTool();
                    break;
                case "debug":
                    if (LANNOTRA.Utility.objList.Count > 0)
                        MessageBox.Show("Please close all activated form");
                    else
                    {
                        activated = false;
                        frmDebug frm = new frmDebug();
                        if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        { 
                        }
                        frm.Dispose();
                        activated = true;
                    }
                    break;
                case "remoteconfig":
                    ShowRemoteConfig();
                    break;
                case "backplaneconfig":
                    // A GetPlatForm result of 0 is answered with the no-backplane message; any
                    // other result opens the backplane backup and restore tool.
                    if (LANNOTRA.Platform.GetPlatForm() == 0)
                    {
                        MessageBox.Show("PC or Laptop does not have backplane", "Platform does not support this feature");
                    }
                    else
                    {
                        ShowAutoConfig();
                    }
                    break;
                case "ru_offline":
                    ShowOffline();
                    break;
                case "logger":
                    showLogger();
                    break;
                case "about":
                    showAbout();
                    break;
                case "language":
                    showLanguage();
                    break;
            }
        }

        /// <summary>
        /// Removes only the rows. Callers clear IOList alongside this call to keep the row-to-CIO
        /// pairing.
        /// </summary>
        private void ClearLstV()
        {
            lstV.Items.Clear();
        }

        /// <summary>
        /// Opens the configuration plug-in for the newly selected row. It also records the row in
        /// configIndex so later address changes update the right cell.
        /// </summary>
        private void lstV_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Raising waitFlag makes timer1_Tick skip plug-in polling while this handler stops the
            // search and reopens the port. The flag is lowered at the end, but the returns inside
            // leave it set until the timeout branch in timer1_Tick clears it after five times
            // maxLooptime.
            LANNOTRA.Var.waitFlag = true;
            if (LANNOTRA.Var.waitReady())
            {
                // Waits 500 ms before StopSearch so that search traffic in progress can finish
                // before the port is closed.
                Thread.Sleep(500);
                StopSearch();

                ListView lv = (ListView)sender;
                ListView.SelectedIndexCollection lvs = lv.SelectedIndices ;

                // SelectedIndexChanged also fires when a row is deselected; the selection is then
                // empty and nothing is opened.
                if (lvs.Count != 0)
                {
                    LANNOTRA.Var.quitSearch = true;
                    pBar.Value = 0;
                    int index = lvs[0];
                    configIndex = index;
                    // Rows without a matching IOList entry are ignored. This keeps the cast below
                    // within the list.
                    if (index >=0 && index < IOList.Count)
                    {
                        
                        LANNOTRA.CIO io = (LANNOTRA.CIO)IOList[index];
                        
                        // An 87P module with auto config disabled is refused, and the user is told
                        // to enable it first.
                        if (io.module.ID.IndexOf("87P") >= 0 && !io.module.autoConfig)
                        {
                            MessageBox.Show(io.module.ID + " is Auto Config. Disable !Please Enable Auto Config. first.", "Notication");
                            return;
                        }


                        // Starts plug-in polling at the current maxLooptime if it is not already
                        // running, and restarts the poll count used to decide when the port may
                        // close.
                        if (!timer1.Enabled)
                        {
                            timer1.Interval = (int)LANNOTRA.Var.maxLooptime;
                            timer1.Enabled = true;
                            tickLoop = 0;
                        }
                        statusBar.Text = "Wait for loading " + io.module.ID + " ....";
                        Cursor.Current = Cursors.WaitCursor;
                        Cursor.Show();
                        Application.DoEvents();
                        try
                        {
                            // The port is opened here only when no plug-in already holds it and it
                            // is not already open. PortOpen is set to true after the call.
                            if(LANNOTRA.Utility.objList.Count == 0)
                            {
                                if (! LANNOTRA.Utility.PortOpen)
                                {
                                    LANNOTRA.IOAPI.uart_Open(LANNOTRA.Utility.sOption.portNumber);
                                    LANNOTRA.Utility.PortOpen = true;
                                }
                            }
                            // moduleType 0 modules load their DLL from system\ioLib without
                            // switching slots. They return afterwards, whether or not they have a
                            // DLL.
                            if (io.module.moduleType == 0)
                            {
                                if (io.module.moduleDLL == "0" || io.module.moduleDLL == "" || io.module.moduleDLL == null)
                                {
                                    MessageBox.Show("Does not support " + io.module.ID + " Configuration function", "Notication");
                                }
                                else
                                {
                                    this.Text = VerStr;
                                    LANNOTRA.Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\" + io.module.moduleDLL + ".dll", io, false);
                                }
                                return;
                            }
                            
                            // Only modules sitting directly in a backplane slot switch slot before
                            // loading. remote8K and ru87K modules leave the current slot as it is.
                            if (io.slotLocate >= 0 && !io.module.remote8K && !io.module.ru87K)
                                LANNOTRA.Platform.ChangeToSlot((byte)io.slotLocate);

                            // A moduleDLL of "0", empty or null means the module has no
                            // configuration plug-in, so the user is told and nothing is loaded.
                            if (io.module.moduleDLL == "0" || io.module.moduleDLL == "" || io.module.moduleDLL == null)
                            {
                                MessageBox.Show("Does not support " + io.module.ID + " Configuration function", "Notication");
                                return;
                            }
                            else
                            {
                                LANNOTRA.Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\" + io.module.moduleDLL + ".dll", io, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            Cursor.Current = current;
                            LANNOTRA.EventCenter.Raise(ex.Message, "Load " + io.module.ID + " UI Failed ");
                        }
                    }
                }

            }
            LANNOTRA.Var.waitFlag = false;
        }

        /// <summary>
        /// Double-click or Enter counterpart of lstV_SelectedIndexChanged, with the same steps. It
        /// does not set configIndex, so OnUpdateAddress keeps targeting the row recorded on
        /// selection change. quitSearch is set before the selection is checked.
        /// </summary>
        private void lstV_ItemActivate(object sender, EventArgs e)
        {
            LANNOTRA.Var.waitFlag = true;
            if (LANNOTRA.Var.waitReady())
            {
                Thread.Sleep(500);
                StopSearch();
                LANNOTRA.Var.quitSearch = true;
                ListView lv = (ListView)sender;
                ListView.SelectedIndexCollection lvs = lv.SelectedIndices;

                if (lvs.Count != 0)
                {
                    pBar.Value = 0;
                    int index = lvs[0];
                    if (index >= 0 && index < IOList.Count)
                    {

                        LANNOTRA.CIO io = (LANNOTRA.CIO)IOList[index];

                        if (io.module.ID.IndexOf("87P") >= 0 && !io.module.autoConfig)
                        {
                            MessageBox.Show(io.module.ID + " is Auto Config. Disable !Please Enable Auto Config. first.", "Notication");
                            return;
                        }

                        if (!timer1.Enabled)
                        {
                            timer1.Interval = (int)LANNOTRA.Var.maxLooptime;
                            timer1.Enabled = true;
                            tickLoop = 0;
                        }
                        statusBar.Text = "Wait for loading " + io.module.ID + " ....";
                        Cursor.Current = Cursors.WaitCursor;
                        Cursor.Show();
                        Application.DoEvents();
                        try
                        {
                            if (LANNOTRA.Utility.objList.Count == 0)
                            {
                                if(!LANNOTRA.Utility.PortOpen)
                                {
                                    LANNOTRA.IOAPI.uart_Open(LANNOTRA.Utility.sOption.portNumber);
                                    LANNOTRA.Utility.PortOpen = true;
                                }
                            }
                            if (io.module.moduleType == 0)
                            {
                                if (io.module.moduleDLL == "0" || io.module.moduleDLL == "" || io.module.moduleDLL == null)
                                {
                                    MessageBox.Show("Does not support " + io.module.ID + " Configuration function", "Notication");
                                }
                                else
                                {
                                    LANNOTRA.Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\" + io.module.moduleDLL + ".dll", io, false);
                                }
                                return;
                            }

                            if (io.slotLocate >= 0 && !io.module.remote8K && !io.module.ru87K)
                                LANNOTRA.Platform.ChangeToSlot((byte)io.slotLocate);
                            if (io.module.moduleDLL == "0" || io.module.moduleDLL == "" || io.module.moduleDLL == null)
                            {
                                MessageBox.Show("Does not support " + io.module.ID + " Configuration function", "Notication");
                                return;
                            }
                            else
                            {
                                LANNOTRA.Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + @"\system\ioLib\" + io.module.moduleDLL + ".dll", io, false);
                            }

                        }
                        catch (Exception ex)
                        {
                            Cursor.Current = current;
                            LANNOTRA.EventCenter.Raise(ex.Message, "Load " + io.module.ID + " UI Failed ");
                        }
                    }
                }
            }
            LANNOTRA.Var.waitFlag = false;
        }

        /// <summary>
        /// Sets the title, fills the address range for the saved port and shows the port in the
        /// status bar. It opens the what's-new window when Utility asks for it. The caption passes
        /// then run in a fixed order: record the designer captions, save them once as the English
        /// table (LangSaved), then apply the stored language.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {

                // The second assignment replaces the first, so the title shown is the version text
                // alone.
                this.Text = VerStr + "Platform " + LANNOTRA.Platform.OSID.ToString();
                this.Text = VerStr ;
                pBar.Value = 0;
                ShowSearchOption();
                string msg = "COM:" + LANNOTRA.Utility.sOption.portNumber.ToString();
                statusBar.Text = msg;
                if (LANNOTRA.Utility.WhatsNew)
                {
                    frmWhatsNew w = new frmWhatsNew("NEW", "");
                    w.Show();
                }
                System.Threading.Thread.Sleep(100);

            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Utility load search options");
            }
            // GetUIText must read the captions before LoadUIText translates them. Otherwise
            // translated text would be stored as the keys. The "COM:n" status text set above is
            // recorded along with the designer captions.
            GetUIText();
            if (!gIO.LangSaved)
            {
                gIO.LangSaved = true;
                LANNOTRA.Document.SaveUILanguage(gIO, "English" , gIO.uiName, gIO.uiValue, false);
            }
            LoadUIText();
        }
        
        /// <summary>
        /// Runs the first language pass. Each caption's trimmed text is looked up in uiName; on a
        /// match at i, the caption shows uiValue[i] and that text is appended to preUIText. For
        /// example, a tooltip "Start Search" found at uiName[1] shows uiValue[1]. preUIText grows
        /// by one entry per translated caption, in traversal order. A second call would append
        /// another set of entries.
        /// </summary>
        private void LoadUIText()
        {
            int uiTextIndex = 0;
            LANNOTRA.Document.LoadUIText(ref gIO);
            try
            {
                foreach (Control wControl in this.Controls)
                {
                    if (wControl is ComboBox)
                        continue;
                    if (wControl is TextBox)
                        continue;

                    if (wControl is ToolBar)
                    {
                        ToolBar bt = (ToolBar)wControl;
                        for(int i = 0; i < bt.Buttons.Count;i++)
                        {
                            uiTextIndex = 0;
                            // uiTextIndex counts positions in uiName, and uiValue is read at the
                            // same position. The two tables therefore have to be parallel lists.
                            foreach (string str in gIO.uiName)
                            {
                                string s = (string)(str);

                                if (bt.Buttons[i].ToolTipText.Trim() == s)
                                {

                                    bt.Buttons[i].ToolTipText = gIO.uiValue[uiTextIndex];
                                    preUIText.Add(gIO.uiValue[uiTextIndex]);
                                    preUIIndex.Add(uiTextIndex);
                                    break;
                                }
                                uiTextIndex++;
                            }
                        }
                        continue;
                    }
                    if (wControl is RichTextBox)
                        continue;
                    if (wControl is ListView)
                    {
                        ListView lv = (ListView)wControl;
                        for (int j = 0; j < lv.Columns.Count; j++)
                        {
                            uiTextIndex = 0;
                            foreach (string str in gIO.uiName)
                            {
                                string s = (string)(str);

                                if (lv.Columns[j].Text.Trim() == s)
                                {
                                    lv.Columns[j].Text = gIO.uiValue[uiTextIndex];
                                    preUIText.Add(gIO.uiValue[uiTextIndex]);
                                    preUIIndex.Add(uiTextIndex);
                                    break;
                                }
                                uiTextIndex++;
                            }
                        }
                        continue;
                    }
                    if (wControl is TabControl)
                    {
                        TabControl tabControl = (TabControl)wControl;

                        for (int i = 0; i < tabControl.TabPages.Count; i++)
                        {

                            uiTextIndex = 0;
                            foreach (string str in gIO.uiName)
                            {
                                string s = (string)(str);

                                if (tabControl.TabPages[i].Text.Trim() == s)
                                {

                                    tabControl.TabPages[i].Text = gIO.uiValue[uiTextIndex];
                                    preUIText.Add(gIO.uiValue[uiTextIndex]);
                                    preUIIndex.Add(uiTextIndex);
                                    break;
                                }
                                uiTextIndex++;
                            }

                            foreach (Control c in tabControl.TabPages[i].Controls)
                            {
                                if (c is ComboBox)
                                    continue;
                                if (c is TextBox)
                                    continue;
                                if (c is NumericUpDown)
                                    continue;
                                if (c is ListBox)
                                    continue;
                                if (c is ListView)
                                {
                                    ListView lv = (ListView)c;
                                    for (int j = 0; j < lv.Columns.Count; j++)
                                    {
                                        uiTextIndex = 0;
                                        foreach (string str in gIO.uiName)
                                        {
                                            string s = (string)(str);

                                            if (lv.Columns[j].Text.Trim() == s)
                                            {

                                                lv.Columns[j].Text = gIO.uiValue[uiTextIndex];
                                                preUIText.Add(gIO.uiValue[uiTextIndex]);
                                                preUIIndex.Add(uiTextIndex);
                                                break;
                                            }
                                            uiTextIndex++;
                                        }
                                    }
                                    continue;
                                }
                                if (c is TabControl)
                                {
                                    TabControl subTable = (TabControl)c;
                                    for (int j = 0; j < subTable.TabPages.Count; j++)
                                    {
                                        uiTextIndex = 0;
                                        foreach (string str in gIO.uiName)
                                        {
                                            string s = (string)(str);

                                            if (subTable.TabPages[j].Text.Trim() == s)
                                            {

                                                subTable.TabPages[j].Text = gIO.uiValue[uiTextIndex];
                                                preUIText.Add(gIO.uiValue[uiTextIndex]);
                                                preUIIndex.Add(uiTextIndex);
                                                break;
                                            }
                                            uiTextIndex++;
                                        }
                                        foreach (Control sc in subTable.TabPages[j].Controls)
                                        {
                                            if (sc is ComboBox)
                                                continue;
                                            if (sc is TextBox)
                                                continue;
                                            if (sc is NumericUpDown)
                                                continue;
                                            if (sc is ListBox)
                                                continue;
                                            if (sc is ListView)
                                            {
                                                ListView lv = (ListView)sc;
                                                for (int k = 0; k < lv.Columns.Count; k++)
                                                {
                                                    uiTextIndex = 0;
                                                    foreach (string str in gIO.uiName)
                                                    {
                                                        string s = (string)(str);

                                                        if (lv.Columns[k].Text.Trim() == s)
                                                        {

                                                            lv.Columns[k].Text = gIO.uiValue[uiTextIndex];
                                                            preUIText.Add(gIO.uiValue[uiTextIndex]);
                                                            preUIIndex.Add(uiTextIndex);
                                                            break;
                                                        }
                                                        uiTextIndex++;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                uiTextIndex = 0;
                                                foreach (string str in gIO.uiName)
                                                {
                                                    string s = (string)(str);

                                                    if (sc.Text.Trim() == s)
                                                    {

                                                        sc.Text = gIO.uiValue[uiTextIndex];
                                                        preUIText.Add(gIO.uiValue[uiTextIndex]);
                                                        preUIIndex.Add(uiTextIndex);
                                                        break;
                                                    }
                                                    uiTextIndex++;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    uiTextIndex = 0;
                                    foreach (string str in gIO.uiName)
                                    {
                                        string s = (string)(str);

                                        if (c.Text.Trim() == s)
                                        {

                                            c.Text = gIO.uiValue[uiTextIndex];
                                            preUIText.Add(gIO.uiValue[uiTextIndex]);
                                            preUIIndex.Add(uiTextIndex);
                                            break;
                                        }
                                        uiTextIndex++;
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    if (wControl is ListBox)
                        continue;
                    uiTextIndex = 0;
                    foreach (string str in gIO.uiName)
                    {
                        string s = (string)(str);

                        if (wControl.Text.Trim() == s)
                        {

                            wControl.Text = gIO.uiValue[uiTextIndex];
                            preUIText.Add(gIO.uiValue[uiTextIndex]);
                            preUIIndex.Add(uiTextIndex);
                            break;
                        }
                        uiTextIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Records every caption as a key and value pair of identical trimmed text through
        /// AddUITextToIO. It walks the same controls, in the same order, as the two translation
        /// passes. Toolbar tooltips, column headers and tab page texts are recorded even when
        /// empty; all other controls are recorded only when their text is non-empty. Errors are
        /// reported through EventCenter.Raise.
        /// </summary>
        private void GetUIText()
        {
            string temp = string.Empty;
            string key = string.Empty;
            string value = string.Empty;
            try
            {
                foreach (Control wControl in this.Controls)
                {
                    if (wControl is ComboBox)
                            continue;
                    if (wControl is TextBox)
                            continue;
                    if (wControl is RichTextBox)
                        continue;
                    if (wControl is ToolBar)
                    {
                        ToolBar bt = (ToolBar)wControl;
                        for (int i = 0; i < bt.Buttons.Count; i++)
                        {
                            temp = bt.Buttons[i].ToolTipText.Trim();
                            key = temp;
                            value = temp.Trim();
                            LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                        }
                    }
                    else if (wControl is ListView)
                    {
                        ListView lv = (ListView)wControl;
                        for (int j = 0; j < lv.Columns.Count; j++)
                        {
                            temp = lv.Columns[j].Text.Trim();
                            key = temp;
                            value = temp.Trim();
                            LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                        }
                    }
                    else if (wControl is TabControl)
                    {
                        TabControl tabControl = (TabControl)wControl;

                        for (int i = 0; i < tabControl.TabPages.Count; i++)
                        {
                            key = tabControl.TabPages[i].Text.Trim();
                            value = tabControl.TabPages[i].Text.Trim();
                            LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                            foreach (Control c in tabControl.TabPages[i].Controls)
                            {
                                if (c is ComboBox)
                                    continue;
                                if (c is TextBox)
                                    continue;
                                if (c is NumericUpDown)
                                    continue;
                                if (c is ListBox)
                                    continue;
                                if (c is ListView)
                                {
                                    ListView lv = (ListView)c;
                                    for (int j = 0; j < lv.Columns.Count; j++)
                                    {
                                        temp = lv.Columns[j].Text.Trim();
                                        key = temp;
                                        value = temp.Trim();
                                        LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                                    }
                                }
                                else if (c is TabControl)
                                {
                                    TabControl subTable = (TabControl)c;
                                    for (int j = 0; j < subTable.TabPages.Count; j++)
                                    {
                                        key = subTable.TabPages[j].Text.Trim();
                                        value = subTable.TabPages[j].Text.Trim();
                                        LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                                        foreach (Control sc in subTable.TabPages[j].Controls)
                                        {
                                            if (sc is ComboBox)
                                                continue;
                                            if (sc is TextBox)
                                                continue;
                                            if (sc is NumericUpDown)
                                                continue;
                                            if (sc is ListBox)
                                                continue;
                                            if (sc is ListView)
                                            {
                                                ListView lv = (ListView)sc;
                                                for (int k = 0; k < lv.Columns.Count; k++)
                                                {
                                                    temp = lv.Columns[k].Text.Trim();
                                                    key = temp;
                                                    value = temp.Trim();
                                                    LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                                                }
                                            }
                                            else
                                            {
                                                key = sc.Text.Trim();
                                                value = sc.Text.Trim();
                                                if ((value != "") && (value != null))
                                                    LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    key = c.Text.Trim();
                                    value = c.Text.Trim();
                                    if ((value != "") && (value != null))
                                        LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                                }
                            }
                        }
                    }
                    else if (wControl is ListBox)
                        continue;
                    else
                    {
                        key = wControl.Text.Trim();
                        value = wControl.Text.Trim();
                        if ((value != "") && (value != null))
                            LANNOTRA.Document.AddUITextToIO(key, value, gIO);
                    }
                }
            }
            catch (Exception ex)
            {
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }
        
        /// <summary>
        /// 537 is 0x0219, the Windows WM_DEVICECHANGE message, which is sent when a device such as
        /// a USB serial adapter is added or removed. The port list is reloaded and the message is
        /// then passed to the base handler so normal processing continues.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_DEVICECHANGE = 537;
            
            if (m.Msg == WM_DEVICECHANGE)
            {
                LANNOTRA.IOAPI.LoadPacPortList();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Fills the start and end address boxes. Platform code 1 with port 0 gives 0 to the slot
        /// count. Platform codes 2 and 3 with port 1 give 1 to slot count + 1; for example, 8 slots
        /// show "1" to "9". With that case, platform 3 also sets backplanePort to 1. Platform 3 on
        /// port 1 with no slots, and every other case, show the saved start and end addresses.
        /// Errors appear in a message box.
        /// </summary>
        private void ShowSearchOption()
        {
            try
            {
                if (LANNOTRA.Utility.OSPlatform == 1)
                {
                    if (LANNOTRA.Utility.sOption.portNumber == 0)
                    {
                        txtStart.Text = "0";
                        txtEnd.Text = (LANNOTRA.Platform.GetSlotCount()).ToString();
                    }
                    else
                    {
                        txtStart.Text = (LANNOTRA.Utility.sOption.startAddress).ToString();
                        txtEnd.Text = (LANNOTRA.Utility.sOption.endAddress).ToString();
                    }
                }
                else if (LANNOTRA.Utility.OSPlatform == 2)
                {
                    if (LANNOTRA.Utility.sOption.portNumber == 1)
                    {
                        txtStart.Text = "1";
                        txtEnd.Text = (LANNOTRA.Platform.GetSlotCount() + 1).ToString();
                    }
                    else
                    {
                        txtStart.Text = (LANNOTRA.Utility.sOption.startAddress).ToString();
                        txtEnd.Text = (LANNOTRA.Utility.sOption.endAddress).ToString();
                    }
                }
                else if (LANNOTRA.Utility.OSPlatform == 3)
                {
                    if (LANNOTRA.Utility.sOption.portNumber == 1)
                    {
                        if (LANNOTRA.Platform.GetSlotCount() == 0)
                        {
                            txtStart.Text = (LANNOTRA.Utility.sOption.startAddress).ToString();
                            txtEnd.Text = (LANNOTRA.Utility.sOption.endAddress).ToString();
                        }
                        else
                        {
                            txtStart.Text = "1";
                            txtEnd.Text = (LANNOTRA.Platform.GetSlotCount() + 1).ToString();
                            backplanePort = 1;
                        }
                    }
                    else
                    {
                        txtStart.Text = (LANNOTRA.Utility.sOption.startAddress).ToString();
                        txtEnd.Text = (LANNOTRA.Utility.sOption.endAddress).ToString();
                    }
                }
                else
                {
                    txtStart.Text = (LANNOTRA.Utility.sOption.startAddress).ToString();
                    txtEnd.Text = (LANNOTRA.Utility.sOption.endAddress).ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Marks the form active whenever Windows activates it.
        /// </summary>
        private void frmMain_Activated(object sender, EventArgs e)
        {
          
            activated = true;
        }

        /// <summary>
        /// Shutdown runs in this order: stop the search, stop timer1 so no poll starts, close the
        /// port, call Shutdown on every open plug-in, pause briefly, then detach the configuration
        /// and exception handlers from EventCenter.
        /// </summary>
        private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            LANNOTRA.Utility.StopSearch();
            timer1.Enabled = false;
            LANNOTRA.IOAPI.uart_Close(LANNOTRA.Utility.sOption.portNumber);
            if (LANNOTRA.Utility.objList.Count > 0)
            {
                foreach (LANNOTRA.IPlugin objPlugin in LANNOTRA.Utility.objList)
                {
                    objPlugin.Shutdown();
                }
            }
            Thread.Sleep(100);
            LANNOTRA.EventCenter.doIOConfigEvent -= new LANNOTRA.EventCenter.ForIOConfigEventHandler(OnIOConfigEvent);
            LANNOTRA.EventCenter.ExceptionEvent -= new LANNOTRA.EventCenter.ExceptionHandler(OnExceptionMessage);
        }

        private void btnFAQ_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards a configuration message to every open plug-in whose CIO equals io in port, baud
        /// rate, ID, protocol, address, checksum, parity, data bits, stop bits and slot. Events for
        /// a CIO marked quit are ignored. Any exception is written with TLog as
        /// "ID,grade,title,message" instead of propagating.
        /// </summary>
        private void OnIOConfigEvent(LANNOTRA.CIO io, int grade, string title, string message)
        {
            try
            {
                if (!io.quit)
                {                    
                    if (LANNOTRA.Utility.objList.Count > 0)
                    { 
                    
                        LANNOTRA.CIO strIO;
                        foreach (LANNOTRA.IPlugin objPlugin in LANNOTRA.Utility.objList)
                        {
                            strIO = objPlugin.GetIO();
                            if ((strIO.usePort == io.usePort) &&
                                (strIO.useBaudrate == io.useBaudrate) &&
                                (strIO.module.ID == io.module.ID) &&
                                (strIO.useProtocol == io.useProtocol) &&
                                (strIO.netAddress == io.netAddress) &&
                                (strIO.useChecksum == io.useChecksum) &&
                                (strIO.useParity == io.useParity) &&
                                (strIO.useDataBit == io.useDataBit) &&
                                (strIO.useStopBit == io.useStopBit) &&
                                (strIO.slotLocate == io.slotLocate))
                            {
                                objPlugin.OnConfigEvent(grade, title, message);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                LANNOTRA.Document.TLog("Exception", io.module.ID + "," + grade.ToString() + "," + title + "," + message);
            }
        }

        private void OnExceptionMessage(string exceptionSource, string msg)
        {
            if (LANNOTRA.Utility.objList.Count> 0)
            {
                foreach (LANNOTRA.IPlugin objPlugin in LANNOTRA.Utility.objList)
                {
                    objPlugin.OnExceptionMessage(exceptionSource, msg);
                }
            }
        }
        
        /// <summary>
        /// While a plug-in is open, it returns without touching anything, so the plug-in keeps the
        /// shared port. Otherwise it closes the port, resets the bar and the poll position, and
        /// clears searchFlag so late results are ignored. It then sets quitSearch, clears SearchRun
        /// and asks Utility to stop its search.
        /// </summary>
        private void StopSearch()
        {
            if (LANNOTRA.Utility.objList.Count > 0)
        	{
        	   return ; // can not stop search
        	}

            LANNOTRA.IOAPI.uart_Close(LANNOTRA.Utility.sOption.portNumber);
            LANNOTRA.Utility.PortOpen = false;
            pBar.Value = 0;
            this.searchFlag = false;
            updateIndex=0;
            LANNOTRA.Var.quitSearch = true;
            LANNOTRA.Utility.SearchRun = false;
            LANNOTRA.Utility.StopSearch();

        }

        /// <summary>
        /// Begins a new search unless a plug-in is open. It opens the port, resets the search
        /// state, clears the list and IOList, saves the typed range and starts the search that
        /// matches the platform and port. Which search runs decides the backplanePort that
        /// OnSearchEvent uses to lay out rows.
        /// </summary>
        private void StartSearch()
        {
            short address;
            if (LANNOTRA.Utility.objList.Count > 0)
                MessageBox.Show("Please close all activated form");
        	else
            {
                lstV.SelectedIndices.Clear();
                // uart_Open returning 0 is treated as success. On any other value, the port number
                // and GetLastError are shown and PortOpen is cleared. The setup below runs in both
                // cases.
                if (LANNOTRA.IOAPI.uart_Open(LANNOTRA.Utility.sOption.portNumber) == 0)
                    LANNOTRA.Utility.PortOpen = true;
                else
                {
        				string s = String.Format("Can not open COM{0} , ErrorCode = ErrorCode{1}", 
                                        LANNOTRA.Utility.sOption.portNumber, 
                                        LANNOTRA.winPlatform.GetLastError());
                        MessageBox.Show(s);
        				LANNOTRA.Utility.PortOpen = false;
                }

        		// The timer is stopped and objList is emptied (already empty, given the guard
        		// above). quitSearch and searchFlag must be set before any Search call so that the
        		// progress and result events are accepted.
        		updateIndex = 0;
        		timer1.Enabled = false;
        		Thread.Sleep(100);
        		LANNOTRA.Utility.objList.Clear();
                LANNOTRA.Var.quitSearch = false;
        		searchFlag = true;
                // Platform code 3 on port 1 chooses between three searches: an XV board search, a
                // serial address search when there are no slots, or a backplane search.
                if (LANNOTRA.Utility.OSPlatform == 3)
        		{
                    if (LANNOTRA.Utility.sOption.portNumber == 1)
        			{
                        IOList.Clear();
                        ClearLstV();

                        // When PacName contains "IBPC4081", SearchXVBoard runs. The typed range is
                        // neither read nor saved, and backplanePort keeps its previous value.
                        if(LANNOTRA.Utility.PacName.IndexOf("IBPC4081") >= 0)
                        {
                            LANNOTRA.Utility.SearchXVBoard();
        				}
                        else
        				{
                            if(LANNOTRA.Platform.SlotCount == 0)
                            {
                                // Text that is not a number, such as "abc" or "40000", keeps the
                                // address the options already hold.
                                LANNOTRA.Utility.sOption.startAddress = short.TryParse(txtStart.Text, out address) ? address : LANNOTRA.Utility.sOption.startAddress;
                                LANNOTRA.Utility.sOption.endAddress = short.TryParse(txtEnd.Text, out address) ? address : LANNOTRA.Utility.sOption.endAddress;
                                LANNOTRA.Document.SaveSearchOption();
                                LANNOTRA.Utility.SearchRun = true;
                                // The check box picks the RU address-mode search over the normal
                                // address scan.
                                if (ckRUAddrMode.Checked)
                                    LANNOTRA.Utility.SearchRU();
                                else 
                                    LANNOTRA.Utility.SearchNormal();

                                
                                // Set after the serial search call returns.
                                backplanePort = -1;
                                
                            }
                            else
                            {
                                // With slots present, the backplane is searched and results from
                                // port 1 get the slot row layout.
                                LANNOTRA.Utility.SearchBackPlane();
                                backplanePort = 1;
                            }


        				}
        			}
        			else
        			{
                        LANNOTRA.Utility.sOption.startAddress = short.TryParse(txtStart.Text, out address) ? address : LANNOTRA.Utility.sOption.startAddress;
                        LANNOTRA.Utility.sOption.endAddress = short.TryParse(txtEnd.Text, out address) ? address : LANNOTRA.Utility.sOption.endAddress;
                        LANNOTRA.Document.SaveSearchOption();
                        
                        IOList.Clear();
                        ClearLstV();
                        LANNOTRA.Utility.SearchRun = true;
                        if (ckRUAddrMode.Checked)
                            LANNOTRA.Utility.SearchRU();
                        else 
                            LANNOTRA.Utility.SearchNormal();
        			}
        		}
        		else
        		{
                    LANNOTRA.Utility.sOption.startAddress = short.TryParse(txtStart.Text, out address) ? address : LANNOTRA.Utility.sOption.startAddress;
                    LANNOTRA.Utility.sOption.endAddress = short.TryParse(txtEnd.Text, out address) ? address : LANNOTRA.Utility.sOption.endAddress;
                    LANNOTRA.Document.SaveSearchOption();
                    IOList.Clear();
                    ClearLstV();
                    LANNOTRA.Utility.SearchRun = true;
                    if (ckRUAddrMode.Checked)
                        LANNOTRA.Utility.SearchRU();
                    else 
                        LANNOTRA.Utility.SearchNormal();
        		}

                // Resets the bar and saves the search options once more, whichever branch ran.
                pBar.Value = 0;
                LANNOTRA.Document.SaveSearchOption();
            }
        }

        /// <summary>
        /// Drives plug-in polling on the UI thread. Each tick, unless RU mode is active or waitFlag
        /// is set, polls one plug-in at updateIndex and shuts down plug-ins that ask to close or
        /// fail too often. It then advances to the next plug-in. With no plug-ins left, it closes
        /// the port. While waitFlag is set, it only checks whether the wait has gone on too long.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            string ss = string.Empty;
            // In RU mode nothing is polled; waitFlag is cleared and the wait timestamp renewed
            // every tick.
            if (LANNOTRA.Var.usingRU)
            {
                LANNOTRA.Var.waitFlag = false;
                updateTicks =  hTimer.GetTicks(); 
            }
            else
            {
                if (!LANNOTRA.Var.waitFlag)
                {
                    // canUpdate is false while a plug-in is being polled and true again
                    // afterwards, so other code can tell a poll is in progress.
                    LANNOTRA.Var.canUpdate = false;
                    if (LANNOTRA.Utility.objList.Count > 0)
                    {
                        // Keeps the index in range after plug-ins were removed: any value at or
                        // beyond the last index becomes the last index. For example, with 2
                        // plug-ins and updateIndex 3, polling resumes at 1.
                        if (!(updateIndex < LANNOTRA.Utility.objList.Count - 1))
                            updateIndex = LANNOTRA.Utility.objList.Count - 1;

                        LANNOTRA.IPlugin objPlugin = (LANNOTRA.IPlugin)(LANNOTRA.Utility.objList[updateIndex]);
                        LANNOTRA.CIO cIO = objPlugin.GetIO();
                        if (!cIO.isOffline)
                        {
                            // Ten or more failed exchanges stop updates for an online plug-in, and
                            // the shutdown check below then removes it.
                            if (!(cIO.failedCnt < 10))
                            {
                                cIO.stopUpdate = true;
                            }

                            // maxLooptime grows to fit the slowest plug-in plus 100. For example,
                            // a loop time of 350 against a maximum of 100 raises it to 450 and
                            // sets the interval to 450 ms.
                            if (cIO.oneLoopTime > LANNOTRA.Var.maxLooptime)
                            {
                                LANNOTRA.Var.maxLooptime = cIO.oneLoopTime + 100;
                                timer1.Interval = (int)LANNOTRA.Var.maxLooptime;
                            }
                            if (objPlugin.CanUpdate() && !cIO.stopUpdate)
                            {
                                objPlugin.Update();
                                Application.DoEvents();
                            }
                        }
                        else
                        {
                            // Offline plug-ins are updated on every turn, without the failure,
                            // loop-time or CanUpdate checks.
                            objPlugin.Update();
                            Application.DoEvents();
                        }

                        // A plug-in that asks to close, or whose updates were stopped, is shut
                        // down and removed from objList during this tick.
                        if (objPlugin.CanShutDown() || cIO.stopUpdate)
                        {
                            ss = "shutdown objList count = " + LANNOTRA.Utility.objList.Count.ToString() + "  RemovePlugIn " + cIO.module.ID;
                            objPlugin.Shutdown();
                            LANNOTRA.Utility.RemovePlugIn(cIO);
                            ss = "shutdown objList count = " + LANNOTRA.Utility.objList.Count.ToString();
                        }
                        tickLoop++;
                        // Advances round robin; with 3 plug-ins the order is 0, 1, 2, then back to
                        // 0. On wrap, maxLooptime returns to 100, but the timer keeps its raised
                        // interval until a plug-in raises it again.
                        updateIndex++;
                        if (!(updateIndex < LANNOTRA.Utility.objList.Count))
                        {
                            LANNOTRA.Var.maxLooptime = 100;
                            updateIndex = 0;
                        }
                        
                        updateTicks = hTimer.GetTicks();
                        
                    }
                    else
                    {
                        // With no plug-ins, the port is closed once some polling has happened
                        // since the timer started (tickLoop > 0). tickLoop is reset so the close
                        // happens once.
                        if (tickLoop > LANNOTRA.Utility.objList.Count)
                        {
                            if (LANNOTRA.Utility.PortOpen)
                            {
                                LANNOTRA.IOAPI.uart_Close(LANNOTRA.Utility.sOption.portNumber);
                                LANNOTRA.Utility.PortOpen = false;
                                tickLoop = 0;
                            }
                        }
                    }
                    LANNOTRA.Var.canUpdate = true;
                }
                else
                {
                    // A waitFlag left set is cleared once the hTimer reading has moved more than
                    // five times maxLooptime past updateTicks, in hTimer's units. For example,
                    // with maxLooptime 100 the limit is 500.
                    if (hTimer.GetTicks() - updateTicks > LANNOTRA.Var.maxLooptime * 5)
                    {
                        LANNOTRA.Var.waitFlag = false;
                        updateTicks = hTimer.GetTicks();
                    }
                }

                LANNOTRA.Var.canUpdate = true;
            }
            // An interval below 100 is written to the debug log on every tick.
            if (timer1.Interval < 100)
            {                
                LANNOTRA.Document.TLog("Debug", timer1.Interval.ToString());
            }
        }
        
        private void btnModbusTable_Click(object sender, EventArgs e)
        {
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposes the designer component container, which owns imgList and timer1, and then the
        /// form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The column order of lstV matches the order OnSearchEvent adds
        /// subitems. The button Tags are the strings searchBar_ButtonClick switches on. The order
        /// of the Controls.Add calls sets the order in which the caption passes walk the controls.
        /// timer1 gets no Interval here, so it starts with the Timer default of 100 ms until code
        /// sets it. pBar starts at 50 until frmMain_Load sets it to 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.txtEnd = new System.Windows.Forms.TextBox();
            this.lbEnd = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.lbStart = new System.Windows.Forms.Label();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.clmBaudrate = new System.Windows.Forms.ColumnHeader();
            this.clmAddress = new System.Windows.Forms.ColumnHeader();
            this.clmModule = new System.Windows.Forms.ColumnHeader();
            this.lstV = new System.Windows.Forms.ListView();
            this.clmChecksum = new System.Windows.Forms.ColumnHeader();
            this.clmFormat = new System.Windows.Forms.ColumnHeader();
            this.clmStatus = new System.Windows.Forms.ColumnHeader();
            this.clmDescr = new System.Windows.Forms.ColumnHeader();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
            this.searchBar = new System.Windows.Forms.ToolBar();
            this.tlComport = new System.Windows.Forms.ToolBarButton();
            this.tlStartSearch = new System.Windows.Forms.ToolBarButton();
            this.tlStopSearch = new System.Windows.Forms.ToolBarButton();
            this.tlTool = new System.Windows.Forms.ToolBarButton();
            this.tlDebug = new System.Windows.Forms.ToolBarButton();
            this.tlAutoConfig = new System.Windows.Forms.ToolBarButton();
            this.tlBackplaneConfig = new System.Windows.Forms.ToolBarButton();
            this.tlRUOffline = new System.Windows.Forms.ToolBarButton();
            this.tlLogger = new System.Windows.Forms.ToolBarButton();
            this.tlLanguage = new System.Windows.Forms.ToolBarButton();
            this.tlAbout = new System.Windows.Forms.ToolBarButton();
            this.btnModbusTable = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.ckRUAddrMode = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
            this.SuspendLayout();
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "port.ico");
            this.imgList.Images.SetKeyName(1, "start.ico");
            this.imgList.Images.SetKeyName(2, "stop.ico");
            this.imgList.Images.SetKeyName(3, "tool.ico");
            this.imgList.Images.SetKeyName(4, "debug.ico");
            this.imgList.Images.SetKeyName(5, "7k_Icons.ico");
            this.imgList.Images.SetKeyName(6, "Import.ico");
            this.imgList.Images.SetKeyName(7, "87k_Icons-1.ico");
            this.imgList.Images.SetKeyName(8, "datalogger.ico");
            this.imgList.Images.SetKeyName(9, "language.ico");
            this.imgList.Images.SetKeyName(10, "about.ico");
            // 
            // txtEnd
            // 
            this.txtEnd.Font = new System.Drawing.Font("Tahoma", 12F);
            this.txtEnd.Location = new System.Drawing.Point(302, 60);
            this.txtEnd.Name = "txtEnd";
            this.txtEnd.Size = new System.Drawing.Size(56, 27);
            this.txtEnd.TabIndex = 70;
            this.txtEnd.Text = "255";
            this.txtEnd.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbEnd
            // 
            this.lbEnd.Font = new System.Drawing.Font("Tahoma", 12F);
            this.lbEnd.Location = new System.Drawing.Point(186, 63);
            this.lbEnd.Name = "lbEnd";
            this.lbEnd.Size = new System.Drawing.Size(100, 21);
            this.lbEnd.TabIndex = 71;
            this.lbEnd.Text = "End Address";
            // 
            // txtStart
            // 
            this.txtStart.Font = new System.Drawing.Font("Tahoma", 12F);
            this.txtStart.Location = new System.Drawing.Point(133, 59);
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(47, 27);
            this.txtStart.TabIndex = 69;
            this.txtStart.Text = "0";
            this.txtStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbStart
            // 
            this.lbStart.Font = new System.Drawing.Font("Tahoma", 12F);
            this.lbStart.Location = new System.Drawing.Point(3, 62);
            this.lbStart.Name = "lbStart";
            this.lbStart.Size = new System.Drawing.Size(109, 22);
            this.lbStart.TabIndex = 72;
            this.lbStart.Text = "Start Address";
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(0, 489);
            this.pBar.Maximum = 255;
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(799, 13);
            this.pBar.TabIndex = 73;
            this.pBar.Value = 50;
            // 
            // clmBaudrate
            // 
            this.clmBaudrate.Text = "Baud Rate";
            this.clmBaudrate.Width = 85;
            // 
            // clmAddress
            // 
            this.clmAddress.Text = "Address";
            this.clmAddress.Width = 65;
            // 
            // clmModule
            // 
            this.clmModule.Text = "ID";
            this.clmModule.Width = 75;
            // 
            // lstV
            // 
            this.lstV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmModule,
            this.clmAddress,
            this.clmBaudrate,
            this.clmChecksum,
            this.clmFormat,
            this.clmStatus,
            this.clmDescr});
            this.lstV.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstV.Location = new System.Drawing.Point(0, 92);
            this.lstV.Name = "lstV";
            this.lstV.Size = new System.Drawing.Size(800, 400);
            this.lstV.TabIndex = 68;
            this.lstV.UseCompatibleStateImageBehavior = false;
            this.lstV.View = System.Windows.Forms.View.Details;
            this.lstV.ItemActivate += new System.EventHandler(this.lstV_ItemActivate);
            this.lstV.SelectedIndexChanged += new System.EventHandler(this.lstV_SelectedIndexChanged);
            // 
            // clmChecksum
            // 
            this.clmChecksum.Text = "Checksum";
            this.clmChecksum.Width = 83;
            // 
            // clmFormat
            // 
            this.clmFormat.Text = "Format";
            this.clmFormat.Width = 62;
            // 
            // clmStatus
            // 
            this.clmStatus.Text = "Status";
            this.clmStatus.Width = 150;
            // 
            // clmDescr
            // 
            this.clmDescr.Text = "Description";
            this.clmDescr.Width = 270;
            // 
            // statusBar
            // 
            this.statusBar.Font = new System.Drawing.Font("Tahoma", 12F);
            this.statusBar.Location = new System.Drawing.Point(0, 504);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1,
            this.statusBarPanel2,
            this.statusBarPanel3,
            this.statusBarPanel4});
            this.statusBar.Size = new System.Drawing.Size(800, 27);
            this.statusBar.TabIndex = 75;
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.Name = "statusBarPanel1";
            this.statusBarPanel1.Text = "statusBarPanel1";
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.Name = "statusBarPanel2";
            this.statusBarPanel2.Text = "statusBarPanel2";
            // 
            // statusBarPanel3
            // 
            this.statusBarPanel3.Name = "statusBarPanel3";
            this.statusBarPanel3.Text = "statusBarPanel3";
            // 
            // statusBarPanel4
            // 
            this.statusBarPanel4.Name = "statusBarPanel4";
            this.statusBarPanel4.Text = "statusBarPanel4";
            // 
            // searchBar
            // 
            this.searchBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tlComport,
            this.tlStartSearch,
            this.tlStopSearch,
            this.tlTool,
            this.tlDebug,
            this.tlAutoConfig,
            this.tlBackplaneConfig,
            this.tlRUOffline,
            this.tlLogger,
            this.tlLanguage,
            this.tlAbout});
            this.searchBar.DropDownArrows = true;
            this.searchBar.ImageList = this.imgList;
            this.searchBar.Location = new System.Drawing.Point(0, 0);
            this.searchBar.Name = "searchBar";
            this.searchBar.ShowToolTips = true;
            this.searchBar.Size = new System.Drawing.Size(800, 60);
            this.searchBar.TabIndex = 77;
            this.searchBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.searchBar_ButtonClick);
            // 
            // tlComport
            // 
            this.tlComport.ImageIndex = 0;
            this.tlComport.Name = "tlComport";
            this.tlComport.Tag = "comport";
            this.tlComport.ToolTipText = "COM Port";
            // 
            // tlStartSearch
            // 
            this.tlStartSearch.ImageIndex = 1;
            this.tlStartSearch.Name = "tlStartSearch";
            this.tlStartSearch.Tag = "startsearch";
            this.tlStartSearch.ToolTipText = "Start Search";
            // 
            // tlStopSearch
            // 
            this.tlStopSearch.ImageIndex = 2;
            this.tlStopSearch.Name = "tlStopSearch";
            this.tlStopSearch.Tag = "stopsearch";
            this.tlStopSearch.ToolTipText = "Stop Search";
            // 
            // tlTool
            // 
            this.tlTool.ImageIndex = 3;
            this.tlTool.Name = "tlTool";
            this.tlTool.Tag = "terminal";
            this.tlTool.ToolTipText = "Command Line";
            // 
            // tlDebug
            // 
            this.tlDebug.ImageIndex = 4;
            this.tlDebug.Name = "tlDebug";
            this.tlDebug.Tag = "debug";
            this.tlDebug.ToolTipText = "Two-Step Communication Test";
            // 
            // tlAutoConfig
            // 
            this.tlAutoConfig.ImageIndex = 5;
            this.tlAutoConfig.Name = "tlAutoConfig";
            this.tlAutoConfig.Tag = "remoteconfig";
            this.tlAutoConfig.ToolTipText = "Remote I/O INIT* Quick Configuration";
            // 
            // tlBackplaneConfig
            // 
            this.tlBackplaneConfig.ImageIndex = 6;
            this.tlBackplaneConfig.Name = "tlBackplaneConfig";
            this.tlBackplaneConfig.Tag = "backplaneconfig";
            this.tlBackplaneConfig.ToolTipText = "CE/WES Backup/Restore backplane I-87K I/O configurations";
            // 
            // tlRUOffline
            // 
            this.tlRUOffline.ImageIndex = 7;
            this.tlRUOffline.Name = "tlRUOffline";
            this.tlRUOffline.Tag = "ru_offline";
            this.tlRUOffline.ToolTipText = "Offline Configuration for 87PN";
            // 
            // tlLogger
            // 
            this.tlLogger.ImageIndex = 8;
            this.tlLogger.Name = "tlLogger";
            this.tlLogger.Tag = "logger";
            this.tlLogger.ToolTipText = "Data Logger";
            // 
            // tlLanguage
            // 
            this.tlLanguage.ImageIndex = 9;
            this.tlLanguage.Name = "tlLanguage";
            this.tlLanguage.Tag = "language";
            this.tlLanguage.ToolTipText = "Language";
            // 
            // tlAbout
            // 
            this.tlAbout.ImageIndex = 10;
            this.tlAbout.Name = "tlAbout";
            this.tlAbout.Tag = "about";
            this.tlAbout.ToolTipText = "FAQ";
            // 
            // btnModbusTable
            // 
            this.btnModbusTable.Location = new System.Drawing.Point(639, 12);
            this.btnModbusTable.Name = "btnModbusTable";
            this.btnModbusTable.Size = new System.Drawing.Size(105, 41);
            this.btnModbusTable.TabIndex = 78;
            this.btnModbusTable.Text = "Modbus Editor";
            this.btnModbusTable.UseVisualStyleBackColor = true;
            this.btnModbusTable.Visible = false;
            this.btnModbusTable.Click += new System.EventHandler(this.btnModbusTable_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ckRUAddrMode
            // 
            this.ckRUAddrMode.AutoSize = true;
            this.ckRUAddrMode.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ckRUAddrMode.Location = new System.Drawing.Point(411, 61);
            this.ckRUAddrMode.Name = "ckRUAddrMode";
            this.ckRUAddrMode.Size = new System.Drawing.Size(233, 23);
            this.ckRUAddrMode.TabIndex = 79;
            this.ckRUAddrMode.Text = "Search RU-87PN Addr. Mode";
            this.ckRUAddrMode.UseVisualStyleBackColor = true;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 531);
            this.Controls.Add(this.ckRUAddrMode);
            this.Controls.Add(this.btnModbusTable);
            this.Controls.Add(this.searchBar);
            this.Controls.Add(this.txtEnd);
            this.Controls.Add(this.lbEnd);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.lbStart);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.lstV);
            this.Controls.Add(this.statusBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.Text = "frmMain";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Activated += new System.EventHandler(this.frmMain_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
