/*
 * Reads and writes the Bluetooth settings of a device through the ModFun register helpers, using
 * one register block per setting between 0x260 and 0x26E. Each method stamps the shared CmdDebug
 * record with a command type (10 for reads, 11 for writes) and a name. It then makes one ModFun
 * call and returns that call's status unchanged, where 0 means success. Read methods set their ref
 * output only when the status is 0, so a failed read leaves the caller's value as it was. Some
 * write methods cap the value at an upper bound before sending it.
 */
using System;

namespace LANNOTRA
{
    public static class BLEProtocol
    {
        /// <summary>
        /// Reads three 16-bit registers starting at 0x260 and formats them as six colon-separated
        /// hex bytes, taking each word's high byte before its low byte. For example, words 0x1A2B,
        /// 0x3C4D and 0x5E6F give "1A:2B:3C:4D:5E:6F". DID goes in the slot where other ModFun
        /// callers pass a Modbus function code.
        /// </summary>
        public static short GetBLE_Master_MAC(CIO io, ref CmdDebug p,ref string macStr)//BLE主裝置MAC HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_MASTER_MAC";

            ushort DID = 0x04;
            ushort Addr = 0x260;
           
            ushort[] pdata = new ushort[3] ;
                    //3個Words合併成6個byte
            result = ModFun.modReadRegisters(io, ref p, DID, Addr, 3, pdata);
            if (result == 0)
            {        
                macStr = string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
                    (pdata[0] >> 8) & 0xFF, pdata[0] & 0xFF,
                    (pdata[1] >> 8) & 0xFF, pdata[1] & 0xFF,
                    (pdata[2] >> 8) & 0xFF, pdata[2] & 0xFF);
            }

