/*
 * Sends DALI lighting commands through a networked I/O module and reads their replies, speaking
 * either DCON ASCII (useProtocol -1 or 0) or Modbus (1 to 3). Most DALI_* methods build a DALI
 * command byte, sometimes load a value into DTR first through DALI_ToDTR, and then call
 * DALI_SendRec. DALI_SendRec sends with SendDaliCmd and polls GetDaliRespAndStatus until the
 * exchange finishes or io.useTimeout runs out. The results of the exchanges are copied into the
 * caller's CmdDebug: cmdName, cmd, rec and responseTime, plus cmdType, which DALI_SendRec reads to
 * tell a query (10) from a plain command. The lower-level methods each wrap one module request for
 * address searching, address allocation, address changes and the device map, and return 0, the
 * transport's code, 12 for a rejected DCON reply or 13 for an unknown protocol.
 */
using System;

namespace LANNOTRA
{
    /// <summary>
    /// Stateless helpers. Every method takes the module as a CIO and a CmdDebug by ref, and writes
    /// into that CmdDebug what was sent and received.
    /// </summary>
    public static class DALIProtocol
    {
        //0 -- 8
        public static short DALI_PowerControl(LANNOTRA.CIO io, ref CmdDebug p, short address, short controlType)
        {
            // Sends controlType as the command byte to the given address as a non-query. The reply
            // value and status are read into locals and then dropped, so only the packed code from
            // DALI_SendRec reaches the caller.
            short cmd = controlType;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
	        short status = -1;
            string statusDesc = string.Empty;
            

            // Any control type outside 0..8 is sent as 0. For example, 9 or -1 becomes command
            // byte 0.
            if (cmd > 8 || cmd < 0) cmd = 0;
            // cmdType 11 makes DALI_SendRec treat this as a command, so a finished exchange with
            // status 4 (no answer) still counts as success.
            p.cmdType = 11;
	        ret =DALI_SendRec(io, ref p,addr,cmd,ref resp,ref status, ref waitTime,ref statusDesc);
	        return ret;
        }

        /// <summary>
        /// Builds the scene command as 0x10 plus the index. For example, index 3 gives 0x13.
        /// </summary>
        public static short DALI_GoToSecene(LANNOTRA.CIO io, ref CmdDebug p, short address, short seceneIndex)
        {
            short cmd = (short)(0x10 + seceneIndex);
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            // This runs after cmd is computed and overrides it: an index outside 0..15 is sent as
            // scene 0 (0x10).
            if (seceneIndex > 15 || seceneIndex < 0) cmd = 0x10;
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;  
        }

        public static short DALI_Reset(LANNOTRA.CIO io, ref CmdDebug p, short address, short seceneIndex)
        {
            // The command byte is always 0x20, whatever seceneIndex holds.
            short cmd = 0x20;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            if (seceneIndex > 16 || seceneIndex < 0) cmd = 0x20;
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            // After the send, busy-waits 100 HiPerfTimer ticks before returning, on success or
            // failure alike.
            Delay100();
            return ret;
        }

        /// <summary>
        /// Sets the level in two sends: first to DTR, then as the second byte of a frame addressed
        /// with the low bit cleared. Only the code from the second send is returned.
        /// </summary>
        public static short DALI_SetLampLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short level)
        {
            short cmd = level;
            // Clears bit 0 of the address byte, which in DALI marks a direct arc-power frame, so
            // the level itself is sent as the second byte. For example, 0x05 becomes 0x04.
            short addr = (short)(address & 0xFE);
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            // The DTR send's result is ignored. A failure there does not stop the level send.
            DALI_ToDTR(io, ref p, level);
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Queries the actual level with 0xA0 as a query, so a status 4 reply (no answer) fails
        /// with -1.
        /// </summary>
        public static short DALI_GetLampLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short level)
        {
            short cmd = 0xA0;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;
           
            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            // level is written only on success. On failure the caller's value is left as it was.
            if (ret == 0) level = resp;
            return ret;
        }
 

