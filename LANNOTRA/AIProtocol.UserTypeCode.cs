/*
 * Reads and writes a module's three user-defined type-code values (A, B and C) for one type code
 * tt, and reads its digital-output status, over DCON or Modbus (RTU, TCP and ASCII). Each
 * type-code method runs three near-identical steps in the order A, B, C, and each step fills the
 * shared CmdDebug p with the command, the reply and the response time. After return, p therefore
 * describes the last step. On DCON, modules in slots past the protocol slot, and offline modules,
 * also go through the OffLineIO command cache, and a live reply must start with '!'. On Modbus,
 * ModbusTool.GetModbusCmd supplies the function and register when the module defines them;
 * otherwise a hand-built frame addresses registers 0x03xx.
 */
using System;


namespace LANNOTRA
{
    public static partial class AIProtocol
    {       
        // A/D Protocol

        public static short SetUserDefineTypeCode(CIO io, ref CmdDebug p, byte tt, string hexA, string hexB, string hexC)
        {
            // Writes hexA, hexB and hexC, each a hex string of up to eight digits, as values A, B
            // and C of type code tt. EC is passed by ref to the low-level calls and, on Modbus,
            // gives the reply length handed to ModbusByteToStr. Each step reassigns ec and none of
            // them returns early, so a failed step A does not stop B or C, and the returned code
            // comes from the last step that set ec.
            short EC = 0;
            short responseTime = 0;
            short ec = 0;

            p.cmdType = 11; // User Define Type Code Settings
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    string cmdX = "";
                    string rec = "";

                    // The command is built only for moduleType -1. For example, netAddress 1, tt
                    // 0x72 and hexA "12345678" give "@01SAT72C12345678".
                    if (io.module.moduleType == -1)
                        cmdX = string.Format("@{0:X2}SAT{1:X2}C{2}", io.netAddress, tt, hexA);

                    p.cmd = cmdX;                   

                    // Cache path, used for modules in slots past the protocol slot or for offline
                    // modules, but not for remote8K ones. It needs cmdX to have been built above,
                    // because Substring(3) and cmdX[0] need at least that many characters.
                    if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                    {
                        int flag = -1;
                        // Drops the "@AA" prefix, leaving for example "SAT72C12345678"; the prefix
                        // character '@' is passed separately as its hex code "40".
                        string cmd = cmdX.Substring(3);
                        string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_A", tt);
                        // SetCmd reports through flag: a negative flag becomes TimeOut and
                        // anything else NoError, and its return value becomes rec.
                        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref flag, string.Format("{0:X2}", Convert.ToByte(cmdX[0])), cmdName, cmd);
                        if (flag < 0)
                            ec = (short)ErrorCode.TimeOut;
                        else
                            ec = (short)ErrorCode.NoError;
                    }

                    // When online, the live command runs after the cache step and replaces its ec
                    // and rec. For a slotted online module both SetCmd and the device command
                    // therefore run.
                    if (!io.isOffline)
                    {
                        ec = IOAPI.doDCONCmd(io, p, ref EC, p.cmd, ref rec, ref responseTime);
                    }
                    // A reply is accepted only if the transfer succeeded and the reply starts with
                    // '!'. An empty reply, or any other first character, turns the result into
                    // ResultStrCheckError.
                    if (ec == (int)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;

                        if (p.rec.Length == 0 || p.rec[0] != '!')
                            ec = (int)ErrorCode.ResultStrCheckError;
                    }

                    {
                        // Step B repeats step A with the SBT command and hexB; it runs whatever
                        // step A returned.
                        if (io.module.moduleType == -1)
                            cmdX = string.Format("@{0:X2}SBT{1:X2}C{2}", io.netAddress, tt, hexB);

                        p.cmd = cmdX;

                        if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                        {
                            int flag = -1;
                            string cmd = cmdX.Substring(3);
                            // Each step keys the cache under its own name, here
                            // T<tt>_USER_DEFINE_VALUE_B, so the three values are stored apart.
                            string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_B", tt);
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref flag, string.Format("{0:X2}", Convert.ToByte(cmdX[0])), cmdName, cmd);
                            if (flag < 0)
                                ec = (short)ErrorCode.TimeOut;
                            else
                                ec = (short)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            ec = IOAPI.doDCONCmd(io, p, ref EC, p.cmd, ref rec, ref responseTime);
                        }
                        if (ec == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = rec;

                            if (p.rec.Length == 0 || p.rec[0] != '!')
                                ec = (int)ErrorCode.ResultStrCheckError;
                        }
                    }

