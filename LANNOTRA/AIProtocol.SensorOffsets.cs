/*
 * Reads and writes calibration settings through one of two transports chosen by io.useProtocol.
 * For -1 and 0, an ASCII command made of "@", a two-hex-digit address and a mnemonic is passed to
 * IOAPI.doDCONCmd, and the reply must start with '!'. For 1 to 3, a single Modbus address is
 * handled by ModFun.modReadInt or modWriteInt. Every method first stamps p with a command type and
 * name. The Modbus branch then takes its address from ModbusTool.GetModbusCmd, from the module ID
 * or from a fixed value. Getters assign their ref output only when err is 0, and every method
 * returns 0, 12 for a reply without '!' (also the empty reply of an offline module, which sends
 * nothing), 13 for an unknown protocol, or the transport's own nonzero code.
 */
using System;
using LANNOTRA;

namespace LANNOTRA
{
    /// <summary>
    /// Protocol類別
    /// </summary>
    public static partial class AIProtocol
    {

        #region "DL-30X 自動基線"
        /// <summary>
        /// 取得DL-30X「自動基線」的狀態
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="en">自動基線的狀態
        /// 0:Off
        /// 1:On0
        /// 2:On1 (註:在Modbus之安柏模組,1表示同時開啟)
        /// 3:On2 (註:在Modbus之安柏模組,0表示同時關閉)
        /// </param>
        /// <returns></returns>
        public static short GetDL30xAutoBaseline(CIO io, ref CmdDebug p, ref short en)
        {
            //產生指令
            short chkSum = 0;
            // recTime is filled by doDCONCmd and copied into p.responseTime; the Modbus branch
            // never touches it, so on that path p.responseTime is not updated here.
            short recTime = 0;
            // err starts at 0, so a path that sends nothing, such as the ASCII branch on a module
            // whose moduleType is not -1, returns success and leaves en as the caller passed it.
            short err = 0;

            //指令賦值
            p.cmdType = 10;
            // Getters stamp cmdType 10 and setters 11. The name is in p before the switch because
            // p is handed to ModbusTool.GetModbusCmd and the not-supported log line prints
            // p.cmdName.
            p.cmdName = "DL30X_AUTO_BASELINE";

            // useProtocol selects the transport: -1 and 0 share the ASCII branch, 1, 2 and 3 share
            // the Modbus branch, and any other value falls to default with no I/O at all.
            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    // Only moduleType -1 gets a command; for any other module type the whole ASCII
                    // block is skipped, and the method still returns 0 with en unchanged.
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「自動基線」
                        if (io.module.moduleType == -1)
                        {
                            // The address is written as two upper-case hex digits, so netAddress 1
                            // gives "@01ABC" and netAddress 26 gives "@1AABC".
                            cmd0 = String.Format("@{0:X2}ABC", io.netAddress);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            // doDCONCmd is given p.cmd and fills res0 and recTime. Its nonzero
                            // result is returned as is, and the reply is then not examined. When
                            // the module is offline no command is issued.
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            // An accepted reply starts with '!' followed by the two address
                            // digits, so the payload begins at index 3. An offline module has sent
                            // nothing, so its reply is empty and also gives 12.
                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                // Exactly one hex digit at index 3 is parsed, so the reply "!012"
                                // yields en = 2 and anything after that digit is ignored. A
                                // non-hex character there makes Convert.ToInt16 throw
                                // FormatException.
                                en = Convert.ToInt16(res0.Substring(3, 1), 16);
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    // cnt and cntAddr are passed by reference to GetModbusCmd, so a successful
                    // lookup can replace these starting values with its own count and address.
                    ushort cntAddr = 0;													//命令位址                                    
                    ushort cnt = 4;													    //讀取計數
                    string res1 = String.Empty;											//回應字串 

                    //更改命令數值
                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // When the lookup reports the command as unsupported, a log line is
                        // written and address 495 is used anyway. cnt keeps whatever value it has
                        // after the lookup.
                        cntAddr = 495;
                    }

                    ushort enTmp = 0;
                    // modReadInt fills enTmp from the chosen address using cnt, and its error code
                    // becomes the method's result.
                    err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref enTmp);
                    if (err == 0)
                    {
                        // The raw ushort is reinterpreted as short with no further decoding, so
                        // the Modbus path returns the stored number directly rather than a single
                        // hex digit as on the ASCII path.
                        en = (short)enTmp;
                    }

                    break;
                default:
                    // Any useProtocol outside -1 to 3 returns 13 without building p.cmd or
                    // touching en.
                    err = 13;
                    break;

            }