            return result;
        }
        /// <summary>
        /// Writes the fixed value 1 to register 0x260, the same address that GetBLE_Master_MAC
        /// reads. The register chosen, not the value, selects the action.
        /// </summary>
        public static short RefreshBLE_Master(CIO io, ref CmdDebug p)//BLE 刷新(重連)設置 HW
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "REFRESH_BLE_MASTER";

            ushort Addr = 0x260;

            result = ModFun.modWriteInt(io, ref p, Addr, 1);

            return result;
        }
        /// <summary>
        /// Reads register 0x263 and reinterprets the raw 16-bit value as signed, so a raw 0xFFC4
        /// comes back as -60.
        /// </summary>
        public static short GetBLE_RSSI(CIO io, ref CmdDebug p, ref short rssi)//BLE RSSI(信號強度) HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_RSSI";

            ushort DID = 0x04;
            ushort Addr = 0x263;

            ushort sval = 0;

            result = ModFun.modReadInt(io, ref p, DID, Addr, ref sval);
            if (result == 0)
            {
                rssi = (short)sval;
            }

            return result;
        }
        /// <summary>
        /// Uses the same three-word, high-byte-first MAC layout as GetBLE_Master_MAC, read from
        /// 0x264 to 0x266.
        /// </summary>
        public static short GetBLE_Device_MAC(CIO io, ref CmdDebug p, ref string macStr)//讀取BLE裝置MAC。HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_DEVICE_MAC";

            ushort DID = 0x04;
            ushort Addr = 0x264;

            ushort[] pdata = new ushort[3];
            //3個Words合併成6個byte
            result = ModFun.modReadRegisters(io, ref p, DID, Addr, 3, pdata);
            if (result == 0)
            {
                macStr = string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
                    (pdata[0] >> 8) & 0xFF, pdata[0] & 0xFF,
                    (pdata[1] >> 8) & 0xFF, pdata[1] & 0xFF,
                    (pdata[2] >> 8) & 0xFF, pdata[2] & 0xFF);
            }
            return result;
        }
        /// <summary>
        /// Packs up to six characters into the three registers at 0x267, two per word, with the
        /// earlier character in the high byte. For example, "abc" gives 0x6162, 0x6300, 0x0000.
        /// Words that are not reached stay zero, so a short or empty password still writes all
        /// three registers. A string longer than six characters, or one holding a character above
        /// 0xFF, returns 0x04 before anything is sent.
        /// </summary>
        public static short SetBLE_Device_Password(CIO io, ref CmdDebug p, string pwd)//設置BLE裝置密碼 HH
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "BLE_PASSWORD";

            ushort Addr = 0x267;
            short Length = 0;
            //
            ushort[] wpwdBuffer = new ushort[3];
            int pwdLen;
            //檢查字元串長度，裝置中最多6個位元。每個word包含2個位元。
            pwdLen = pwd.Length;
            if (pwd.Length > 6) return 0x04;

            //生成Buffer。
            for (int i = 0; i < pwd.Length; i++)
            {
                if (pwd[i] > 0xFF) return 0x04;
                // An even index starts its word by plain assignment, which clears anything left in
                // it. The following odd index ORs into the low byte.
                if (i % 2 == 0) wpwdBuffer[i / 2] = (ushort)(Convert.ToByte(pwd[i]) << 8);
                else wpwdBuffer[i / 2] |= Convert.ToByte(pwd[i]);
            }

            result = ModFun.modWriteRegisters(io, ref p, Addr, 3, wpwdBuffer);

            return result;
        }
        /// <summary>
        /// Rebuilds the password from the three words at 0x267, emitting the high byte before the
        /// low byte so the result mirrors SetBLE_Device_Password. BlockCopy copies the words in
        /// memory order, which on a little-endian machine puts each low byte at the even index. The
        /// loop therefore holds the even byte in tmp and appends it after the odd byte. Zero bytes
        /// are skipped, so words 0x6162, 0x6300, 0 give "abc".
        /// </summary>
        public static short GetBLE_Password(CIO io, ref CmdDebug p, ref string pwd)//讀取BLE裝置密碼。
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "WIFI_PASSWORD";

            ushort DID = 0x03;
            ushort Addr = 0x267;
            short Length = 3;

            ushort[] wpwdBuffer = new ushort[Length];
            string tmp = string.Empty;
            string code = string.Empty;

            byte[] binPwd = new byte[Length * 2];

            result = ModFun.modReadRegisters(io, ref p, DID, Addr, Length, wpwdBuffer);

            if (result == 0)
            {
                byte[] binPwd1 = new byte[Length * 2];
                Buffer.BlockCopy(wpwdBuffer, 0, binPwd1, 0, Length * 2);

                pwd = string.Empty;

                for (int i = 0; i < Length * 2; i++)
                {
                    if (binPwd1[i] != 0)
                    {
                        if (i % 2 == 1)
                        {
                            code = Convert.ToChar(binPwd1[i]).ToString();
                            pwd = pwd + code + tmp;
                            tmp = string.Empty;
                        }
                        else
                        {
                            tmp = Convert.ToChar(binPwd1[i]).ToString();
                        }
                    }
                }
            }
            return result;
        }
        public static short GetBLE_EnableStatus(CIO io, ref CmdDebug p, ref short status)//BLE使能狀態HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_PWD_ENSTATUS";

            ushort DID = 0x03;
            ushort Addr = 0x26A;

            ushort sval = 0;

            result = ModFun.modReadInt(io, ref p, DID, Addr, ref sval);
            if (result == 0)
            {
                status = (short)sval;
            }

            return result;
        }
        public static short SetBLE_EnableStatus(CIO io, ref CmdDebug p, short status)//設置BLE使能狀態HH
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "BLE_PWD_ENSTATUS";

            ushort Addr = 0x26A;

            result = ModFun.modWriteInt(io, ref p, Addr, status);

            return result;
        }
        /// <summary>
        /// Follows the same pattern as GetBLE_RSSI, reading register 0x26B with DID 0x03.
        /// </summary>
        public static short GetBLE_Device_Num(CIO io, ref CmdDebug p, ref short num)//讀取BLE裝置 數量HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_DEVICE_NUM";

            ushort DID = 0x03;
            ushort Addr = 0x26B;

            ushort sval = 0;

            result = ModFun.modReadInt(io, ref p, DID, Addr, ref sval);
            if (result == 0)
            {
                num = (short)sval;
            }

            return result;
        }
        public static short SetBLE_Device_Num(CIO io, ref CmdDebug p, short num)//設置BLE裝置 數量HH
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "BLE_DEVICE_NUM";

            ushort Addr = 0x26B;
            // Caps num at 999 before writing register 0x26B. Only the upper bound is applied, so
            // negative values pass through unchanged.
            if (num > 999) num = 999;

            result = ModFun.modWriteInt(io, ref p, Addr, num);

            return result;
        }
        public static short GetBLE_Group_Num(CIO io, ref CmdDebug p, ref short num)//讀取BLE裝置 分組數量HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_GROUP_NUM";

            ushort DID = 0x03;
            ushort Addr = 0x26C;

            ushort sval = 0;

            result = ModFun.modReadInt(io, ref p, DID, Addr, ref sval);
            if (result == 0)
            {
                num = (short)sval;
            }

            return result;
        }
        public static short SetBLE_Group_Num(CIO io, ref CmdDebug p, short num)//設置BLE裝置 分組數量HH
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "BLE_GROUP_NUM";

            ushort Addr = 0x26C;
            // Caps the group count at 99; lower values, including negatives, pass through
            // unchanged.
            if (num > 99) num = 99;
            result = ModFun.modWriteInt(io, ref p, Addr, num);

            return result;
        }
        public static short GetBLE_FR_Power(CIO io, ref CmdDebug p, ref short pw)  //讀取BLE發射天線強度HW
        {
            short result = 0;

            p.cmdType = 10;
            p.cmdName = "BLE_RF_POWER";

            ushort DID = 0x03;
            ushort Addr = 0x26D;

            ushort sval = 0;

            result = ModFun.modReadInt(io, ref p, DID, Addr, ref sval);
            if (result == 0)
            {
                pw = (short)sval;
            }

            return result;
        }
        public static short SetBLE_FR_Power(CIO io, ref CmdDebug p, short pw)  //設置BLE發射天線強度HH
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "BLE_RF_POWER";

            ushort Addr = 0x26D;
            // Caps the value at 8 before writing register 0x26D; there is no lower bound.
            if (pw > 8) pw = 8;
            result = ModFun.modWriteInt(io, ref p, Addr, pw);

            return result;
        }
        /// <summary>
        /// Writes 1 to register 0x26E. It records the same cmdName as RefreshBLE_Master but targets
        /// a different register.
        /// </summary>
        public static short UpdateBLE_Config(CIO io, ref CmdDebug p)//更新BLE參數配置HW
        {
            short result = 0;

            p.cmdType = 11;
            p.cmdName = "REFRESH_BLE_MASTER";

            ushort Addr = 0x26E;

            result = ModFun.modWriteInt(io, ref p, Addr, 1);

            return result;
        }


    }
}