                    {
                        // Step C follows the same pattern with SCT and hexC. Its outcome is what
                        // ec holds on return, unless neither the cache step nor the live command
                        // runs here.
                        if (io.module.moduleType == -1)
                            cmdX = string.Format("@{0:X2}SCT{1:X2}C{2}", io.netAddress, tt, hexC);

                        p.cmd = cmdX;

                        if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                        {
                            int flag = -1;
                            string cmd = cmdX.Substring(3);
                            string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_C", tt);
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref flag, string.Format("{0:X2}", Convert.ToByte(cmdX[0])), cmdName, cmd);
                            if (flag < 0)
                                ec = (short)ErrorCode.TimeOut;
                            else
                                ec = (short)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            ec = IOAPI.doDCONCmd(io, p, ref EC, p.cmd, ref rec, ref responseTime);
                        }
                        if (ec == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = rec;

                            if (p.rec.Length == 0 || p.rec[0] != '!')
                                ec = (int)ErrorCode.ResultStrCheckError;
                        }
                    }

                    break;
                // Modbus path: each step creates a fresh CmdDebug, so the caller's p is replaced
                // and, after return, refers to step C's object.
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    
                    uint hexValue = 0;
                    ushort tempWord = 0;
                    ushort address = 0;
                    byte byte3 = 0;
                    byte byte2 = 0;
                    byte byte1 = 0;
                    byte byte0 = 0;

                    p = new CmdDebug("");
                    p.cmdType = 11; // User Define Type Code Settings
                    p.cmdName = "USER_DEFINED_TYPE_A";
                    ushort i = 0;
                    ushort ii = 0;
                    string resStr = String.Empty;

                    hexValue = 0;
                    // Parses hexA as a 32-bit unsigned value. Convert.ToUInt32 with base 16
                    // accepts the "0x" prefix, and it throws on text that is not hex or that
                    // exceeds 32 bits.
                    hexValue = Convert.ToUInt32(("0x" + hexA), 16);

                    tempWord = 0;
                    address = 0;
                    // Splits the value into four bytes. For 0x12345678, tempWord 0x5678 gives
                    // byte3 0x56 and byte2 0x78, and the upper word 0x1234 gives byte1 0x12 and
                    // byte0 0x34.
                    tempWord = (ushort)(hexValue % 0x10000);
                    byte3 = (byte)((tempWord / 256) & 0xFF);
                    byte2 = (byte)((tempWord % 256) & 0xFF);
                    address = (ushort)(hexValue / 0x10000);
                    byte1 = (byte)((address / 256) & 0xFF);
                    byte0 = (byte)((address % 256) & 0xFF);

                    // GetModbusCmd is given p, with cmdName set, together with tt - 0x70 and 2,
                    // and fills i and ii on success. When it returns false, the fallback frame
                    // below is sent instead, and the log line names the step.
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)(tt - 0x70), 2, ref i, ref ii))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // The fallback uses ModFun's write-registers function code.
                        i = (ushort)ModFun.writeRegisters;

                        // The fallback frame holds the unit address, function i, start register
                        // 0x03 high with offset (tt - 0x70) * 2 low, quantity 00 02, byte count 04
                        // and four data bytes. For tt 0x72 the offset is 04. For 0x12345678, most
                        // modules are sent 12 34 56 78, high word first, while tTH8 is sent the
                        // low word first, 56 78 12 34.
                        if(io.module.ID == "tTH8")
                            p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, i, (tt - 0x70) * 2, byte3, byte2, byte1, byte0);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, i, (tt - 0x70) * 2, byte1, byte0, byte3, byte2);

                        // The spaced hex text becomes bytes, and a 1024-byte buffer receives the
                        // reply; EC gives the reply length when it is turned back into text.
                        byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                        byte[] modRes = new byte[1024];

                        ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                        // Both outcomes store the response time and reply text in p, so a failed
                        // write can still be inspected; only ec differs.
                        if (ec == (int)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(modRes, EC);

                            ec = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(modRes, EC);
                        }
                    }
                    else
                    {
                        // With a mapping, modWriteLong writes hexValue at register ii. Its last
                        // flag is true only for module 7005.
                        if(io.module.ID == "7005")
                            ec = ModFun.modWriteLong(io, ref p, ii, hexValue, true);
                        else
                            ec = ModFun.modWriteLong(io, ref p, ii, hexValue, false);
                    }


                    {
                        // Step B uses a fresh CmdDebug and the same byte split of hexB.
                        p = new CmdDebug("");
                        p.cmdType = 11; // User Define Type Code Settings
                        p.cmdName = "USER_DEFINED_TYPE_B";

                        hexValue = 0;
                        hexValue = Convert.ToUInt32(("0x" + hexB), 16);

                        tempWord = 0;
                        address = 0;
                        tempWord = (ushort)(hexValue % 0x10000);
                        byte3 = (byte)((tempWord / 256) & 0xFF);
                        byte2 = (byte)((tempWord % 256) & 0xFF);
                        address = (ushort)(hexValue / 0x10000);
                        byte1 = (byte)((address / 256) & 0xFF);
                        byte0 = (byte)((address % 256) & 0xFF);

                        // The fallback function code here is i as left by the earlier steps and
                        // this lookup.
                        if (!ModbusTool.GetModbusCmd(io, ref p, (short)(tt - 0x70), 2, ref i, ref ii))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");

                            // The fallback register is 32 above step A's, so tt 0x72 gives 36,
                            // sent as 24 hex. The byte order follows step A: tTH8 gets the low
                            // word first, other modules the high word first.
                            if (io.module.ID == "tTH8")
                                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, i, (32 + (tt - 0x70) * 2), byte3, byte2, byte1, byte0);
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, i, (32 + (tt - 0x70) * 2), byte1, byte0, byte3, byte2);

                            
                            byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                            byte[] modRes = new byte[1024];

                            ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                            if (ec == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);

                                ec = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);                                
                            }
                        }
                        else
                        {
                            if(io.module.ID == "7005")
                                ec = ModFun.modWriteLong(io, ref p, ii, hexValue, true);
                            else
                                ec = ModFun.modWriteLong(io, ref p, ii, hexValue, false);
                        }

                    }

                    {
                        // Step C uses hexC, and its fallback register is 64 above step A's, so tt
                        // 0x72 gives 68, sent as 44 hex. Every path in this step assigns ec, so
                        // step C's result is what the Modbus branch returns.
                        p = new CmdDebug("");
                        p.cmdType = 11; // User Define Type Code Settings
                        p.cmdName = "USER_DEFINED_TYPE_C";

                        hexValue = 0;
                        hexValue = Convert.ToUInt32(("0x" + hexC), 16);

                        tempWord = 0;
                        address = 0;
                        tempWord = (ushort)(hexValue % 0x10000);
                        byte3 = (byte)((tempWord / 256) & 0xFF);
                        byte2 = (byte)((tempWord % 256) & 0xFF);
                        address = (ushort)(hexValue / 0x10000);
                        byte1 = (byte)((address / 256) & 0xFF);
                        byte0 = (byte)((address % 256) & 0xFF);

                        if (!ModbusTool.GetModbusCmd(io, ref p, (short)(tt - 0x70), 2, ref i, ref ii))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");

                            if(io.module.ID == "tTH8")
                                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, i, (64 + (tt - 0x70) * 2), byte3, byte2, byte1, byte0);
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, i, (64 + (tt - 0x70) * 2), byte1, byte0, byte3, byte2);

                            byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                            byte[] modRes = new byte[1024];

                            ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                            if (ec == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);

                                ec = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);
                            }
                        }
                        else
                        {
                            if(io.module.ID == "7005")
                                ec = ModFun.modWriteLong(io, ref p, ii, hexValue, true);
                            else
                                ec = ModFun.modWriteLong(io, ref p, ii, hexValue, false);
                        }

                    }
                    break;
                // Any other protocol sends nothing and returns CmdError.
                default:
                    ec = (int)ErrorCode.CmdError;
                    break;
            }
            return ec;
        }

        /// <summary>
        /// Reads values A, B and C of type code tt into hexA, hexB and hexC as eight-digit hex
        /// strings, in the same A, B, C order as the write method. Each string is assigned only
        /// when its own step succeeds, so after a failure it keeps the caller's value. The returned
        /// ec follows the same last-step rule as the write.
        /// </summary>
        public static short GetUserDefineTypeCode(CIO io, ref CmdDebug p, byte tt, ref string hexA, ref string hexB, ref string hexC)
        {
            short EC = 0;
            short responseTime = 0;
            short ec = 0;

            p.cmdType = 10; // User Define Type Code Readings
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    string cmdX = "";
                    string rec = "";

                    // For netAddress 1 and tt 0x72 this builds "@01GAT72"; as in the write, the
                    // command is built only for moduleType -1.
                    if (io.module.moduleType == -1)
                        cmdX = string.Format("@{0:X2}GAT{1:X2}", io.netAddress, tt);

                    p.cmd = cmdX;                   

                    // For cached slots or offline modules, the value comes from the cache entry
                    // T<tt>_USER_DEFINE_VALUE_A. An empty entry or a negative flag gives TimeOut.
                    if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                    {
                        int flag = -1;
                        string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_A", tt);
                        string varRec = OffLineIO.GetCmd(io.slotLocate, cmdName, ref flag);
                        if (varRec == string.Empty || flag < 0)
                            ec = (short)ErrorCode.TimeOut;
                        else
                        {
                            // Rebuilds a reply from a record in the layout stored by the update
                            // below. The two hex digits three characters from the end give the
                            // first reply character, and characters 8 to 15 give the value. For
                            // "40SAT72C1234567821F" at address 1, 0x21 gives '!', so rec becomes
                            // "!0112345678".
                            string high = Convert.ToChar(Convert.ToByte(varRec.Substring(varRec.Length - 3, 2), 16)).ToString();
                            string cmd = varRec.Substring(8, 8);
                            rec = string.Format("{0}{1:X2}{2}", high, io.netAddress, cmd);
                            ec = (short)ErrorCode.NoError;
                        }
                    }

                    // Online, the live reply replaces the one rebuilt from the cache.
                    if (!io.isOffline)
                    {
                        ec = IOAPI.doDCONCmd(io, p, ref EC, p.cmd, ref rec, ref responseTime);
                    }
                    if (ec == (int)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;

                        if (p.rec.Length == 0 || p.rec[0] != '!')
                            ec = (int)ErrorCode.ResultStrCheckError;
                        else
                        {
                            // Characters 3 to 10 of a reply such as "!0112345678" hold the value,
                            // after '!' and the two-digit address.
                            hexA = p.rec.Substring(3, 8);

                            // Writes the fresh reading back into the cache as "40SAT", tt, "C",
                            // the reply after its first three characters and a fixed tail. This is
                            // the same layout the parser above reads, so a later offline read
                            // returns this value.
                            if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                            {
                                int flag = -1;
                                string cmd = p.rec.Substring(3);
                                string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_A", tt);
                                string varRec = OffLineIO.GetCmd(io.slotLocate, cmdName, ref flag);
                                cmd = string.Concat("40SAT", string.Format("{0:X2}", tt), "C", cmd, "21F");

                                string chk = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref flag, cmdName, cmd);                                
                            }
                        }
                    }

                    {
                        // Step B uses GBT. Unlike step A, its write-back below depends only on the
                        // slot and remote8K, not on isOffline.
                        if (io.module.moduleType == -1)
                            cmdX = string.Format("@{0:X2}GBT{1:X2}", io.netAddress, tt);

                        p.cmd = cmdX;

                        if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                        {
                            int flag = -1;
                            string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_B", tt);
                            string varRec = OffLineIO.GetCmd(io.slotLocate, cmdName, ref flag);
                            if (varRec == string.Empty || flag < 0)
                                ec = (short)ErrorCode.TimeOut;
                            else
                            {
                                string high = Convert.ToChar(Convert.ToByte(varRec.Substring(varRec.Length - 3, 2), 16)).ToString();
                                string cmd = varRec.Substring(8, 8);
                                rec = string.Format("{0}{1:X2}{2}", high, io.netAddress, cmd);
                                ec = (short)ErrorCode.NoError;
                            }
                        }

                        if (!io.isOffline)
                        {
                            ec = IOAPI.doDCONCmd(io, p, ref EC, p.cmd, ref rec, ref responseTime);
                        }
                        if (ec == (int)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = rec;

                            if (p.rec.Length == 0 || p.rec[0] != '!')
                                ec = (int)ErrorCode.ResultStrCheckError;
                            else
                            {
                                hexB = p.rec.Substring(3, 8);

                                if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT) && !io.module.remote8K)
                                {
                                    int flag = -1;
                                    string cmd = p.rec.Substring(3);
                                    string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_B", tt);
                                    string varRec = OffLineIO.GetCmd(io.slotLocate, cmdName, ref flag);
                                    cmd = string.Concat("40SBT", string.Format("{0:X2}", tt), "C", cmd, "21F");

                                    string chk = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref flag, cmdName, cmd);
                                }
                            }
                        }
                    }

                    {
                        // Step C uses GCT and follows step B's pattern, including the slot-only
                        // write-back.
                        if (io.module.moduleType == -1)
                            cmdX = string.Format("@{0:X2}GCT{1:X2}", io.netAddress, tt);

                        p.cmd = cmdX;

                        if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT || io.isOffline) && !io.module.remote8K)
                        {
                            int flag = -1;
                            string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_C", tt);
                            string varRec = OffLineIO.GetCmd(io.slotLocate, cmdName, ref flag);
                            if (varRec == string.Empty || flag < 0)
                                ec = (short)ErrorCode.TimeOut;
                            else
                            {
                                string high = Convert.ToChar(Convert.ToByte(varRec.Substring(varRec.Length - 3, 2), 16)).ToString();
                                string cmd = varRec.Substring(8, 8);
                                rec = string.Format("{0}{1:X2}{2}", high, io.netAddress, cmd);
                                ec = (short)ErrorCode.NoError;
                            }
                        }

                        if (!io.isOffline)
                        {
                            ec = IOAPI.doDCONCmd(io, p, ref EC, p.cmd, ref rec, ref responseTime);
                        }
                        if (ec == (int)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = rec;

                            if (p.rec.Length == 0 || p.rec[0] != '!')
                                ec = (int)ErrorCode.ResultStrCheckError;
                            else
                            {
                                hexC = p.rec.Substring(3, 8);

                                if ((io.slotLocate > (int)Var.Slot.PROTOCOL_SLOT) && !io.module.remote8K)
                                {
                                    int flag = -1;
                                    string cmd = p.rec.Substring(3);
                                    string cmdName = string.Format("T{0:X2}_USER_DEFINE_VALUE_C", tt);
                                    string varRec = OffLineIO.GetCmd(io.slotLocate, cmdName, ref flag);
                                    cmd = string.Concat("40SCT", string.Format("{0:X2}", tt), "C", cmd, "21F");

                                    string chk = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref flag, cmdName, cmd);
                                }
                            }
                        }
                    }
                    break;
                // Each Modbus step creates a fresh CmdDebug, so the caller's p ends as step C's.
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    p = new CmdDebug("");
                    p.cmdType = 10; // User Define Type Code Readings
                    p.cmdName = "USER_DEFINED_TYPE_A";
                    uint val32_A = 0;
                    // These are the defaults before the lookup: function 3 and register (tt -
                    // 0x70) * 2, for example 4 for tt 0x72. GetModbusCmd may replace them.
                    ushort i = 3; // Multiple Registers
                    ushort ii = (ushort)((tt - 0x70) * 2);
                    string resStr = string.Empty;


                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)(tt - 0x70), 2, ref i, ref ii))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");

                        // The fallback read uses function 3, start register 0x03 high with offset
                        // (tt - 0x70) * 2 low, and a quantity of two registers.
                        i = 3;
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02", io.netAddress, i, (tt - 0x70) * 2);

                        byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                        byte[] modRes = new byte[1024];

                        ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                        if (ec == (int)ErrorCode.NoError)
                        {
                            // The reply holds the two registers from byte 3 on, after the address,
                            // function and byte count. Most modules read bytes 3 to 6 in order.
                            // tTH8 takes the second register first, so a reply of 56 78 12 34
                            // becomes "12345678", matching the word order of the write.
                            if (io.module.ID == "tTH8")
                                hexA = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", modRes[5], modRes[6], modRes[3], modRes[4]);
                            else
                                hexA = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", modRes[3], modRes[4], modRes[5], modRes[6]);

                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(modRes, EC);

                            ec = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(modRes, EC); 
                        }
                    }
                    else
                    {
                        // With a mapping, modReadLong reads a 32-bit value at register ii. Its
                        // last flag is false only for tTH8, the module whose fallback also swaps
                        // words.
                        if (io.module.ID == "tTH8")
                            ec = ModFun.modReadLong(io, ref p, i, ii, ref val32_A, false);
                        else
                            ec = ModFun.modReadLong(io, ref p, i, ii, ref val32_A, true);

                        // X8 pads to eight digits, so 0x1234 becomes "00001234".
                        if (ec == (int)ErrorCode.NoError)
                            hexA = string.Format("{0:X8}", val32_A);
                    }

                    {
                        p = new CmdDebug("");
                        p.cmdType = 10; // User Define Type Code Readings
                        p.cmdName = "USER_DEFINED_TYPE_B";
                        uint val32_B = 0;
                        // Only i is reset here. ii keeps whatever step A's lookup left, and the
                        // fallback register is 32 higher.
                        i = 3; // Multiple Registers
                        if (!ModbusTool.GetModbusCmd(io, ref p, (short)(tt - 0x70), 2, ref i, ref ii))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");

                            p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02", io.netAddress, i, (32 + (tt - 0x70) * 2));

                            byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                            byte[] modRes = new byte[1024];

                            ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                            if (ec == (int)ErrorCode.NoError)
                            {
                                if (io.module.ID == "tTH8")
                                    hexB = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", modRes[5], modRes[6], modRes[3], modRes[4]);
                                else
                                    hexB = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", modRes[3], modRes[4], modRes[5], modRes[6]);

                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);

                                ec = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);
                            }
                        }
                        else
                        {
                            if (io.module.ID == "tTH8")
                                ec = ModFun.modReadLong(io, ref p, i, ii, ref val32_B, false);
                            else
                                ec = ModFun.modReadLong(io, ref p, i, ii, ref val32_B, true);

                            if (ec == (int)ErrorCode.NoError)
                                hexB = string.Format("{0:X8}", val32_B);
                        }
                    }

                    {
                        p = new CmdDebug("");
                        p.cmdType = 10; // User Define Type Code Readings
                        p.cmdName = "USER_DEFINED_TYPE_C";
                        uint val32_C = 0;
                        i = 3; // Multiple Registers

                        // In step C the fallback frame, 64 registers higher, is built before the
                        // lookup. The fallback sends p.cmd as it stands after GetModbusCmd
                        // returns.
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 02", io.netAddress, i, (64 + (tt - 0x70) * 2));

                        if (!ModbusTool.GetModbusCmd(io, ref p, (short)(tt - 0x70), 2, ref i, ref ii))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");

                            byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                            byte[] modRes = new byte[1024];

                            ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                            if (ec == (int)ErrorCode.NoError)
                            {
                                if (io.module.ID == "tTH8")
                                    hexC = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", modRes[5], modRes[6], modRes[3], modRes[4]);
                                else
                                    hexC = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", modRes[3], modRes[4], modRes[5], modRes[6]);

                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);

                                ec = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(modRes, EC);
                            }
                        }
                        else
                        {
                            if (io.module.ID == "tTH8")
                                ec = ModFun.modReadLong(io, ref p, i, ii, ref val32_C, false);
                            else
                                ec = ModFun.modReadLong(io, ref p, i, ii, ref val32_C, true);

                            if (ec == (int)ErrorCode.NoError)
                                hexC = string.Format("{0:X8}", val32_C);
                        }
                    }
                    break;
                // Any other protocol reads nothing and returns CmdError.
                default:
                    ec = (int)ErrorCode.CmdError;
                    break;
            }
            return ec;
        }

        /// <summary>
        /// Reads the module's digital-output state as a number in dOVal and as per-channel bits in
        /// bitArr, filled by Utility.toBinary for io.module.doCh channels. Unlike the type-code
        /// methods, the DCON path has no cache step and sends the live command directly. A protocol
        /// outside the listed cases leaves ec at its initial 0 and leaves dOVal and bitArr
        /// untouched.
        /// </summary>
        public static short GetMulti_AI_DOStatus(CIO io, ref CmdDebug p, ref Int16 dOVal, byte[] bitArr)
        {
            short EC = 0;
            short responseTime = 0;
            short ec = 0;
            short doChs = 0;

            p.cmdType = (int)CmdType.READ; // Multi AI DIO Status
            p.cmdName = "MULTI_AI_DIO_STATUS";
            // doChs comes from DIOProtocol.toByte and sets how many reply bytes the loops below
            // combine.
            doChs = DIOProtocol.toByte(io.module.doCh);
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:

                    string cmdX = "";
                    string rec = "";

                    // For netAddress 1 the command is "@01DI".
                    if (io.module.moduleType == -1)
                        cmdX = string.Format("@{0:X2}DI", io.netAddress);

                    p.cmd = cmdX;

                    ec = IOAPI.doDCONCmd(io, p, ref EC, cmdX, ref rec, ref responseTime);
                    if (ec == (int)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;

                        // rec[0] needs a non-empty reply. The two hex digits after '!' and the
                        // address are the output value, so "!0105" gives 5.
                        if (rec[0] == '!')
                        {
                            dOVal = Convert.ToInt16(rec.Substring(3, 2), 16);
                            Utility.toBinary((uint)dOVal, io.module.doCh, bitArr);
                            ec = (int)ErrorCode.NoError;
                        }
                        else
                            ec = (int)ErrorCode.ResultStrCheckError;
                    }                    
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // These are the defaults before the lookup: the read-coils function and 32. A
                    // mapping from GetModbusCmd replaces them.
                    ushort a = (int)ModFun.readDOCoils;
                    ushort b = 32;
                    string resStr = string.Empty;
                    if (!ModbusTool.GetModbusCmd(io, ref p, (int)ModbusTool.ADDRESS_TYPE.ZERO_BASE, (int)ModbusTool.COGWHEEL_TYPE.NORMAL, ref a, ref b))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // The fallback reads doCh coils from address 0: unit, function a, start 00
                        // 00, then quantity 00 followed by doCh in hex.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 {2:X2}", io.netAddress, a, io.module.doCh);
                        byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                        byte[] modRes = new byte[1024];

                        ec = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref EC, modRes, ref responseTime);
                        if (ec == (int)ErrorCode.NoError)
                        {
                            // Coil bytes start at reply byte 3 and are combined low byte first, so
                            // doChs 2 with bytes 05 01 gives 0x0105.
                            dOVal = 0;
                            for (int i = 0; i < doChs; i++)
                                dOVal += (Int16)(modRes[3 + i] << (i * 8));

                            Utility.toBinary((uint)dOVal, io.module.doCh, bitArr);

                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(modRes, EC);
                            ec = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(modRes, EC);
                        }
                    }
                    else
                    {
                        // modReadCoils fills a buffer of exactly doChs bytes, so the combining
                        // loop starts at modRes[0] rather than at 3.
                        byte[] modRes = new byte[doChs];
                        ec = ModFun.modReadCoils(io, ref p, a, b, io.module.doCh, doChs, modRes);
                        if (ec == (int)ErrorCode.NoError)
                        {
                            dOVal = 0;
                            for (int i = 0; i < doChs; i++)
                                dOVal += (Int16)(modRes[i] << (i * 8));

                            Utility.toBinary((uint)dOVal, io.module.doCh, bitArr);
                        }
                    }
                    break;
            }


            return ec;
        }


    }
}
