/*
 * Runs and maintains offline configuration command sets for I/O modules, either in a numbered slot
 * or a remote module on a serial port. The per-slot lists AutoConfigTitle and AutoConfigCmd hold
 * command names and encoded commands, paired by index, and slotID records which module ID each
 * slot's lists were loaded for. GetOffLineIO, GetOfflineIOFromFile, UpdateConfigCmd and the edit
 * methods fill or change these lists, SaveSlotConfig writes them to an INI file, and RemoteConfig
 * sends slot 0's list to a module. Config does not use the lists: it reads one slot's commands
 * straight from an INI file and sends them. Each stored command holds hex digits for its leading
 * character, then a body, then two hex digits for the expected reply character and one check
 * letter. The letters R and P make the send loops mark the following entries as well and skip
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LANNOTRA
{
    public static partial class OffLineIO
    {
        const string lib = "autoConfig.dll";

        [DllImport(lib)]
        static extern short StartConfig(Byte[] iniFile, int slot, ref short slotCmdCnt, short[] slotCmdStatus);

        /// <summary>執行離線組態命令</summary>
        public static short Config(short port, string id,string path, string file, byte slot, ref short cmdCnt, ref short[] cmdStatus)
        {
            short size = 0;
            // errorStatus stays SLOTOK unless a command gets no reply, a '?' reply or a wrong
            // reply character. Each failure overwrites it, so the value returned after the loop
            // reflects the last failure recorded.
            short errorStatus = SLOTOK;
            string recChkSum = string.Empty;
            short cmdType = 0;

            Log ccLog = new Log(path,file);

            // 讀取檔案所有資料
            List<string> all = ccLog.ReadAll(-1, ',', 0, false);
            // Collects every line from the [SlotN] header to the end of the file, not just up to
            // the next section, because slotOK is never cleared. Index 0 is the header, 1 the ID
            // line, 2 the TOTAL line, and 3 onward the commands; for slot 2 the header must read
            // exactly [Slot2].
            List<string> slotCmd = new List<string>();
            bool slotOK = false;
            // 讀取[SlotN]所有命令
            foreach (string item in all)
            {
                if (item == "[Slot" + slot.ToString() + "]")
                    slotOK = true;
                if (slotOK)
                    slotCmd.Add(item);
            }
            // This return happens before the port is opened, so there is nothing to close; every
            // later return closes the port first.
            if (slotOK == false)
                return SLOTADDRESSERR;//[Slot" + slot + "] is Not Exist!
            else
            {
                // Describes an ASCII exchange at net address 0 on this slot: 115200 baud, 8 data
                // bits, 1 stop bit, a 500 ms timeout and one retry.
                CIO io = new CIO();
                io.slotLocate = slot;
                io.netAddress = (byte)0;
                io.useInterface = 0;//RS-232/485
                io.useProtocol = 0;//ASCII
                io.useTimeout = 500;
                io.retry = 1;
                io.delayTime = 0;
                io.usePort = port;
                io.useBaudrate = Var.USE_BAUDRATE_115200;
                io.useDataBit = 8;
                io.useStopBit = 1;

                IOAPI.uart_Open(port, 115200, 8, 0, 1);
                // A slot with no module returns SLOTLOSTIO without sending anything.
                if (Platform.IsSlot(slot))
                {
                    //設定至此偵槽
                    Platform.ChangeToSlot(slot);

                    #region 確認模組3X3寫入成功
                    CmdDebug cmdDebug = new CmdDebug("GetModuleName");
                    // Queries the module name at address 00. The reply text lands in recChkSum,
                    // and a non-zero sta means no usable reply.
                    short sta = IOAPI.doDCONCmd(io, cmdDebug, ref size, "$00M", ref recChkSum, ref cmdType);
                    // 若有回應就會有recChkSum，sta=0確認有接收到
                    if (sta != 0)
                    {
                        IOAPI.uart_Close(port);
                        return SLOTINITFAIL; //"Module Lost IO Card, Can't Access Slot Module MASK Command!";
                    }
                    #endregion

                    // The first three reply characters are skipped, and the rest must equal id
                    // exactly; a mismatch returns SLOTWRONGID.
                    if (recChkSum.Substring(3) == id)
                    {
                        // The name check above used the module's reported name; the INI ID line
                        // for this module reads 87017RMS, so id is swapped only after that check.
                        if (id == "87017RM")
                            id = "87017RMS";

                        // More than three lines means the header, ID, TOTAL and at least one
                        // command. Otherwise, or when the ID line does not match, no command is
                        // sent and SLOTOK is returned with cmdCnt and cmdStatus unchanged.
                        if (slotCmd.Count > 3)
                        {
                            //確認是否是所配置的模組
                            string idCmd = slotCmd[1];
                            string[] slotIDEqal = idCmd.Split('=');
                            if (slotIDEqal.Length == 2)
                            {
                                if (slotIDEqal[1] == id)
                                {
                                    //取得命令數目
                                    idCmd = slotCmd[2];
                                    slotIDEqal = idCmd.Split('=');
                                    // TOTAL is hexadecimal: TOTAL=E gives 14 commands, and
                                    // cmdStatus is sized to that count.
                                    cmdCnt = Convert.ToInt16(slotIDEqal[1], 16);
                                    cmdStatus = new short[cmdCnt];
                                    int index = 0;
                                    // i is the line index in slotCmd, so command k sits on line
                                    // k+3 and its status in cmdStatus[k]. The bound re-reads
                                    // cmdCnt on every pass, so the 7080 rule below shortens the
                                    // loop. The R and P branches advance i further.
                                    for (int i = 3; i < cmdCnt + 3; i++) // 命令行開始
                                    {
                                        index = i;
                                        recChkSum = string.Empty;
                                        // 讀取每行command，並存進最終需要輸出的cmd
                                        string readCmd = slotCmd[index];
                                        string[] reference = readCmd.Split('=');
                                        string excuteCmd = string.Empty;
                                        string checkbyte = string.Empty;
                                        string cmd = reference[1];

                                        if (index == 3)
                                        {
                                            // On the first command only, for IDs starting with
                                            // 7080 or equal to 87082: if characters 4-5 of the
                                            // encoded command are 51, cmdCnt becomes 4. Only four
                                            // entries then run and the caller gets 4, while
                                            // cmdStatus keeps its original length.
                                            if (id.Substring(0, 4) == "7080" || id == "87082")
                                                //若是第一行命令代表是7080的led，需做調整
                                                if (cmd.Substring(4, 2) == "51")
                                                    cmdCnt = 4;
                                        }
                                        //取得要輸出結果，帶判斷結果用
                                        excuteCmd = Convert.ToChar(Convert.ToInt16(cmd.Substring(cmd.Length - 3, 2), 16)).ToString();
                                        // excuteCmd, set above, is the character whose hex code is
                                        // the two characters before the last one. The last
                                        // character is the check letter.
                                        checkbyte = cmd.Substring(cmd.Length - 1, 1);//Stand cmdCnt
                                        //取得命令字串
                                        string cmdTemp = Convert.ToChar(Convert.ToInt16(cmd.Substring(0, 2), 16)).ToString() + "00" + cmd.Substring(2, cmd.Length - 5);
                                        // cmdTemp, built above, is the head character, the address
                                        // 00, and the body between the first two and last three
                                        // characters. For example, 23XYZ21W gives cmdTemp #00XYZ,
                                        // expected reply ! and check letter W. The debug label
                                        // numbers commands from 0.
                                        cmdDebug = new CmdDebug("Slot_" + slot + "_Cmd_" + (index - 3) + "_" + cmdTemp);
                                        try
                                        {
                                            // The status is preset to CMDNOEXECUTE, so a command
                                            // whose send throws keeps that value.
                                            cmdStatus[index - 3] = CMDNOEXECUTE;
                                            // P commands carry cmdType -1 on their debug object
                                            // into doDCONCmd.
                                            if (checkbyte == "P")
                                                cmdDebug.cmdType = -1;

                                            //1.找到模組，發送SetConfig;刷新速度128ms 經4次命令44ms
                                            sta = IOAPI.doDCONCmd(io, cmdDebug, ref size, cmdTemp, ref recChkSum, ref cmdType);
                                            // With a reply, a leading '?' gives CMDFAILED, a
                                            // leading character other than the expected one gives
                                            // CMDNOTSUPPORT, and anything else gives CMDOK.
                                            if (sta == 0)
                                            {
                                                if (recChkSum.Substring(0, 1) == "?")
                                                {
                                                    errorStatus = SLOTCMDFAIL;
                                                    cmdStatus[index - 3] = CMDFAILED;
                                                }
                                                else if (recChkSum.Substring(0, 1) != excuteCmd)
                                                {
                                                    errorStatus = SLOTCMDFORMATERR;
                                                    cmdStatus[index - 3] = CMDNOTSUPPORT;
                                                }
                                                else
                                                {
                                                    //若是Read command則多判斷一次
                                                    cmdStatus[index - 3] = CMDOK;
                                                    // For an R command, the next entry holds the
                                                    // expected read-back. The reply after its first
                                                    // three characters is compared with that entry's
                                                    // body, meaning its characters from index 2 up to
                                                    // the last three. On a match the next four entries
                                                    // are marked OK and skipped, so command k resumes
                                                    // the loop at k+5. Otherwise only the next entry is
                                                    // marked OK and skipped, and it is never sent.
                                                    if (checkbyte == "R")
                                                    {
                                                        //讀回來比較是否與期望值相同?
                                                        string[] nextReference = slotCmd[index + 1].Split('=');
                                                        if (recChkSum.Substring(3) == nextReference[1].Substring(2, nextReference[1].Length - 5))
                                                        {
                                                            cmdStatus[index - 3 + 1] = CMDOK;
                                                            cmdStatus[index - 3 + 2] = CMDOK;
                                                            cmdStatus[index - 3 + 3] = CMDOK;
                                                            cmdStatus[index - 3 + 4] = CMDOK;
                                                            i += 4;
                                                        }
                                                        else
                                                        {
                                                            cmdStatus[index - 3 + 1] = CMDOK;
                                                            i++;
                                                        }
                                                    }
                                                    else if (checkbyte == "P")
                                                    {
                                                        // A P command that replied correctly marks its two
                                                        // following entries OK, and they are skipped without
                                                        // being sent.
                                                        cmdStatus[index - 3 + 1] = CMDOK;
                                                        cmdStatus[index - 3 + 2] = CMDOK;
                                                        i += 2;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A P command with no reply records CMDNORESPONSE
                                                // but leaves errorStatus alone; any other command
                                                // also sets SLOTCMDFAIL.
                                                if (checkbyte != "P")
                                                {
                                                    errorStatus = SLOTCMDFAIL;
                                                    cmdStatus[index - 3] = CMDNORESPONSE;
                                                }
                                                else
                                                {
                                                    cmdStatus[index - 3] = CMDNORESPONSE;
                                                }
                                            }// status = 0
                                        }
                                        catch (Exception ex)
                                        {
                                            IOAPI.uart_Close(port);
                                            // index-2 is the status position right after the
                                            // failing command. Every later entry is set back to
                                            // not executed, and the method returns at once with
                                            // the port closed.
                                            for (int k = index - 2; k < cmdCnt; k++)
                                                cmdStatus[k] = CMDNOEXECUTE;
                                            errorStatus = SLOTCMDFAIL;
                                            return errorStatus;
                                        }
                                    }//命令執行完畢，命令數若為2，index應該是5
                                }// id correct
                            }//與檔案上IDMatch
                        }// cmdTotal == 空
                    }
                    else
                    {
                        IOAPI.uart_Close(port);
                        return SLOTWRONGID;
                    }
                }
                else
                {//未插模組
                    IOAPI.uart_Close(port);
                    return SLOTLOSTIO;
                }
                // Normal exit: the port is closed, and the status from the last recorded failure,
                // or SLOTOK, is returned.
                IOAPI.uart_Close(port);
                return errorStatus;
            }//slot not access
        }

        /// <summary>
        /// Loads a fresh copy of the module's command table on every call instead of using the slot
        /// cache. It returns an empty string when the name is absent or its stored command is
        /// empty.
        /// </summary>
        public static string SearchOfflineCmd(CIO io, string cmdName)
        {
            List<string> cmdTitle = new List<string>();
            List<string> cmdContent = new List<string>();

            LoadAutoConfigInfo(io, cmdTitle, cmdContent);

            string offlineCmd = string.Empty;
            string line = string.Empty;
            int index=0;

            // The first title equal to cmdName wins, and its position picks the matching content
            // line.
            foreach (string str in cmdTitle)
            {
                if (str == cmdName)
                {
                    line = cmdContent[index];
                    break;
                }
                index++;
            }

            if (line.Length > 0)
            {
                offlineCmd = Convert.ToChar(Convert.ToInt16(line.Substring(0, 2), 16)) + string.Format("{0:X2}", io.netAddress) + line.Substring(2, line.Length - 5);
            }
            return offlineCmd;
        }

        // The command names the terminal lists for the module; false when its ID has no table.
        public static bool LoadSupportCmdName(CIO io, List<string> names)
        {
            // The command contents loaded alongside the names are thrown away.
            return LoadAutoConfigInfo(io, names, new List<string>());
        }

        // Puts the named command, ready to send to io.netAddress, into p.cmd.
        public static bool GetCmdByName(CIO io, ref CmdDebug p)
        {
            List<string> names = new List<string>();
            // The table is loaded once here for the name check and again inside SearchOfflineCmd
            // to build the command.
            if (!LoadSupportCmdName(io, names) || !names.Contains(p.cmdName))
                return false;
            p.cmd = SearchOfflineCmd(io, p.cmdName);
            return true;
        }

        /// <summary>執行離線組態命令</summary>
        public static short RemoteConfig(CIO io, byte useProtocol, ref short cmdCnt, ref short[] cmdStatus)
        {
            // Sends slot 0's cached lists, AutoConfigCmd[0] with names from AutoConfigTitle[0], to
            // the module on io.usePort. GetOffLineIO and GetOfflineIOFromFile fill those lists for
            // remote modules.
            short cmdType = 0;
            string recChkSum = string.Empty;
            short size = 0;
            short port = io.usePort;
            short errorStatus = SLOTOK;

            // Overwrites io's addressing with slot 0, address 0, ASCII, 500 ms and one retry.
            // isOffline is cleared here and set to true again on every exit path.
            io.slotLocate = 0;
            io.netAddress = (byte)0;
            io.useInterface = 0;//RS-232/485
            io.useProtocol = 0;//ASCII
            io.useTimeout = 500;
            io.retry = 1;
            io.delayTime = 0;
            io.isOffline = false;
            // 9600 baud is used for IDs starting with 70 or t, or containing LC or SC; every other
            // ID uses 115200.
            if (io.module.ID.Substring(0, 2) == "70" ||
                io.module.ID.Substring(0, 1) == "t" ||
                io.module.ID.IndexOf("LC") >= 0 ||
                io.module.ID.IndexOf("SC") >= 0)
                IOAPI.uart_Open(port, 9600, 8, 0, 1);
            else
                IOAPI.uart_Open(port, 115200, 8, 0, 1);
            #region 判斷INIT狀態
            bool isInitState = false;
            short sta = 0;
            // The INIT pin is queried when supportedProtocol is above 0, for 87041 and 87042, and
            // for 87040 when any channel count is non-zero. Any other module is treated as already
            // in INIT.
            if (!(io.supportedProtocol <= 0) || io.module.ID == "87041" || io.module.ID == "87042" ||
                (io.module.ID == "87040" && (io.module.diCh > 0 || io.module.doCh > 0 ||
                 io.module.aiCh != 0 || io.module.aoCh != 0 || io.module.cfCh != 0 || io.module.pwmCh != 0)))
            {
                CmdDebug cmdDbg = new CmdDebug("Get INIT Pin");
                sta = Protocol.GetINIPin(io, ref cmdDbg, ref isInitState);
            }
            else 
            {
                isInitState = true;
            }
            // A module not in INIT returns SLOTINITFAIL with nothing sent.
            if (isInitState)
            {
                #region 確認模組3X3寫入成功
                CmdDebug cmdDebug = new CmdDebug("GetModuleName");
                sta = IOAPI.doDCONCmd(io, cmdDebug, ref size, "$00M", ref recChkSum, ref cmdType);
                // 若有回應就會有recChkSum，sta=0確認有接收到
                if (sta != 0)
                {
                    io.isOffline = true;                    
                    IOAPI.uart_Close(io.usePort);
                    return SLOTINITFAIL; //"Module Lost IO Card, Can't Access Slot Module MASK Command!";
                }
                #endregion
                string isCompareName = string.Empty;
                // For 7017RMS and 87017RMS, the trailing S is dropped before comparing with the
                // name the module reports.
                if (io.module.ID == "7017RMS" || io.module.ID == "87017RMS")
                {
                    isCompareName = io.module.ID.Substring(0, io.module.ID.Length - 1);
                }
                else 
                {
                    isCompareName = io.module.ID;
                }
                if (recChkSum.Substring(3) == isCompareName)
                {
                    // An empty slot 0 list returns SLOTOK after closing the port, with only the
                    // name query sent.
                    if (AutoConfigCmd[0].Count > 0)
                    {
                        #region 設Protocol
                        // The protocol command is sent only for IDs not starting with 87 when
                        // supportedProtocol is above 0. wantSetProtocol 1 gives $00P1, and a
                        // failed send returns PROTOCOLNOTSUPPORT.
                        if (io.module.ID.Substring(0, 2) != "87")
                        {
                            if (io.supportedProtocol > 0)
                            {
                                cmdDebug = new CmdDebug("Set Module Protocol");
                                sta = IOAPI.doDCONCmd(io, cmdDebug, ref size, string.Format("$00P{0}", io.wantSetProtocol), ref recChkSum, ref cmdType);
                                if (sta != 0)
                                {
                                    io.isOffline = true;
                                    IOAPI.uart_Close(io.usePort);
                                    return PROTOCOLNOTSUPPORT; //"Module can't support this protocol!";
                                }
                            }
                        }
                        #endregion
                        cmdDebug = new CmdDebug("Remote Config ResetWDT");
                        // The watchdog reset is sent before the commands, and its result is not
                        // checked.
                        DIOProtocol.ResetWDT(io, ref cmdDebug);
                        cmdCnt = (short)AutoConfigCmd[0].Count;
                        cmdStatus = new short[cmdCnt];

                        // The same rule as in Config caps the run at four commands, but here 7080
                        // or 87082 may appear anywhere in the ID.
                        if (io.module.ID.IndexOf("7080") >= 0 || io.module.ID.IndexOf("87082") >= 0)
                            //若是第一行命令代表是7080的led，需做調整
                            if (AutoConfigCmd[0][0].Substring(4, 2) == "51")
                                cmdCnt = 4;
                        // i indexes the command list, its titles and cmdStatus directly. The R and
                        // P branches skip ahead exactly as in Config.
                        for (int i = 0; i < cmdCnt; i++)
                        {
                            recChkSum = string.Empty;
                            string excuteCmd = string.Empty;
                            string stdCmdCnt = string.Empty;
                            string cmd = AutoConfigCmd[0][i];
                            excuteCmd = Convert.ToChar(Convert.ToInt16(cmd.Substring(cmd.Length - 3, 2), 16)).ToString();
                            stdCmdCnt = cmd.Substring(cmd.Length - 1, 1);
                            string cmdTemp = Convert.ToChar(Convert.ToInt16(cmd.Substring(0, 2), 16)).ToString() + "00" + cmd.Substring(2, cmd.Length - 5);
                            cmdDebug = new CmdDebug("R_" + io.module.ID + "_" + AutoConfigTitle[0][i] + "_" + cmdTemp);
                            try
                            {
                                cmdStatus[i] = CMDNOEXECUTE;
                                if (stdCmdCnt == "P")
                                    cmdDebug.cmdType = -1;
                                //1.找到模組，發送SetConfig;刷新速度128ms 經4次命令44ms
                                sta = IOAPI.doDCONCmd(io, cmdDebug, ref size, cmdTemp, ref recChkSum, ref cmdType);
                                if (sta == 0)
                                {
                                    if (recChkSum.Substring(0, 1) == "?")
                                    {
                                        errorStatus = SLOTCMDFAIL;
                                        cmdStatus[i] = CMDFAILED;
                                    }
                                    else if (recChkSum.Substring(0, 1) != excuteCmd)
                                    {
                                        errorStatus = SLOTCMDFORMATERR;
                                        cmdStatus[i] = CMDNOTSUPPORT;
                                    }
                                    else
                                    {
                                        cmdStatus[i] = CMDOK;
                                        if (stdCmdCnt == "R")
                                        {
                                            // The read-back is compared with the next entry's
                                            // body, taken from index 2 up to the last three
                                            // characters.
                                            if (recChkSum.Substring(3) == AutoConfigCmd[0][i + 1].Substring(2, AutoConfigCmd[0][i + 1].Length - 5))
                                            {
                                                cmdStatus[i + 1] = CMDOK;
                                                cmdStatus[i + 2] = CMDOK;
                                                cmdStatus[i + 3] = CMDOK;
                                                cmdStatus[i + 4] = CMDOK;
                                                i += 4;
                                            }
                                            else
                                            {
                                                cmdStatus[i + 1] = CMDOK;
                                                i++;
                                            }
                                        }
                                        else if (stdCmdCnt == "P")
                                        {
                                            cmdStatus[i + 1] = CMDOK;
                                            cmdStatus[i + 2] = CMDOK;
                                            i += 2;
                                        }

                                    }
                                }
                                else
                                {
                                    // Unlike Config, a P command with no reply keeps its
                                    // CMDNOEXECUTE status.
                                    if (stdCmdCnt != "P")
                                    {
                                        errorStatus = SLOTCMDFAIL;
                                        cmdStatus[i] = CMDNORESPONSE;
                                    }
                                }// status = 0
                            }
                            catch (Exception ex)
                            {
                                IOAPI.uart_Close(port);
                                io.isOffline = true;
                                Console.WriteLine("SendCmd Exception "+ex.Message);
                                // The failing command keeps CMDNOEXECUTE from before the send,
                                // every later status is reset to it, and the exception text goes
                                // to the console.
                                for (int k = i + 1; k < cmdCnt; k++)
                                    cmdStatus[k] = CMDNOEXECUTE;
                                errorStatus = SLOTCMDFAIL;
                                return errorStatus;
                            }
                        }//命令執行完畢
                    }// cmdTotal == 空
                }
                else
                {
                    io.isOffline = true;
                    IOAPI.uart_Close(port);
                    return SLOTWRONGID;
                }
            }
            else
            {
                io.isOffline = true;
                IOAPI.uart_Close(port);
                return SLOTINITFAIL; //"Module Name ack Fail of Init low";
            }
            #endregion
            // Even a successful run leaves io.isOffline set to true.
            io.isOffline = true;
            IOAPI.uart_Close(port);
            return errorStatus;
        }

        #region Byte array to String, Descen array to string
        /// <summary>
        /// String to Byte array
        /// </summary>
        /// <param name="s">code s to convert</param>
        /// <returns>byte array of UnicodeEncoding</returns>
        public static byte[] Str2Arr(string s)
        {
            // Produces UTF-16 little-endian bytes, two per character, with no byte-order mark.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] bytes = encoding.GetBytes(s);
            return bytes;
        }
        public static byte[] Str2AscArr(string s)
        {
            // Narrows the UTF-16 bytes to one byte per character; characters outside ASCII become
            // '?', so "AB" yields 0x41, 0x42.
            return Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Str2Arr(s));
        }

        private static string AscArr2Str(byte[] b)
        {
            // The reverse of Str2AscArr; bytes above 0x7F decode as '?'.
            return Encoding.Unicode.GetString(Encoding.Convert(Encoding.ASCII, Encoding.Unicode, b));
        }

        public static string Arr2Str(byte[] buffer)
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            // Decodes the whole buffer as UTF-16 little-endian, so it pairs with Str2Arr.
            return encoding.GetString(buffer, 0, buffer.Length);
        }
        #endregion

        #region AutoConfig for module
        // 新增或拿掉命令RESPONSE_DELAY_TIME，與後面DELAY 5ms
        public static void UpdateDelayCmd(int slot, bool hasDelay)
        {
            // When the title is found, index stops at its position. Titles and commands share
            // positions, so removing both at that index keeps them paired.
            int index = 0;
            bool isExist = false;
            foreach (string title in AutoConfigTitle[slot])
            {
                if (title == "RESPONSE_DELAY_TIME")
                {
                    isExist = true;
                    break;
                }
                index++;
            }
            // Appends the delay command at the end of both lists, so it is the last command sent
            // and saved. The isExist check stops a second copy.
            if (hasDelay && !isExist)
            {
                // 新增命令模組響應時間5ms
                AutoConfigTitle[slot].Add("RESPONSE_DELAY_TIME");
                AutoConfigCmd[slot].Add("7ERD0021W");
            }

            if (hasDelay == false && isExist == true)
            {
                AutoConfigCmd[slot].RemoveAt(index);
                AutoConfigTitle[slot].RemoveAt(index);
            }
        }


        /// <summary> 載入模組的離線組態命令 </summary>
        public static Boolean GetOffLineIO(CIO io)
        {
            bool canuse = true;
            short index = io.slotLocate;
            // A remote module always uses slot 0's lists and records the default INI path and the
            // file name R0_<ID>.ini in the shared oldPath and oldFile.
            if (io.isRemote)
            {
                index = 0;
                useDefaultINI = true;
                oldPath = Document.remoteConfigPath;
                oldFile = "R0_" + io.module.ID + ".ini";
            }

            // The table is loaded when the slot's lists are missing or empty, or when slotID shows
            // they belong to another module ID. Otherwise the cached lists, including any edits,
            // are kept.
            if (AutoConfigCmd[index] == null ||AutoConfigCmd[index].Count == 0)
            {
                slotID[index] = io.module.ID;
                AutoConfigTitle[index] = new List<string>();
                AutoConfigCmd[index] = new List<string>();
                canuse = LoadAutoConfigInfo(io, AutoConfigTitle[index], AutoConfigCmd[index]);
                if (canuse == false)
                {
                    return canuse;
                }
            }
            else
            {
                if (io.module.ID != slotID[index])
                {
                    slotID[index] = io.module.ID;
                    AutoConfigTitle[index] = new List<string>();
                    AutoConfigCmd[index] = new List<string>();
                    canuse = LoadAutoConfigInfo(io, AutoConfigTitle[index], AutoConfigCmd[index]);
                    if (canuse == false)
                        return canuse;
                }
            }

            // For IDs starting with 7, t or T, characters 6-7 of the first command are replaced
            // with 06, so AABBCCDDEE becomes AABBCC06EE. This runs on every call, but repeating it
            // gives the same text. An empty first command returns false.
            if (io.module.ID.Substring(0, 1) == "7" || io.module.ID.Substring(0, 1).ToLower() == "t")
            {
                if (AutoConfigCmd[index][0].Length == 0)
                    return false;
                string getFirstCmd = AutoConfigCmd[index][0];
                AutoConfigCmd[index][0] = getFirstCmd.Substring(0, 6) + "06" + getFirstCmd.Substring(8);//Set to Stand Mode, Not Speed Mode
            }

            return canuse;
        }

        // 選取一個檔案後，更換，重新載入確認檔案正確性
        /// <summary> 離線組態檔暫存到Ram之中 </summary>
        /// <param name="file">組態檔路徑</param>
        /// <param name="iniConfigID">ini檔裡面的ID</param>
        /// <returns>CIO</returns>
        public static CIO GetOfflineIOFromFile(CIO io, string path, string file, ref string iniConfigID)
        {
            // For a remote module, the chosen file is recorded in oldPath and oldFile and
            // useDefaultINI is cleared.
            if (io.isRemote)
            {
                useDefaultINI = false;
                oldFile = file;
                oldPath = path;
            }

            short size = 0;
            string recChkSum = string.Empty;
            short cmdType = 0;

            // Slot 0's lists are reset first. Every null return below leaves AutoConfigCmd[0]
            // empty, so a later GetOffLineIO reloads the table.
            AutoConfigCmd[0] = new List<string>();
            AutoConfigTitle[0] = new List<string>();
            List<string> strSource = new List<string>();
            Log ccLog = new Log(path,file);
            strSource = ccLog.ReadAll(-1, ',', 0, false);
            string fwVer = TextUtil.GetINI(strSource, "[SYSTEM]", "FIRMWARE", "");
            io.module.configFirmware = fwVer;
            if (strSource.Count == 0)
            {
                // (No Data)
                EventCenter.Raise("GetOfflineIOFromFile", "No Data in " + path + file);
                return null;
            }
            else
            {
                bool set = false;
                bool setID = false, setCmdID = false;
                short cmdSize = 0;

                #region Check ID是否一致 && error status for master firmware
                // The ID under [R0 Configurations] is used only to check that the module's table
                // has at least one command.
                iniConfigID = TextUtil.GetINI(strSource, "[R0 Configurations]", "ID", "");
                io.module.ID = iniConfigID;
                LoadAutoConfigInfo(io, AutoConfigTitle[0], AutoConfigCmd[0]);
                if (AutoConfigCmd[0].Count == 0)
                {
                    EventCenter.Raise("GetOfflineIOFromFile", "Not Support for module " + iniConfigID);
                    return null;
                }
                #endregion

                #region Match Command
                // The commands are cleared but the titles stay, so the file's commands pair with
                // the table's names by position.
                AutoConfigCmd[0].Clear();
                // A small state machine walks the lines. A line containing [R0_ starts a section,
                // the next ID= line sets the module ID, the line after that is read as the hex
                // TOTAL, and every later line to the end of the file is taken as a command after
                // its '='. The setCmdID check comes first so the TOTAL line itself is not stored,
                // and the setID check comes before the ID test so the ID line is not read as
                // TOTAL.
                foreach (string line in strSource)
                {
                    if (setCmdID)
                    {
                        string[] tmp = line.Split('=');
                        AutoConfigCmd[0].Add(tmp[1]);
                        cmdSize++;
                    }
                    if (setID)
                    {
                        string[] tmp = line.Split('=');
                        cmdSize = Convert.ToInt16(tmp[1], 16);
                        setID = false;
                        setCmdID = true;
                    }

                    if (line.IndexOf("[R0_") >= 0)
                    {
                        // The character right after [R0_ is the protocol to set, so [R0_1] gives
                        // wantSetProtocol 1.
                        io.wantSetProtocol = Convert.ToInt16(line.Substring(4, 1));
                        io.useProtocol = 0;
                        set = true;
                    }
                    
                    // Read Configuration ID. id:=inifile.ini[ConfigID]["ID"]
                    if (set)
                    {
                        string[] tmp = line.Split('=');
                        if (tmp.Length == 2)
                        {
                            if (tmp[0] == "ID")
                            {

                                io.module.ID = tmp[1];
                                iniConfigID = tmp[1];
                                slotID[0] = iniConfigID;
                                setID = true;
                                set = false;
                            }
                        }
                    }

                }
                // Without an ID line after an [R0_ header, no commands were collected, so the file
                // is rejected.
                if (!setCmdID)
                {
                    EventCenter.Raise("GetOfflineIOFromFile", "Not The Same ID With Config File " + iniConfigID);
                    return null;
                }
                #endregion

                // The first command carries the link settings as hex pairs: characters 2-3 are the
                // net address, 4-5 are TT, 6-7 are the line format, and 8-9 are FF.
                string strTT = AutoConfigCmd[0][0];//Protocol Count,BaudRate
                io.slotLocate = 0;
                io.netAddress = Convert.ToInt16(strTT.Substring(2, 2), 16);
                io.TT = Convert.ToInt16(strTT.Substring(4, 2), 16);
                //Baudrate;	1:115200	2:57600		3:38400		4:19200		5:9600
                //Databit;	0:8		1:7		2:6		3:5
                //Parity;	0:None		1:Even		2:Odd		3:Mark		4:Space
                //Stopbit;	0:1		1:1.5		2:2
                short baudFormat = Convert.ToInt16(strTT.Substring(6, 2), 16);
                // Bits 6-7 of the format byte pick parity and stop bits, and the low six bits are
                // the baud code. For 0x85, 0x85>>6 is 2, giving parity 2 with 8 data bits and 1
                // stop bit, and 0x85&0x3F is 5. A two-digit hex value shifted by 6 is at most 3,
                // so the four cases cover every input.
                switch ((short)((baudFormat >> 6) & 0xFF))
                {
                    case 0://0 None
                        io.useParity = 0; // byte 0 None  1 Even  2 Odd  3 Mark  4 Space
                        io.useDataBit = 8;
                        io.useStopBit = 1; // byte 0 One 1 OneAndHalf 2 Two
                        break;
                    case 1:
                        io.useParity = 0;
                        io.useDataBit = 8;
                        io.useStopBit = 2;
                        break;
                    case 2:
                        io.useParity = 2;
                        io.useDataBit = 8;
                        io.useStopBit = 1;
                        break;
                    case 3:
                        io.useParity = 1;
                        io.useDataBit = 8;
                        io.useStopBit = 1;
                        break;
                }
                io.useBaudrate = baudFormat & 0x3F;

                //==1 no Hex filter, ==0 Enable Check sum, ==2 ;ODD; ==3 EVEN
                io.FF = Convert.ToInt16(strTT.Substring(8, 2), 16);
                io.useInterface = 0; // byte 1:RS485 0:RS232
                io.useProtocol = 0; // byte 1:Modbus  0:ASCII
                // RemoteConfig later overwrites the timeout, retry and delay with its own values.
                io.useTimeout = 300; // int 
                io.retry = 1; // int
                io.delayTime = 0; // int
                return io;
            }
        }

        /// <summary>
        /// Emptying the lists makes the next GetOffLineIO for this slot reload the default table.
        /// </summary>
        public static void RemoveOfflineIO(int slot)
        {
            slotID[slot] = "";
            AutoConfigTitle[slot] = new List<string>();
            AutoConfigCmd[slot] = new List<string>();
        }

        /// <summary>
        /// index returns the position of the first matching title, or -1 with an empty string when
        /// no title matches.
        /// </summary>
        public static string GetCmd(short slot, string cmdName, ref int index)
        {
            index = -1;
            foreach (string str in AutoConfigTitle[slot])
            {
                index = index + 1;
                if (str == cmdName)
                {
                    return AutoConfigCmd[slot][index];
                }
            }
            index = -1;
            return string.Empty;
        }

        /// <summary>
        /// Replaces the whole encoded command under cmdName and returns it, or returns an empty
        /// string when the name is not found.
        /// </summary>
        public static string UpdateCmd(CIO io, Int16 aa, Int16 slot, ref int index, string cmdName, string updateCmd)
        {
            //index:cmd index
            string offlineResult = string.Empty; // "8" + NetAddress + ";
            string oldCmd = GetCmd(slot, cmdName, ref index);
            if (index == -1)
                return offlineResult;

            AutoConfigCmd[slot][index] = updateCmd;
            return updateCmd;
        }


        /// <summary>
        /// Rebuilds the command from cmdHead and cmdBody, keeping the old reply code and check
        /// letter, and returns the reply a module would give. With the old command 23XYZ21W,
        /// cmdHead 23, cmdBody ABC and aa 1, the stored command becomes 23ABC21W and !01 is
        /// returned.
        /// </summary>
        public static string SetCmd(CIO io, Int16 aa, Int16 slot, ref int index, string cmdHead, string cmdName, string cmdBody)
        {
            //index:cmd index
            string offlineResult = "?" + string.Format("{0:X2}", aa); // "8" + NetAddress + ";
            string oldCmd = GetCmd(slot, cmdName, ref index);
            // A name that is missing, or whose stored command is empty, returns an empty string
            // with index -1.
            if (oldCmd.Length < 1)
            {
                index = -1;
                return oldCmd;
            }

            if (index == -1)
            {
                EventCenter.Raise("Command not find error", cmdName);
                return offlineResult;
            }

            // cmdHead must equal the stored command's first two characters. On a mismatch, error
            // events are raised, the command is left unchanged, and ? plus aa in two hex digits is
            // returned.
            if (cmdHead != oldCmd.Substring(0, 2))
            {
                EventCenter.Raise("Command error", cmdName);
                EventCenter.OnIOConfigEvent(io, 1, index + " :: " + cmdName + "[ " + oldCmd + " ]; [ " + cmdBody + " ];", " (" + Var.ErrorCodeStr[13] + ")");
                return offlineResult;
            }

            string resultStatus = oldCmd.Substring(oldCmd.Length - 3, 3);            
            string recvChar = Convert.ToChar(Convert.ToByte(oldCmd.Substring(oldCmd.Length - 3, 2), 16)).ToString();
            string resultCmdBody = string.Format("{0:X2}{1}{2}", cmdHead, cmdBody, resultStatus);
            // A > reply character is returned alone; any other reply character is followed by aa
            // in two hex digits.
            if (recvChar == ">")
                offlineResult = recvChar;
            else
                offlineResult = recvChar + string.Format("{0:X2}", aa);

            // The success event is raised before the stored command is actually replaced.
            EventCenter.OnIOConfigEvent(io, 0, "Index["+index+"] :: " + cmdName + "[ " + resultCmdBody + " ]; [ Command Updated OK ];", " (" + Var.ErrorCodeStr[0] + ")");
            AutoConfigCmd[slot][index] = resultCmdBody;
            return offlineResult;
        }

        public static bool UpdateConfigCmd(CIO io, List<string> configCmd)
        {
            bool result = false;
            int index = 0;
            string customizeCmd = string.Empty;
            Int16 slot = io.slotLocate;
            AutoConfigTitle[slot] = new List<string>();
            AutoConfigCmd[slot] = new List<string>();

            // The analog channel count is chosen from the command count before the table load: 22
            // commands mean 20 channels and any other count means 10.
            if (io.module.ID == "87017Z" || io.module.ID == "97017Z" )
            {
                if (configCmd.Count == 22)
                    io.module.aiCh = 20;
                else
                    io.module.aiCh = 10;
            }

            if (io.module.ID == "87017D")
            {
                if (configCmd.Count == 18)
                    io.module.aiCh = 16;
                else
                    io.module.aiCh = 8;
            }

            result = LoadAutoConfigInfo(io, AutoConfigTitle[slot], AutoConfigCmd[slot]);
            if (result)
            {
                slotID[slot] = io.module.ID;
                // An empty configCmd keeps the default commands from the table; otherwise the
                // given commands replace them, and the titles still come from the table.
                if (configCmd.Count > 0)
                {
                    AutoConfigCmd[slot].Clear();
                    foreach (string cmd in configCmd)
                    {
                        customizeCmd = cmd;
                        // For 87017D, only the second entry is adjusted to the channel mode. With
                        // 18 commands, an 8-character entry gets FF inserted after its third
                        // character, so ABCDEFGH becomes ABCFFDEFGH. With any other count, a
                        // 10-character entry loses characters 3-4, which reverses that change.
                        if (index == 1)
                        {
                            if (io.module.ID == "87017D")
                            {
                                if (configCmd.Count == 18)
                                {
                                    if (customizeCmd.Length == 8)
                                    {
                                        customizeCmd = customizeCmd.Substring(0, 3) + "FF" + customizeCmd.Substring(3);
                                    }
                                }
                                else
                                {
                                    if (customizeCmd.Length == 10)
                                    {
                                        customizeCmd = customizeCmd.Substring(0, 3) + customizeCmd.Substring(5);
                                    }
                                }
                            }
                        }

                        AutoConfigCmd[slot].Add(customizeCmd);
                        index++;
                    }
                }
            }

            return result;
        }

        //Difference
        public static bool ChangeSingle_DifferentConfigCmd(CIO io, bool singleEnded)
        {
            // Reloads the default table for the chosen channel mode and discards any edits to the
            // slot's commands. 17Z IDs use 20 or 10 channels and 87017D uses 16 or 8.
            bool result = false;
            short slot = io.slotLocate;
            AutoConfigTitle[slot] = new List<string>();
            AutoConfigCmd[slot] = new List<string>();
            if (io.module.ID.IndexOf("17Z") >= 0)
            {
                if (singleEnded)
                    io.module.aiCh = 20;
                else
                    io.module.aiCh = 10;
            }

            if (io.module.ID == "87017D")
            {
                if (singleEnded)
                    io.module.aiCh = 16;
                else
                    io.module.aiCh = 8;
            }

            result = LoadAutoConfigInfo(io, AutoConfigTitle[slot], AutoConfigCmd[slot]);
            if (result)
            {
                slotID[slot] = io.module.ID;
            }

            return result;
        }    
        #endregion


        public static bool SaveSlotConfig(CIO io)
        {
            bool isSaveConfig = false;
            // The file is written only when the slot's cached lists were loaded for the current
            // module ID.
            if (slotID[io.slotLocate] != io.module.ID) 
            {   
                isSaveConfig = false;
            }
            else
            {
                try
                {
                    #region 根據Master和Slot選擇檔名
                    Log log ;
                    // A remote module goes to R<slot>_<ID>.INI under the remote path; a slot
                    // module goes to S<slot>_<ID>.INI under the auto-config path.
                    if (io.isRemote)
                        log = new Log(Document.remoteConfigPath, "R" + io.slotLocate.ToString() + "_" + io.module.ID + ".INI");
                    else
                        log = new Log(Document.autoConfigPath, "S" + io.slotLocate.ToString() + "_" + io.module.ID + ".INI");
                    #endregion

                    #region 寫[System] 韌體類型、韌體版本、Comment
                    log.OpenOverwrite("[SYSTEM]");
                    List<string> output = new List<string>();
                    if (io.isRemote)
                    {
                        output.Add("UNIT=REMOTE " + io.module.ID);
                        output.Add("FIRMWARE=" + io.module.Firmware);
                    }
                    else
                    {
                        // An OSPlatform value other than 1-4 writes no UNIT line.
                        switch (Utility.OSPlatform)
                        {
                            case 1:
                                output.Add("UNIT=WINPAC");
                                break;
                            case 2:
                                output.Add("UNIT=XPAC-CE6");
                                break;
                            case 3:
                                output.Add("UNIT=XPAC-WES");
                                break;
                            case 4:
                                output.Add("UNIT=VP-6000");
                                break;
                        }
                    }

                    output.Add("[COMMENTS]");
                    foreach (string str in INIComment)
                        output.Add(str);
                    List<string> rt = IOConfigComment(io.slotLocate, io);
                    foreach (string str in rt)
                        output.Add(str);
                    #endregion

                    #region 寫[RX_N]、ID、TOTAL及14 CMD
                    output.Add("\n");
                    // These headers are the forms the readers look for: Config matches [SlotN],
                    // and GetOfflineIOFromFile takes the digit after [R0_, so slot 0 with protocol
                    // 1 writes [R0_1].
                    if (io.isRemote)
                        output.Add("[R" + io.slotLocate.ToString() + "_" + io.wantSetProtocol.ToString() + "]");
                    else
                        output.Add("[Slot" + io.slotLocate.ToString() + "]");
                    output.Add("ID=" + io.module.ID);
                    // TOTAL is hex without padding and the command keys are two-digit hex.
                    // Fourteen commands give TOTAL=E and keys C00 to C0D, which Config reads back
                    // in base 16.
                    output.Add("TOTAL=" + String.Format("{0:X}", AutoConfigCmd[io.slotLocate].Count));
                    int num = 0;
                    foreach (string str in AutoConfigCmd[io.slotLocate])
                    {
                        output.Add(String.Format("C{0:X2}={1}", num, str));
                        num++;
                    }
                    #endregion

                    log.Overwrite(output);

                    isSaveConfig = true;
                }
                catch (Exception ex)
                {
                    // Any exception while building or writing the file returns false.
                    isSaveConfig = false;
                }
                
            }
            return isSaveConfig;
        }

        /// <summary>
        /// Load Remote Comments
        /// </summary>
        /// <returns>List<string></returns>
        public static List<string> LoadRemoteComment(string path, string file)
        {
            // Gathers the lines of the [SYSTEM] section followed by those of the [COMMENTS]
            // section, in that order.
            Log log = new Log(path, file);
            List<string> iniComments = new List<string>();
            List<string> strSource = new List<string>();
            strSource = log.ReadAll(-1, ',', 0, false);

            bool comment = false;
            comment = false;
            // The first pass starts after the exact line [SYSTEM] and stops at the next line
            // containing '['. In files written by SaveSlotConfig that line is [COMMENTS].
            foreach (string line in strSource)
            {
                if (comment == true)
                {
                    if (line.IndexOf("[") >= 0)
                    {
                        break;
                    }
                    iniComments.Add(line);
                }
                else
                {
                    if (line == "[SYSTEM]")
                        comment = true;
                }
            }
            comment = false;
            // The second pass does the same for [COMMENTS]. A comment line that contains '[' ends
            // it early.
            foreach (string line in strSource)
            {
                if (comment == true)
                {
                    if (line.IndexOf("[") >= 0)
                    {
                        break;
                    }
                    iniComments.Add(line);
                }
                else
                {
                    if (line == "[COMMENTS]")
                        comment = true;
                }
            }
            return iniComments;

        }
    }
}
