/*
 * Turns one stored module command string into readable, tab-indented text. GetOffLineCmdComments
 * switches on the command title and cuts fields out of the command at fixed character positions.
 * It converts those fields from hex or decimal where needed and looks them up in tables held by
 * Var. The module description on io.module (channel counts, class, ID) chooses between field
 * layouts or decides which lines appear. A static field carries the counter alarm mode from one
 * call to the next, so a CF_ALARM_MODE command changes how later counter alarm value and status
 * commands are described.
 */
using System;

namespace LANNOTRA
{
    public static partial class OffLineIO
    {
        /// <summary>
        /// Last alarm mode parsed from a CF_ALARM_MODE command, kept across calls because the
        /// counter alarm value and status commands carry no mode of their own. It starts at 0 and
        /// is shared by every call in the process. If no mode command has been seen since startup,
        /// or the last one came from another module, later alarm commands are read under that older
        /// mode.
        /// </summary>
        private static Int16 lastCfAlarmMode = 0;

        /// <summary>
        /// Returns the description for one command, or an empty string when cmdTitle matches no
        /// case or its case appends nothing. cmdTitle picks the layout and cmd supplies the
        /// characters. Every Substring position assumes cmd is long enough for that layout; a
        /// shorter string makes Substring throw ArgumentOutOfRangeException. Likewise, a non-digit
        /// where a number is parsed makes Convert throw FormatException.
        /// </summary>
        private static string GetOffLineCmdComments(LANNOTRA.CIO io, string cmdTitle, string cmd)
        {
            Int16 SYSTEM_SPEED;
            Int16 SYSTEM_PARA1;
            // Seeded from the stored mode so that CH0/CH1_CF_ALARM_VALUE and _STATUS commands use
            // the mode from an earlier call. Only the CF_ALARM_MODE case changes it.
            Int16 CF_ALARM_MODE = lastCfAlarmMode;

            string comments = string.Empty;
            // Eight-entry scratch buffer that Utility.toBinary fills in the bit-expansion cases;
            // those loops read at most eight entries from it.
            byte[] bts =new byte [8];

            switch (cmdTitle)
            {
                case "MODULE_CONFIG":
                    // Characters 2–3 are shown as they are, with the "&…h" hex notation.
                    comments += "\tNet Address = &" + cmd.Substring(2, 2) + "h";

                    // The type code line is left out when the code is 00, 3F, FF or 40. Any other
                    // two hex digits are parsed and used as an index into Var.gsRangeCode.
                    if ((!(cmd.Substring(4, 2) == "00")) && (!(cmd.Substring(4, 2) == "3F")) && (!(cmd.Substring(4, 2) == "FF")) && (!(cmd.Substring(4, 2) == "40")))
                        comments += "\n\tModule Type Code =" + Var.gsRangeCode[(Int16)Convert.ToInt16(cmd.Substring(4, 2), 16)];

                    // The speed byte is two hex digits, so its value is 0–255. The low six bits
                    // select the baud rate entry and the top two bits select the parity format.
                    // Example: "46" = 0x46 gives 0x46 & 0x3F = 6, so BaudRateSelection[6], and
                    // 0x46 >> 6 = 1, so N,8,2.
                    SYSTEM_SPEED = Convert.ToInt16(cmd.Substring(6, 2), 16);
                    comments += "\n\tBaud Rate = " + Var.BaudRateSelection[(Int16)(SYSTEM_SPEED & 0x3F)].ToString();

                    // The shift leaves only values 0–3, so one of the four parity cases always
                    // matches.
                    switch ((Int16)(SYSTEM_SPEED >> 6))
                    {
                        case 0:
                            comments += "\n\tParity Format = N,8,1";
                            break;
                        case 1:
                            comments += "\n\tParity Format = N,8,2";
                            break;
                        case 2:
                            comments += "\n\tParity Format = E,8,1";
                            break;
                        case 3:
                            comments += "\n\tParity Format = O,8,1";
                            break;
                    }

                    // Flag byte from characters 8–9. Bit 0x40 is checksum, bits 0x03 are the data
                    // format, bit 0x20 is fast mode and bit 0x80 is the 50 Hz filter. Example:
                    // "C2" = 0xC2 gives checksum enabled, format index 2, fast mode FALSE and a
                    // 50Hz Filter line.
                    SYSTEM_PARA1 = Convert.ToInt16(cmd.Substring(8, 2), 16);
                    if ((SYSTEM_PARA1 & 0x40) > 0) comments +="\n\tChecksum = Enabled ";
                    else comments += "\n\tChecksum = Disabled ";
                    Int16 DATA_FORMAT = (Int16)((Int16)SYSTEM_PARA1 & 0x03);
                    // The data format line is written only for modules that have analog output or
                    // analog input channels.
                    if ((io.module.aoCh > 0) || (io.module.aiCh > 0))
                    {
                        comments +="\n\tData Format = " + Var.formatString[DATA_FORMAT];
                    }
                    if (io.module.moduleClass == "AI_VC")
                    {
                        if ((SYSTEM_PARA1 & 0x20) > 0) comments += "\n\tFast Mode = TRUE";
                        else comments += "\n\tFast Mode = FALSE";
                    }
                    // The filter line is written only when the module has AI channels and bit 0x80
                    // is set; a clear bit writes nothing at all.
                    if (io.module.aiCh > 0)
                    {
                        Int16 FILTER50 = (Int16)(SYSTEM_PARA1 & 0x80);
                        if (FILTER50 > 0) comments += "\n\t50Hz Filter";
                    }
                    break;
                case "ENABLE_COUNTSTATUS":
                case "CHANNEL_ENABLE_STATUS":
                    // Drops the first three and last three characters and shows the rest as hex.
                    // Example: a 9-character command shows characters 3–5.
                    comments += "\tChannel Enable Status = &" + cmd.Substring(3, cmd.Length - 6) + "h";
                    break;
                case "DI_REVERSE":
                    // Only the character "1" at position 4 means reversed; any other character
                    // reads as FALSE.
                    if (cmd.Substring(4, 1) == "1")
                    {
                        comments += "\tDI Reverse = TRUE";
                    }
                    else
                    {
                        comments += "\tDI Reverse = FALSE";
                    }
                    break;
                case "CH0_INPUT_RANGE":
                case "CH1_INPUT_RANGE":
                case "CH2_INPUT_RANGE":
                case "CH3_INPUT_RANGE":
                case "CH4_INPUT_RANGE":
                case "CH5_INPUT_RANGE":
                case "CH6_INPUT_RANGE":
                case "CH7_INPUT_RANGE":
                case "CH8_INPUT_RANGE":
                case "CH9_INPUT_RANGE":
                case "CH10_INPUT_RANGE":
                case "CH11_INPUT_RANGE":
                case "CH12_INPUT_RANGE":
                case "CH13_INPUT_RANGE":
                case "CH14_INPUT_RANGE":
                case "CH15_INPUT_RANGE":
                case "CH16_INPUT_RANGE":
                case "CH17_INPUT_RANGE":
                case "CH18_INPUT_RANGE":
                case "CH19_INPUT_RANGE":
                    // cmdTitle.Substring(0, 4) yields "CH0_" for one-digit channels and "CH10" for
                    // two-digit ones. For modules with more than 10 AI channels the type code is
                    // read one character later (7 instead of 6), so it comes from a different
                    // position in the command.
                    if (io.module.aiCh <= 10)
                        comments +="\t" + cmdTitle.Substring(0, 4) + " Type Code = " + Var.gsRangeCode[(Int16)Convert.ToInt16(cmd.Substring(6, 2), 16)];
                    else
                        comments +="\t" + cmdTitle.Substring(0, 4) + " Type Code = " + Var.gsRangeCode[(Int16)Convert.ToInt16(cmd.Substring(7, 2), 16)];
                    break;
                case "RESPONSE_DELAY_TIME":
                    // Two hex digits shown in decimal milliseconds. Example: "0A" gives 10ms.
                    comments += "\tResponse Delay Time = " + Convert.ToInt16(cmd.Substring(4, 2), 16) + "ms";
                    break;
                case "SET_ALARM_STATUS":
                    // "DA" at position 2 means disabled; otherwise the three characters from
                    // position 2 must be EAM or EAL. Any other text appends nothing.
                    if (cmd.Substring(2, 2) == "DA")
                    {
                        comments += "\tSet Alarm Mode = Disabled";
                    }
                    else if (cmd.Substring(2, 3) == "EAM")
                        comments += "\tSet Alarm Mode = Momentary";
                    else if (cmd.Substring(2, 3) == "EAL")
                        comments += "\tSet Alarm Mode = Latch";
                    break;


                case "SET_LOW_ALARM_LIMIT":
                    // The limit is the text between the first four and the last three characters,
                    // shown without parsing.
                    comments +="\tLow Alarm Limit = " + cmd.Substring(4, cmd.Length - 7);
                    break;
                case "SET_HIGH_ALARM_LIMIT":
                    comments += "\tHigh Alarm Limit = " + cmd.Substring(4, cmd.Length - 7);
                    break;
                case "DO_POWER_ON_SAFE_VALUE":
                    // Characters 3–4 hold the power-on value and characters 5–6 hold the safe
                    // value, both shown as hex text.
                    comments +="\tDO Power On Value= &" + cmd.Substring(3, 2) + "h" + "\tDO Safe Value = &" + cmd.Substring(5, 2) + "h";
                    break;
                case "SET_WDT_STATUS_TIMER":
                    // The timeout is read only when character 4 is "1". Characters 5–6 are parsed
                    // as a decimal number with Var.provider and divided by 10. Example: "25" gives
                    // 2.5Sec.
                    if (cmd.Substring(4, 1) == "1")
                    {
                        comments += "\tEnable Host Watchdog";
                        comments += "\n\tWatchdog Timeout = &" + (Convert.ToSingle(cmd.Substring(5, 2), Var.provider) / 10).ToString() + "Sec";
                    }
                    else
                        comments += "\tDisable Host Watchdog";
                    break;
                // Recognised title with nothing to describe, so the result stays empty.
                case "CLEAR_WDT_FLAG":
                    break;

                case "CH0_ALARM_MODE":
                case "CH1_ALARM_MODE":
                case "CH2_ALARM_MODE":
                case "CH3_ALARM_MODE":
                case "CH4_ALARM_MODE":
                case "CH5_ALARM_MODE":
                case "CH6_ALARM_MODE":
                case "CH7_ALARM_MODE":
                    // Same DA / EAM / EAL test as SET_ALARM_STATUS. The channel label is the first
                    // three title characters ("CH0" to "CH7").
                    if (cmd.Substring(2, 2) == "DA")
                    {
                        comments += "\tSet " + cmdTitle.Substring(0, 3) + " Alarm Disabled";
                    }
                    else if (cmd.Substring(2, 3) == "EAM")
                        comments +="\tSet " + cmdTitle.Substring(0, 3) + " Alarm Momentary";
                    else if (cmd.Substring(2, 3) == "EAL")
                        comments +="\tSet " + cmdTitle.Substring(0, 3) + " Alarm Latch";
                    break;

                case "CH0_LOW_ALARM_LIMIT":
                case "CH1_LOW_ALARM_LIMIT":
                case "CH2_LOW_ALARM_LIMIT":
                case "CH3_LOW_ALARM_LIMIT":
                case "CH4_LOW_ALARM_LIMIT":
                case "CH5_LOW_ALARM_LIMIT":
                case "CH6_LOW_ALARM_LIMIT":
                case "CH7_LOW_ALARM_LIMIT":
                    // As with the module-wide limits, the value is the text left after dropping
                    // four leading and three trailing characters.
                    comments +="\tSet " + cmdTitle.Substring(0, 3) + "Low Alarm Limit = " + cmd.Substring(4, cmd.Length - 7);
                    break;
                case "CH0_HIGH_ALARM_LIMIT":
                case "CH1_HIGH_ALARM_LIMIT":
                case "CH2_HIGH_ALARM_LIMIT":
                case "CH3_HIGH_ALARM_LIMIT":
                case "CH4_HIGH_ALARM_LIMIT":
                case "CH5_HIGH_ALARM_LIMIT":
                case "CH6_HIGH_ALARM_LIMIT":
                case "CH7_HIGH_ALARM_LIMIT":
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + "High Alarm Limit = " + cmd.Substring(4, cmd.Length - 7);
                    break;
                // Recognised title with nothing to describe, so the result stays empty.
                case "SET_DI_COUNTER_EDGE":
                    break;
                case "CH0_TEMPERATURE_OFFSET":
                case "CH1_TEMPERATURE_OFFSET":
                case "CH2_TEMPERATURE_OFFSET":
                case "CH3_TEMPERATURE_OFFSET":
                case "CH4_TEMPERATURE_OFFSET":
                case "CH5_TEMPERATURE_OFFSET":
                case "CH6_TEMPERATURE_OFFSET":
                case "CH7_TEMPERATURE_OFFSET":
                case "CH8_TEMPERATURE_OFFSET":
                case "CH9_TEMPERATURE_OFFSET":
                    // Characters 7–8 are parsed as decimal and divided by 10. Example: "15" gives
                    // 1.5.
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + "Temperature Offset = " + (Convert.ToSingle(cmd.Substring(7, 2), Var.provider) / 10).ToString();
                    break;
                case "CH0_LOW_ALARM":
                case "CH1_LOW_ALARM":
                case "CH2_LOW_ALARM":
                case "CH3_LOW_ALARM":
                case "CH4_LOW_ALARM":
                case "CH5_LOW_ALARM":
                case "CH6_LOW_ALARM":
                case "CH7_LOW_ALARM":

                    // "DL" at position 2 disables the low alarm. Otherwise the mode letter sits
                    // three characters from the end and the DO channel is the last character. The
                    // limit is what remains after dropping four leading and five trailing
                    // characters. Example: for a 15-character command the limit is characters 4–9,
                    // the mode is character 12 and the DO channel is character 14. A mode letter
                    // other than M or L appends nothing.
                    if (cmd.Substring(2, 2) == "DL")
                    {
                        comments += "\tSet " + cmdTitle.Substring(0, 3) + " Low Alarm Disabled";
                    }
                    else
                    {
                        if (cmd.Substring(cmd.Length - 3, 1) == "M")
                        {
                            comments +="\tSet " + cmdTitle.Substring(0, 3)
                                + " Low Alarm Limit = " + cmd.Substring(4, cmd.Length - 9)
                                + "; Alarm Mode = Momentary; With DO CH" + cmd.Substring(cmd.Length - 1, 1);
                        }
                        else if (cmd.Substring(cmd.Length - 3, 1) == "L")
                        {
                            comments +="\tSet " + cmdTitle.Substring(0, 3)
                                + " Low Alarm Limit = " + cmd.Substring(4, cmd.Length - 9)
                                + "; Alarm Mode = Latch; With DO CH" + cmd.Substring(cmd.Length - 1, 1);
                        }
                    }
                    break;

                case "CH0_HIGH_ALARM":
                case "CH1_HIGH_ALARM":
                case "CH2_HIGH_ALARM":
                case "CH3_HIGH_ALARM":
                case "CH4_HIGH_ALARM":
                case "CH5_HIGH_ALARM":
                case "CH6_HIGH_ALARM":
                case "CH7_HIGH_ALARM":
                    // Same layout as the low alarm case, with "DH" as the disable marker.
                    if (cmd.Substring(2, 2) == "DH")
                    {
                        comments +="\tSet " + cmdTitle.Substring(0, 3) + " High Alarm Disabled";
                    }
                    else
                    {
                        if (cmd.Substring(cmd.Length - 3, 1) == "M")
                        {
                            comments += "\tSet " + cmdTitle.Substring(0, 3)
                                + " High Alarm Limit = " + cmd.Substring(4, cmd.Length - 9)
                                + "; Alarm Mode = Momentary; With DO CH" + cmd.Substring(cmd.Length - 1, 1);
                        }
                        else if (cmd.Substring(cmd.Length - 3, 1) == "L")
                        {
                            comments += "\tSet " + cmdTitle.Substring(0, 3)
                                + " High Alarm Limit = " + cmd.Substring(4, cmd.Length - 9)
                                + "; Alarm Mode = Latch; With DO CH" + cmd.Substring(cmd.Length - 1, 1);
                        }
                    }
                    break;
                case "TEMPERATURE_FORMAT":
                    // Only "C" at position 3 selects Celsius; every other character falls to
                    // Fahrenheit.
                    if (cmd.Substring(3, 1) == "C")
                        comments += "\tSet Display Format As Celsius Scales";
                    else
                        comments += "\tSet Display Format As Fahrenheit Scales";
                    break;
                case "T70_USER_DEFINE_VALUE_A":
                case "T70_USER_DEFINE_VALUE_B":
                case "T70_USER_DEFINE_VALUE_C":
                case "T71_USER_DEFINE_VALUE_A":
                case "T71_USER_DEFINE_VALUE_B":
                case "T71_USER_DEFINE_VALUE_C":
                case "T72_USER_DEFINE_VALUE_A":
                case "T72_USER_DEFINE_VALUE_B":
                case "T72_USER_DEFINE_VALUE_C":
                case "T73_USER_DEFINE_VALUE_A":
                case "T73_USER_DEFINE_VALUE_B":
                case "T73_USER_DEFINE_VALUE_C":
                case "T74_USER_DEFINE_VALUE_A":
                case "T74_USER_DEFINE_VALUE_B":
                case "T74_USER_DEFINE_VALUE_C":
                case "T75_USER_DEFINE_VALUE_A":
                case "T75_USER_DEFINE_VALUE_B":
                case "T75_USER_DEFINE_VALUE_C":
                case "T76_USER_DEFINE_VALUE_A":
                case "T76_USER_DEFINE_VALUE_B":
                case "T76_USER_DEFINE_VALUE_C":
                case "T77_USER_DEFINE_VALUE_A":
                case "T77_USER_DEFINE_VALUE_B":
                case "T77_USER_DEFINE_VALUE_C":
                    // Characters 5–6 give the type code, the last character names the coefficient
                    // (A, B or C), and the eight characters from position 8 give its hex value.
                    comments += "\tSet User Define Type Code &" + cmd.Substring(5, 2) + "h Steinhart coefficient " + cmd.Substring(cmd.Length - 1, 1)+" = &"+cmd.Substring(8,8)+"h";
                    break;
                case "SET_LED_MODE":
                    // "1" at position 3 means module control; any other character means host
                    // control.
                    if (cmd.Substring(3, 1) == "1")
                        comments += "\tSet Led Mode = Module Control";
                    else
                        comments += "\tSet Led Mode = Host Control";
                    break;
                case "CHANNEL_SELECTED":
                    // "2" is the combined-channel choice; any other character is printed as the
                    // channel number itself.
                    if (cmd.Substring(3, 1) == "2")
                        comments += "\tSelect Channel = CH0 and CH1";
                    else
                        comments += "\tSelect Channel = " + cmd.Substring(3, 1);
                    break;
                case "EXCITATION_AO":
                    // Drops three characters from each end and shows the remainder.
                    comments += "\tExcitation Voltage = " + cmd.Substring(3, cmd.Length - 6);
                    break;
                // Recognised title with nothing to describe, so the result stays empty.
                case "AO_POWER_ON_VALUE":
                    break;
                case "7014_LINEAR_MAPPING_STATUS":
                case "LINEAR_MAPPING_STATUS":
                    // "1" at position 3 enables the mapping; anything else reads as disabled.
                    if (cmd.Substring(3, 1) == "1")
                        comments += "\tEnable Linear Mapping";
                    else
                        comments += "\tDisable Linear Mapping";
                    break;
                case "7014_SOURCE_LINEAR_MAP":
                case "7016_SOURCE_LINEAR_MAP":
                    comments += "\tSource Linear Mapping = " + cmd.Substring(3, cmd.Length - 6);
                    break;
                case "7014_TARGET_LINEAR_MAP":
                case "7016_TARGET_LINEAR_MAP":
                    comments += "\tTarget Linear Mapping = " + cmd.Substring(3, cmd.Length - 6);
                    break;
                case "CH0_LO_SOURCE_LINEAR_MAP":
                case "CH1_LO_SOURCE_LINEAR_MAP":
                    // The per-channel mapping commands carry a longer prefix, so six leading and
                    // three trailing characters are dropped.
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + " Low Source Linear Mapping = " + cmd.Substring(6, cmd.Length - 9);
                    break;
                case "CH0_HI_SOURCE_LINEAR_MAP":
                case "CH1_HI_SOURCE_LINEAR_MAP":
                    comments += "\tSet " + cmdTitle.Substring(0, 3)+ " High Source Linear Mapping = " + cmd.Substring(6, cmd.Length - 9);
                    break;
                case "CH0_LO_TARGET_LINEAR_MAP":
                case "CH1_LO_TARGET_LINEAR_MAP":
                    comments +="\tSet " + cmdTitle.Substring(0, 3) + " Low Target Linear Mapping = " + cmd.Substring(6, cmd.Length - 9);
                    break;
                case "CH0_HI_TARGET_LINEAR_MAP":
                case "CH1_HI_TARGET_LINEAR_MAP":
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + " High Target Linear Mapping = " + cmd.Substring(6, cmd.Length - 9);
                    break;

                case "SINGLEENDED_DIFFERENTIAL":
                    // "1" at position 3 is single-ended; any other character is shown as
                    // differential.
                    if (cmd.Substring(3, 1) == "1")
                        comments += "\tSingle Ended Mode";
                    else
                        comments += "\tDifferential Mode";
                    break;
                case "CJC_ENABLE_STATUS":
                    // "1" at position 3 enables the offset; any other character disables it.
                    if (cmd.Substring(3, 1) == "1")
                        comments += "\tEnable CJC Offset";
                    else
                        comments += "\tDisable CJC Offset";
                    break;
                case "MODULE_CJC_OFFSET":
                    // Character 3 is printed as the sign, followed by four hex digits scaled by
                    // 1/100. Example: "+0032" gives "+" and 0x32 = 50 / 100 = 0.5. Convert.ToInt16
                    // with base 16 reads 8000–FFFF as negative values.
                    comments += "\tSet Module CJC Offset = "
                             + cmd.Substring(3, 1) + ((Convert.ToInt16(cmd.Substring(4, 4), 16) / (float)100));
                    break;
                case "CH0_CJC_OFFSET":
                case "CH1_CJC_OFFSET":
                case "CH2_CJC_OFFSET":
                case "CH3_CJC_OFFSET":
                case "CH4_CJC_OFFSET":
                case "CH5_CJC_OFFSET":
                case "CH6_CJC_OFFSET":
                case "CH7_CJC_OFFSET":
                case "CH8_CJC_OFFSET":
                case "CH9_CJC_OFFSET":
                    // Modules whose ID contains either of the two tested substrings scale by
                    // 1/100, and all others by 1/10. So "+0032" reads as 0.5 on the first group
                    // and 5 on the rest.
                    if ((io.module.ID.IndexOf("7019") >= 0) || (io.module.ID.IndexOf("8019") >= 0))
                        comments += "\tSet " + cmdTitle.Substring(0, 3) + "CJC Offset = " + cmd.Substring(3, 1)
                             + (Convert.ToInt16(cmd.Substring(4, 4), 16) / (float)100);
                    else
                        comments += "\tSet " + cmdTitle.Substring(0, 3) + "CJC Offset = " + cmd.Substring(3, 1)
                             + (Convert.ToInt16(cmd.Substring(4, 4), 16) / (float)10);
                    break;

                case "CH0_SET_RANGE_SLEW":
                case "CH1_SET_RANGE_SLEW":
                case "CH2_SET_RANGE_SLEW":
                case "CH3_SET_RANGE_SLEW":
                case "CH4_SET_RANGE_SLEW":
                case "CH5_SET_RANGE_SLEW":
                case "CH6_SET_RANGE_SLEW":
                case "CH7_SET_RANGE_SLEW":
                    Int16 RANGE = 0;
                    Int16 SLEW_RATE = 0;

                    // For one module ID the range is two hex digits at positions 4–5 and the slew
                    // index is at position 6. For every other module the range is a single hex
                    // digit at position 4 with 0x30 added, and the slew index is at position 5.
                    // Example: "5" becomes 0x35.
                    if (io.module.ID == "87026P")
                    {
                        RANGE = Convert.ToInt16(cmd.Substring(4, 2), 16);
                        SLEW_RATE = Convert.ToInt16(cmd.Substring(6, 1), 16);
                    }
                    else
                    {
                        RANGE = (Int16)(Convert.ToInt16(cmd.Substring(4, 1), 16) + 0x30);
                        SLEW_RATE = Convert.ToInt16(cmd.Substring(5, 1), 16);
                    }

                    // Range codes 0x30, 0x31 and 0x36 take their slew text from the current table,
                    // and every other code from the voltage table. Both branches index gsRangeCode
                    // with the full range code.
                    switch (RANGE)
                    {
                        case 0x30:
                        case 0x31:
                        case 0x36:
                            comments +="\tSet " + cmdTitle.Substring(0, 3)
                                + "Type Code = " + Var.gsRangeCode[RANGE]
                                + "; Slew Rate =" + Var.gsSlewRate_Current[SLEW_RATE];
                            break;
                        default:
                            comments += "\tSet " + cmdTitle.Substring(0, 3)
                                + "Type Code = " + Var.gsRangeCode[RANGE]
                                + "; Slew Rate =" + Var.gsSlewRate_Voltage[SLEW_RATE];
                            break;
                    }
                    break;

                case "CH0_AO_SAFE_VALUE_EEP":
                case "CH1_AO_SAFE_VALUE_EEP":
                case "CH2_AO_SAFE_VALUE_EEP":
                case "CH3_AO_SAFE_VALUE_EEP":
                case "CH4_AO_SAFE_VALUE_EEP":
                case "CH5_AO_SAFE_VALUE_EEP":
                case "CH6_AO_SAFE_VALUE_EEP":
                case "CH7_AO_SAFE_VALUE_EEP":
                    // The value is the text left after dropping five leading and three trailing
                    // characters.
                    comments +="\tSet " + cmdTitle.Substring(0, 3) + "AO Safe Value = " + cmd.Substring(5, cmd.Length - 8);
                    break;

                case "CH0_AO_POWER_ON_VALUE_EEP":
                case "CH1_AO_POWER_ON_VALUE_EEP":
                case "CH2_AO_POWER_ON_VALUE_EEP":
                case "CH3_AO_POWER_ON_VALUE_EEP":
                case "CH4_AO_POWER_ON_VALUE_EEP":
                case "CH5_AO_POWER_ON_VALUE_EEP":
                case "CH6_AO_POWER_ON_VALUE_EEP":
                case "CH7_AO_POWER_ON_VALUE_EEP":
                    comments +="\tSet " + cmdTitle.Substring(0, 3) + "AO Power On Value = " + cmd.Substring(5, cmd.Length - 8);
                    break;

                case "SET_DO_SAFE_VALUE_EEP":
                    // The value is the text left after dropping four leading and three trailing
                    // characters.
                    comments += "\tSet DO Safe Value = " + cmd.Substring(4, cmd.Length - 7);
                    break;
                case "SET_DO_POWER_ON_VALUE_EEP":
                    comments += "\tSet DO Power On Value = " + cmd.Substring(4, cmd.Length - 7);
                    break;
                case "DOPWM_MODE":
                    string[] PWM_FREQUENCY = new string[]{
                            "DO PWM None","DO PWM Frequency = 12.5KHz; Duty = 12.5%", "DO PWM Frequency = 25KHz; Duty = 25%",
                            "DO PWM Frequency = 50KHz; Duty = 37.5%","DO PWM Frequency = 50KHz; Duty = 50%",
                            "DO PWM Frequency = 50KHz; Duty = 62.5%","DO PWM Frequency = 50KHz; Duty = 75%",
                            "DO PWM Frequency = 50KHz; Duty = 87.5%"};
                    // Characters 4–5 select the pattern for CH8–CH15 and characters 6–7 select it
                    // for CH0–CH7. Both are hex indices into the eight-entry table, so each must
                    // be 0–7.
                    Int16 tmp = Convert.ToInt16(cmd.Substring(4, 2), 16);
                    Int16 tmp1 = Convert.ToInt16(cmd.Substring(6, 2), 16);
                    comments += "\tSet DO CH0 ~ CH7 " + PWM_FREQUENCY[tmp1]
                     + "\tSet DO CH8 ~ CH15 " + PWM_FREQUENCY[tmp];
                    break;
                case "INPUT_MODE":
                    // Characters "0"–"3" select the isolation pair; any other character appends
                    // nothing.
                    switch (cmd.Substring(3, 1))
                    {
                        case "0":
                            comments += "\tInput Mode = CH0:NON-ISOLATED; CH1:NON-ISOLATED";
                            break;
                        case "1":
                            comments += "\tInput Mode = CH0:    ISOLATED; CH1:    ISOLATED";
                            break;
                        case "2":
                            comments += "\tInput Mode = CH0:NON-ISOLATED; CH1:    ISOLATED";
                            break;
                        case "3":
                            comments += "\tInput Mode = CH0:    ISOLATED; CH1:NON-ISOLATED";
                            break;
                    }
                    break;

                case "LOW_TRIGGER_LEVEL":
                    // Two decimal digits divided by 10 and printed with one decimal place.
                    // Example: "25" gives 2.5V.
                    comments += "\tLow Trigger Level = " + string.Format("{0:0.0}", (Convert.ToInt16(cmd.Substring(4, 2)) / 10.0)) + "V";
                    break;
                case "HIGH_TRIGGER_LEVEL":
                    comments += "\tHigh Trigger Level = " + string.Format("{0:0.0}", (Convert.ToInt16(cmd.Substring(4, 2)) / 10.0)) + "V";
                    break;

                case "FILTER_STATUS":
                    // One decimal digit at position 3 is used as an index into Var.checksumStr.
                    comments += "\t Filter Status = " + Var.checksumStr[Convert.ToInt16(cmd.Substring(3, 1))];
                    break;
                case "LOW_LEVEL_MIN_WIDTH":
                    // Five characters from position 4 are shown without parsing.
                    comments += "\tLow Level Minimum Width = " + cmd.Substring(4, 5) + "us";
                    break;
                case "HIGH_LEVEL_MAX_WIDTH":
                    comments += "\tHigh Level Maximum Width = " + cmd.Substring(4, 5) + "us";
                    break;
                case "GATE_MODE":
                    // One decimal digit at position 3 is used as an index into Var.cfGateModeStr.
                    comments += "\tGate Mode = " + Var.cfGateModeStr[Convert.ToInt16(cmd.Substring(3, 1))];
                    break;
                case "CF_ALARM_MODE":
                    comments += "\tAlarm Mode = " + cmd.Substring(3, 1);
                    // Updates both the local copy and the static field, so later
                    // CH0/CH1_CF_ALARM_* commands in this or following calls are read under this
                    // mode. The digit is shown before it is parsed, so a non-digit throws after
                    // the text has been built but before it is returned.
                    CF_ALARM_MODE = Convert.ToInt16(cmd.Substring(3, 1));
                    lastCfAlarmMode = CF_ALARM_MODE;
                    break;
                case "CF_DO_OUTPUT":
                    // The digit at position 5 is a two-bit mask: bit 0 is DO0 and bit 1 is DO1.
                    // Example: "2" means DO0 OFF and DO1 ON. Digits outside 0–3 append nothing.
                    switch (cmd.Substring(5, 1))
                    {
                        case "0":
                            comments += "\tDO Output = DO0: OFF; DO1: OFF";
                            break;
                        case "1":
                            comments += "\tDO Output = DO0: ON; DO1: OFF";
                            break;
                        case "2":
                            comments += "\tDO Output = DO0: OFF; DO1: ON";
                            break;
                        case "3":
                            comments += "\tDO Output = DO0: ON; DO1: ON";
                            break;
                    }
                    break;
                case "CH0_CF_ALARM_VALUE":
                case "CH1_CF_ALARM_VALUE":
                    // When the mode is nonzero, CH0 holds the high alarm and CH1 the high-high
                    // alarm. In mode 0 each channel keeps a generic per-channel label. The value
                    // is always eight characters from position 4.
                    if (CF_ALARM_MODE != 0)
                    {
                        if (cmdTitle.Substring(0, 3) == "CH0")
                        {
                            comments += "\tHigh Alarm Value = &" + cmd.Substring(4, 8) + "h";
                        }
                        else
                        {
                            comments += "\tHigh-High Alarm Value = &" + cmd.Substring(4, 8) + "h";
                        }
                    }
                    else
                        comments += "\tALARM_VALUE_" + cmdTitle.Substring(0, 3) + " = &" + cmd.Substring(4, 8) + "h";
                    break;
                case "CH0_CF_ALARM_STATUS":
                case "CH1_CF_ALARM_STATUS":
                    // In mode 0 only "E" at position 2 counts as enabled. In other modes "D"
                    // disables, and EAM or EAL select momentary or latch; any other text appends
                    // nothing.
                    if (CF_ALARM_MODE == 0)
                    {
                        if (cmd.Substring(2, 1) == "E")
                            comments += "\tALARM_STATUS_" + cmdTitle.Substring(0, 3) + " = ENABLE_ALARM";
                        else
                            comments += "\tALARM_STATUS_" + cmdTitle.Substring(0, 3) + " = DISABLE_ALARM";
                    }
                    else
                    {
                        if (cmd.Substring(2, 1) == "D")
                            comments += "\tALARM_STATUS = DISABLE_ALARM";
                        else if (cmd.Substring(2, 3) == "EAM")
                            comments += "\tALARM_STATUS = MOMENTARY_ALARM";
                        else if (cmd.Substring(2, 3) == "EAL")
                            comments += "\tALARM_STATUS = LATCH_ALARM";
                    }
                    break;
                case "CH0_ENCODER_MODE":
                case "CH1_ENCODER_MODE":
                case "CH2_ENCODER_MODE":
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + "Encoder Mode = " + cmd.Substring(4, 1);
                    break;
                case "MODULE_XOR":
                    comments += "\tSet Module XOR = " + cmd.Substring(3, 2);
                    break;
                case "CH0_COUNT_STATUS":
                case "CH1_COUNT_STATUS":
                    // One decimal digit at position 4 is used as an index into Var.checksumStr.
                    comments +="\tSet " + cmdTitle.Substring(0, 3) + "Counter Status = " + Var.checksumStr[Convert.ToInt16(cmd.Substring(4, 1))];
                    break;

                // Recognised title with nothing to describe, so the result stays empty.
                case "CH0_RESET_COUNTER":
                case "CH1_RESET_COUNTER":
                case "CH2_RESET_COUNTER":
                case "CH3_RESET_COUNTER":
                case "CH4_RESET_COUNTER":
                case "CH5_RESET_COUNTER":
                case "CH6_RESET_COUNTER":
                case "CH7_RESET_COUNTER":
                    break;
                case "CH0_MAX_COUNTER":
                case "CH1_MAX_COUNTER":
                case "CH2_MAX_COUNTER":
                case "CH3_MAX_COUNTER":
                case "CH4_MAX_COUNTER":
                case "CH5_MAX_COUNTER":
                case "CH6_MAX_COUNTER":
                case "CH7_MAX_COUNTER":
                    // Eight characters from position 4 are shown as hex text.
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + "Maximum Countrer = &" + cmd.Substring(4, 8) + "h";
                    break;
                case "CH0_PRESET_COUNTER":
                case "CH1_PRESET_COUNTER":
                case "CH2_PRESET_COUNTER":
                case "CH3_PRESET_COUNTER":
                case "CH4_PRESET_COUNTER":
                case "CH5_PRESET_COUNTER":
                case "CH6_PRESET_COUNTER":
                case "CH7_PRESET_COUNTER":
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + "Preset Counter = &" + cmd.Substring(4, 8) + "h";
                    break;
                case "CH0_LOWPASS_FILTERTIME":
                case "CH1_LOWPASS_FILTERTIME":
                case "CH2_LOWPASS_FILTERTIME":
                case "CH3_LOWPASS_FILTERTIME":
                case "CH4_LOWPASS_FILTERTIME":
                case "CH5_LOWPASS_FILTERTIME":
                case "CH6_LOWPASS_FILTERTIME":
                case "CH7_LOWPASS_FILTERTIME":
                    // Eight characters from position 4 are shown with an "h" suffix.
                    comments += "\tSet " + cmdTitle.Substring(0, 3) + "Low Pass Filter Time = " + cmd.Substring(4, 8) + "h";
                    break;
                case "MODULE_FREQMODE":
                    string[] FREQUENCY_MODE = { "Normal", "High Speed" };
                    // Two hex digits are expanded into bts by Utility.toBinary. Each entry is then
                    // used as an index into the two-entry mode table, so it must be 0 or 1. Every
                    // channel, the last one included, is followed by ", ".
                    UInt16 freqMode = Convert.ToUInt16(cmd.Substring(4, 2), 16);
                    Utility.toBinary((UInt32)freqMode, (Int16)8, bts);
                    comments += "\tFrequency Mode ";
                    for (int i = 0; i < 8; i++)
                    {
                        comments += "CH" + i.ToString() + " " + FREQUENCY_MODE[bts[i]] + ", ";
                    }
                    break;
                case "MODULE_FREQTIMEOUT":
                    // Parsed as decimal, not hex, then divided by 10. Example: "05" gives 0.5.
                    UInt16 data1 = Convert.ToUInt16(cmd.Substring(4, 2));
                    comments += "\tSet Module Frequency Timeout " + (data1 / 10f).ToString() + "Second";
                    break;
                case "MODULE_STOPONOVERFLOW":
                    // Same bit expansion as MODULE_FREQMODE, with each entry used as an index into
                    // Var.checksumStr for channels 0–7.
                    ushort data2 = Convert.ToUInt16(cmd.Substring(4, 2), 16);
                    Utility.toBinary((UInt32)data2, (Int16)8, bts);
                    comments += "\tCounting Stop When Overflow ";
                    for (int i = 0; i < 8; i++)
                    {
                        comments += "CH" + i.ToString() + " " + Var.checksumStr[bts[i]] + ", ";
                    }
                    break;
                case "BATTERY_BACKUP_STATUS":
                    UInt16 data3 = Convert.ToUInt16(cmd.Substring(4, 2), 16);
                    // Counter channels take precedence over AO channels, and the loop runs over
                    // that many channels. Because bts has eight entries, the count must be at most
                    // 8. When both counts are 0, nothing is appended.
                    if (io.module.cfCh > 0)
                    {
                        Utility.toBinary((UInt32)data3, (Int16)8, bts);
                        comments += "\tDI Alarm Status ";
                        for (int i = 0; i < io.module.cfCh; i++)
                        {
                            comments += "CH" + i.ToString() + " " + Var.checksumStr[bts[i]] + ", ";
                        }
                    }
                    else if (io.module.aoCh > 0)
                    {
                        Utility.toBinary((UInt32)data3, (Int16)8, bts);
                        comments += "\tDI Alarm Status ";
                        for (int i = 0; i < io.module.aoCh; i++)
                        {
                            comments += "CH" + i.ToString() + " " + Var.checksumStr[bts[i]] + ", ";
                        }
                    }
                    break;
                case "CH0_PWM_FREQUENCY":
                case "CH1_PWM_FREQUENCY":
                case "CH2_PWM_FREQUENCY":
                case "CH3_PWM_FREQUENCY":
                case "CH4_PWM_FREQUENCY":
                case "CH5_PWM_FREQUENCY":
                case "CH6_PWM_FREQUENCY":
                case "CH7_PWM_FREQUENCY":
                    // Six characters from position 5 are shown as hertz without parsing.
                    comments += "\t" + cmdTitle.Substring(0, 3) + "PWM Frequency = " + cmd.Substring(5, 6) + "Hz";
                    break;
                case "CH0_PWM_DUTY":
                case "CH1_PWM_DUTY":
                case "CH2_PWM_DUTY":
                case "CH3_PWM_DUTY":
                case "CH4_PWM_DUTY":
                case "CH5_PWM_DUTY":
                case "CH6_PWM_DUTY":
                case "CH7_PWM_DUTY":
                    // Four characters from position 5 are shown as a percentage.
                    comments += "\t" + cmdTitle.Substring(0, 3) + "PWM Duty = " + cmd.Substring(5, 4) + "%";
                    break;
                case "CH0_PWM_PULSECNT":
                case "CH1_PWM_PULSECNT":
                case "CH2_PWM_PULSECNT":
                case "CH3_PWM_PULSECNT":
                case "CH4_PWM_PULSECNT":
                case "CH5_PWM_PULSECNT":
                case "CH6_PWM_PULSECNT":
                case "CH7_PWM_PULSECNT":
                    // Four characters from position 5 are shown as hex text.
                    comments += "\t" + cmdTitle.Substring(0, 3) + "PWM Pulse Count = &" + cmd.Substring(5, 4) + "h";
                    break;
                case "CH0_PWM_PULSEMODE":
                case "CH1_PWM_PULSEMODE":
                case "CH2_PWM_PULSEMODE":
                case "CH3_PWM_PULSEMODE":
                case "CH4_PWM_PULSEMODE":
                case "CH5_PWM_PULSEMODE":
                case "CH6_PWM_PULSEMODE":
                case "CH7_PWM_PULSEMODE":
                    // "0" at position 5 is burst; any other character is continuous.
                    if (cmd.Substring(5, 1) == "0")
                        comments += "\t" + cmdTitle.Substring(0, 3) + "PWM Pulse Mode = Burst";
                    else
                        comments += "\t" + cmdTitle.Substring(0, 3) + "PWM Pulse Mode = Continuous";
                    break;
                case "CH0_PWM_TRIGSTATE":
                case "CH1_PWM_TRIGSTATE":
                case "CH2_PWM_TRIGSTATE":
                case "CH3_PWM_TRIGSTATE":
                case "CH4_PWM_TRIGSTATE":
                case "CH5_PWM_TRIGSTATE":
                case "CH6_PWM_TRIGSTATE":
                case "CH7_PWM_TRIGSTATE":
                    // The digits 0, 1 and 2 select disabled, start or stop; any other character
                    // appends nothing.
                    if (cmd.Substring(5, 1) == "0")
                        comments += "\t" + cmdTitle.Substring(0, 3) + "DI Trigger Disabled";
                    else if (cmd.Substring(5, 1) == "1")
                        comments += "\t" + cmdTitle.Substring(0, 3) + "DI Trigger To Start PWM";
                    else if (cmd.Substring(5, 1) == "2")
                        comments += "\t" + cmdTitle.Substring(0, 3) + "DI Trigger To Stop PWM";
                    break;
                case "CH0_PWM_SYNCSTATE":
                case "CH1_PWM_SYNCSTATE":
                case "CH2_PWM_SYNCSTATE":
                case "CH3_PWM_SYNCSTATE":
                case "CH4_PWM_SYNCSTATE":
                case "CH5_PWM_SYNCSTATE":
                case "CH6_PWM_SYNCSTATE":
                case "CH7_PWM_SYNCSTATE":
                    // One decimal digit at position 5 is used as an index into Var.checksumStr.
                    comments += "\t" + cmdTitle.Substring(0, 3) + "PWM Synchornize = " + Var.checksumStr[Convert.ToInt16(cmd.Substring(5, 1))];
                    break;
                // Recognised title with nothing to describe, so the result stays empty.
                case "SAVE_PWM":
                    break;
                case "MODULE_SAMPLERATE":
                    UInt16 sampRate = Convert.ToUInt16(cmd.Substring(3, 2), 16);
                    // Only bit 0x10 of the two hex digits is tested. Example: "10" gives 10Hz, and
                    // "00" or "0F" give 2Hz.
                    if ((sampRate & 0x10) > 0)
                        comments += "\tSet AI Sample Rate = 10Hz";
                    else
                        comments += "\tSet AI Sample Rate = 2Hz";
                    break;
                case "HALF_BRIGDE":
                    UInt16 BRIGDE_Status = Convert.ToUInt16(cmd.Substring(4, 2), 16);
                    // The low two bits set the mode: bit 0 makes CH0 half-bridge and bit 1 makes
                    // CH1 half-bridge. Example: "02" gives CH0 full and CH1 half. Higher bits are
                    // ignored.
                    switch (BRIGDE_Status & 0x03)
                    {
                        case 0:
                            comments += "\tCH0: Full-Bridge Mode; CH1: Full-Bridge Mode";
                            break;
                        case 1:
                            comments += "\tCH0: Half-Bridge Mode; CH1: Full-Bridge Mode";
                            break;
                        case 2:
                            comments += "\tCH0: Full-Bridge Mode; CH1: Half-Bridge Mode";
                            break;
                        case 3:
                            comments += "\tCH0: Half-Bridge Mode; CH1: Half-Bridge Mode";
                            break;
                    }
                    break;
                // Both VW titles are recognised but append nothing.
                case "VW_FREQUENCY_INDEX":
                    break;
                case "VW_TRIGGER_TIME":
                    break;
                case "DI_CHALARM":
                    // sData1 is declared here, and its scope is the whole switch block. The
                    // following cases assign and reuse it, so moving or removing this declaration
                    // breaks those cases. Only the first three bit entries are described.
                    UInt16 sData1 = Convert.ToUInt16(cmd.Substring(4, 2), 16);
                    Utility.toBinary((UInt32)sData1, (Int16)8, bts);
                    comments += "\tDI Alarm Status ";
                    for (int i = 0; i < 3; i++)
                    {
                        comments += "CH" + i.ToString() + " " + Var.checksumStr[bts[i]] + ", ";
                    }
                    break;
                case "DI_CHSHORTALARM":
                    // Same three-entry expansion as DI_CHALARM, reusing sData1 and bts.
                    sData1 = Convert.ToUInt16(cmd.Substring(4, 2), 16);
                    Utility.toBinary((UInt32)sData1, (Int16)8, bts);
                    comments += "\tDI Short Alarm ";
                    for (int i = 0; i < 3; i++)
                    {
                        comments += "CH" + i.ToString() + " " + Var.checksumStr[bts[i]] + ", ";
                    }
                    break;
                case "ENABLE_DI_CONNECTION":
                    // One hex digit at position 5 is read. For the single-ID branch it is used as
                    // an index into Var.checksumStr, and for the three-ID branch as an index into
                    // the eight-entry pairing table, so it must be 0–7 there. Other modules append
                    // nothing.
                    sData1 = Convert.ToUInt16(cmd.Substring(5, 1), 16);
                    string[] DI_CONNETION = new string[]{
                        "[0] NONE","[1] 0001->0011->0111->1111","[2] 0001->0010->0100->1000",
                        "[3] 0011->0111->1111","[4] 0011->0101->1001","[5] 0010->0110->1110",
                        "[6] 0010->0100->1000","[7] 0001"};
                    if (io.module.ID == "LC101")
                        comments += "\t" + Var.checksumStr[sData1] + "DI Connection";
                    else if ((io.module.ID == "LC104") || (io.module.ID == "SC4104") || (io.module.ID == "SC6104"))
                    {
                        comments += "\tDI Pair Connection Mode " + DI_CONNETION[sData1];
                    }
                    break;
                case "SET_POWERON_DELAY":
                    // Four hex digits shown in decimal milliseconds. Example: "01F4" gives 500ms.
                    sData1 = Convert.ToUInt16(cmd.Substring(5, 4), 16);
                    comments += "\tDelay " + sData1.ToString() + "ms When Power On";
                    break;
            }

            // Empty when the title matched no case or when the matched case appended nothing.
            return comments;
        }
    }
}