        /// <summary>
        /// Same query pattern as DALI_GetLampLevel, with command 0xA1. level changes only when the
        /// exchange returns 0.
        /// </summary>
        public static short DALI_GetMaxLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short level)
        {
            short cmd = 0xA1;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0) level = resp;
            return ret;
        }

        /// <summary>
        /// Same query pattern, with command 0xA2.
        /// </summary>
        public static short DALI_GetMinLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short level)
        {
            short cmd = 0xA2;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0) level = resp;
            return ret;
        }

        /// <summary>
        /// Same query pattern, with command 0xA3.
        /// </summary>
        public static short DALI_GetPowerONLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short level)
        {
            short cmd = 0xA3;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0) level = resp;
            return ret;
        }

        /// <summary>
        /// Same query pattern, with command 0xA4.
        /// </summary>
        public static short DALI_GetSystemFailureLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short level)
        {
            short cmd = 0xA4;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0) level = resp;
            return ret;
        }

        /// <summary>
        /// Two-step store: the value goes into DTR first, then command 0x2A tells the gear to take
        /// it from there. The order matters, because sending 0x2A first would store whatever DTR
        /// held before.
        /// </summary>
        public static short DALI_SetMaxLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short maxLevel)
        {
            short cmd = 0x2A;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            // DTR load result is not checked. Only the 0x2A exchange's code is returned.
            DALI_ToDTR(io, ref p, maxLevel); 
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Same DTR-then-command order as DALI_SetMaxLevel, using 0x2B.
        /// </summary>
        public static short DALI_SetMinLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short minLevel)
        {
            short cmd = 0x2B;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            DALI_ToDTR(io, ref p, minLevel);
            p.cmdType = 11;
	        ret =DALI_SendRec(io, ref p,addr,cmd,ref resp,ref status, ref waitTime,ref statusDesc);
	        return ret;
        }

        /// <summary>
        /// Same DTR-then-command order, using 0x2C.
        /// </summary>
        public static short DALI_SetSystemFailureLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short level)
        {
            short cmd = 0x2C;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            DALI_ToDTR(io, ref p, level);
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Same DTR-then-command order, using 0x2D.
        /// </summary>
        public static short DALI_SetPowerONLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short level)
        {
            short cmd = 0x2D;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            DALI_ToDTR(io, ref p, level);
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Loads the fade time into DTR, then sends 0x2E.
        /// </summary>
        public static short DALI_SetFadeTime(LANNOTRA.CIO io, ref CmdDebug p, short address, short time)
        {
            short cmd = 0x2E;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            // Only the low four bits reach DTR. For example, 0x1C is sent as 0x0C (12).
            DALI_ToDTR(io, ref p, (short)(time & 0x0F));
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Loads the fade rate into DTR, masked to four bits like the fade time, then sends 0x2F.
        /// </summary>
        public static short DALI_SetFadeRate(LANNOTRA.CIO io, ref CmdDebug p, short address, short rate)
        {
            short cmd = 0x2F;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            DALI_ToDTR(io, ref p, (short)(rate & 0x0F));
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Query 0xA5 returns one byte holding both fade values. Both outputs change only on
        /// success.
        /// </summary>
        public static short DALI_GetFadeParameter(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short time, ref short rate)
        {
            short cmd = 0xA5;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0)
            {
                // The high nibble is the time and the low nibble is the rate. For example, a reply
                // of 0x47 gives time 4 and rate 7.
                time = (short)((resp & 0xF0) >> 4);
                rate = (short)(resp & 0x0F);
            }
            return ret;
            
        }

        /// <summary>
        /// Loads level into DTR, then sends 0x40 plus the scene index so the gear stores DTR as
        /// that scene's level.
        /// </summary>
        public static short DALI_StoreSeceneLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short seceneIndex, short level)
        {
            // Unlike DALI_GoToSecene, the index is not clamped. For example, index 2 gives 0x42.
            short cmd = (short)(0x40 + seceneIndex);
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            DALI_ToDTR(io, ref p, level);
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Reads a scene level with query 0xB0 plus the index; for example, scene 4 is 0xB4. level
        /// changes only on success.
        /// </summary>
        public static short DALI_GetSceneLevel(LANNOTRA.CIO io, ref CmdDebug p, short address, short sceneIndex, ref short level) 
        {
            short cmd = (short)(0xB0 + sceneIndex);
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;
            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0)
            {
                level = resp;
            }
            return ret;
        }

        /// <summary>
        /// Sends 0x50 plus the index as a non-query, with no clamp on the index.
        /// </summary>
        public static short DALI_ClearSecene(LANNOTRA.CIO io, ref CmdDebug p, short address, short seceneIndex)
        {
            short cmd = (short)(0x50 + seceneIndex);
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Reads the status byte with query 0x90 and spreads its eight bits over the eight ref
        /// flags. The flags change only when the exchange returns 0.
        /// </summary>
        public static short DALI_GetGearStatus(LANNOTRA.CIO io, ref CmdDebug p, short address, ref bool gearStatus, ref bool lampStatus,
                                            ref bool isPowerON, ref bool limitError, ref bool fadingEnd, ref bool isResetState,
                                            ref bool isMissingShortAddress, ref bool isPowerFailure)
        {
            short cmd = 0x90;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            // boolParser turns a 0 or 1 digit into false or true by indexing.
            bool[] boolParser = { false, true };
            byte[] binaryBuf = new byte[8];

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0)
            {
                // The flags take binaryBuf[0] through [7] in order, so which reply bit lands in
                // which flag follows the order Utility.toBinary writes.
                Utility.toBinary((uint)resp, 8, binaryBuf);
                gearStatus = boolParser[binaryBuf[0]];
                lampStatus = boolParser[binaryBuf[1]];
                isPowerON = boolParser[binaryBuf[2]];
                limitError = boolParser[binaryBuf[3]];
                fadingEnd = boolParser[binaryBuf[4]];
                isResetState = boolParser[binaryBuf[5]];
                isMissingShortAddress = boolParser[binaryBuf[6]];
                isPowerFailure = boolParser[binaryBuf[7]];
            }
            return ret;
        }

        /// <summary>
        /// Reads the gear's current DTR with query 0x98. dtr changes only on success.
        /// </summary>
        public static short DALI_GetDTRValue(LANNOTRA.CIO io, ref CmdDebug p, short address, ref short dtr)
        {
            short cmd = 0x98;
            short addr = address;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 10;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            if (ret == 0) dtr = resp;
            return ret;
        }

        /// <summary>
        /// Sends 0x60 plus the group index as a command. For example, group 5 gives 0x65.
        /// </summary>
        public static short DALI_AddToGroup(LANNOTRA.CIO io, ref CmdDebug p, short addInAddr, short addedGroupIndex)
        {
            short cmd = (short)(0x60 + addedGroupIndex);
            short addr = addInAddr;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret; 
        }

        /// <summary>
        /// Spins the calling thread for 100 HiPerfTimer ticks without yielding. It is used after
        /// DTR loads and resets.
        /// </summary>
        public static void Delay100()
        {
            // A new timer each call, so the wait is measured from this call alone.
            LANNOTRA.HiPerfTimer hp = new LANNOTRA.HiPerfTimer();
            double startTicks = hp.GetTicks();
            while (hp.GetTicks() - startTicks < 100) ;
        }

        /// <summary>
        /// Sends 0x70 plus the group index as a command. For example, group 5 gives 0x75.
        /// </summary>
        public static short DALI_RemoveFromGroup(LANNOTRA.CIO io, ref CmdDebug p, short removeOutAddr, short removeOutGroupIndex)
        {
            short cmd = (short)(0x70 + removeOutGroupIndex);
            short addr = removeOutAddr;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }

        /// <summary>
        /// Reads group membership in two exchanges, 0xC0 for the low byte and 0xC1 for the high
        /// byte, and writes 16 entries into groupsArr, which must hold at least 16.
        /// </summary>
        public static short DALI_ShowAddressInGroups(LANNOTRA.CIO io, ref CmdDebug p, short querryAddress, byte[] groupsArr)
        {
            short cmd = 0xC0;
            short addr = querryAddress;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;
            short low7byte = 0x00;

            // Sent with cmdType 11, so DALI_SendRec accepts a status 4 (no answer) reply here as
            // success.
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);//GetLow7Byte
            // A failed first read returns at once and leaves groupsArr untouched.
            if (ret != 0) return ret;
            low7byte = resp;

            cmd = 0xC1;
            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);//GetHigh7Byte
            // resp is taken after the second exchange whatever code it returned, and that code is
            // the one this method returns.
            short high7byte = resp;

            byte[] bin = new byte[16];
            // Combines the two bytes into one 16-bit value. For example, high 0x01 and low 0x80
            // give 0x0180 (384) before it is split into digits.
            Utility.toBinary((uint)(high7byte * 256 + low7byte), 16, bin);
            for (int i = 0; i < 16; i++) groupsArr[i] = bin[i];
            return ret;
        }

        /// <summary>
        /// Sends powerLevel as the second byte with the address exactly as given; unlike
        /// DALI_SetLampLevel, there is no DTR load and no bit clearing.
        /// </summary>
        public static short DALI_DirectLampOutput(LANNOTRA.CIO io,ref CmdDebug p, short address, short powerLevel)
        {
                short cmd = powerLevel;
                short addr = address;
                short ret = -1;
                short resp = 0;
                long waitTime = 0;
                short status = -1;
                string statusDesc = string.Empty;
                p.cmdType = 11;
                // Uses the variant that never treats status 4 as failure.
                ret = DALI_LampSendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            return ret;
        }


        /// <summary>
        /// Runs one DALI exchange: a send in slot 0, then tight polling of slot 0 until the status
        /// reports finished or io.useTimeout ticks pass. It returns 0 on success and a nonzero code
        /// otherwise.
        /// </summary>
        public static short DALI_SendRec(LANNOTRA.CIO io, ref CmdDebug p, short daliAddr, short daliCmd, ref short daliResp, ref short respStatus, ref long wT, ref string respStatusDesc)
        {
            bool isQuery = p.cmdType == 10;
            // The status text is indexed by the reply status 0..7 and is filled only when the loop
            // sees a finished status.
            string[] daliStatusString = { "no command", "command to be executed", "executing command", "command finished and answer not available", "command finished and no answer received", "command finished and answer got data", "command finished and invalid data in answer", "command finished and answer too early" };
            // Exchanges run on a private CmdDebug. Only cmdName, cmd and rec are copied back to p,
            // the last only from a successful poll.
            CmdDebug q = new CmdDebug("DALISendRec");
            LANNOTRA.HiPerfTimer hp = new LANNOTRA.HiPerfTimer();
            double startTicks = hp.GetTicks();
            short ret = -1, i = 0;
            // p.cmdType ends as 11 if the send failed, or as 10 once polling has started.
            p.cmdType = 11;
            i = SendDaliCmd(io, ref q, daliAddr, daliCmd, 0);
            p.cmdName = q.cmdName;
            p.cmd = q.cmd;
            if (i == 0)
            {
                // There is no sleep between polls. If time runs out, ret and respStatus keep the
                // last poll's values and wT stays unchanged.
                while (hp.GetTicks() - startTicks < io.useTimeout)
                {
                    p.cmdType = 10;
                    ret = GetDaliRespAndStatus(io, ref q, 0, ref daliResp, ref respStatus);
                    if (ret == 0)
                    {
                        p.rec = q.rec;
                        // Statuses 3 to 7 are the "command finished" states in the table, and any
                        // of them ends polling.
                        if (respStatus >= 3)
                        {
                            wT = (long)(hp.GetTicks() - startTicks);
                            respStatusDesc = daliStatusString[respStatus];
                            break;
                        }
                    }
                }
            }
            // For example, a command finishing with status 4 keeps ret 0. A query with status 4,
            // or any exchange still at status 2 when time runs out, becomes -1.
            if (ret == 0 && (respStatus < 3 || (isQuery && respStatus == 4))) ret = -1;
            // Packs the send code above the poll code. Because -1 has every bit set, a ret of -1
            // makes the result -1 whatever i holds, including when the send failed and polling
            // never ran. Success is exactly 0.
            return (short)((i << 8) | ret);
        }

        /// <summary>
        /// Same send-and-poll loop as DALI_SendRec, but it ignores cmdType when judging the result.
        /// </summary>
        public static short DALI_LampSendRec(LANNOTRA.CIO io, ref CmdDebug p, short daliAddr, short daliCmd, ref short daliResp, ref short respStatus, ref long wT, ref string respStatusDesc)
        {
            string[] daliStatusString = { "no command", "command to be executed", "executing command", "command finished and answer not available", "command finished and no answer received", "command finished and answer got data", "command finished and invalid data in answer", "command finished and answer too early" };
            CmdDebug q = new CmdDebug("DALISendRec");
            LANNOTRA.HiPerfTimer hp = new LANNOTRA.HiPerfTimer();
            double startTicks = hp.GetTicks();
            short ret = -1, i = 0;
            p.cmdType = 11;
            i = SendDaliCmd(io, ref q, daliAddr, daliCmd, 0);
            p.cmdName = q.cmdName;
            p.cmd = q.cmd;
            if (i == 0)
            {
                while (hp.GetTicks() - startTicks < io.useTimeout)
                {
                    p.cmdType = 10;
                    ret = GetDaliRespAndStatus(io, ref q, 0, ref daliResp, ref respStatus);
                    if (ret == 0)
                    {
                        p.rec = q.rec;
                        if (respStatus >= 3)
                        {
                            wT = (long)(hp.GetTicks() - startTicks);
                            respStatusDesc = daliStatusString[respStatus];
                            break;
                        }
                    }
                }
            }
            // Any finished status, 3 to 7, counts as success here, including 4 (no answer).
            if (ret == 0 && respStatus < 3) ret = -1;
            return (short)((i << 8) | ret);
        }

        /// <summary>
        /// Puts a value into the gears' DTR by sending the value with a fixed address byte, then
        /// waits 100 ticks, which gives the next command time to follow it.
        /// </summary>
        public static short DALI_ToDTR(LANNOTRA.CIO io, ref CmdDebug p, short dtrVal)//dtrVal: 0~255
        {
            short cmd = dtrVal;
            // The address is fixed, so the address argument of the calling method plays no part in
            // the DTR load.
            short addr = 163;
            short ret = -1;
            short resp = 0;
            long waitTime = 0;
            short status = -1;
            string statusDesc = string.Empty;

            p.cmdType = 11;
            ret = DALI_SendRec(io, ref p, addr, cmd, ref resp, ref status, ref waitTime, ref statusDesc);
            Delay100();
            return ret;
        }

        /// <summary>
        /// Sends one DALI frame through command slot cmdIndex without waiting for the result. It
        /// returns 0, the transport's code, 12 for a rejected DCON reply, or 13 for an unknown
        /// protocol.
        /// </summary>
        public static short SendDaliCmd(LANNOTRA.CIO io,ref CmdDebug p, short daliAddr, short daliCmd, short cmdIndex)
        {
		
		short recSize = 0;
        short responseTime = 0;
		short tryTime = 0;	

            p.cmdType = 11;
	        switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    // The DCON text is built only for moduleType -1. For other module types cmd stays
			    // empty and is still sent.
			    if(io.module.moduleType == -1){
				    // For example, netAddress 1, slot 0, address 0xFE and command 0x80 give
				    // "@01DC0FE80".
				    cmd = "@{0:X2}DC{1}{2:X2}{3:X2}";
				    cmd = string.Format(cmd, io.netAddress, cmdIndex, daliAddr, daliCmd);				    
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
                // A DCON reply counts only if it starts with '!'. Anything else, or a transport
                // error, becomes 12.
                if (tryTime == 0 && rec[0] == (char)0x21)
			    {
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
            case 1:
            case 2:
            case 3:
                ushort AO = (ushort)(0x20 + cmdIndex);
                // Writes one holding register, 0x20 plus the slot, with the address in the high
                // byte and the command in the low byte. For example, address 0x02 and command 0xC8
                // give 0x02C8.
                tryTime = LANNOTRA.ModFun.modWriteInt(io, ref p, AO, (short)((daliAddr << 8) + daliCmd));
			    break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        /// <summary>
        /// Reads the module's DALI execute status byte. On success it stores the byte in status and
        /// writes its 8 binary digits into bitArry, which must hold at least 8.
        /// </summary>
        public static short GetDaliExecuteStatus(LANNOTRA.CIO io, ref CmdDebug p, ref short status,byte[] bitArry)
        {
		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 10;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
                if (io.module.moduleType == -1)
                {
				    cmd =string.Format("@{0:X2}DE",	io.netAddress);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
                if (tryTime == 0 && rec[0] == (char)0x21)
                {
				    // The status is the two hex characters after "!AA". For example, "!01A5" gives
				    // 0xA5 (165).
				    status = Convert.ToInt16(rec.Substring(3,2),16);
                    Utility.toBinary((uint)status, 8, bitArry);
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
                // The Modbus path reads holding register 0x100 with function 3.
                ushort AI = 0x03;
                ushort Start = 0x100;
                ushort statusReg = 0;
                tryTime = ModFun.modReadInt(io, ref p, AI, Start, ref statusReg);
                if (tryTime == 0)
                {
                    status = (short)statusReg;
                    Utility.toBinary((uint)status, 8, bitArry);
                    tryTime = 0;
                }
    			break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        /// <summary>
        /// Polls the reply value and execution status of one command slot. DALI_SendRec calls it
        /// with slot 0. resp and status change only on success.
        /// </summary>
        public static short GetDaliRespAndStatus(LANNOTRA.CIO io,ref CmdDebug p, short cmdIndex, ref short resp, ref short status)
        {
		short recSize = 0;
        short responseTime = 0;
		short tryTime = 0;
        p.cmdType = 10;
		switch(io.useProtocol){
		case -1:
		case 0:
			string cmd = string.Empty;
		    string rec = string.Empty;
		    if(io.module.moduleType == -1){
				// The DCON polling command, for example "@01DS0" for slot 0 at net address 1.
				cmd =String.Format("@{0:X2}DS{1}", io.netAddress, cmdIndex);
			}
            p.cmd = cmd;
			tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
            if (tryTime == 0 && rec[0] == (char)0x21)
            {
                // Each slot takes 4 hex characters after "!AA": the reply, then the status. For
                // example, for slot 0, "!01C805" gives resp 200 and status 5.
                resp = Convert.ToInt16(rec.Substring(3 + cmdIndex * 4, 2), 16);
                status = Convert.ToInt16(rec.Substring(5 + cmdIndex * 4, 2), 16);
                p.responseTime = responseTime;
				p.rec = rec;
			}
			else
                tryTime = 12;
			break;
		case 1:
		case 2:
		case 3:
			ushort AI = 0x03;
            ushort Start = (ushort)cmdIndex;
            ushort statusReg = 0;
            
            tryTime = ModFun.modReadInt(io, ref p, AI, Start, ref statusReg);
            if (tryTime == 0)
            {
                // The register number is the slot number, with the reply in the high byte and the
                // status in the low byte. For example, 0xC805 gives resp 200 and status 5.
                resp = (short)((statusReg >> 8) & 0xFF);
                status = (short)(statusReg & 0xFF);
                
			}
			break;
		default:
			tryTime = 13;
			break;
		}
		return tryTime;
        }

        /// <summary>
        /// Reads the address-search state that StartDaliSearching sets. It is polled after starting
        /// a search, and status changes only on success.
        /// </summary>
        public static short GetDaliSearchingStatus(LANNOTRA.CIO io, ref CmdDebug p, ref short status)
        {
		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 10;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    cmd = string.Format("@{0:X2}DF", io.netAddress);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
			    if(tryTime == 0 && rec[0] == (char)0x21){
				    // The status is a single hex digit right after "!AA".
				    status = Convert.ToInt16(rec.Substring(3,1),16);
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
			    ushort AI = 0x01;
			    ushort Start = 0x102;
                byte[] coilArray = { 0x00 };
                // The Modbus path reads coil 0x102, the same coil StartDaliSearching sets, with
                // function 1.
                tryTime = ModFun.modReadCoils(io, ref p, AI, Start, 1, 1, coilArray);

                if (tryTime == 0)
                {
                    status = coilArray[0];
                    tryTime = 0;
                }
			    break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        public static short StartDaliSearching(LANNOTRA.CIO io, ref CmdDebug p)
        {
		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 10;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    cmd =string.Format("@{0:X2}DF1", io.netAddress);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
			    if(tryTime == 0 && rec[0] == (char)0x21){
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
			    ushort Start = 0x102;
                // A write failure is returned as it stands. There is no reply text to check on
                // this path.
                tryTime = LANNOTRA.ModFun.modWriteSingleCoil(io, ref p, Start, true);
			    break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        /// <summary>
        /// Reads the allocation progress: a count and a status. Over Modbus both are packed into
        /// register 0x141, which AllocateDaliAddr writes.
        /// </summary>
        public static short GetAllocateAddrStatus(LANNOTRA.CIO io, ref CmdDebug p, ref short allocateNum,ref short status)
        {
		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 10;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    cmd =string.Format("@{0:X2}DN", io.netAddress);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
                if (tryTime == 0 && rec[0] == (char)0x21)
                {
				    // The count is hex characters 3 to 4 and the status is characters 5 to 6. For
				    // example, "!010302" gives count 3 and status 2.
				    allocateNum = Convert.ToInt16(rec.Substring(3,2),16);
				    status = Convert.ToInt16(rec.Substring(5,2),16);
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
			    ushort AI = 0x03;
			    ushort Start = 0x141;
                ushort allocReg = 0;
                tryTime = ModFun.modReadInt(io, ref p, AI, Start, ref allocReg);
                if (tryTime == 0)
                {
                    // The count is the high byte and the status the low byte. For example, 0x0302
                    // gives 3 and 2.
                    allocateNum = (short)((allocReg >> 8) & 0xFF);
                    status = (short)(allocReg & 0xFF);
                   
			    }
                break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        /// <summary>
        /// Asks the module to allocate the given address. The result is then polled with
        /// GetAllocateAddrStatus.
        /// </summary>
        public static short AllocateDaliAddr(LANNOTRA.CIO io, ref CmdDebug p, byte daliAddr)
        {
		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 11;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    // For example, address 5 at net address 1 gives "@01DN0501".
				    cmd =string.Format("@{0:X2}DN{1:X2}01",	io.netAddress, daliAddr);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
			    if(tryTime == 0 && rec[0] == (char)0x21){
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
                break;
		    case 1:
		    case 2:
		    case 3:
			    ushort AO = 0x141;
			    // Writes 1 in the high byte and the address in the low byte. For example, address
			    // 5 gives 0x0105.
			    tryTime = ModFun.modWriteInt(io, ref p, AO, (short)(256+ daliAddr));
    			break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        /// <summary>
        /// Reads the module's 64-entry DALI device map into bitArray, which must hold at least 64.
        /// It is filled only on success.
        /// </summary>
        public static short GetAllDaliMap(LANNOTRA.CIO io, ref CmdDebug p, byte[] bitArray)
        {
		

		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
		    uint status1 = 0;uint status2 = 0;
		    byte[] bitArryTemp = new byte[32];
            p.cmdType = 10;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    cmd =string.Format("@{0:X2}DP", io.netAddress);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
			    if(tryTime == 0 && rec[0] == (char)0x21){
				    // Characters 11 to 18 fill entries 0 to 31, and the earlier characters 3 to 10
				    // fill entries 32 to 63.
				    status1 = Convert.ToUInt32(rec.Substring(11, 8),16);
				    Utility.toBinary(status1, 32,  bitArryTemp);
				    for(int i = 0;i < 32;i++)
					    bitArray[i] = bitArryTemp[i];
				    // bitArryTemp is reused for the second half, because the first half was
				    // already copied out.
				    status2 = Convert.ToUInt32(rec.Substring(3, 8),16);
				    Utility.toBinary(status2 ,32, bitArryTemp);
				    for(int i = 0; i < 32; i++)
					    bitArray[i+32] = bitArryTemp[i];
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
			    ushort AI = 0x03;
			    ushort Start = 0x120;
			    ushort[] statusRegs = new ushort[4];
                tryTime = ModFun.modReadRegisters(io, ref p, AI, Start, 4, statusRegs);
                if (tryTime == 0)
                {
                    // Two registers make one 32-bit word, with the first register as the low half.
                    // For example, {0x0001, 0x0000} gives 1 for entries 0 to 31.
                    status1 = (uint)statusRegs[0] + ((uint)statusRegs[1] << 16);
                    Utility.toBinary(status1, 32, bitArryTemp);
                    for (int i = 0; i < 32; i++)
                        bitArray[i] = bitArryTemp[i];
                    // Registers 2 and 3 fill entries 32 to 63 the same way.
                    status2 = (uint)statusRegs[2] + ((uint)statusRegs[3] << 16);
                    Utility.toBinary(status2, 32, bitArryTemp);
                    for (int i = 0; i < 32; i++)
                        bitArray[i + 32] = bitArryTemp[i];
                    tryTime = 0;
                }
			    break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        public static short GetChangedDaliStatus(LANNOTRA.CIO io, ref CmdDebug p, ref short status)
        {
		
		
		short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 10;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    cmd =string.Format("@{0:X2}DR", io.netAddress);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
			    if(tryTime == 0 && rec[0] == (char)0x21){
				    // The status is a single hex digit after "!AA".
				    status = Convert.ToInt16(rec.Substring(3,1),16);
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
			    ushort AI = 0x03;
			    ushort Start = 0x140;
                ushort allocReg = 0;

                tryTime = ModFun.modReadInt(io, ref p, AI, Start, ref allocReg);
                if (tryTime == 0)
                {
                    // Only the low byte is kept. The high byte, which ChangedDaliAddr writes as
                    // the new address, is dropped.
                    status = (short)(allocReg & 0xFF);
                    tryTime = 0;
                }
			    break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }

        /// <summary>
        /// Asks the module to move a device from oldAA to newAA. Progress is read back with
        /// GetChangedDaliStatus.
        /// </summary>
        public static short ChangedDaliAddr(LANNOTRA.CIO io, ref CmdDebug p, short oldAA, short newAA)
        {
		    short recSize = 0;
            short responseTime = 0;
	        short tryTime = 0;
            p.cmdType = 11;
		    switch(io.useProtocol){
		    case -1:
		    case 0:
			    string cmd = string.Empty;
                string rec = string.Empty;
			    if(io.module.moduleType == -1){
				    // For example, old 3 and new 7 at net address 1 give "@01DR0307".
				    cmd =string.Format("@{0:X2}DR{1:X2}{2:X2}", io.netAddress, oldAA, newAA);
			    }
                p.cmd = cmd;
			    tryTime = IOAPI.doDCONCmd(io, p, ref recSize, cmd, ref rec, ref responseTime);
                if (tryTime == 0 && rec[0] == (char)0x21)
                {
                    p.responseTime = responseTime;
				    p.rec = rec;
			    }
			    else
                    tryTime = 12;
			    break;
		    case 1:
		    case 2:
		    case 3:
			    ushort Start = 0x140;
			    // The new address goes in the high byte and the old one in the low byte. For
			    // example, old 3 and new 7 give 0x0703.
			    tryTime = ModFun.modWriteInt(io, ref p, Start, (short)((newAA << 8) + oldAA));
			    break;
		    default:
			    tryTime = 13;
			    break;
		    }
		    return tryTime;
        }
    }
}
