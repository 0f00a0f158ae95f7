/*
 * Holds the settings and state of one Modbus I/O module and turns its register list into files.
 * SaveModbusPool walks modPool and writes each entry's address into an INI file and a C# switch
 * snippet. ReWorkFile then rereads that INI file and writes a sorted text table, and
 * LoadModbusTable reads the same INI file name back into modPool. OpenTCP and CloseTCP manage
 * tcpClient and netStream only when useInterface is TCP. serviceList collects diagnostic commands,
 * unique by logName, which SaveServiceCmd writes as a CSV file and a C# snippet. module.ID names
 * every generated file, so it must be set before any file method runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Threading;


namespace LANNOTRA
{
    /// <summary>
    /// Of its many settings fields, the methods below use only module.ID, modPool, hasModbusTable,
    /// useInterface, IP, tcpPort, tcpClient, netStream, useProtocol and serviceList.
    /// </summary>
    public class CIO
    {
        public double oneLoopTime = 0.0;
        public List<string> uiName = new List<string>();    // a form's caption keys, then its English captions
        public List<string> uiValue = new List<string>();   // the captions, parallel to uiName
        public bool LangSaved = false;      // the form's English caption table is saved
        public bool doModel = false;
        public bool quit = false;           // config events for this module are ignored
        public bool stopUpdate = false;     // the poll loop stops and shuts the plug-in down
        public int failedCnt = 0;           // failed updates; 10 stops the updates
        public bool updateFinished = false;
        /// <summary>
        /// Read only through GetTicks, which returns whatever this timer reports.
        /// </summary>
        HiPerfTimer hTimer = new HiPerfTimer();
        /// <summary>
        /// Appended to by LoadModbusTable and enumerated by SaveModbusPool, so its contents decide
        /// what both output files list.
        /// </summary>
        public ModbusCmdPool modPool = new ModbusCmdPool();
        /// <summary>
        /// Set only by LoadModbusTable: true when the table file exists, however many entries it
        /// held.
        /// </summary>
        public bool hasModbusTable = false;
        /// <summary>
        /// Compared with InterfaceType cast to short; only the TCP value lets OpenTCP and CloseTCP
        /// act.
        /// </summary>
        public short useInterface;       // COM or TCP/IP?                              
        public short netAddress;         // only for RS-485 devices
        public short slotLocate;         // 0 ~ 7: slot No.
        /// <summary>
        /// SaveServiceCmd writes its CSV and code content only when this is 1; for 0 or any other
        /// value both files are left empty.
        /// </summary>
        public short useProtocol;        // smaller 128 for normal, represents ascii #
        public short supportedProtocol;  // supported protocol mask
        public short eepSet_Protocol;    // protocol stored in EEPROM
        public short wantSetProtocol;    // change module protocol temporarily
        public short usePort;
        public int useBaudrate;
        public short useDataBit;
        public short useParity;
        public short useStopBit;
        public short useChecksum;
        public string communicationParaStr;
        public short parityIndex;       // parity is represented by an single letter, not index

        // for TCP/IP
        public TcpClient tcpClient;     // TCP communication object
        /// <summary>
        /// Taken from tcpClient in OpenTCP, and both are closed together by CloseTCP.
        /// </summary>
        public NetworkStream netStream;
        public string IP;
        public short DHCP;
        public string Gateway;
        public string Mask;
        public string MAC;
        public int tcpPort;

        // for both transmission tool
        public short useTimeout;        // sec
        public short delayTime;         // millisec
        public short retry;
        public short ifDebug;           // debug flag
        public short cmdIndex;          // which command currently executes

        // some useful flags
        public bool isOffline;          // whether or not this hardware is connected
        public bool isRemote;           // utilitize RS-232 or RS-485 interface
        public bool isINIT;
        public short TT, FF, CC;

        // information
        public IOStruct module = new IOStruct();

        public List<MemoryReg> diRegs = new List<MemoryReg>();
        public List<MemoryReg> doRegs = new List<MemoryReg>();
        public List<MemoryReg> aiRegs = new List<MemoryReg>();
        public List<MemoryReg> aoRegs = new List<MemoryReg>();
        public bool wdtTimeout;
        public bool useTerminal;

        /* save modbus function code to *.ini file
         * and generate source code for the modbus table
         */
        public void SaveModbusPool(bool needUpdate)
        {
            // Both output names are built from the application path, a modbus folder and
            // module.ID; the folder must already exist, because StreamWriter does not create
            // directories.
            string path = Platform.GetAppPath();
            string iniFile = path + @"\modbus\" + this.module.ID + "_ModbusTable.ini";
            string modCode = path + @"\modbus\" + this.module.ID + "_ModbusCode.txt";

            // Built even when needUpdate is false; everything that writes files sits inside the
            // needUpdate branch.
            INI iniModule = new INI(iniFile, true);

            if (needUpdate)
            {
                // Overwrites the snippet file on each call (append is false), using the system
                // default code page.
                StreamWriter sw = new StreamWriter(modCode, false, Encoding.Default);

                string convertAddr = String.Empty;
                // The snippet is one case of a switch on module ID, holding an inner switch on
                // cmdTitle; the closing lines after the loop must match these opening ones.
                sw.WriteLine("#region " + this.module.ID);
                sw.WriteLine("case \"" + this.module.ID + "\":");
                sw.WriteLine("hasCmd = false;");
                sw.WriteLine("switch (cmdTitle)");
                sw.WriteLine("{");

                // Each pool entry yields one INI key in the section its function code selects,
                // plus one inner case in the snippet; entries with other function codes still get
                // a snippet case but no INI key.
                foreach(ModbusReg reg in this.modPool) {
                    // save address table in ini file
                    switch(reg.funCode) {
                        case 0x01:
                        case 0x05:
                        case 0x0F:
                            // Coil codes keep the raw address, zero-padded to five digits: refAddr
                            // 5 gives 00005.
                            convertAddr = string.Format("{0:D5}", reg.refAddr);
                            iniModule.WriteINI("DO_Registers", reg.cmdName, convertAddr);
                            break;

                        case 0x03:
                        case 0x06:
                        case 0x10:
                            // Register codes add 40000: refAddr 5 gives 40005.
                            convertAddr = string.Format("{0:D5}", 40000+reg.refAddr);
                            iniModule.WriteINI("AO_Registers", reg.cmdName, convertAddr);
                            break;

                        case 0x02:
                            // Code 0x02 adds 10000: refAddr 12 gives 10012.
                            convertAddr = string.Format("{0:D5}", 10000+reg.refAddr);
                            iniModule.WriteINI("DI_Registers", reg.cmdName, convertAddr);
                            break;

                        case 0x04:
                            // Code 0x04 adds 30000: refAddr 12 gives 30012.
                            convertAddr = string.Format("{0:D5}", 30000+reg.refAddr);
                            iniModule.WriteINI("AI_Registers", reg.cmdName, convertAddr);
                            break;

                        case 0x46:
                            // No address is stored for code 0x46. The value None is written, and
                            // ReWorkFile lists these keys with XXXXX in place of an address.
                            iniModule.WriteINI("0x46_Registers", reg.cmdName, "None");
                            break;
                    }

                    // generate source code
                    sw.WriteLine("case \""+reg.cmdName+"\":");
                    // Hex without padding: code 0x10 prints 0x10 and 0x0F prints 0xF, which is the
                    // same value as a C# literal.
                    sw.WriteLine("functionCode = 0x"+reg.funCode.ToString("X")+";");
                    // Emitted in decimal and without the offset added for the INI file.
                    sw.WriteLine("refAddr = "+reg.refAddr.ToString()+";");
                    sw.WriteLine("break;");
                }

                sw.WriteLine("}");
                sw.WriteLine("break;");
                sw.WriteLine("#endregion " + this.module.ID);
                sw.Flush();
                sw.Close();

                // ReWorkFile reads the INI file the loop above wrote, so it must run after the
                // loop.
                this.ReWorkFile(iniFile);
            }
        }

        /// <summary>
        /// Rereads the INI file line by line and writes a text table next to it, with each
        /// section's keys sorted by address. Five flags track the current section: a header line
        /// sets one flag and clears the rest, and each later line containing '=' goes into that
        /// section's list. Nothing is written when the INI file is missing.
        /// </summary>
        private void ReWorkFile(string iniFile)
        {
            List<RegPair> ioList_056x = new List<RegPair>() ;
            bool isIO_056x = false;

            List<RegPair> ioList_DO = new List<RegPair>() ;
            bool isIO_DO = false;

            List<RegPair> ioList_DI = new List<RegPair>() ;
            bool isIO_DI = false;

            List<RegPair> ioList_AI = new List<RegPair>() ;
            bool isIO_AI = false;

            List<RegPair> ioList_AO = new List<RegPair>() ;
            bool isIO_AO = false;


            // Output is module.ID followed by _ModbusTable.txt in the same folder, overwritten on
            // every call.
            string modTable = Platform.GetAppPath() +@"\modbus\"+this.module.ID+"_ModbusTable.txt";
            List<string> modText = new List<string>();
            FileInfo f = new FileInfo(iniFile);

            if (f.Exists)
            {
                StreamReader sr = new StreamReader(iniFile, Encoding.Default);
                string s;
                while (!sr.EndOfStream)
                {
                    s = sr.ReadLine();

                    // Header lines contain no '=', so the entry check just below never adds them
                    // as entries.
                    if (s.IndexOf("[0x46_Registers]") >= 0)
                    {
                        isIO_056x = true;
                        isIO_DO = false;
                        isIO_DI = false;
                        isIO_AO = false;
                        isIO_AI = false;
                    }
                    if (isIO_056x)
                    {
                        if (s.IndexOf("=") >= 0)
                        {
                            // Only the key is kept; 0x46 entries get Val -1 because their INI
                            // value is not a number.
                            string[] fs = s.Split('=');
                            RegPair RP = new RegPair();
                            RP.Key = fs[0];
                            RP.Val = -1;

                            ioList_056x.Add(RP);
                        }
                    }       // end while (isIO_056x)

                    if (s.IndexOf("[DI_Registers]") >= 0)
                    {
                        isIO_056x = false;
                        isIO_DO = false;
                        isIO_DI = true;
                        isIO_AO = false;
                        isIO_AI = false;
                    }
                    if (isIO_DI)
                    {
                        if (s.IndexOf("=") >= 0)
                        {
                            // Text before the first '=' is the key and text after it is the
                            // address. Convert.ToInt32 turns 00005 into 5, dropping the padding
                            // that the writer restores with D5.
                            string[] fs = s.Split('=');
                            RegPair RP = new RegPair();
                            RP.Key = fs[0];
                            RP.Val = Convert.ToInt32(fs[1]);

                            ioList_DI.Add(RP);
                        }
                    }       // end while (isIO_DI)

                    if (s.IndexOf("[DO_Registers]") >= 0)
                    {
                        isIO_056x = false;
                        isIO_DO = true;
                        isIO_DI = false;
                        isIO_AO = false;
                        isIO_AI = false;
                    }
                    if (isIO_DO)
                    {
                        if (s.IndexOf("=") >= 0)
                        {
                            string[] fs = s.Split('=');
                            RegPair RP = new RegPair();
                            RP.Key = fs[0];
                            RP.Val = Convert.ToInt32(fs[1]);

                            ioList_DO.Add(RP);
                        }
                    }       // end while (isIO_DO)

                    if (s.IndexOf("[AI_Registers]") >= 0)
                    {
                        isIO_056x = false;
                        isIO_DO = false;
                        isIO_DI = false;
                        isIO_AO = false;
                        isIO_AI = true;
                    }
                    if (isIO_AI)
                    {
                        if (s.IndexOf("=") >= 0)
                        {
                            string[] fs = s.Split('=');
                            RegPair RP = new RegPair();
                            RP.Key = fs[0];
                            RP.Val = Convert.ToInt32(fs[1]);

                            ioList_AI.Add(RP);
                        }
                    }       // end while (isIO_AI)

                    if (s.IndexOf("AO_Registers") >= 0)
                    {
                        isIO_056x = false;
                        isIO_DO = false;
                        isIO_DI = false;
                        isIO_AO = true;
                        isIO_AI = false;
                    }
                    if (isIO_AO)
                    {
                        if (s.IndexOf("=") >= 0)
                        {
                            string[] fs = s.Split('=');
                            RegPair RP = new RegPair();
                            RP.Key = fs[0];
                            RP.Val = Convert.ToInt32(fs[1]);

                            ioList_AO.Add(RP);
                        }
                    }       // end while (isIO_AO)
                }
                sr.Close();

                // Sections are written in the order 0x46, DO, DI, AO, AI, whatever their order in
                // the INI file, and a section with no entries gets no heading.
                StreamWriter sw = new StreamWriter(modTable, false, Encoding.Default);
                if (ioList_056x.Count > 0)
                {
                    sw.WriteLine("\n\n********************************[0x46_Registers]********************************");
                    foreach (RegPair RP in ioList_056x)
                    {
                        // 0x46 keys keep their file order, because this list is never sorted.
                        sw.WriteLine("XXXXX = " + RP.Key);
                    }
                }

                // Ascending by address, so 40002 comes before 40010. List.Sort is not stable, so
                // keys with equal addresses may come out in any order.
                ioList_DO.Sort((RegPair x, RegPair y) =>
                {
                    return x.Val.CompareTo(y.Val);
                });
                if (ioList_DO.Count > 0)
                {
                    sw.WriteLine("\n\n********************************[DO_Registers]********************************");
                    foreach (RegPair RP in ioList_DO)
                    {
                        // D5 restores the leading zeros: Val 5 prints as 00005 = key.
                        sw.WriteLine(String.Format("{0:D5}", RP.Val) + " = " + RP.Key);
                    }
                }

                ioList_DI.Sort((RegPair x, RegPair y) =>
                {
                    return x.Val.CompareTo(y.Val);
                });
                if (ioList_DI.Count > 0)
                {
                    sw.WriteLine("\n\n********************************[DI_Registers]********************************");
                    foreach (RegPair RP in ioList_DI)
                    {
                        sw.WriteLine(String.Format("{0:D5}", RP.Val) + " = " + RP.Key);
                    }
                }

                ioList_AO.Sort((RegPair x, RegPair y) =>
                {
                    return x.Val.CompareTo(y.Val);
                });
                if (ioList_AO.Count > 0)
                {
                    sw.WriteLine("\n\n********************************[AO_Registers]********************************");
                    foreach (RegPair RP in ioList_AO)
                    {
                        sw.WriteLine(String.Format("{0:D5}", RP.Val) + " = " + RP.Key);
                    }
                }

                ioList_AI.Sort((RegPair x, RegPair y) =>
                {
                    return x.Val.CompareTo(y.Val);
                });
                if (ioList_AI.Count > 0)
                {
                    sw.WriteLine("\n\n********************************[AI_Registers]********************************");
                    foreach (RegPair RP in ioList_AI)
                    {
                        sw.WriteLine(String.Format("{0:D5}", RP.Val) + " = " + RP.Key);
                    }
                }

                sw.Flush();
                sw.Close();
            }

            return;
        }
        /// <summary>
        /// Static helpers nested inside CIO, reached as CIO.Helper.
        /// </summary>
        public static class Helper
        {
            /// <summary>
            /// Sorts array[left..right], both ends inclusive, in place by partitioning around the
            /// middle element. The range must be non-empty, so a whole array is sorted with left 0
            /// and right Length-1. Trace [3,1,2]: the pivot is 1 and the first pass swaps positions
            /// 0 and 1, giving [1,3,2]; then the part 1..2, with pivot 3, swaps to give [1,2,3].
            /// </summary>
            public static void QuickSort<T>(ref T[] array, int left, int right) where T : IComparable<T>
            {
                int scanUp = left;
                int scanDown = right;

                T pivot = array[(left+right)/2];
                while (scanUp <= scanDown)
                {
                    // The pivot value itself stops both scans, so on the first pass they cannot
                    // run past the range.
                    while (array[scanUp].CompareTo(pivot) < 0)
                    {
                        scanUp++;
                    }

                    while (array[scanDown].CompareTo(pivot) > 0)
                    {
                        scanDown--;
                    }

                    // The swap also steps both indexes, so elements equal to the pivot on both
                    // sides do not stall the loop.
                    if (scanUp <= scanDown)
                    {
                        Swap<T>(ref array[scanUp++], ref array[scanDown--]);
                    }
                }

                // After partitioning, left..scanDown holds values not above the pivot and
                // scanUp..right holds values not below it; each side is recursed into only if it
                // has more than one element.
                if (scanDown > left)
                {
                    QuickSort(ref array, left, scanDown);
                }

                if (scanUp < right)
                {
                    QuickSort(ref array, scanUp, right);
                }
            }

            /// <summary>
            /// ref lets the caller pass array elements directly, so they are exchanged in place.
            /// </summary>
            public static void Swap<T>(ref T a, ref T b)
            {
                T temp = a;
                a = b;
                b = temp;
            }
        }

        /* read modbus function code from file
         * return: true: exist modbus table file
         *         false: non exist modbus table file
         */
        public bool LoadModbusTable()
        {
            // Reads the whole INI file into memory, then parses it in blocks of five lines. Each
            // block is a [name] header, three key=value lines in hex for function code, sub code
            // and address, and a fifth line that is skipped.
            string path = Platform.GetAppPath();
            string iniFile = path + @"\modbus\" + this.module.ID + "_ModbusTable.ini";
            List<string> modFile = new List<string>();


            FileInfo f = new FileInfo(iniFile);
            if (f.Exists)
            {
                // Set as soon as the file exists, before any line is parsed.
                this.hasModbusTable = true;
                StreamReader sr = new StreamReader(iniFile, Encoding.Default);

                while (!sr.EndOfStream)
                {
                    string s = sr.ReadLine();
                    modFile.Add(s);
                }
                sr.Close();

                if (modFile.Count > 0)
                {
                    // Each block needs at least four lines; a shorter tail makes the list index
                    // throw ArgumentOutOfRangeException.
                    for (int i = 0; i < modFile.Count; i += 5)
                    {
                        ModbusReg reg = new ModbusReg();
                        // Strips the first and last characters: [AI0] gives AI0.
                        reg.cmdName = modFile[i].Substring(1, modFile[i].Length - 2);
                        string[] funCode = modFile[i + 1].Split('=');
                        // Parsed as base 16: funCode=10 gives 16 and refAddr=0A gives 10. A line
                        // without '=' or with non-hex text throws.
                        reg.funCode = Convert.ToUInt16(funCode[1], 16);
                        string[] subCode = modFile[i + 2].Split('=');
                        reg.subCode = Convert.ToUInt16(subCode[1], 16);
                        string[] refAddr = modFile[i + 3].Split('=');
                        reg.refAddr = Convert.ToUInt16(refAddr[1], 16);
                        reg.hasRecorded = true;
                        // Entries are appended and modPool is not cleared first, so calling this
                        // twice adds every entry again.
                        this.modPool.Add(reg);
                    } 
                }
            }
            else
            {
                this.hasModbusTable = false;
            }
            return this.hasModbusTable;
        }

        // construct function
        public CIO() { }

        // control TCP connection
        public bool OpenTCP()
        {
            // Returns false without touching any field when the module is not on TCP.
            if (this.useInterface == (short)InterfaceType.TCP)
            {
                try
                {
                    // A new client is made on every call and replaces the field.
                    if (this.tcpClient != null)
                        this.tcpClient.Close();
                    this.tcpClient = new TcpClient();
                    // Blocks until the connection succeeds or fails; IP may be an address or a
                    // host name.
                    this.tcpClient.Connect(this.IP, this.tcpPort);
                    this.netStream = tcpClient.GetStream();
                    Thread.Sleep(10);

                    return true;
                }
                catch (IOException)
                {
                    this.tcpClient.Close();
                    // Connection failures that raise SocketException or IOException both map to
                    // false; other exception types, such as for a null IP or an out-of-range port,
                    // still reach the caller.
                    return false;
                }
                catch (SocketException)
                {
                    this.tcpClient.Close();
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // useTimer()
        public double GetTicks()
        {
            return hTimer.GetTicks();
        }

        /// <summary>
        /// Needs a prior successful OpenTCP; if tcpClient or netStream is still null, this throws
        /// NullReferenceException.
        /// </summary>
        public void CloseTCP()
        {
            if (this.useInterface == (short)InterfaceType.TCP)
            {
                tcpClient.Close();
                netStream.Close();
            }
        }

        public List<CmdDebug> serviceList = new List<CmdDebug>();

        /// <summary>
        /// Linear search for the first entry whose logName equals cmdName (ordinal and
        /// case-sensitive). On a match p is replaced by that entry; otherwise p is left as passed
        /// in.
        /// </summary>
        public bool GetServiceCmd(string cmdName, ref CmdDebug p)
        {
            bool GetOK = false;

            if (serviceList.Count > 0)
            {
                foreach (CmdDebug tmp in serviceList)
                {
                    if (tmp.logName == cmdName)
                    {
                        p = tmp;
                        GetOK = true;
                        break;
                    }
                }
            }
            return GetOK;
        }

        /// <summary>
        /// Adds p only when no entry with the same logName exists. It returns the lookup result, so
        /// true means a duplicate was found and nothing was added, and false means p was appended.
        /// </summary>
        public bool AddServiceCmd(CmdDebug p)
        {
            bool addOK = false;
            // Only a holder for the ref argument; its contents are never read afterward.
            CmdDebug tmp = new CmdDebug(String.Empty);

            addOK = this.GetServiceCmd(p.logName, ref tmp);
            if (!addOK)
                this.serviceList.Add(p);

            return addOK;
        }

        /// <summary>
        /// Both files are opened, and so created or truncated, before the protocol is checked: the
        /// CSV at path+file and the code at path+id.cs. path is concatenated as is, so it needs its
        /// own trailing separator.
        /// </summary>
        public void SaveServiceCmd(string path, string file, string id)
        {
            List<string> cvsCmdList = new List<string>();
            List<string> codeCmdList = new List<string>() ;
            StreamWriter swFile = new StreamWriter(path + file, false, Encoding.Default);
            StreamWriter swCode = new StreamWriter(path + id + ".cs", false, Encoding.Default);
            string[] tmpString;
            string tmpS;



            // Only protocol 1 writes content; with 0 or any other value both files are closed
            // empty.
            try
            {
            switch (this.useProtocol)
            {
                case 0:
                    break;

                case 1:
                    cvsCmdList.Add("Command Name,Command Type,Command,Response,Function Code, Referent Address");
                    codeCmdList.Add("#region " + id);
                    codeCmdList.Add("case \"" + id + "\":");
                    codeCmdList.Add("hasCmd = false; ");
                    codeCmdList.Add("switch (cmdTitle) ");
                    codeCmdList.Add("{");
                    if (serviceList.Count > 0)
                    {
                        foreach (CmdDebug tmp in serviceList)
                        {
                            codeCmdList.Add("case \"" + tmp.logName + "\":");
                            // tmp.cmd is split on single spaces into hex byte tokens. Index 1 is
                            // used as the function code, and except for 46, indexes 2 and 3 form
                            // the address, so at least four tokens are needed.
                            tmpString = tmp.cmd.Split(' ');
                            
                            tmpS = String.Empty;
                            // Joins every token except the last two with single spaces: 01 03 00
                            // 0A 00 01 A4 08 gives 01 03 00 0A 00 01. With two or fewer tokens,
                            // rawCmd is empty.
                            for (int i=0; i<tmpString.Length-2; i++)
                            {
                                if (i == tmpString.Length - 3)
                                    tmpS += tmpString[i];
                                else
                                    tmpS += tmpString[i] + " ";
                            }


#region toEnd
                            // Code 46 keeps the raw third token as a hex literal for refAddr.
                            if (tmpString[1] == "46")
                            {
                                codeCmdList.Add("functionCode = 0x" + tmpString[1] + ";");
                                codeCmdList.Add("refAddr = 0x" + tmpString[2] + ";");
                                codeCmdList.Add("rawCmd = \"" + tmpS + "\";");
                                // Fields are joined with commas and no quoting, so a comma inside
                                // logName, cmd or rec shifts the later columns.
                                cvsCmdList.Add(tmp.logName + "," + tmp.cmdType + "," + tmp.cmd + "," + tmp.rec + "," + 
                                    tmpString[1] + "," + tmpString[2]);
                            }
                            else
                            {
                                codeCmdList.Add("functionCode = 0x" + tmpString[1] + ";");
                                // The two tokens are read together as hex, plus one: 00 0A gives
                                // 10, so refAddr = 11. The CSV line below repeats the same decimal
                                // value.
                                codeCmdList.Add("refAddr = " + (Convert.ToUInt16(tmpString[2] + tmpString[3], 16) + 1).ToString() + ";");
                                codeCmdList.Add("rawCmd = \"" + tmpS + "\";");
                                cvsCmdList.Add(tmp.logName + "," + tmp.cmdType + "," + tmp.cmd + "," + tmp.rec + "," + 
                                    tmpString[1] + "," + (Convert.ToUInt16(tmpString[2] + tmpString[3], 16)+1).ToString() );
                            }
                            codeCmdList.Add("break;");
#endregion toEnd
                        }
                    }
                    codeCmdList.Add("}");
                    codeCmdList.Add("break;");
                    codeCmdList.Add("#endregion " + id);

                    // All lines are buffered and written at the end, so the code and CSV rows come
                    // out in serviceList order.
                    foreach (string tmp in codeCmdList)
                    {
                        swCode.WriteLine(tmp);
                    }

                    foreach (string tmp in cvsCmdList)
                    {
                        swFile.WriteLine(tmp);
                    }

                    break;
            }
            }
            finally
            {
            // Reached for every protocol value and on an exception, so both files are closed either
            // way.
            swCode.Flush();
            swCode.Close();

            swFile.Flush();
            swFile.Close(); 
            }
        }
    }

    // I/O module information
    public enum ModuleType
    {
        i8K = 1,
        normalIO = -1,
        slotIO = 0,     // 8K slot module: no communication parameters of its own
    }

    public enum UseDataType
    {
        typeByte = 1,
        typeInt = 2,
        typeLong = 3,
        typeFloat = 4,
    }

    // configuration grade
    public enum ConfigGrade
    {
        pollingOK = -1,
        normalConfigOK = 0,
        normalConfigError = 1,
        communicationConfigOK = 2,
        communicationConfigError = 3,
        pollingError = 4,
        possibleInitConfig = 5,
        zbConfig = 6,
    }

    /// <summary>
    /// Backed by short, so its values cast directly to and from the useInterface field.
    /// </summary>
    public enum InterfaceType : short
    {
        COMPORT = 0,    // COM port
        TCP = 1,        // TCP/IP
        UDP = 2,        // UDP/IP
    }

    public enum RegType
    {
        _COIL = 0,
        _DISCRET = 1,
        _INPUT = 4,
        _HOLD = 3,
    }

    public enum ErrorGrade
    {
        NoError,            // 0, no error
        Warnning,           // 1
        Critical,           // 2
    }

    /// <summary>
    /// Values are explicit and skip 14 and 16, so the codes cannot be used as a dense index.
    /// </summary>
    public enum ErrorCode
    {
        // checksum check
        NoError = 0,
        FunctionError = 1,          // response wrong function code(wrong service not supported)
        PortError = 2,              // wrong comm. Port
        BaudRateError = 3,
        DataError = 4,
        StopError = 5,
        ParityError = 6,
        CheckSumError = 7,
        ComPortNotOpen = 8,
        SendThreadCreateError = 9,
        SendCmdError = 10,
        ReadComStatusError = 11,
        ResultStrCheckError = 12,   // response format wrong
        CmdError = 13,              // Command error
        TimeOut = 15,
        ModuleIdError = 17,
        AdChannelError = 18,
        UnderInputRange = 19,
        ExceedInputRange = 20,
        InvalidateCounterNo = 21,
        InvalidateCounterValue = 22,
        InvalidateGateMode = 23,
        InvalidateChannelNo = 24,
        NoResponse = -1,            // the port went away during a read
    }

    /// <summary>
    /// As a struct it is copied on assignment, so changing a copy leaves the original unchanged.
    /// </summary>
    public struct AI_AlarmStruc
    {
        public string alarmMode;
        public float alarmLimit;
        public short alarmDOCh;
    }
}
