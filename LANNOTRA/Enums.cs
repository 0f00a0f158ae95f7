namespace LANNOTRA
{
    // CmdDebug.cmdType values: they pick IOAPI's log-name prefix (a Modbus table key) and the
    // event grade of a failure.
    public enum CmdType : short
    {
        READ = -1,          // live read, "READ_"
        SET_INIT = 1,       // "SET_", INIT-mode setting
        OUTPUT = 2,         // "OUTPUT_"
        GET = 10,           // "GET_"
        SET = 11,           // "SET_"
        CLEAR = 20,         // "CLEAR_"
        GET_QUIET = 100,    // "GET_", no events (search-time queries)
        NO_REPLY = 255,     // broadcast, no reply expected
    }

    // DCON reply lead characters.
    public enum RspChar : byte
    {
        RSP_COMMAND = (byte)'!',
        RSP_ILLEGAL_COMMAND = (byte)'?',
    }

    // Index into Var.parityS {"N,8,1","N,8,2","E,8,1","O,8,1"}.
    public enum PairStr
    {
        N81Index = 0,
        N82Index = 1,
        E81Index = 2,
        O81Index = 3,
    }

    // Analog input range (type) codes.
    public enum Typecode
    {
        type7 = 7, type14 = 14, type25 = 25, type26 = 26, type32 = 32, type47 = 47, type96 = 96,
        type108 = 108, type112 = 112, type119 = 119, type128 = 128, type131 = 131, type240 = 240,
    }

    // The reading format a caller asks of ReadAI: raw decimal or engineering units from hex.
    public enum ReadingFormat
    {
        EngDec = 0,
        EngHex = 2,
    }

    // Fallback Modbus register addresses of the PIR module family, used when the module's
    // Modbus table has no entry. The device register map is not in this code: the values are
    // placeholders in the order of use.
    public enum CModuleHomePos : ushort
    {
        PIR_PARA, PIR_SENSITIV, PIRDI_SHORT_CIRCUIT_ALARM, PIRDI_ALARM, PIRDI_ALARM_ENABLE_STATUS, PIRDI_ALARM_MODE,
    }
}
