/*
 * Getters and setters for one stack-light module's digital-input settings, each moving a single
 * value between a caller variable and a fixed register offset through ModFun.modReadInt,
 * modWriteInt or modReadLong. Every method first stamps the passed CmdDebug with a command type
 * (10 for reads, 11 for writes, -1 for the combinatorial time read) and a name, then hands that
 * record by reference to the ModFun call it makes. Each method returns that call's status, with 0
 * meaning success. The methods share no state, so they can be called in any order.
 */
using LANNOTRA;

namespace LANNOTRA
{
    public static class tSLProtocol 
    {
        #region DI Channel
        public static short GetStackLightDI_Filter(CIO io, ref CmdDebug p, ref short filter)
        {
            short err = 0;
            p.cmdType = 10;
            p.cmdName = "DI_FILTER";
            ushort writeByte = (ushort)3;
            ushort offset = 0x00c9;
            string lpData = string.Empty;
            ushort data = 0;
            // The ref filter is set only when the read returns 0, so on failure the caller keeps
            // its old value. The ushort-to-short cast makes register values above 32767 negative;
            // for example, 65535 becomes -1.
            err = ModFun.modReadInt(io, ref p, writeByte, offset, ref data);
            if (err == 0)
            {
                filter = (short)data;
            }
            return err;
        }

        public static short SetStackLightDI_Filter(CIO io, ref CmdDebug p, short filter)
        {
            short err = 0;

            p.cmdType = 11;
            p.cmdName = "DI_FILTER";
            ushort writeByte = 0x0006;
            ushort offset = 0x00c9;
            string lpData = string.Empty;

            // The write goes to offset 0x00c9, the same offset the getter reads from.
            err = ModFun.modWriteInt(io, ref p, offset, filter);

            return err;
        }

        public static short GetStackLightDI_ChangeInterval(CIO io, ref CmdDebug p, ref short interval)
        {
            short err = 0;
            short retb = 0;
            short ret = 0;
            p.cmdType = 10;
            p.cmdName = "CHANGE_INTERVAL";
            ushort writeByte = (ushort)3;
            ushort offset = 0x0120;
            string lpData = string.Empty;
            ushort data = 0;
            // This reads offset 0x0120, the word just before the change count at 0x0121.
            ret = ModFun.modReadInt(io, ref p, writeByte, offset, ref data);
            if (ret == 0)
            {
                interval = (short)data;
            }
            return ret;
        }

        public static short SetStackLightDI_ChangeInterval(CIO io, ref CmdDebug p, short interval)
        {
            short err = 0;

            p.cmdType = 11;
            p.cmdName = "CHANGE_INTERVAL";
            ushort writeByte = 0x0006;
            ushort offset = 0x0120;
            string lpData = string.Empty;

            err = ModFun.modWriteInt(io, ref p, offset, interval);

            return err;
        }


        public static short GetStackLightDI_ChangeCount(CIO io, ref CmdDebug p, ref int cnt)
        {
            short err = 0;

            p.cmdType = 10;
            p.cmdName = "CHANGE_COUNT";
            ushort writeByte = (ushort)3;
            ushort offset = 0x0121;
            string lpData = string.Empty;
            ushort data = 0;
            err = ModFun.modReadInt(io, ref p, writeByte, offset, ref data);
            if (err == 0)
            {
                // Widening the ushort to int keeps the whole 0 to 65535 range non-negative, unlike
                // the short casts in the filter and interval getters.
                cnt = (int)data;
            }
            return err;
        }

        public static short SetStackLightDI_ChangeCount(CIO io, ref CmdDebug p, int cnt)
        {
            short err = 0;
            p.cmdType = 11;
            p.cmdName = "CHANGE_COUNT";
            ushort writeByte = 0x0006;
            ushort offset = 0x0121;
            string lpData = string.Empty;
            // The count is narrowed to short before the write, so values above 32767 wrap; for
            // example, 40000 is sent as -25536.
            err = ModFun.modWriteInt(io, ref p, offset, (short)cnt);
            return err;
        }

        
        public static short GetStackLight_CombinatorialCode(CIO io, ref CmdDebug p,short itemIndex, ref ushort code)
        {
            short err = 0;
            short retb = 0;
            short ret = 0;

            p.cmdType = 10;
            p.cmdName = "Combinatorial";
            ushort writeByte = (ushort)4;
            // Codes sit one word per item from 0x0122 upward; for example, itemIndex 2 reads
            // 0x0124.
            ushort offset = (ushort)(itemIndex +0x0122);
            string lpData = string.Empty;
            ushort data = 0;
            ret = ModFun.modReadInt(io, ref p, writeByte, offset, ref data);
            if (ret == 0)
            {
                code = data;
            }
            return ret;
        }
        
        public static short GetStackLight_CombinatorialTime(CIO io, ref CmdDebug p,short itemIndex,ref uint time)
        {
            short err = 0;
            short retb = 0;
            short ret = 0;

            p.cmdType = -1;
            p.cmdName = "CombinatorialTime";
            ushort writeByte = (ushort)4;
            ushort offset = (ushort)( itemIndex * 2 + 6);
            string lpData = string.Empty;
            ushort [] data =new ushort[2] ;

            // Each time item takes two words, and the base offset depends on the module's DI
            // channel count. For example, itemIndex 1 reads offset 8 when diCh is 4 and offset 10
            // otherwise.
            if (io.module.diCh == 4)
            {
                offset = (ushort)( itemIndex * 2 + 6);
            }
            else
            {
                offset = (ushort)( itemIndex * 2 + 8);
            }

            // Here time is filled by modReadLong itself, rather than copied after a zero return as
            // in the other getters.
            ret = ModFun.modReadLong (io, ref p, writeByte, offset, ref time,false);
            return ret;


        }

        public static short SetStackLight_CombinatorialCode(CIO io, ref CmdDebug p, short itemIndex, ushort code)
        {
            short err = 0;
            short retb = 0;
            short ret = 0;

            p.cmdType = 11;
            p.cmdName = "CHANGE_COUNT";
            ushort writeByte = (ushort)6;
            // This writes the same per-item offset that GetStackLight_CombinatorialCode reads.
            ushort offset = (ushort)(itemIndex + 0x0122);
            string lpData = string.Empty;

            ret = ModFun.modWriteInt(io, ref p, offset, (short)code);

            return ret;
        }
        #endregion
    }
}