            return err;
        }
        #endregion

        #region "DL-30X 背光燈"

        /// <summary>
        /// 設為DL-30X「背光燈」的亮度
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="light">背光燈的亮度. (0~8)</param>
        /// <returns></returns>
        public static short SetDL30xBackLight(CIO io, ref CmdDebug p, short light)
        {
            //產生指令
            short chkSum = 0;
            // Both paths send light exactly as given; neither checks it against the 0 to 8 range
            // in the parameter note, so any short value reaches the module.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 11;
            // This shares its name with GetDL30xBackLight and differs only in cmdType 11, so in p
            // the name alone does not tell a read from a write.
            p.cmdName = "DL30X_BACK_LIGHT";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「背光燈」
                        if (io.module.moduleType == -1)
                        {
                            // The level follows "BL" as two upper-case hex digits, so address 1
                            // with level 5 gives "@01BL05" and level 10 gives "@01BL0A".
                            cmd0 = String.Format("@{0:X2}BL{1:X2}", io.netAddress, light);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            // For a write, the reply is only checked for a leading '!'; no value
                            // is read back to confirm the new level.
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            // A reply that does not start with '!' turns a transport success into
                            // 12, even though the command was delivered.
                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    //更改命令數值                    
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 6;
                    string res1 = String.Empty;											//回應字串   
                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Fallback address 494 is the same one GetDL30xBackLight falls back to, so
                        // when the lookup fails for both, reads and writes still meet at one
                        // address.
                        cntAddr = 494;
                    }

                    // light is written as a short with no scaling, unlike the offset setters,
                    // which multiply by 100 before writing.
                    err = ModFun.modWriteInt(io, ref p, cntAddr, light);
                    if (err == 0)
                    {
                        err = 0;
                    }

                    break;
                default:
                    // Unknown protocol values return 13 without sending anything.
                    err = 13;
                    break;

            }

            return err;


        }

        /// <summary>
        /// 取得DL-30X「背光燈」的亮度
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="light">背光燈的亮度. (0~8)</param>
        /// <returns></returns>
        public static short GetDL30xBackLight(CIO io, ref CmdDebug p, ref short light)
        {
            //產生指令
            short chkSum = 0;
            // On success, the level comes back as two hex digits on the ASCII path and as the raw
            // value on the Modbus path. On failure, light is left as the caller passed it.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 10;
            p.cmdName = "DL30X_BACK_LIGHT";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「背光燈」
                        if (io.module.moduleType == -1)
                        {
                            // The query is the setter's command without the value, so address 1
                            // gives "@01BL".
                            cmd0 = String.Format("@{0:X2}BL", io.netAddress);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                // Two hex digits from index 3 are parsed, so "!0108" gives 8 and
                                // "!010A" gives 10. A reply shorter than five characters makes
                                // Substring throw ArgumentOutOfRangeException.
                                light = Convert.ToInt16(res0.Substring(3, 2), 16);
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    ushort cntAddr = 0;													//命令位址
                    ushort cnt = 4;													    //讀取計數
                    string res1 = String.Empty;											//回應字串 

                    //更改命令數值
                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // 494 matches the fallback used by SetDL30xBackLight.
                        cntAddr = 494;
                    }

                    ushort lightTmp = 0;
                    err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref lightTmp);
                    if (err == 0)
                    {
                        // The ushort is reinterpreted as short, so a stored 65535 would come back
                        // as -1.
                        light = (short)lightTmp;
                    }

                    break;
                default:
                    err = 13;
                    break;

            }

            return err;
        }
        #endregion

        #region "Humidity Offset"

        /// <summary>
        /// 取得"溼度偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"溼度偏移"</param>
        /// <returns></returns>
        public static short GetDL30xHumidityOffset(CIO io, ref CmdDebug p, ref double offset)
        {
            //產生指令
            short chkSum = 0;
            // On the ASCII path the decimal text is parsed as sent. On the Modbus path a signed
            // value is divided by 100. offset is assigned only when err ends at 0.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 10;
            p.cmdName = "DL30X_HUMIDITY_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「溼度偏移」
                        if (io.module.moduleType == -1)
                        {
                            // The query is the mnemonic alone: address 1 gives "@01HO".
                            cmd0 = String.Format("@{0:X2}HO", io.netAddress);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                offset = Convert.ToDouble(res0.Substring(3));
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    ushort cntAddr = 0;													//命令位址                    
                    // cnt is 3 here, and the address is chosen from the module ID below rather
                    // than through GetModbusCmd, so no not-supported log line is written for
                    // humidity.
                    ushort cnt = 3;													    //讀取計數
                    string res1 = String.Empty;											//回應字串 

                    //更改命令數值                    
                    if (io.module.ID == "CL212")
                    {
                        // An ID equal to "CL212" uses 450. Any ID containing "DL110" or "iSN301"
                        // anywhere uses 448, so "DL110-W" matches. Every other ID uses 449. The
                        // exact CL212 comparison runs first and ends the chain.
                        cntAddr = 450;
                    }
                    else if (io.module.ID.IndexOf("DL110") >= 0 ||
                        io.module.ID.IndexOf("iSN301") >= 0)
                    {
                        cntAddr = 448;
                    }
                    else
                    {
                        cntAddr = 449;
                    }

                    ushort offsetTmp = 0;
                    err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
                    if (err == 0)
                    {
                        // The raw value is reinterpreted as a signed short before dividing by
                        // 100.0. Raw 150 gives 1.5, and raw 65386, which is -150 as a short, gives
                        // -1.5. The double division keeps the hundredths.
                        offset = (short)offsetTmp / 100.0;
                    }

                    break;
                default:
                    err = 13;
                    break;

            }

            return err;
        }

        /// <summary>
        /// 設定定"溼度偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"溼度偏移"</param>
        /// <returns></returns>
        public static short SetDL30xHumidityOffset(CIO io, ref CmdDebug p, double offset)
        {
            //產生指令
            short chkSum = 0;
            // The offset is sent in one of two encodings: ASCII text with two decimals, or a
            // Modbus value holding the offset times 100. The reply is checked for '!' only on the
            // ASCII path.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 11;
            p.cmdName = "DL30X_HUMIDITY_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「溼度偏移」
                        if (io.module.moduleType == -1)
                        {
                            // Format 000.00 pads to three integer digits, rounds to two decimals
                            // and prints its own minus sign, so only non-negative values need the
                            // explicit '+'. For example, 1.5 gives "@01HO+001.50", -1.5 gives
                            // "@01HO-001.50" and 1.257 gives "@01HO+001.26".
                            if (offset >= 0)
                                cmd0 = String.Format("@{0:X2}HO+{1:000.00}", io.netAddress, offset);
                            else
                                cmd0 = String.Format("@{0:X2}HO{1:000.00}", io.netAddress, offset);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            // A reply without '!' returns 12, and an accepted one returns 0.
                            // Nothing is read back to confirm the stored offset.
                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                err = 0;
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    ushort cntAddr = 0;													//命令位址
                    ushort cnt = 6;													    //讀取計數
                    ushort[] val = new ushort[1];										//Modbus命令數值
                    string res1 = String.Empty;											//回應字串

                    //更改命令數值                    
                    if (io.module.ID == "CL212")
                    {
                        // The ID-to-address mapping is the same as in GetDL30xHumidityOffset:
                        // CL212 exact uses 450, IDs containing DL110 or iSN301 use 448, and the
                        // rest use 449. A read after a write therefore hits the same address.
                        cntAddr = 450;
                    }
                    else if (io.module.ID.IndexOf("DL110") >= 0 ||
                        io.module.ID.IndexOf("iSN301") >= 0)
                    {
                        cntAddr = 448;
                    }
                    else
                    {
                        cntAddr = 449;
                    }

                    //發送與接收
                    cnt = 6;
                    // offset is multiplied by 100 and cast to short, which drops anything past the
                    // hundredths toward zero. For example, 1.5 is written as 150, 1.257 as 125 and
                    // -1.257 as -125, and GetDL30xHumidityOffset divides by 100 to undo it.
                    err = ModFun.modWriteInt(io, ref p, cntAddr, (short)(double)(100 * (decimal)offset));
                    if (err == 0)
                    {
                        err = 0;
                    }
                    break;
                default:
                    err = 13;
                    break;

            }

            return err;


        }

        #endregion

        #region "Temperature Offset"

        /// <summary>
        /// 取得"溫度偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"溫度偏移"</param>
        /// <returns></returns>
        public static short GetDL30xTemperatureOffset(CIO io, ref CmdDebug p, ref double offset)
        {
            //產生指令
            short chkSum = 0;
            // This has the same layout as the humidity getter, with the TO mnemonic and its own
            // ID-to-address mapping. offset is written only when err is 0.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 10;
            p.cmdName = "DL30X_TEMPERATURE_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「溫度偏移」
                        if (io.module.moduleType == -1)
                        {
                            // The query is the mnemonic alone: address 1 gives "@01TO".
                            cmd0 = String.Format("@{0:X2}TO", io.netAddress);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                // The reply text after index 3 is parsed as a signed double, so
                                // "!01-000.50" gives -0.5.
                                offset = Convert.ToDouble(res0.Substring(3));
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 3;													    //讀取計數
                    string res1 = String.Empty;											//回應字串 

                    //更改命令數值
                    if (io.module.ID == "CL212")
                    {
                        cntAddr = 451;
                    }
                    else if (io.module.ID == "DL10")
                    {
                        // The if/else chain fixes the address: an ID exactly "CL212" uses 451, an
                        // ID exactly "DL10" uses 448, IDs containing "DL110" or "iSN301" use 449,
                        // and every other ID uses 450. The exact DL10 test does not match "DL110",
                        // so DL110 modules reach the substring test.
                        cntAddr = 448;
                    }
                    else if (io.module.ID.IndexOf("DL110") >= 0 ||
                        io.module.ID.IndexOf("iSN301") >= 0)
                    {
                        cntAddr = 449;
                    }
                    else
                    {
                        cntAddr = 450;
                    }

                    cnt = 3;//讀取計數

                    ushort offsetTmp = 0;
                    err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
                    if (err == 0)
                    {
                        // The scaling is the same as for humidity: raw 65436 is -100 as a short
                        // and yields -1.0, and raw 2345 yields 23.45.
                        offset = (short)offsetTmp / 100.0;
                    }

                    break;
                default:
                    err = 13;
                    break;

            }

            return err;
        }

        /// <summary>
        /// 設定定"溫度偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"溫度偏移"</param>
        /// <returns></returns>
        public static short SetDL30xTemperatureOffset(CIO io, ref CmdDebug p, double offset)
        {
            //產生指令
            short chkSum = 0;
            // The temperature offset is sent as ASCII text with two decimals or as a Modbus value
            // of offset times 100 truncated to short. For example, 23.456 is written as 2345. The
            // address map matches GetDL30xTemperatureOffset.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 11;
            p.cmdName = "DL30X_TEMPERATURE_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,DL-30X「溫度偏移」
                        if (io.module.moduleType == -1)
                        {
                            // For example, 25 at address 2 gives "@02TO+025.00", and -0.5 gives
                            // "@02TO-000.50" because the format supplies the minus sign itself.
                            if (offset >= 0)
                                cmd0 = String.Format("@{0:X2}TO+{1:000.00}", io.netAddress, offset);
                            else
                                cmd0 = String.Format("@{0:X2}TO{1:000.00}", io.netAddress, offset);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                err = 0;
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    //更改命令數值                    
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 6;													    //讀取計數
                    string res1 = String.Empty;											//回應字串

                    if (io.module.ID == "CL212")
                    {
                        cntAddr = 451;
                    }
                    else if (io.module.ID == "DL10")
                    {
                        // This mirrors the getter's chain: exact CL212 uses 451, exact DL10 uses
                        // 448, DL110 or iSN301 anywhere in the ID uses 449, and everything else
                        // uses 450, so each family writes the address it reads.
                        cntAddr = 448;
                    }
                    else if (io.module.ID.IndexOf("DL110") >= 0 ||
                        io.module.ID.IndexOf("iSN301") >= 0)
                    {
                        cntAddr = 449;
                    }
                    else
                    {
                        cntAddr = 450;
                    }

                    //發送與接收
                    err = ModFun.modWriteInt(io, ref p, cntAddr, (short)(double)((decimal)offset * 100));
                    if (err == 0)
                    {
                        err = 0;
                    }
                    break;
                default:
                    err = 13;
                    break;

            }

            return err;


        }
        #endregion

        #region "PM2.5 Offset"

        /// <summary>
        /// 取得"PM2.5偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"PM2.5偏移"</param>
        /// <returns></returns>
        public static short GetPM25Offset(CIO io, ref CmdDebug p, ref double offset)
        {
            //產生指令
            short chkSum = 0;
            // The PM2.5 offset uses mnemonic PO. Unlike humidity and temperature, the Modbus
            // address comes from GetModbusCmd, with 449 as the fallback.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 10;
            p.cmdName = "DL30X_PM25_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,「PM2.5偏移」
                        if (io.module.moduleType == -1)
                        {
                            // The query is the mnemonic alone: address 1 gives "@01PO".
                            cmd0 = String.Format("@{0:X2}PO", io.netAddress);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                // The text from index 3 is parsed as a double, so "!01+00012."
                                // gives 12, because the trailing '.' is accepted by the number
                                // parser.
                                offset = Convert.ToDouble(res0.Substring(3));
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 4;													    //讀取計數
                    string res1 = String.Empty;											//回應字串 

                    // cnt starts at 4, and both cnt and cntAddr are passed by reference, so a
                    // successful lookup can set them. A failed lookup logs and uses 449.
                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        cntAddr = 449;
                    }

                    ushort offsetTmp = 0;
                    err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
                    if (err == 0)
                    {
                        // Int16 is the same type as short. Raw 65526 becomes -10 and gives -0.1,
                        // and raw 1234 gives 12.34.
                        offset = (Int16)offsetTmp / 100.0;
                    }

                    break;
                default:
                    err = 13;
                    break;

            }

            return err;
        }

        /// <summary>
        /// 設定定"PM2.5偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"PM2.5偏移"</param>
        /// <returns></returns>
        public static short SetPM25Offset(CIO io, ref CmdDebug p, double offset)
        {
            //產生指令
            short chkSum = 0;
            // The offset is sent as whole-number ASCII text or as a Modbus value in hundredths, so
            // the two transports do not carry the same precision.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 11;
            p.cmdName = "DL30X_PM25_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,「PM2.5偏移」
                        if (io.module.moduleType == -1)
                        {
                            // Format 00000 rounds to a whole number padded to five digits, then a
                            // literal '.' is appended. For example, 12.6 at address 1 gives
                            // "@01PO+00013." and -3 gives "@01PO-00003.", so the fraction never
                            // reaches the module on this path.
                            if (offset >= 0)
                                cmd0 = String.Format("@{0:X2}PO+{1:00000}.", io.netAddress, offset);
                            else
                                cmd0 = String.Format("@{0:X2}PO{1:00000}.", io.netAddress, offset);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                err = 0;
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    //更改命令數值                    
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 6;													    //讀取計數
                    string res1 = String.Empty;											//回應字串

                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // The fallback 449 matches GetPM25Offset, so a failed lookup still reads
                        // and writes the same address.
                        cntAddr = 449;
                    }

                    // The value is written in hundredths truncated toward zero, so 12.34 becomes
                    // 1234 and -0.456 becomes -45. GetPM25Offset divides by 100 to undo this.
                    err = ModFun.modWriteInt(io, ref p, cntAddr, (Int16)(double)((decimal)offset * 100));
                    if (err == 0)
                    {
                        err = 0;
                    }
                    break;
                default:
                    err = 13;
                    break;

            }

            return err;


        }
        #endregion

        #region "Co2 Offset"

        /// <summary>
        /// 取得"co2偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"co2偏移"</param>
        /// <returns></returns>
        public static short GetCO2Offset(CIO io, ref CmdDebug p, ref double offset)
        {
            //產生指令
            short chkSum = 0;
            // The CO2 offset uses mnemonic C2 on the ASCII path. On the Modbus path it uses
            // GetModbusCmd, falling back to 448. offset changes only on success.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 10;
            p.cmdName = "CO2_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,「CO2偏移」
                        if (io.module.moduleType == -1)
                        {
                            // The query is the mnemonic alone: address 1 gives "@01C2".
                            cmd0 = String.Format("@{0:X2}C2", io.netAddress);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                // The text from index 3 is parsed as a signed double, so
                                // "!01-00050." gives -50.
                                offset = Convert.ToDouble(res0.Substring(3));
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 4;													    //讀取計數
                    string res1 = String.Empty;											//回應字串
                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // A failed lookup is logged and address 448 is used with the current cnt.
                        cntAddr = 448;
                    }

                    ushort offsetTmp = 0;
                    err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
                    if (err == 0)
                    {
                        // Raw 100 gives 1.0, and raw 65486, which is -50 as a short, gives -0.5.
                        offset = (Int16)offsetTmp / 100.0;
                    }

                    break;
                default:
                    err = 13;
                    break;

            }

            return err;
        }

        /// <summary>
        /// 設定定"CO2偏移"
        /// </summary>
        /// <param name="io">CIO類別</param>
        /// <param name="p">CmdDebug類別</param>
        /// <param name="offset">"CO2偏移"</param>
        /// <returns></returns>
        public static short SetCO2Offset(CIO io, ref CmdDebug p, double offset)
        {
            //產生指令
            short chkSum = 0;
            // The CO2 setter uses the PM2.5 layout: whole-number text with a trailing '.' on the
            // ASCII path, and hundredths on Modbus.
            short recTime = 0;
            short err = 0;

            //指令賦值
            p.cmdType = 11;
            p.cmdName = "CO2_OFFSET";

            switch (io.useProtocol)
            {
                case -1:	//智微模組                            
                case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
                    if (io.module.moduleType == -1)	//智微模組
                    {
                        string cmd0 = String.Empty;	//命令字串
                        string res0 = String.Empty;	//回應字串

                        //智微模組,「CO2偏移」
                        if (io.module.moduleType == -1)
                        {
                            // For example, 400 at address 3 gives "@03C2+00400." and -50 gives
                            // "@03C2-00050.". Values are rounded to whole units before sending.
                            if (offset >= 0)
                                cmd0 = String.Format("@{0:X2}C2+{1:00000}.", io.netAddress, offset);
                            else
                                cmd0 = String.Format("@{0:X2}C2{1:00000}.", io.netAddress, offset);
                        }

                        p.cmd = cmd0;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
                        {
                            err = 0;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
                        }

                        //回應命令
                        if (err == 0)
                        {
                            p.responseTime = recTime;
                            p.rec = res0;

                            if (res0.Length == 0 || res0[0] != '!')
                            {
                                err = 12;
                            }
                            else
                            {
                                err = 0;
                            }
                        }
                    }
                    break;
                case 1:		//Modbus	
                case 2:		//Modbus_RTU
                case 3:		//Modbus_TCP                                                            
                    //更改命令數值                    
                    ushort cntAddr = 0;													//命令位址                    
                    ushort cnt = 6;													    //讀取計數
                    string res1 = String.Empty;											//回應字串

                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // The fallback 448 matches GetCO2Offset.
                        cntAddr = 448;
                    }

                    // The value is written in hundredths truncated toward zero, so 4.5 becomes 450
                    // and -50 becomes -5000.
                    err = ModFun.modWriteInt(io, ref p, cntAddr, (Int16)(double)((decimal)offset * 100));
                    if (err == 0)
                    {
                        err = 0;
                    }
                    break;
                default:
                    err = 13;
                    break;

            }

            return err;


        }
        #endregion

		#region "CO Offset"

		/// <summary>
		/// 取得"CO偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"CO偏移"</param>
		/// <returns></returns>
		public static short GetCOOffset(CIO io, ref CmdDebug p, ref double offset)
		{
			//產生指令
			short chkSum = 0;
			// The CO offset uses mnemonic CO with a GetModbusCmd lookup and fallback 448. The flow
			// is otherwise the same as GetCO2Offset.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 10;
			p.cmdName = "CO_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「CO偏移」
						if (io.module.moduleType == -1)
						{
							// The query is the mnemonic alone: address 1 gives "@01CO".
							cmd0 = String.Format("@{0:X2}CO", io.netAddress);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								// Everything after the address digits is parsed, so "!01+00007."
								// gives 7.
								offset = Convert.ToDouble(res0.Substring(3));
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					ushort cntAddr = 0;													//命令位址                    
					ushort cnt = 4;													    //讀取計數
					string res1 = String.Empty;											//回應字串

					if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
					{
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						// A failed lookup falls back to 448, the same fallback used for CO2, HCHO
						// and the DL120 lux address.
						cntAddr = 448;
					}

					ushort offsetTmp = 0;
					err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
					if (err == 0)
					{
						// The signed value is divided by 100, so raw 700 gives 7.0.
						offset = (Int16)offsetTmp / 100.0;
					}

					break;
				default:
					err = 13;
					break;

			}

			return err;
		}

		/// <summary>
		/// 設定定"CO偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"CO偏移"</param>
		/// <returns></returns>
		public static short SetCOOffset(CIO io, ref CmdDebug p, double offset)
		{
			//產生指令
			short chkSum = 0;
			// The CO setter encodes exactly as the CO2 setter does, differing only in the mnemonic
			// and the command name sent to the lookup.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 11;
			p.cmdName = "CO_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「CO偏移」
						if (io.module.moduleType == -1)
						{
							// For example, 7.2 at address 1 gives "@01CO+00007." and -1 gives
							// "@01CO-00001.".
							if (offset >= 0)
								cmd0 = String.Format("@{0:X2}CO+{1:00000}.", io.netAddress, offset);
							else
								cmd0 = String.Format("@{0:X2}CO{1:00000}.", io.netAddress, offset);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								err = 0;
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					//更改命令數值                    
					ushort cntAddr = 0;													//命令位址                    
					ushort cnt = 6;													    //讀取計數
					string res1 = String.Empty;											//回應字串

					if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref cnt, ref cntAddr))
					{
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						// The fallback 448 matches GetCOOffset.
						cntAddr = 448;
					}

					// Hundredths are truncated toward zero: 7.2 is written as 720.
					err = ModFun.modWriteInt(io, ref p, cntAddr, (Int16)(double)((decimal)offset * 100));
					if (err == 0)
					{
						err = 0;
					}
					break;
				default:
					err = 13;
					break;

			}

			return err;


		}
		#endregion

		#region "DL_LUX Offset"

		/// <summary>
		/// 取得"DL_LUX偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"DL_LUX偏移"</param>
		/// <returns></returns>
		public static short GetDL_LuxOffset(CIO io, ref CmdDebug p, ref double offset)
		{
			//產生指令
			short chkSum = 0;
			// The lux offset differs from the others: the ASCII setter sends six whole digits
			// without a trailing '.', and Modbus values are plain integers with no division by
			// 100.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 10;
			p.cmdName = "DL_LUX_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「LUX偏移」
						if (io.module.moduleType == -1)
						{
							// The query is the mnemonic alone: address 1 gives "@01LO".
							cmd0 = String.Format("@{0:X2}LO", io.netAddress);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								// The text from index 3 is parsed as a double, so "!01-000012"
								// gives -12.
								offset = Convert.ToDouble(res0.Substring(3));
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					// 453 is the starting address, and the DL110 or iSN301 test keeps it. Only IDs
					// containing "DL120" switch to 448. An ID containing both DL110 and DL120
					// keeps 453 because that test runs first.
					ushort cntAddr = 453;												//命令位址                    
					ushort cnt = 3;													    //讀取計數
					string res1 = String.Empty;											//回應字串

					if (io.module.ID.IndexOf("DL110") >= 0 ||
						io.module.ID.IndexOf("iSN301") >= 0)
					{
						cntAddr = 453;
					}
					else if (io.module.ID.IndexOf("DL120") >= 0)
					{
						cntAddr = 448;

					}

					ushort offsetTmp = 0;
					err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
					if (err == 0)
					{
						// There is no scaling by 100 here: raw 65531 is -5 as a short, so offset
						// becomes -5.0.
						offset = (short)offsetTmp;
					}

					break;
				default:
					err = 13;
					break;

			}

			return err;
		}

		/// <summary>
		/// 設定定"DL_LUX偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"DL_LUX偏移"</param>
		/// <returns></returns>
		public static short SetDL_LuxOffset(CIO io, ref CmdDebug p, double offset)
		{
			//產生指令
			short chkSum = 0;
			// The lux offset is written in whole units on both transports, with no scaling by 100.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 11;
			p.cmdName = "DL_LUX_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「LUX偏移」
						if (io.module.moduleType == -1)
						{
							// Format 000000 rounds to whole units padded to six digits, so 7.4
							// gives "@01LO+000007" and -12 gives "@01LO-000012".
							if (offset >= 0)
								cmd0 = String.Format("@{0:X2}LO+{1:000000}", io.netAddress, offset);
							else
								cmd0 = String.Format("@{0:X2}LO{1:000000}", io.netAddress, offset);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								err = 0;
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					// The address choice matches GetDL_LuxOffset: 453 by default and for DL110 or
					// iSN301, and 448 for DL120.
					ushort cntAddr = 453;												//命令位址                    
					ushort cnt = 6;													    //讀取計數
					ushort[] val = new ushort[1];										//Modbus命令數值
					string res1 = String.Empty;											//回應字串

					if (io.module.ID.IndexOf("DL110") >= 0 ||
						io.module.ID.IndexOf("iSN301") >= 0)
					{
						cntAddr = 453;
					}
					else if (io.module.ID.IndexOf("DL120") >= 0)
					{
						cntAddr = 448;
					}


					//發送與接收
					cnt = 6;
					// (short)offset truncates toward zero without scaling, so 7.9 is written as 7
					// and -7.9 as -7.
					err = ModFun.modWriteInt(io, ref p, cntAddr, (short)offset);
					if (err == 0)
					{
						err = 0;
					}
					break;
				default:
					err = 13;
					break;

			}

			return err;


		}
		#endregion

		#region "HCHO Offset"

		/// <summary>
		/// 取得"HCHO偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"HCHO偏移"</param>
		/// <returns></returns>
		public static short GetHCHO_Offset(CIO io, ref CmdDebug p, ref double offset)
		{
			//產生指令
			short chkSum = 0;
			// The HCHO offset uses mnemonic H2. On Modbus it reads the fixed address 448 with no
			// lookup, so no not-supported log line is ever written.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 10;
			p.cmdName = "HCHO_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「HCHO偏移」
						if (io.module.moduleType == -1)
						{
							// The query is the mnemonic alone: address 1 gives "@01H2".
							cmd0 = String.Format("@{0:X2}H2", io.netAddress);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								// The text from index 3 is parsed as a double, so "!01+00003."
								// gives 3.
								offset = Convert.ToDouble(res0.Substring(3));
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					ushort cntAddr = 0;													//命令位址                    
					ushort cnt = 4;													    //讀取計數
					string res1 = String.Empty;											//回應字串
					// The address is fixed at 448 for every module ID on this protocol, so modules
					// that keep the HCHO offset elsewhere would still be read here.
					cntAddr = 448;


					ushort offsetTmp = 0;
					err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
					if (err == 0)
					{
						// The signed value is divided by 100, so raw 65236, which is -300 as a
						// short, gives -3.0.
						offset = (Int16)offsetTmp / 100.0;
					}

					break;
				default:
					err = 13;
					break;

			}

			return err;
		}

		/// <summary>
		/// 設定定"HCHO偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"HCHO偏移"</param>
		/// <returns></returns>
		public static short SetHCHO_Offset(CIO io, ref CmdDebug p, double offset)
		{
			//產生指令
			short chkSum = 0;
			// The HCHO setter sends whole-number text with a trailing '.' on the ASCII path, and
			// hundredths to fixed address 448 on Modbus.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 11;
			p.cmdName = "HCHO_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「HCHO偏移」
						if (io.module.moduleType == -1)
						{
							// For example, 3.4 at address 1 gives "@01H2+00003." and -3 gives
							// "@01H2-00003.".
							if (offset >= 0)
								cmd0 = String.Format("@{0:X2}H2+{1:00000}.", io.netAddress, offset);
							else
								cmd0 = String.Format("@{0:X2}H2{1:00000}.", io.netAddress, offset);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								err = 0;
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					//更改命令數值                    
					ushort cntAddr = 0;													//命令位址                    
					ushort cnt = 6;													    //讀取計數
					string res1 = String.Empty;											//回應字串

					// This is the same fixed address 448 as GetHCHO_Offset.
					cntAddr = 448;

					// Hundredths are truncated toward zero: 3.4 becomes 340.
					err = ModFun.modWriteInt(io, ref p, cntAddr, (Int16)(double)((decimal)offset * 100));
					if (err == 0)
					{
						err = 0;
					}
					break;
				default:
					err = 13;
					break;

			}

			return err;


		}
		#endregion

		#region "TVOC Offset"

		/// <summary>
		/// 取得"TVOC偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"TVOC偏移"</param>
		/// <returns></returns>
		public static short GetTVOC_Offset(CIO io, ref CmdDebug p, ref double offset)
		{
			//產生指令
			short chkSum = 0;
			// The TVOC offset uses mnemonic VO. On Modbus it reads the fixed address 449 with no
			// lookup.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 10;
			p.cmdName = "TVOC_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「TVOC偏移」
						if (io.module.moduleType == -1)
						{
							// The query is the mnemonic alone: address 1 gives "@01VO".
							cmd0 = String.Format("@{0:X2}VO", io.netAddress);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								// The text from index 3 is parsed as a double, so "!01-00010."
								// gives -10.
								offset = Convert.ToDouble(res0.Substring(3));
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					ushort cntAddr = 0;													//命令位址                    
					ushort cnt = 4;													    //讀取計數
					string res1 = String.Empty;											//回應字串
					// The address is fixed at 449 regardless of module ID.
					cntAddr = 449;


					ushort offsetTmp = 0;
					err = ModFun.modReadInt(io, ref p, cnt, cntAddr, ref offsetTmp);
					if (err == 0)
					{
						// The signed value is divided by 100, so raw 1000 gives 10.0.
						offset = (Int16)offsetTmp / 100.0;
					}

					break;
				default:
					err = 13;
					break;

			}

			return err;
		}

		/// <summary>
		/// 設定定"TVOC偏移"
		/// </summary>
		/// <param name="io">CIO類別</param>
		/// <param name="p">CmdDebug類別</param>
		/// <param name="offset">"TVOC偏移"</param>
		/// <returns></returns>
		public static short SetTVOC_Offset(CIO io, ref CmdDebug p, double offset)
		{
			//產生指令
			short chkSum = 0;
			// The TVOC setter sends whole-number text with a trailing '.' on the ASCII path, and
			// hundredths to fixed address 449 on Modbus.
			short recTime = 0;
			short err = 0;

			//指令賦值
			p.cmdType = 11;
			p.cmdName = "TVOC_OFFSET";

			switch (io.useProtocol)
			{
				case -1:	//智微模組                            
				case 0:		//DCON(LANNOTRA.EZ,LANNOTRA.Climate,DT3)
					if (io.module.moduleType == -1)	//智微模組
					{
						string cmd0 = String.Empty;	//命令字串
						string res0 = String.Empty;	//回應字串

						//智微模組,「TVOC偏移」
						if (io.module.moduleType == -1)
						{
							// For example, 10 at address 1 gives "@01VO+00010." and -2.6 gives
							// "@01VO-00003." after rounding.
							if (offset >= 0)
								cmd0 = String.Format("@{0:X2}VO+{1:00000}.", io.netAddress, offset);
							else
								cmd0 = String.Format("@{0:X2}VO{1:00000}.", io.netAddress, offset);
						}

						p.cmd = cmd0;
						if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)	//COM埠
						{
							err = 0;
						}

						if (!io.isOffline)
						{
							err = IOAPI.doDCONCmd(io, p, ref chkSum, p.cmd, ref res0, ref recTime);	//智微模組
						}

						//回應命令
						if (err == 0)
						{
							p.responseTime = recTime;
							p.rec = res0;

							if (res0.Length == 0 || res0[0] != '!')
							{
								err = 12;
							}
							else
							{
								err = 0;
							}
						}
					}
					break;
				case 1:		//Modbus	
				case 2:		//Modbus_RTU
				case 3:		//Modbus_TCP                                                            
					//更改命令數值                    
					ushort cntAddr = 0;													//命令位址                    
					ushort cnt = 6;													    //讀取計數
					string res1 = String.Empty;											//回應字串

					// This is the same fixed address 449 as GetTVOC_Offset, so a read after a
					// write sees the new value.
					cntAddr = 449;

					// Hundredths are truncated toward zero, so -2.6 becomes -260 here while the
					// ASCII path rounds it to -3.
					err = ModFun.modWriteInt(io, ref p, cntAddr, (Int16)(double)((decimal)offset * 100));
					if (err == 0)
					{
						err = 0;
					}
					break;
				default:
					err = 13;
					break;

			}

			return err;


		}
		#endregion

	}
}
