/*
 * Holds process-wide shared state, message texts and lookup tables, all static, so every caller
 * reads and writes the same copies. Init fills the label and range tables in place. Until it runs,
 * every string slot reads null and every numeric slot reads zero, so it has to be called before
 * any table is looked up. Most tables are indexed by a one-byte range code: gsRangeCode[i],
 * gTypeMax[i], gTypeMin[i], gMEnginSize[i] and the calibration arrays at the same i describe one
 * range. GetBaudIndex turns a baud rate into its position in BaudRateSelection. waitReady pauses
 * on the shared canUpdate, waitFlag and maxLooptime fields, and IsNumeric tests whether a string
 * is made only of hex digits.
 */
namespace LANNOTRA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>
    /// The readonly arrays below fix only the array references; their elements stay writable, which
    /// is how Init fills them after construction and how any caller could change them later.
    /// </summary>
    public static class Var
    {
        /// <summary>
        /// waitReady loops only while this is false; if it is already true on entry, waitReady
        /// returns at once and leaves waitFlag untouched.
        /// </summary>
        public static bool canUpdate = false;
        public static int waitTick = 0;
        /// <summary>
        /// Fixed message texts; each embedded \n starts a new line when the text is shown.
        /// </summary>
        public static readonly string communicationConfigError = "Setting Need Init* Connect to GND:\nNote :When using DCON Protocol\nMake sure  module is in INIT mode when try to change the Protocol, Baud Rate, Parity, and Checksum .1. Connect INIT* to GND or adjust the Dip Switch to INIT* side.\n2. Click 'Setting' button again !";
        public static readonly string communicationConfigInfo = "Setting Communication Parameters OK:\nSetting Baud Rate, Checksum or Protocol OK!! Please do following steps\n\nFollow the instructions below:\n   1. Make sure the Dip Switch is set to Normal (or Run).\n   2. Re-power on the module to make new settings effective.\n   3. Search for the module again and confirm the settings.";
        /// <summary>
        /// Ten slots, but Init fills only indices 5 to 9, so indices 0 to 4 read null.
        /// </summary>
        public static readonly string[] g8KTypeCode = new string[10];
        /// <summary>
        /// 256 slots, so any byte-sized range code indexes it. A zero here is ambiguous: Init
        /// stores a real 0 for codes 0, 20 and 0x18, and codes Init never touches also read 0.
        /// </summary>
        public static readonly int[] gCaliTypeCode = new int[0x100];
        /// <summary>
        /// Alternate calibration type tables; Init fills them and their zero/span companions only
        /// for codes 14 to 0x19, so other indices read 0 or null.
        /// </summary>
        public static readonly int[] gCaliTypeCode_19_0 = new int[0x100];
        public static readonly int[] gCaliTypeCode_19_1 = new int[0x100];
        /// <summary>
        /// Calibration zero and span texts per range code; codes with no calibration entry read
        /// null.
        /// </summary>
        public static readonly string[] gCaliZero = new string[0x100];
        public static readonly string[] gCaliSpan = new string[0x100];
        public static readonly string[] gCaliZero_19_0 = new string[0x100];
        public static readonly string[] gCaliSpan_19_0 = new string[0x100];
        public static readonly string[] gCaliZero_19_1 = new string[0x100];
        public static readonly string[] gCaliSpan_19_1 = new string[0x100];
        /// <summary>
        /// One integer per range code, set by Init to 10, 100, 1000 or 10000; codes Init skips,
        /// such as 0x30 to 0x37, read 0.
        /// </summary>
        public static readonly int[] gMEnginSize = new int[0x100];
        /// <summary>
        /// Limits of each range code in the units of its label. For example, code 7 ("4 ~ 20mA")
        /// gets min 4 and max 20; a code Init never sets reads 0 for both.
        /// </summary>
        public static readonly float[] gTypeMax = new float[0x100];
        public static readonly float[] gTypeMin = new float[0x100];
        /// <summary>
        /// Init fills only codes 8 to 12 here.
        /// </summary>
        public static readonly string[] gRMSRangeCode = new string[0x100];
        /// <summary>
        /// Init fills only code 240 here, and that code has no gsRangeCode text.
        /// </summary>
        public static readonly string[] gsFixRangeCode = new string[0x100];
        /// <summary>
        /// Main label per range code; code 0xff gets "NA", the last slot of the 256.
        /// </summary>
        public static readonly string[] gsRangeCode = new string[0x100];
        /// <summary>
        /// Second label set that Init fills only for codes 5, 7 to 13, 0x1a and 0x1d.
        /// </summary>
        public static readonly string[] gsUniRangeCode = new string[0x100];
        /// <summary>
        /// Sixteen slew-rate labels each; index 0 is "immediate" and each later index doubles the
        /// rate.
        /// </summary>
        public static readonly string[] gsSlewRate_Current = new string[0x10];
        public static readonly string[] gsSlewRate_Voltage = new string[0x10];
        /// <summary>
        /// Both entries end in an underscore, matching the "CH&lt;n&gt;_" form CHStr builds, so
        /// they join other text as prefixes.
        /// </summary>
        public static readonly string[] HiLoStr = new string[2];
        public static readonly string[] BooleanStr = new string[2];
        /// <summary>
        /// Ten slots; Init fills positions 0 to 5, the same numeric range the Platform enum values
        /// cover, and the rest read null.
        /// </summary>
        public static readonly string[] platformString = new string[10];
        public static readonly string[] protocolStr = new string[4];
        /// <summary>
        /// 256 slots indexed by error code; a code Init does not set reads null, and a negative
        /// code throws IndexOutOfRangeException.
        /// </summary>
        public static readonly string[] ErrorCodeStr = new string[0x100];
        /// <summary>
        /// Fifteen slots; Init fills 0 to 10 in ascending order of rate, and 11 to 14 stay 0.
        /// </summary>
        public static readonly int[] BaudRateSelection = new int[15];
        public static readonly string[] fastModeStr = new string[2];
        public static readonly string[] filterStr = new string[2];
        public static readonly string[] checksumStr = new string[2];
        public static readonly string[] alarmString = new string[3];
        public static readonly string[] cfGateModeStr = new string[3];
        public static readonly string[] cfTypeStr = new string[3];
        public static readonly string[] cfGateStr = new string[2];
        /// <summary>
        /// Sized 0xff (255), so valid indices run 0 to 254, unlike the 256-slot tables; Init fills
        /// only 0 to 3.
        /// </summary>
        public static readonly string[] formatString = new string[0xff];
        /// <summary>
        /// Four entries each, indexed alike; parityS gives the short "parity,data bits,stop bits"
        /// form of each setting.
        /// </summary>
        public static readonly string[] parityS = new string[4];
        public static readonly string[] parityString = new string[4];
        public static readonly string remoteConfigInfo = "Setting Remote I/O Configurations OK:\nFollow the instructions below:\n   1. Make sure the Dip Switch is set to Normal (or Run).\n   2. Re-power on the module to make new settings effective.\n   3. Search for the module again and confirm the settings.";
        public static readonly string remoteINIConfigError = "Setting Need Init* Connect to GND:\nPlease connect INIT* to GND,\n  Or adjust the Dip Switch to INIT* side.\n  Then reset the Power and try again !";
        /// <summary>
        /// Index 0 is "Differential" and index 1 "SingleEnded", so a 0/1 flag indexes it directly.
        /// </summary>
        public static readonly string[] sinleEndedString =  new string[2];
        public static readonly string possibleInitConfigInfo = "Setting Communication Parameters OK:\nFollow the instructions below:\n   1. Make sure the Dip Switch is set to Normal (or Run).\n   2. Re-power on the module to make new settings effective.\n   3. Search for the module again and confirm the settings.\n\nNote :When using DCON Protocol\nMake sure  module is in INIT mode when try to change the Protocol, Baud Rate, Parity, and Checksum .";
        /// <summary>
        /// waitReady sets this before its one sleep. While it stays true, later waitReady calls
        /// return without sleeping until something sets it back to false.
        /// </summary>
        public static bool waitFlag = false;
        public static readonly string ZTConfigInfo = "Setting Communication Parameters OK:\nPlease follow Steps to make Software Configuration effect\n\n  Step1. Let Rotary Switch and Dip Switch Address pin to Zero.\n  Step2. Re-Power on make the new settings effective.\n  Step3. Search the module again to make sure the configurations as settings.";
        /// <summary>
        /// Milliseconds: waitReady truncates it to int for Thread.Sleep, so 1000.0 gives a
        /// one-second pause.
        /// </summary>
        public static double maxLooptime = 1000.0;
        public static short activateCnt = 0;
        /// <summary>
        /// A fresh NumberFormatInfo is culture-independent and uses "." as its decimal separator,
        /// so numbers formatted or parsed with it do not depend on the machine's locale.
        /// </summary>
        public static System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
        public static bool quitSearch = false;  // set by Stop Search: the search loops end
        public static bool usingRU = false;     // while set, the poll timer leaves the plug-ins alone

        public const short Zero = 0;
        public const short MinusOne = -1;
        public const short PARITY_NONE = 0;     // cast to System.IO.Ports.Parity
        public const short PARITY_ODD = 1;
        /// <summary>
        /// PARITY_NONE, PARITY_ODD and PARITY_EVEN carry the same values as System.IO.Ports.Parity
        /// None, Odd and Even (0, 1, 2), so the cast keeps their meaning.
        /// </summary>
        public const short PARITY_EVEN = 2;
        /// <summary>
        /// StopBits.One in System.IO.Ports is also 1.
        /// </summary>
        public const short STOP_BIT_1 = 1;
        public const short USE_CHECKSUM_DISABLED = 0;
        public const short USE_CHECKSUM_ENABLED = 1;
        public const short USE_BAUDRATE_115200 = 10;    // index into BaudRateSelection
        /// <summary>
        /// Two-state marker for whether an attempt has been made yet; any other value is neither
        /// state.
        /// </summary>
        public const short NOT_TRY = 0;
        public const short TRYED = 1;
        public const short ASCENDING_RUSLOT_INITIAL_NUMBER = 1;
        public const short tDOUBLE = 2;         // decimal places of a range
        public const short tTRIPLE = 3;
        public const short tQUARTET = 4;
        public const short COM_GET_SCAN_LINE_STATUS_PURGE_CHAR_TIMEOUT = -4;

        public enum Slot : short { PROTOCOL_SLOT = -1 }     // not in a slot
        public enum enAlarm { LOW = 0 }
        public enum Platform { PC = 0, INPAC = 1, DcomCE = 2, DcomWin32 = 3, BASE_87Kx = 4, hinet_8KES = 5 }   // Utility.OSPlatform
        /// <summary>
        /// Same numbers as the PARITY_ constants above, so either form can be compared with the
        /// other after a cast.
        /// </summary>
        public enum Parity { NONE_PARITY = 0, ODD_PARITY = 1, EVEN_PARITY = 2 }
        public enum Enabled { DISABLED = 0, ENABLED = 1 }
        /// <summary>
        /// These values are BaudRateSelection indices: BaudRateSelection[6] is 0x2580 (9600) and
        /// [10] is 0x1c200 (115200), the indices GetBaudIndex returns for those rates.
        /// </summary>
        public enum Baudrate { BAUDRATE_9600 = 6, BAUDRATE_115200 = 10 }
        /// <summary>
        /// Both names carry 0, so a switch on this enum cannot have case labels for both; they are
        /// one value under two names.
        /// </summary>
        public enum Interface { COM_INTERFACE = 0, LOCAL_BACKPLANE = 0 }
        /// <summary>
        /// Both names carry 1; as with Interface, they are one value under two names.
        /// </summary>
        public enum Port { INTERNEL_COMPORT = 1, BUILT_IN_COM1 = 1 }
        public enum I8KType { DI = 1 }          // slot type digit of the "$AAT2" reply

        /// <summary>
        /// Inverse of BaudRateSelection for indices 1 to 10: GetBaudIndex(BaudRateSelection[i])
        /// returns i. For example, 9600 (0x2580) matches the case that yields 6, which is also
        /// Baudrate.BAUDRATE_9600.
        /// </summary>
        public static byte GetBaudIndex(int baudrate)
        {
            // Any rate without a case, such as 14400, 0 or a negative value, keeps this default
            // and gets the 115200 index. The result is therefore always 1 to 10 and never 0, even
            // though BaudRateSelection[0] holds 0.
            byte baudIndex = 10;
            switch (baudrate)
            {
                case 0x1c200:
                    baudIndex = 10;
                    break;

                case 0xe100:
                    baudIndex = 9;
                    break;

                case 0x9600:
                    baudIndex = 8;
                    break;

                case 0x4b00:
                    baudIndex = 7;
                    break;

                case 0x2580:
                    baudIndex = 6;
                    break;

                case 0x12c0:
                    baudIndex = 5;
                    break;

                case 0x960:
                    baudIndex = 4;
                    break;

                case 0x4b0:
                    baudIndex = 3;
                    break;

                case 600:
                    baudIndex = 2;
                    break;

                case 300:
                    baudIndex = 1;
                    break;
            }
            return baudIndex;
        }

        /// <summary>
        /// Sleeps at most once. If canUpdate is false and waitFlag clear, it records a tick, sets
        /// waitFlag, sleeps maxLooptime ms, and on the next pass breaks because waitFlag is now
        /// set. If waitFlag was already set, it breaks at once. Every path returns true, so callers
        /// get true whether or not canUpdate ever became set.
        /// </summary>
        public static bool waitReady()
        {
            double waitTime;
            CIO cIO = new CIO();

            // The tick value read here and at the reset below is only stored in the local.
            waitTime = cIO.GetTicks();
            // canUpdate is checked again only after the sleep, so a change made during the pause
            // is seen only then.
            while (!canUpdate)
            {
                // Setting waitFlag before sleeping is what makes the loop stop after one pause
                // instead of sleeping on every pass.
                if (!waitFlag)
                {
                    waitTime = cIO.GetTicks();
                    waitFlag = true;
                    // Blocks the calling thread for the whole period; nothing in this method wakes
                    // it early.
                    Thread.Sleep((int)maxLooptime);
                }
                else if (waitFlag)
                {
                    // Reached on the pass after the sleep, or on the first pass if an earlier call
                    // left waitFlag set.
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a per-channel prefix: 3 gives "CH3_" and -1 gives "CH-1_"; the trailing
        /// underscore lets a name be appended directly.
        /// </summary>
        public static string CHStr(int ch)
        {
            return ("CH" + ch.ToString() + "_");
        }

        /// <summary>
        /// Writes fixed values into the shared arrays; calling it again rewrites the same values,
        /// so a repeat call is harmless. Slots it does not name keep their default null or zero.
        /// Later writes in the body replace earlier ones at the same index, as happens for codes 80
        /// to 0x52.
        /// </summary>
        public static void Init()
        {
            BooleanStr[0] = "FALSE";
            BooleanStr[1] = "TRUE";


            HiLoStr[0] = "LOW_";
            HiLoStr[1] = "HIGH_";

            platformString[0] = "PC";
            platformString[1] = "WinPAC CE5";
            platformString[2] = "XPAC CE6";
            platformString[3] = "XPAC WES";
            platformString[4] = "CE7 x86";
            platformString[5] = "CE7 arm";
            // Error-code labels by position; the numeric code used as the index has to match the
            // position here.
            ErrorCodeStr[0] = "NoError";
            ErrorCodeStr[1] = "FunctionError";
            ErrorCodeStr[2] = "PortError";
            ErrorCodeStr[3] = "BaudRateError";
            ErrorCodeStr[4] = "DataError";
            ErrorCodeStr[5] = "StopError";
            ErrorCodeStr[6] = "ParityError";
            ErrorCodeStr[7] = "CheckSumError";
            ErrorCodeStr[8] = "ComPortNotOpen";
            ErrorCodeStr[9] = "SendThreadCreateError";
            ErrorCodeStr[10] = "SendCmdError";
            ErrorCodeStr[11] = "ReadComStatusError";
            ErrorCodeStr[12] = "ResultStrCheckError";
            ErrorCodeStr[13] = "Wrong Command";
            ErrorCodeStr[14] = "Wrong Protocol";
            ErrorCodeStr[15] = "TimeOut";

            ErrorCodeStr[17] = "ModuleIdError";

            ErrorCodeStr[18] = "AdChannelError";
            ErrorCodeStr[19] = "UnderInputRange";
            ErrorCodeStr[20] = "ExceedInputRange";
            ErrorCodeStr[21] = "InvalidateCounterNo";
            ErrorCodeStr[22] = "InvalidateCounterValue";
            ErrorCodeStr[23] = "InvalidateGateMode";
            ErrorCodeStr[24] = "InvalidateChannelNo";
            ErrorCodeStr[25] = "InvalidateChannelNo";

            // Index 0 holds 0 rather than a rate, so no GetBaudIndex result points at it; indices
            // 1 to 10 rise from 300 to 115200.
            BaudRateSelection[0] = 0;
            BaudRateSelection[1] = 300;
            BaudRateSelection[2] = 600;
            BaudRateSelection[3] = 0x4b0;
            BaudRateSelection[4] = 0x960;
            BaudRateSelection[5] = 0x12c0;
            BaudRateSelection[6] = 0x2580;
            BaudRateSelection[7] = 0x4b00;
            BaudRateSelection[8] = 0x9600;
            BaudRateSelection[9] = 0xe100;
            BaudRateSelection[10] = 0x1c200;

            checksumStr[0] = "Disable";
            checksumStr[1] = "Enable";

            // Three alarm settings, indexed 0 to 2.
            alarmString[0] = "Disable";
            alarmString[1] = "Monemtary";
            alarmString[2] = "Latch";

            // Gate-mode, counter-type and gate-time labels are each indexed from 0 in the order
            // written here.
            cfGateModeStr[0] = "Low Active";
            cfGateModeStr[1] = "High Active";
            cfGateModeStr[2] = "Gate Disable";

            cfTypeStr[0] = "Counter";
            cfTypeStr[1] = "Frequency";
            cfTypeStr[2] = "Counter with battery backup";

            cfGateStr[0] = "0.1 Second";
            cfGateStr[1] = "1.0 Second";

            // Only the first four of the 255 format slots get text.
            formatString[0] = "Engineering Format";
            formatString[1] = "Percent Format";
            formatString[2] = "2's Complement Format";
            formatString[3] = "Ohms";

            // Same four positions as parityS below, so one setting index picks both the long and
            // the short form.
            parityString[0] = "None Parity";
            parityString[1] = "None Parity";
            parityString[2] = "Even Parity";
            parityString[3] = "Odd Parity";

            parityS[0] = "N,8,1";
            parityS[1] = "N,8,2";
            parityS[2] = "E,8,1";
            parityS[3] = "O,8,1";

            // Index order of the four protocol names; a stored protocol number selects its name by
            // position.
            protocolStr[0] = "DCON";
            protocolStr[1] = "Modbus RTU";
            protocolStr[2] = "Modbus TCP";
            protocolStr[3] = "Modbus ASCII";

            fastModeStr[0] = "Normal Mode";
            fastModeStr[1] = "Fast Mode";
            filterStr[0] = "60Hz";
            filterStr[1] = "50Hz";

            sinleEndedString[0] = "Differential";
            sinleEndedString[1] = "SingleEnded";

            // From index 1 the rate is 0.0625 × 2^(n−1) V/sec; for example, n = 5 gives 0.0625 ×
            // 16 = 1.000 V/sec, and n = 15 gives 1024.0.
            gsSlewRate_Voltage[0] = "immediate";
            gsSlewRate_Voltage[1] = "0.0625 V/sec";
            gsSlewRate_Voltage[2] = "0.125 V/sec";
            gsSlewRate_Voltage[3] = "0.250 V/sec";
            gsSlewRate_Voltage[4] = "0.500 V/sec";
            gsSlewRate_Voltage[5] = "1.000 V/sec";
            gsSlewRate_Voltage[6] = "2.000 V/sec";
            gsSlewRate_Voltage[7] = "4.000 V/sec";
            gsSlewRate_Voltage[8] = "8.000 V/sec";
            gsSlewRate_Voltage[9] = "16.00 V/sec";
            gsSlewRate_Voltage[10] = "32.00 V/sec";
            gsSlewRate_Voltage[11] = "64.00 V/sec";
            gsSlewRate_Voltage[12] = "128.0 V/sec";
            gsSlewRate_Voltage[13] = "256.0 V/sec";
            gsSlewRate_Voltage[14] = "512.0 V/sec";
            gsSlewRate_Voltage[15] = "1024.0 V/sec";

            // From index 1 the rate is 0.125 × 2^(n−1) mA/sec; for example, n = 4 gives 1.000, and
            // n = 15 gives 0.125 × 16384 = 2048.0.
            gsSlewRate_Current[0] = "immediate";
            gsSlewRate_Current[1] = " 0.125 mA/sec";
            gsSlewRate_Current[2] = " 0.250 mA/sec";
            gsSlewRate_Current[3] = " 0.500 mA/sec";
            gsSlewRate_Current[4] = " 1.000 mA/sec";
            gsSlewRate_Current[5] = " 2.000 mA/sec";
            gsSlewRate_Current[6] = " 4.000 mA/sec";
            gsSlewRate_Current[7] = " 8.000 mA/sec";
            gsSlewRate_Current[8] = "16.000 mA/sec";
            gsSlewRate_Current[9] = "32.000 mA/sec";
            gsSlewRate_Current[10] = "64.000 mA/sec";
            gsSlewRate_Current[11] = "128.00 mA/sec";
            gsSlewRate_Current[12] = "256.00 mA/sec";
            gsSlewRate_Current[13] = "512.00 mA/sec";
            gsSlewRate_Current[14] = "1024.0 mA/sec";
            gsSlewRate_Current[15] = "2048.0 mA/sec";


            // Indices 5, 6, 8 and 9 carry the same text as gsRangeCode at those indices; index 7
            // differs, with "+/- 1.25 V" here against "4 ~ 20mA" there.
            g8KTypeCode[5] = "+/- 2.5 V";
            g8KTypeCode[6] = "+/- 20 mA";
            g8KTypeCode[7] = "+/- 1.25 V";
            g8KTypeCode[8] = "+/- 10 V";
            g8KTypeCode[9] = "+/- 5 V";

            // Each range code block sets, at one shared index, the label, gMEnginSize, calibration
            // type with zero and span texts, and the max/min limits. Code 0 is labelled "+/- 15
            // mV", with limits -15 to 15 and calibration span "+ 15 mV".
            Var.gsRangeCode[0] = "+/- 15 mV";
            Var.gMEnginSize[0] = 0x3e8;
            Var.gCaliTypeCode[0] = 0;
            Var.gCaliZero[0] = "0 mV";
            Var.gCaliSpan[0] = "+ 15 mV";
            Var.gTypeMax[0] = 15f;
            Var.gTypeMin[0] = -15f;
            Var.gsRangeCode[1] = "+/- 50 mV";
            Var.gMEnginSize[1] = 0x64;
            Var.gCaliTypeCode[1] = 1;
            Var.gCaliZero[1] = "0 mV";
            Var.gCaliSpan[1] = "+ 50 mV";
            Var.gTypeMax[1] = 50f;
            Var.gTypeMin[1] = -50f;
            Var.gsRangeCode[2] = "+/- 100 mV";
            Var.gMEnginSize[2] = 0x64;
            Var.gCaliTypeCode[2] = 2;
            Var.gCaliZero[2] = "0 mV";
            Var.gCaliSpan[2] = "+ 100 mV";
            Var.gTypeMax[2] = 100f;
            Var.gTypeMin[2] = -100f;
            Var.gsRangeCode[3] = "+/- 500 mV";
            Var.gMEnginSize[3] = 10;
            Var.gCaliTypeCode[3] = 3;
            Var.gCaliZero[3] = "0 mV";
            Var.gCaliSpan[3] = "+ 500 mV";
            Var.gTypeMax[3] = 500f;
            Var.gTypeMin[3] = -500f;
            Var.gsRangeCode[4] = "+/- 1.0 V";
            Var.gMEnginSize[4] = 0x2710;
            Var.gCaliTypeCode[4] = 4;
            Var.gCaliZero[4] = "0 V";
            Var.gCaliSpan[4] = "+ 1.0 V";
            Var.gTypeMax[4] = 1f;
            Var.gTypeMin[4] = -1f;
            // Code 5 also gets a gsUniRangeCode label alongside its gsRangeCode label.
            Var.gsRangeCode[5] = "+/- 2.5 V";
            Var.gsUniRangeCode[5] = "0 ~ 2.5 V [7FFFh]";
            Var.gMEnginSize[5] = 0x2710;
            Var.gCaliTypeCode[5] = 5;
            Var.gCaliZero[5] = "0 V";
            Var.gCaliSpan[5] = "+ 2.5 V";
            Var.gTypeMax[5] = 2.5f;
            Var.gTypeMin[5] = -2.5f;
            Var.gsRangeCode[6] = "+/- 20 mA";
            Var.gMEnginSize[6] = 0x3e8;
            Var.gCaliTypeCode[6] = 6;
            Var.gCaliZero[6] = "0 mA";
            Var.gCaliSpan[6] = "+ 20 mA";
            Var.gTypeMax[6] = 20f;
            Var.gTypeMin[6] = -20f;
            // Code 7 reuses calibration type 6 and the 0 to 20 mA calibration points of code 6,
            // but its lower limit is 4 rather than -20.
            Var.gsUniRangeCode[7] = "4 ~ 20 mA [FFFFh]";
            Var.gsRangeCode[7] = "4 ~ 20mA";
            Var.gMEnginSize[7] = 0x3e8;
            Var.gCaliTypeCode[7] = 6;
            Var.gCaliZero[7] = "0 mA";
            Var.gCaliSpan[7] = "+ 20 mA";
            Var.gTypeMax[7] = 20f;
            Var.gTypeMin[7] = 4f;
            Var.gsUniRangeCode[8] = "0 ~ 10 V [7FFFh]";
            Var.gsRangeCode[8] = "+/- 10 V";
            Var.gMEnginSize[8] = 0x3e8;
            Var.gCaliTypeCode[8] = 8;
            Var.gCaliZero[8] = "0 V";
            Var.gCaliSpan[8] = "+ 10 V";
            Var.gTypeMax[8] = 10f;
            Var.gTypeMin[8] = -10f;
            // The RMS labels for codes 8 to 12 are the only gRMSRangeCode entries.
            Var.gRMSRangeCode[8] = "10 V(AC)";
            Var.gsUniRangeCode[9] = "0 ~ 5 V [7FFFh]";
            Var.gsRangeCode[9] = "+/- 5 V";
            Var.gMEnginSize[9] = 0x3e8;
            Var.gCaliTypeCode[9] = 9;
            Var.gCaliZero[9] = "0 V";
            Var.gCaliSpan[9] = "+ 5 V";
            Var.gTypeMax[9] = 5f;
            Var.gTypeMin[9] = -5f;
            Var.gRMSRangeCode[9] = "0 ~ 5 V(AC)";
            Var.gsUniRangeCode[10] = "0 ~ 1 V [7FFFh]";
            Var.gsRangeCode[10] = "+/- 1 V";
            Var.gMEnginSize[10] = 0x2710;
            Var.gCaliTypeCode[10] = 10;
            Var.gCaliZero[10] = "0 V";
            Var.gCaliSpan[10] = "+ 1 V";
            Var.gTypeMax[10] = 1f;
            Var.gTypeMin[10] = -1f;
            Var.gRMSRangeCode[10] = "0 ~ 1 V(AC)";
            Var.gsUniRangeCode[11] = "0 ~ 500 mV [7FFFh]";
            Var.gsRangeCode[11] = "+/- 500 mV";
            Var.gMEnginSize[11] = 10;
            Var.gCaliTypeCode[11] = 11;
            Var.gCaliZero[11] = "0 mV";
            Var.gCaliSpan[11] = "+ 500 mV";
            Var.gTypeMax[11] = 500f;
            Var.gTypeMin[11] = -500f;
            Var.gRMSRangeCode[11] = "500 mV(AC)";
            Var.gsUniRangeCode[12] = "0 ~ 150 mV[7FFFh]";
            Var.gsRangeCode[12] = "+/- 150 mV";
            Var.gMEnginSize[12] = 100;
            Var.gCaliTypeCode[12] = 12;
            Var.gCaliZero[12] = "0 mV";
            Var.gCaliSpan[12] = "+ 150 mV";
            Var.gTypeMax[12] = 150f;
            Var.gTypeMin[12] = -150f;
            Var.gRMSRangeCode[12] = "150 mV(AC)";
            Var.gsUniRangeCode[13] = " 0 ~ 20 mA [7FFFh]";
            Var.gsRangeCode[13] = "+/- 20 mA";
            Var.gMEnginSize[13] = 0x3e8;
            Var.gCaliTypeCode[13] = 13;
            Var.gCaliZero[13] = "0 mA";
            Var.gCaliSpan[13] = "+ 20 mA";
            Var.gTypeMax[13] = 20f;
            Var.gTypeMin[13] = -20f;
            // Codes 14 to 0x19 also fill the _19_0 and _19_1 calibration tables, which can
            // disagree with the main table. Code 0x10, for example, has type 1 with span "+ 50 mV"
            // in gCaliTypeCode, but type 0x10 with spans "+ 40 mV" and "+ 35 mV" in the two
            // alternates.
            Var.gsRangeCode[14] = "T/C J-type";
            Var.gMEnginSize[14] = 10;
            Var.gCaliTypeCode[14] = 1;
            Var.gCaliZero[14] = "0 mV";
            Var.gCaliSpan[14] = "+ 50 mV";
            Var.gCaliTypeCode_19_0[14] = 1;
            Var.gCaliZero_19_0[14] = "0 mV";
            Var.gCaliSpan_19_0[14] = "+ 50 mV";
            Var.gCaliTypeCode_19_1[14] = 1;
            Var.gCaliZero_19_1[14] = "0 mV";
            Var.gCaliSpan_19_1[14] = "+ 50 mV";
            Var.gTypeMax[14] = 760f;
            Var.gTypeMin[14] = -210f;
            Var.gsRangeCode[15] = "T/C K-type";
            Var.gMEnginSize[15] = 10;
            Var.gCaliTypeCode[15] = 2;
            Var.gCaliZero[15] = "0 mV";
            Var.gCaliSpan[15] = "+ 100 mV";
            Var.gCaliTypeCode_19_0[15] = 1;
            Var.gCaliZero_19_0[15] = "0 mV";
            Var.gCaliSpan_19_0[15] = "+ 50 mV";
            Var.gCaliTypeCode_19_1[15] = 1;
            Var.gCaliZero_19_1[15] = "0 mV";
            Var.gCaliSpan_19_1[15] = "+ 50 mV";
            Var.gTypeMax[15] = 1372f;
            Var.gTypeMin[15] = -270f;
            Var.gsRangeCode[0x10] = "T/C T-type";
            Var.gMEnginSize[0x10] = 10;
            Var.gCaliTypeCode[0x10] = 1;
            Var.gCaliZero[0x10] = "0 mV";
            Var.gCaliSpan[0x10] = "+ 50 mV";
            Var.gCaliTypeCode_19_0[0x10] = 0x10;
            Var.gCaliZero_19_0[0x10] = "0 mV";
            Var.gCaliSpan_19_0[0x10] = "+ 40 mV";
            Var.gCaliTypeCode_19_1[0x10] = 0x10;
            Var.gCaliZero_19_1[0x10] = "0 mV";
            Var.gCaliSpan_19_1[0x10] = "+ 35 mV";
            Var.gTypeMax[0x10] = 400f;
            Var.gTypeMin[0x10] = -270f;
            Var.gsRangeCode[0x11] = "T/C E-type";
            Var.gMEnginSize[0x11] = 10;
            Var.gCaliTypeCode[0x11] = 2;
            Var.gCaliZero[0x11] = "0 V";
            Var.gCaliSpan[0x11] = "+ 100 mV";
            Var.gCaliTypeCode_19_0[0x11] = 1;
            Var.gCaliZero_19_0[0x11] = "0 V";
            Var.gCaliSpan_19_0[0x11] = "+ 50 mV";
            Var.gCaliTypeCode_19_1[0x11] = 1;
            Var.gCaliZero_19_1[0x11] = "0 V";
            Var.gCaliSpan_19_1[0x11] = "+ 50 mV";
            Var.gTypeMax[0x11] = 1000f;
            Var.gTypeMin[0x11] = -270f;
            Var.gsRangeCode[0x12] = "T/C R-type";
            Var.gMEnginSize[0x12] = 10;
            Var.gCaliTypeCode[0x12] = 1;
            Var.gCaliZero[0x12] = "0 mV";
            Var.gCaliSpan[0x12] = "+ 50 mV";
            Var.gCaliTypeCode_19_0[0x12] = 0x10;
            Var.gCaliZero_19_0[0x12] = "0 mV";
            Var.gCaliSpan_19_0[0x12] = "+ 40 mV";
            Var.gCaliTypeCode_19_1[0x12] = 0x10;
            Var.gCaliZero_19_1[0x12] = "0 mV";
            Var.gCaliSpan_19_1[0x12] = "+ 35 mV";
            Var.gTypeMax[0x12] = 1768f;
            Var.gTypeMin[0x12] = 0f;
            Var.gsRangeCode[0x13] = "T/C S-type";
            Var.gMEnginSize[0x13] = 10;
            Var.gCaliTypeCode[0x13] = 1;
            Var.gCaliZero[0x13] = "0 mV";
            Var.gCaliSpan[0x13] = "+ 50 mV";
            Var.gCaliTypeCode_19_0[0x13] = 0x10;
            Var.gCaliZero_19_0[0x13] = "0 mV";
            Var.gCaliSpan_19_0[0x13] = "+ 40 mV";
            Var.gCaliTypeCode_19_1[0x13] = 0x10;
            Var.gCaliZero_19_1[0x13] = "0 mV";
            Var.gCaliSpan_19_1[0x13] = "+ 35 mV";
            Var.gTypeMax[0x13] = 1768f;
            Var.gTypeMin[0x13] = 0f;
            Var.gsRangeCode[20] = "T/C B-type";
            Var.gMEnginSize[20] = 10;
            Var.gCaliTypeCode[20] = 0;
            Var.gCaliZero[20] = "0 mV";
            Var.gCaliSpan[20] = "+ 15 mV";
            Var.gCaliTypeCode_19_0[20] = 0;
            Var.gCaliZero_19_0[20] = "0 mV";
            Var.gCaliSpan_19_0[20] = "+ 15 mV";
            Var.gCaliTypeCode_19_1[20] = 0;
            Var.gCaliZero_19_1[20] = "0 mV";
            Var.gCaliSpan_19_1[20] = "+ 15 mV";
            Var.gTypeMax[20] = 1820f;
            Var.gTypeMin[20] = 0f;
            Var.gsRangeCode[0x15] = "T/C N-type";
            Var.gMEnginSize[0x15] = 10;
            Var.gCaliTypeCode[0x15] = 1;
            Var.gCaliZero[0x15] = "0 mV";
            Var.gCaliSpan[0x15] = "+ 50 mV";
            Var.gCaliTypeCode_19_0[0x15] = 1;
            Var.gCaliZero_19_0[0x15] = "0 mV";
            Var.gCaliSpan_19_0[0x15] = "+ 50 mV";
            Var.gCaliTypeCode_19_1[0x15] = 1;
            Var.gCaliZero_19_1[0x15] = "0 mV";
            Var.gCaliSpan_19_1[0x15] = "+ 50 mV";
            Var.gTypeMax[0x15] = 1300f;
            Var.gTypeMin[0x15] = -270f;
            Var.gsRangeCode[0x16] = "T/C C-type";
            Var.gMEnginSize[0x16] = 10;
            Var.gCaliTypeCode[0x16] = 1;
            Var.gCaliZero[0x16] = "0 mV";
            Var.gCaliSpan[0x16] = "+ 50 mV";
            Var.gCaliTypeCode_19_0[0x16] = 0x10;
            Var.gCaliZero_19_0[0x16] = "0 mV";
            Var.gCaliSpan_19_0[0x16] = "+ 40 mV";
            Var.gCaliTypeCode_19_1[0x16] = 0x10;
            Var.gCaliZero_19_1[0x16] = "0 mV";
            Var.gCaliSpan_19_1[0x16] = "+ 35 mV";
            Var.gTypeMax[0x16] = 2320f;
            Var.gTypeMin[0x16] = 0f;
            Var.gsRangeCode[0x17] = "T/C L-type";
            Var.gMEnginSize[0x17] = 10;
            Var.gCaliTypeCode[0x17] = 2;
            Var.gCaliZero[0x17] = "0 mV";
            Var.gCaliSpan[0x17] = "+ 100 mV";
            Var.gCaliTypeCode_19_0[0x17] = 1;
            Var.gCaliZero_19_0[0x17] = "0 mV";
            Var.gCaliSpan_19_0[0x17] = "+ 50 mV";
            Var.gCaliTypeCode_19_1[0x17] = 1;
            Var.gCaliZero_19_1[0x17] = "0 mV";
            Var.gCaliSpan_19_1[0x17] = "+ 50 mV";
            Var.gTypeMax[0x17] = 800f;
            Var.gTypeMin[0x17] = -200f;
            // Code 0x18 gets gMEnginSize 100, unlike the other thermocouple codes here, which get
            // 10.
            Var.gsRangeCode[0x18] = "T/C M-type";
            Var.gMEnginSize[0x18] = 100;
            Var.gCaliTypeCode[0x18] = 0;
            Var.gCaliZero[0x18] = "0 mV";
            Var.gCaliSpan[0x18] = "+ 15 mV";
            Var.gCaliTypeCode_19_0[0x18] = 0;
            Var.gCaliZero_19_0[0x18] = "0 mV";
            Var.gCaliSpan_19_0[0x18] = "+ 15 mV";
            Var.gCaliTypeCode_19_1[0x18] = 0;
            Var.gCaliZero_19_1[0x18] = "0 mV";
            Var.gCaliSpan_19_1[0x18] = "+ 15 mV";
            Var.gTypeMax[0x18] = 100f;
            Var.gTypeMin[0x18] = -200f;
            Var.gsRangeCode[0x19] = "T/C L2-type";
            Var.gMEnginSize[0x19] = 10;
            Var.gCaliTypeCode[0x19] = 2;
            Var.gCaliZero[0x19] = "0 mV";
            Var.gCaliSpan[0x19] = "+ 100 mV";
            Var.gCaliTypeCode_19_0[0x19] = 1;
            Var.gCaliZero_19_0[0x19] = "0 mV";
            Var.gCaliSpan_19_0[0x19] = "+ 50 mV";
            Var.gCaliTypeCode_19_1[0x19] = 1;
            Var.gCaliZero_19_1[0x19] = "0 mV";
            Var.gCaliSpan_19_1[0x19] = "+ 50 mV";
            Var.gTypeMax[0x19] = 90f;
            Var.gTypeMin[0x19] = -200f;
            // Code 0x1a spans 0 to 20 mA, so its minimum is 0 rather than the -20 of code 6,
            // although it uses the same calibration type.
            Var.gsUniRangeCode[0x1a] = " 0 ~ 20 mA [FFFFh]";
            Var.gsRangeCode[0x1a] = "0 to +2 0mA";
            Var.gMEnginSize[0x1a] = 0x3e8;
            Var.gCaliTypeCode[0x1a] = 6;
            Var.gCaliZero[0x1a] = "0 A";
            Var.gCaliSpan[0x1a] = "+ 20 mA";
            Var.gTypeMax[0x1a] = 20f;
            Var.gTypeMin[0x1a] = 0f;
            // Codes 0x1b and 0x1c set no calibration fields, so gCaliTypeCode reads 0 for them,
            // the same value code 0 has; the calibration arrays alone cannot tell them apart.
            Var.gsRangeCode[0x1b] = "+/- 150 V";
            Var.gMEnginSize[0x1b] = 100;
            Var.gTypeMax[0x1b] = 150f;
            Var.gTypeMin[0x1b] = -150f;
            Var.gsRangeCode[0x1c] = "+/- 50 V";
            Var.gMEnginSize[0x1c] = 100;
            Var.gTypeMax[0x1c] = 50f;
            Var.gTypeMin[0x1c] = -50f;
            Var.gsUniRangeCode[0x1d] = "4 ~ 20 mA [FFFFh]";
            Var.gsRangeCode[0x1d] = "+4 to +20mA";
            Var.gMEnginSize[0x1d] = 0x3e8;
            Var.gCaliTypeCode[0x1d] = 6;
            Var.gCaliZero[0x1d] = "0 mA";
            Var.gCaliSpan[0x1d] = "+ 20 mA";
            Var.gTypeMax[0x1d] = 20f;
            Var.gTypeMin[0x1d] = 4f;
            // Codes 30 and 0x1f set only label and limits, so gMEnginSize reads 0 for them.
            Var.gsRangeCode[30] = "+/- 10 V";
            Var.gTypeMax[30] = 10f;
            Var.gTypeMin[30] = -10f;
            Var.gsRangeCode[0x1f] = "+/- 100 mA";
            Var.gTypeMax[0x1f] = 100f;
            Var.gTypeMin[0x1f] = -100f;
            // Codes 0x20 to 0x27 share calibration type 0x20, with zero "0 Ohms" and span "375
            // Ohms"; only label, limits and gMEnginSize vary.
            Var.gsRangeCode[0x20] = "+/- 100 ,PT 100 α=0.00385";
            Var.gMEnginSize[0x20] = 100;
            Var.gCaliTypeCode[0x20] = 0x20;
            Var.gCaliZero[0x20] = "0 Ohms";
            Var.gCaliSpan[0x20] = "375 Ohms";
            Var.gTypeMax[0x20] = 100f;
            Var.gTypeMin[0x20] = -100f;
            Var.gsRangeCode[0x21] = "0 ~ +100 ,PT 100 α=0.00385";
            Var.gMEnginSize[0x21] = 100;
            Var.gCaliTypeCode[0x21] = 0x20;
            Var.gCaliZero[0x21] = "0 Ohms";
            Var.gCaliSpan[0x21] = "375 Ohms";
            Var.gTypeMax[0x21] = 100f;
            Var.gTypeMin[0x21] = 0f;
            Var.gsRangeCode[0x22] = "0 ~ +200 ,PT 100 α=0.00385";
            Var.gMEnginSize[0x22] = 100;
            Var.gCaliTypeCode[0x22] = 0x20;
            Var.gCaliZero[0x22] = "0 Ohms";
            Var.gCaliSpan[0x22] = "375 Ohms";
            Var.gTypeMax[0x22] = 200f;
            Var.gTypeMin[0x22] = 0f;
            Var.gsRangeCode[0x23] = "0 ~ +600 ,PT 100 α=0.00385";
            Var.gMEnginSize[0x23] = 10;
            Var.gCaliTypeCode[0x23] = 0x20;
            Var.gCaliZero[0x23] = "0 Ohms";
            Var.gCaliSpan[0x23] = "375 Ohms";
            Var.gTypeMax[0x23] = 600f;
            Var.gTypeMin[0x23] = 0f;
            Var.gsRangeCode[0x24] = "+/- 100 ,PT 100 α=0.003916";
            Var.gMEnginSize[0x24] = 100;
            Var.gCaliTypeCode[0x24] = 0x20;
            Var.gCaliZero[0x24] = "0 Ohms";
            Var.gCaliSpan[0x24] = "375 Ohms";
            Var.gTypeMax[0x24] = 100f;
            Var.gTypeMin[0x24] = -100f;
            Var.gsRangeCode[0x25] = "0 ~ +100 ,PT 100 α=0.003916";
            Var.gMEnginSize[0x25] = 100;
            Var.gCaliTypeCode[0x25] = 0x20;
            Var.gCaliZero[0x25] = "0 Ohms";
            Var.gCaliSpan[0x25] = "375 Ohms";
            Var.gTypeMax[0x25] = 100f;
            Var.gTypeMin[0x25] = 0f;
            Var.gsRangeCode[0x26] = "0 ~ +200 ,PT 100 α=0.003916";
            Var.gMEnginSize[0x26] = 100;
            Var.gCaliTypeCode[0x26] = 0x20;
            Var.gCaliZero[0x26] = "0 Ohms";
            Var.gCaliSpan[0x26] = "375 Ohms";
            Var.gTypeMax[0x26] = 200f;
            Var.gTypeMin[0x26] = 0f;
            Var.gsRangeCode[0x27] = "0 ~ +600 ,PT 100 α=0.003916";
            Var.gMEnginSize[0x27] = 10;
            Var.gCaliTypeCode[0x27] = 0x20;
            Var.gCaliZero[0x27] = "0 Ohms";
            Var.gCaliSpan[0x27] = "375 Ohms";
            Var.gTypeMax[0x27] = 600f;
            Var.gTypeMin[0x27] = 0f;
            Var.gsRangeCode[40] = "-80 ~ +100 ,Nickel 120";
            Var.gMEnginSize[40] = 100;
            Var.gCaliTypeCode[40] = 0x20;
            Var.gCaliZero[40] = "0 Ohms";
            Var.gCaliSpan[40] = "375 Ohms";
            Var.gTypeMax[40] = 100f;
            Var.gTypeMin[40] = -80f;
            Var.gsRangeCode[0x29] = "0 ~ +100 ,Nickel 120";
            Var.gMEnginSize[0x29] = 100;
            Var.gCaliTypeCode[0x29] = 0x20;
            Var.gCaliZero[0x29] = "0 Ohms";
            Var.gCaliSpan[0x29] = "375 Ohms";
            Var.gTypeMax[0x29] = 100f;
            Var.gTypeMin[0x29] = 0f;
            // Code 0x2a uses calibration type 1 with a 3200 Ohms span, and code 0x2b uses type 1
            // with 200 Ohms, unlike the 375 Ohms of the type 0x20 codes.
            Var.gsRangeCode[0x2a] = "-200 ~ +600 ,PT 1000 α=0.00385";
            Var.gMEnginSize[0x2a] = 10;
            Var.gCaliTypeCode[0x2a] = 1;
            Var.gCaliZero[0x2a] = "0 Ohms";
            Var.gCaliSpan[0x2a] = "3200 Ohms";
            Var.gTypeMax[0x2a] = 600f;
            Var.gTypeMin[0x2a] = -200f;
            Var.gsRangeCode[0x2b] = "-20 ~ 150 ,Cu 100 @ 0°C,α= 0.00421";
            Var.gMEnginSize[0x2b] = 100;
            Var.gCaliTypeCode[0x2b] = 1;
            Var.gCaliZero[0x2b] = "0 Ohms";
            Var.gCaliSpan[0x2b] = "200 Ohms";
            Var.gTypeMax[0x2b] = 150f;
            Var.gTypeMin[0x2b] = -20f;
            Var.gsRangeCode[0x2c] = "0 ~ 200 ,Cu 100 @ 25°C,α= 0.00427";
            Var.gMEnginSize[0x2c] = 100;
            Var.gCaliTypeCode[0x2c] = 1;
            Var.gCaliZero[0x2c] = "0 Ohms";
            Var.gCaliSpan[0x2c] = "375 Ohms";
            Var.gTypeMax[0x2c] = 200f;
            Var.gTypeMin[0x2c] = 0f;
            Var.gsRangeCode[0x2d] = "-20 ~ 150 ,Cu 1000 @ 0°C,α= 0.00421";
            Var.gMEnginSize[0x2d] = 100;
            Var.gCaliTypeCode[0x2d] = 1;
            Var.gCaliZero[0x2d] = "0 Ohms";
            Var.gCaliSpan[0x2d] = "375 Ohms";
            Var.gTypeMax[0x2d] = 150f;
            Var.gTypeMin[0x2d] = -20f;
            Var.gsRangeCode[0x2e] = "-200 ~ +200°C ,PT 100 ,α= 0.00385";
            Var.gMEnginSize[0x2e] = 100;
            Var.gCaliTypeCode[0x2e] = 0x20;
            Var.gCaliZero[0x2e] = "0 Ohms";
            Var.gCaliSpan[0x2e] = "375 Ohms";
            Var.gTypeMax[0x2e] = 200f;
            Var.gTypeMin[0x2e] = -200f;
            Var.gsRangeCode[0x2f] = "-200 ~ +200°C ,PT 100 ,α= 0.003916";
            Var.gMEnginSize[0x2f] = 100;
            Var.gCaliTypeCode[0x2f] = 0x20;
            Var.gCaliZero[0x2f] = "0 Ohms";
            Var.gCaliSpan[0x2f] = "375 Ohms";
            Var.gTypeMax[0x2f] = 200f;
            Var.gTypeMin[0x2f] = -200f;
            // These three counter labels are replaced further down (codes 80, 0x51, 0x52), so
            // after Init the later texts are the ones stored.
            Var.gsRangeCode[80] = "Counter mode";
            Var.gsRangeCode[0x51] = "Frequency mode";
            Var.gsRangeCode[0x52] = "Counter with battery backup";
            // Codes 0x60 to 0x6c get label, gMEnginSize and limits only; their calibration fields
            // stay null or 0.
            Var.gsRangeCode[0x60] = "PreCon Type III 10K @ 25°C -30 ~ 240°F";
            Var.gMEnginSize[0x60] = 100;
            Var.gTypeMax[0x60] = 240f;
            Var.gTypeMin[0x60] = -30f;
            Var.gsRangeCode[0x61] = "Type u Fenwell -50 ~ +150 °C";
            Var.gMEnginSize[0x61] = 100;
            Var.gTypeMax[0x61] = 150f;
            Var.gTypeMin[0x61] = -50f;
            Var.gsRangeCode[0x62] = "Type u Fenwell 0 ~ +150 °C";
            Var.gMEnginSize[0x62] = 100;
            Var.gTypeMax[0x62] = 150f;
            Var.gTypeMin[0x62] = 0f;
            Var.gsRangeCode[0x63] = "YSI L Mix 100 @ 25°C -80 ~ 100";
            Var.gMEnginSize[0x63] = 100;
            Var.gTypeMax[0x63] = 100f;
            Var.gTypeMin[0x63] = -80f;
            Var.gsRangeCode[100] = "YSI L Mix 300 @ 25°C -80 ~ 100";
            Var.gMEnginSize[100] = 100;
            Var.gTypeMax[100] = 100f;
            Var.gTypeMin[100] = -80f;
            Var.gsRangeCode[0x65] = "YSI L Mix 1000 @ 25°C -70 ~ 100";
            Var.gMEnginSize[0x65] = 100;
            Var.gTypeMax[0x65] = 100f;
            Var.gTypeMin[0x65] = -70f;
            Var.gsRangeCode[0x66] = "YSI B Mix 2252 @ 25°C -50 ~ 150";
            Var.gMEnginSize[0x66] = 100;
            Var.gTypeMax[0x66] = 150f;
            Var.gTypeMin[0x66] = -50f;
            Var.gsRangeCode[0x67] = "YSI B Mix 3000 @ 25°C -40 ~ 150";
            Var.gMEnginSize[0x67] = 100;
            Var.gTypeMax[0x67] = 150f;
            Var.gTypeMin[0x67] = -40f;
            Var.gsRangeCode[0x68] = "YSI B Mix 5000 @ 25°C -40 ~ 150";
            Var.gMEnginSize[0x68] = 100;
            Var.gTypeMax[0x68] = 150f;
            Var.gTypeMin[0x68] = -40f;
            Var.gsRangeCode[0x69] = "YSI B Mix 6000 @ 25°C -30 ~ 150";
            Var.gMEnginSize[0x69] = 100;
            Var.gTypeMax[0x69] = 150f;
            Var.gTypeMin[0x69] = -30f;
            Var.gsRangeCode[0x6a] = "YSI B Mix 10000 @ 25°C -30 ~ 150";
            Var.gMEnginSize[0x6a] = 100;
            Var.gTypeMax[0x6a] = 150f;
            Var.gTypeMin[0x6a] = -30f;
            Var.gsRangeCode[0x6b] = "YSI H Mix 10000 @ 25°C -30 ~ 150";
            Var.gMEnginSize[0x6b] = 100;
            Var.gTypeMax[0x6b] = 150f;
            Var.gTypeMin[0x6b] = -30f;
            Var.gsRangeCode[0x6c] = "YSI H Mix 30000 @ 25°C -10 ~ 200";
            Var.gMEnginSize[0x6c] = 100;
            Var.gTypeMax[0x6c] = 200f;
            Var.gTypeMin[0x6c] = -10f;
            // Codes 0x70 to 0x77 all get the same -50 to 150 limits and gMEnginSize 100; only the
            // code in the label differs.
            Var.gsRangeCode[0x70] = "0x70 User-defined -50 ~ 150";
            Var.gMEnginSize[0x70] = 100;
            Var.gTypeMax[0x70] = 150f;
            Var.gTypeMin[0x70] = -50f;
            Var.gsRangeCode[0x71] = "0x71 User-defined -50 ~ 150";
            Var.gMEnginSize[0x71] = 100;
            Var.gTypeMax[0x71] = 150f;
            Var.gTypeMin[0x71] = -50f;
            Var.gsRangeCode[0x72] = "0x72 User-defined -50 ~ 150";
            Var.gMEnginSize[0x72] = 100;
            Var.gTypeMax[0x72] = 150f;
            Var.gTypeMin[0x72] = -50f;
            Var.gsRangeCode[0x73] = "0x73 User-defined -50 ~ 150";
            Var.gMEnginSize[0x73] = 100;
            Var.gTypeMax[0x73] = 150f;
            Var.gTypeMin[0x73] = -50f;
            Var.gsRangeCode[0x74] = "0x74 User-defined -50 ~ 150";
            Var.gMEnginSize[0x74] = 100;
            Var.gTypeMax[0x74] = 150f;
            Var.gTypeMin[0x74] = -50f;
            Var.gsRangeCode[0x75] = "0x75 User-defined -50 ~ 150";
            Var.gMEnginSize[0x75] = 100;
            Var.gTypeMax[0x75] = 150f;
            Var.gTypeMin[0x75] = -50f;
            Var.gsRangeCode[0x76] = "0x76 User-defined -50 ~ 150";
            Var.gMEnginSize[0x76] = 100;
            Var.gTypeMax[0x76] = 150f;
            Var.gTypeMin[0x76] = -50f;
            Var.gsRangeCode[0x77] = "0x77 User-defined -50 ~ 150";
            Var.gMEnginSize[0x77] = 100;
            Var.gTypeMax[0x77] = 150f;
            Var.gTypeMin[0x77] = -50f;
            // Codes 0x80 to 0x84 use calibration type 0x20 and the 375 Ohms span like the earlier
            // codes of that type.
            Var.gsRangeCode[0x80] = "-200 ~ +600°C ,PT 100 ,α= 0.00385";
            Var.gMEnginSize[0x80] = 10;
            Var.gCaliTypeCode[0x80] = 0x20;
            Var.gCaliZero[0x80] = "0 Ohms";
            Var.gCaliSpan[0x80] = "375 Ohms";
            Var.gTypeMax[0x80] = 600f;
            Var.gTypeMin[0x80] = -200f;
            Var.gsRangeCode[0x81] = "-200 ~ +600°C ,PT 100 ,α= 0.003916";
            Var.gMEnginSize[0x81] = 10;
            Var.gCaliTypeCode[0x81] = 0x20;
            Var.gCaliZero[0x81] = "0 Ohms";
            Var.gCaliSpan[0x81] = "375 Ohms";
            Var.gTypeMax[0x81] = 600f;
            Var.gTypeMin[0x81] = -200f;
            Var.gsRangeCode[130] = "-50 ~ +150°C ,Cu50 ,α= 0.003916";
            Var.gMEnginSize[130] = 100;
            Var.gCaliTypeCode[130] = 0x20;
            Var.gCaliZero[130] = "0 Ohms";
            Var.gCaliSpan[130] = "375 Ohms";
            Var.gTypeMax[130] = 150f;
            Var.gTypeMin[130] = -50f;
            Var.gsRangeCode[0x83] = "-60 ~ +180°C ,Ni 100";
            Var.gMEnginSize[0x83] = 100;
            Var.gCaliTypeCode[0x83] = 0x20;
            Var.gCaliZero[0x83] = "0 Ohms";
            Var.gCaliSpan[0x83] = "375 Ohms";
            Var.gTypeMax[0x83] = 180f;
            Var.gTypeMin[0x83] = -60f;
            Var.gsRangeCode[0x84] = "-80 ~ 150°C,Nickel 120";
            Var.gMEnginSize[0x84] = 100;
            Var.gCaliTypeCode[0x84] = 0x20;
            Var.gCaliZero[0x84] = "0 Ohms";
            Var.gCaliSpan[0x84] = "375 Ohms";
            Var.gTypeMax[0x84] = 150f;
            Var.gTypeMin[0x84] = -80f;
            Var.gsRangeCode[0x85] = "0 ~ 150°C,Cu 100 α= 0.00421";
            Var.gMEnginSize[0x85] = 100;
            // Code 0x85 takes 0x2b as its calibration type, itself a range code set above with a
            // 200 Ohms span, and the span written here is also 200 Ohms.
            Var.gCaliTypeCode[0x85] = 0x2b;
            Var.gCaliZero[0x85] = "0 Ohms";
            Var.gCaliSpan[0x85] = "200 Ohms";
            Var.gTypeMax[0x85] = 150f;
            Var.gTypeMin[0x85] = 0f;
            // Codes 0x30 to 0x37 get labels only, so gTypeMax, gTypeMin and gMEnginSize read 0 for
            // them.
            Var.gsRangeCode[0x30] = "0 ~ +20 mA";
            Var.gsRangeCode[0x31] = "+4 ~ +20 mA";
            Var.gsRangeCode[50] = "0 ~ +10 V";
            Var.gsRangeCode[0x33] = "+/- 10 V";
            Var.gsRangeCode[0x34] = "0 ~ +5 V";
            Var.gsRangeCode[0x35] = "+/- 5 V";
            Var.gsRangeCode[0x36] = "+/- 20 V";
            Var.gsRangeCode[0x37] = "1 ~ 10 V";
            // Overwrites the counter labels written earlier at 80, 0x51 and 0x52, and adds 0x54 to
            // 0x56.
            Var.gsRangeCode[80] = "Up Counter";
            Var.gsRangeCode[0x51] = "Frequency";
            Var.gsRangeCode[0x52] = "Battery Backup Counter";
            Var.gsRangeCode[0x54] = " Up/Down Counter";
            Var.gsRangeCode[0x55] = "Pulse Direction";
            Var.gsRangeCode[0x56] = "AB Phase";
            // Code 240 is written to gsFixRangeCode rather than gsRangeCode, so gsRangeCode[240]
            // stays null while its gMEnginSize and limits are set.
            Var.gsFixRangeCode[240] = "Thermistor -40°C ~ 105°C";
            Var.gMEnginSize[240] = 100;
            Var.gTypeMax[240] = 105f;
            Var.gTypeMin[240] = -40f;
            // The last slot of the 256 gets a text, so looking up code 0xff never reads null.
            Var.gsRangeCode[0xff] = "NA";
        }

        /// <summary>
        /// True only for one or more hex digits with nothing else. "1A" and "ff" pass; "1G", "-5",
        /// " 12" and "" fail. The empty string fails because + needs at least one character. A null
        /// argument makes IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool IsNumeric(string numStr)
        {
            // The ^ and $ anchors make the whole string match, not just a part of it, and the
            // pattern accepts either letter case.
            string pattern = "^[A-Fa-f0-9]+$";
            Regex re = new Regex(pattern);
            return re.IsMatch(numStr);
        }
    }
}
