namespace LANNOTRA
{
    /// <summary>
    /// Slot status, command execution status
    /// </summary>
    public static class AutoConfig
    {
        /// <summary> Backplane COM port </summary>
        public static short BackPlaneComport = 0; // Backplane COM port
        /// <summary>
        /// Slot status
        /// </summary>

        
        /// <summary> No error </summary>
        public static readonly short SLOTOK = 0; // No error
        /// <summary> Empty slot </summary>
        public static readonly short SLOTEMPTY = 1; // Empty slot
        /// <summary> Firmware mode </summary>
        public static readonly short SLOTFIRM = 2; // Firmware mode
        /// <summary> Command error </summary>
        public static readonly short SLOTCMDERR = 3; // Command error
        /// <summary> Command format error </summary>
        public static readonly short SLOTCMDFORMATERR = 4; // Command format error
        /// <summary> Command failure </summary>
        public static readonly short SLOTCMDFAIL = 5; // Command failure
        /// <summary> No I/O to read or write </summary>
        public static readonly short SLOTLOSTIO = 6; // No I/O to read or write
        /// <summary> The I/O module's ID is different from the configuration file or write data error </summary>
        public static readonly short SLOTWRONGID = 7; // The I/O module's ID is different 
        /// <summary> Initialization error in the server-side initial configuration </summary>
        public static readonly short SLOTINITFAIL = 8;// Initialization error in the server-side initial configuration
        /// <summary> Address error </summary>
        public static readonly short SLOTADDRESSERR = 9;// Address error 
        /// <summary> Server-side module count error in comport module </summary>
        public static readonly short SLOTCMDCNTERR = 10;// Server-side module count error in comport module 

        /// <summary> Automatic configuration is disabled </summary>
        public static readonly short AUTODISABLE = 128; // Automatic configuration is disabled
        /// <summary> Automatic configuration failed</summary>
        public static readonly short AUTOINITFAIL = 129; // Automatic configuration failed 

        /// <summary>
        /// Command execution status
        /// </summary>
        public static readonly short CMDOK = 0;
        /// <summary> Command execution failed </summary>
        public static readonly short CMDFAILED = 1; // Command execution failed 
        /// <summary> No response </summary>
        public static readonly short CMDNORESPONSE = 2;
        /// <summary> Command not executed </summary>
        public static readonly short CMDNOEXECUTE = 3;
        /// <summary> Command not supported </summary>
        public static readonly short CMDNOTSUPPORT = 4;
        /// <summary> Checksum error </summary>
        public static readonly short CMDCHECKSUMERROR = 5;
        public static readonly short CMDDIDNOTRUN = 6;
    }
    
}
