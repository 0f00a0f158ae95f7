/*
 * Builds, for one I/O module, the ordered list of named configuration commands used by auto
 * configuration in offline mode. The single method switches on the module's ID string, and each
 * supported ID appends title and command pairs to two caller-supplied lists in step, so the entry
 * at index i of ConfigTitle names the command at index i of ConfigCmd. Some pairs depend on the
 * firmware value from Utility.ToFirmware, on channel counts, on supportedProtocol or on the exact
 * ID, so one case can produce lists of different lengths. The lists are only appended to, never
 * cleared, and an unrecognized ID leaves them untouched and returns false.
 */
using System;
using System.Collections.Generic;

namespace LANNOTRA
{
    public static partial class OffLineIO
    {
        /// <summary>
        /// Load module configs for auto configuration on offline mode
        /// </summary>
        /// <param name="io">CIO to be loaded</param>
        /// <param name="ConfigTitle">List of config titles in this routine</param>
        /// <param name="ConfigCmd">List of config commands in this routine</param>
        /// <returns>Is the CIO's module ID supported in this routine</returns>
        static bool LoadAutoConfigInfo(CIO io, List<string> ConfigTitle, List<string> ConfigCmd)
        {
            // ret starts false and every case except default sets it true before appending
            // anything. The return value therefore tells the caller whether any pair was added:
            // every supported case appends at least one pair, MODULE_CONFIG first in each, and the
            // default case appends none.
            bool ret = false;
            // The switch compares strings ordinally and case-sensitively, so "7017f" or an ID with
            // a stray space falls to default. A null ID matches no label and also lands in
            // default, returning false with both lists untouched, while a null io throws
            // NullReferenceException at this line before any case runs. Stacked labels share one
            // body, and inside a body the exact ID or its prefix is tested again wherever members
            // of the group need different pairs.
            switch (io.module.ID)
            {
                // The stacked labels down to the first body all share it, so 87082 and every 7080
                // variant get the same four leading pairs; what follows them depends only on
                // io.TT, not on which of these IDs matched.
                case "87082":
                case "7080":
                case "7080B":
                case "7080BD":
                case "7080D":
                    ret = true;
                    // Each statement on these lines adds a title and then its command, one to each
                    // list, so both lists grow by one together. Adding to one list without the
                    // other would pair every later title with the wrong command for the rest of
                    // this module's list, because the only link between title and command is their
                    // shared index.
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501500A0021F");
                    ConfigTitle.Add("INPUT_MODE"); ConfigCmd.Add("24B021F");
                    ConfigTitle.Add("LOW_TRIGGER_LEVEL"); ConfigCmd.Add("241L0821F");
                    ConfigTitle.Add("HIGH_TRIGGER_LEVEL"); ConfigCmd.Add("241H2421F");
                    // When io.TT equals 81 the block below is skipped and the module ends with
                    // just the four pairs above; any other value adds 18 more, for 22 in total.
                    // Example: a 7080B with io.TT of 80 yields 22 entries, and the same ID with
                    // io.TT of 81 yields 4. No firmware or ID test takes part in this choice.
                    if (io.TT != 81)
                    {
                        // These 18 pairs cover filter, width, per-channel counter and alarm
                        // settings for channels 0 and 1. Their order here is their order in both
                        // lists, so any code that walks the lists by index sees FILTER_STATUS at
                        // index 4 when the lists were empty on entry.
                        ConfigTitle.Add("FILTER_STATUS"); ConfigCmd.Add("244121F");
                        ConfigTitle.Add("LOW_LEVEL_MIN_WIDTH"); ConfigCmd.Add("240L0000221F");
                        ConfigTitle.Add("HIGH_LEVEL_MAX_WIDTH"); ConfigCmd.Add("240H0000221F");
                        ConfigTitle.Add("CH0_MAX_COUNTER"); ConfigCmd.Add("2430FFFFFFFF21F");
                        ConfigTitle.Add("CH1_MAX_COUNTER"); ConfigCmd.Add("2431FFFFFFFF21F");
                        ConfigTitle.Add("CH0_PRESET_COUNTER"); ConfigCmd.Add("40P00000000021F");
                        ConfigTitle.Add("CH1_PRESET_COUNTER"); ConfigCmd.Add("40P10000000021F");
                        ConfigTitle.Add("CH0_COUNT_STATUS"); ConfigCmd.Add("2450121F");
                        ConfigTitle.Add("CH1_COUNT_STATUS"); ConfigCmd.Add("2451121F");
                        ConfigTitle.Add("CH0_RESET_COUNTER"); ConfigCmd.Add("246021F");
                        ConfigTitle.Add("CH1_RESET_COUNTER"); ConfigCmd.Add("246121F");
                        ConfigTitle.Add("GATE_MODE"); ConfigCmd.Add("24A221F");
                        ConfigTitle.Add("CF_ALARM_MODE"); ConfigCmd.Add("7EA021F");
                        ConfigTitle.Add("CF_DO_OUTPUT"); ConfigCmd.Add("40DO0021F");
                        ConfigTitle.Add("CH0_CF_ALARM_VALUE"); ConfigCmd.Add("40PAFFFFFFFF21F");
                        ConfigTitle.Add("CH1_CF_ALARM_VALUE"); ConfigCmd.Add("40SAFFFFFFFF21F");
                        ConfigTitle.Add("CH0_CF_ALARM_STATUS"); ConfigCmd.Add("40DA021F");
                        ConfigTitle.Add("CH1_CF_ALARM_STATUS"); ConfigCmd.Add("40DA121F");
                    }
                    break;

                // The 7083 variants get a fixed list of seven pairs with no firmware, TT or ID
                // test: the module configuration, then preset-counter entries for channels 0 to 2,
                // then encoder-mode entries for the same three channels, grouped by setting rather
                // than by channel.
                case "7083":
                case "7083B":
                case "7083BD":
                case "7083D":
                    ret = true;
                    // This MODULE_CONFIG command is the same one used by the 7080, 7084 and 7088
                    // bodies, so those four groups begin with an identical first pair even though
                    // everything after it differs.
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501500A0021F");
                    ConfigTitle.Add("CH0_PRESET_COUNTER"); ConfigCmd.Add("40P00000000021F");
                    ConfigTitle.Add("CH1_PRESET_COUNTER"); ConfigCmd.Add("40P10000000021F");
                    ConfigTitle.Add("CH2_PRESET_COUNTER"); ConfigCmd.Add("40P20000000021F");
                    ConfigTitle.Add("CH0_ENCODER_MODE"); ConfigCmd.Add("24D0021F");
                    ConfigTitle.Add("CH1_ENCODER_MODE"); ConfigCmd.Add("24D1021F");
                    ConfigTitle.Add("CH2_ENCODER_MODE"); ConfigCmd.Add("24D2021F");
                    break;

                // 87084 and 7084 share a fixed, unconditional list of 49 pairs covering eight
                // channels. Per-channel entries come in blocks, all eight input ranges, then all
                // eight filter times, and so on, so channel k's entry sits k places after the
                // first entry of its block.
                case "87084":
                case "7084":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501500A0021F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R5021F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R5021F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R5021F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R5021F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R5021F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R5021F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R5021F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R5021F");
                    // MODULE_XOR and FILTER_STATUS sit between the input-range block and the
                    // low-pass block; moving or removing either would change the index of every
                    // later pair in this module's list.
                    ConfigTitle.Add("MODULE_XOR"); ConfigCmd.Add("24X0021F");
                    ConfigTitle.Add("FILTER_STATUS"); ConfigCmd.Add("2440021F");
                    ConfigTitle.Add("CH0_LOWPASS_FILTERTIME"); ConfigCmd.Add("24000000121F");
                    ConfigTitle.Add("CH1_LOWPASS_FILTERTIME"); ConfigCmd.Add("24010000121F");
                    ConfigTitle.Add("CH2_LOWPASS_FILTERTIME"); ConfigCmd.Add("24020000121F");
                    ConfigTitle.Add("CH3_LOWPASS_FILTERTIME"); ConfigCmd.Add("24030000121F");
                    ConfigTitle.Add("CH4_LOWPASS_FILTERTIME"); ConfigCmd.Add("24040000121F");
                    ConfigTitle.Add("CH5_LOWPASS_FILTERTIME"); ConfigCmd.Add("24050000121F");
                    ConfigTitle.Add("CH6_LOWPASS_FILTERTIME"); ConfigCmd.Add("24060000121F");
                    ConfigTitle.Add("CH7_LOWPASS_FILTERTIME"); ConfigCmd.Add("24070000121F");
                    // These three module-wide entries separate the filter-time block from the
                    // max-counter block, so the counter blocks start at index 20 when the lists
                    // were empty on entry.
                    ConfigTitle.Add("MODULE_FREQMODE"); ConfigCmd.Add("40FH0021F");
                    ConfigTitle.Add("MODULE_FREQTIMEOUT"); ConfigCmd.Add("40FT0A21F");
                    ConfigTitle.Add("MODULE_STOPONOVERFLOW"); ConfigCmd.Add("40SCFF21F");
                    ConfigTitle.Add("CH0_MAX_COUNTER"); ConfigCmd.Add("2430FFFFFFFF21F");
                    ConfigTitle.Add("CH1_MAX_COUNTER"); ConfigCmd.Add("2431FFFFFFFF21F");
                    ConfigTitle.Add("CH2_MAX_COUNTER"); ConfigCmd.Add("2432FFFFFFFF21F");
                    ConfigTitle.Add("CH3_MAX_COUNTER"); ConfigCmd.Add("2433FFFFFFFF21F");
                    ConfigTitle.Add("CH4_MAX_COUNTER"); ConfigCmd.Add("2434FFFFFFFF21F");
                    ConfigTitle.Add("CH5_MAX_COUNTER"); ConfigCmd.Add("2435FFFFFFFF21F");
                    ConfigTitle.Add("CH6_MAX_COUNTER"); ConfigCmd.Add("2436FFFFFFFF21F");
                    ConfigTitle.Add("CH7_MAX_COUNTER"); ConfigCmd.Add("2437FFFFFFFF21F");
                    ConfigTitle.Add("CH0_PRESET_COUNTER"); ConfigCmd.Add("40P00000000021F");
                    ConfigTitle.Add("CH1_PRESET_COUNTER"); ConfigCmd.Add("40P10000000021F");
                    ConfigTitle.Add("CH2_PRESET_COUNTER"); ConfigCmd.Add("40P20000000021F");
                    ConfigTitle.Add("CH3_PRESET_COUNTER"); ConfigCmd.Add("40P30000000021F");
                    ConfigTitle.Add("CH4_PRESET_COUNTER"); ConfigCmd.Add("40P40000000021F");
                    ConfigTitle.Add("CH5_PRESET_COUNTER"); ConfigCmd.Add("40P50000000021F");
                    ConfigTitle.Add("CH6_PRESET_COUNTER"); ConfigCmd.Add("40P60000000021F");
                    ConfigTitle.Add("CH7_PRESET_COUNTER"); ConfigCmd.Add("40P70000000021F");
                    // A single ENABLE_COUNTSTATUS entry covers the whole module here, where the
                    // 7080 body uses separate CH0 and CH1 count-status entries with their own
                    // commands.
                    ConfigTitle.Add("ENABLE_COUNTSTATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CH0_RESET_COUNTER"); ConfigCmd.Add("246021F");
                    ConfigTitle.Add("CH1_RESET_COUNTER"); ConfigCmd.Add("246121F");
                    ConfigTitle.Add("CH2_RESET_COUNTER"); ConfigCmd.Add("246221F");
                    ConfigTitle.Add("CH3_RESET_COUNTER"); ConfigCmd.Add("246321F");
                    ConfigTitle.Add("CH4_RESET_COUNTER"); ConfigCmd.Add("246421F");
                    ConfigTitle.Add("CH5_RESET_COUNTER"); ConfigCmd.Add("246521F");
                    ConfigTitle.Add("CH6_RESET_COUNTER"); ConfigCmd.Add("246621F");
                    ConfigTitle.Add("CH7_RESET_COUNTER"); ConfigCmd.Add("246721F");
                    // BATTERY_BACKUP_STATUS is added before RESPONSE_DELAY_TIME, the same order
                    // used later by the 87028U, 7024U and 7028 bodies. Every RESPONSE_DELAY_TIME
                    // pair in this method carries the same command string, whatever the module
                    // family.
                    ConfigTitle.Add("BATTERY_BACKUP_STATUS"); ConfigCmd.Add("40BB0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87088 and 7088 get a fixed list of 80 pairs: module configuration, three
                // module-wide entries, eight-channel blocks for max counter, preset and reset, six
                // eight-channel PWM blocks, then watchdog, save and delay entries. No firmware or
                // ID test applies.
                case "87088":
                case "7088":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501500A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    // DI_REVERSE and DIO_CONFIG are added with the same command string here and in
                    // every other body that has both. The two entries differ only in title, so
                    // code that looks entries up by command instead of by index or title cannot
                    // tell them apart.
                    ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("CH0_MAX_COUNTER"); ConfigCmd.Add("2430FFFFFFFF21F");
                    ConfigTitle.Add("CH1_MAX_COUNTER"); ConfigCmd.Add("2431FFFFFFFF21F");
                    ConfigTitle.Add("CH2_MAX_COUNTER"); ConfigCmd.Add("2432FFFFFFFF21F");
                    ConfigTitle.Add("CH3_MAX_COUNTER"); ConfigCmd.Add("2433FFFFFFFF21F");
                    ConfigTitle.Add("CH4_MAX_COUNTER"); ConfigCmd.Add("2434FFFFFFFF21F");
                    ConfigTitle.Add("CH5_MAX_COUNTER"); ConfigCmd.Add("2435FFFFFFFF21F");
                    ConfigTitle.Add("CH6_MAX_COUNTER"); ConfigCmd.Add("2436FFFFFFFF21F");
                    ConfigTitle.Add("CH7_MAX_COUNTER"); ConfigCmd.Add("2437FFFFFFFF21F");
                    ConfigTitle.Add("CH0_PRESET_COUNTER"); ConfigCmd.Add("40P00000000021F");
                    ConfigTitle.Add("CH1_PRESET_COUNTER"); ConfigCmd.Add("40P10000000021F");
                    ConfigTitle.Add("CH2_PRESET_COUNTER"); ConfigCmd.Add("40P20000000021F");
                    ConfigTitle.Add("CH3_PRESET_COUNTER"); ConfigCmd.Add("40P30000000021F");
                    ConfigTitle.Add("CH4_PRESET_COUNTER"); ConfigCmd.Add("40P40000000021F");
                    ConfigTitle.Add("CH5_PRESET_COUNTER"); ConfigCmd.Add("40P50000000021F");
                    ConfigTitle.Add("CH6_PRESET_COUNTER"); ConfigCmd.Add("40P60000000021F");
                    ConfigTitle.Add("CH7_PRESET_COUNTER"); ConfigCmd.Add("40P70000000021F");
                    ConfigTitle.Add("CH0_RESET_COUNTER"); ConfigCmd.Add("246021F");
                    ConfigTitle.Add("CH1_RESET_COUNTER"); ConfigCmd.Add("246121F");
                    ConfigTitle.Add("CH2_RESET_COUNTER"); ConfigCmd.Add("246221F");
                    ConfigTitle.Add("CH3_RESET_COUNTER"); ConfigCmd.Add("246321F");
                    ConfigTitle.Add("CH4_RESET_COUNTER"); ConfigCmd.Add("246421F");
                    ConfigTitle.Add("CH5_RESET_COUNTER"); ConfigCmd.Add("246521F");
                    ConfigTitle.Add("CH6_RESET_COUNTER"); ConfigCmd.Add("246621F");
                    ConfigTitle.Add("CH7_RESET_COUNTER"); ConfigCmd.Add("246721F");
                    // The PWM settings come in six blocks of eight, one block per setting, each
                    // ordered channel 0 to 7. With the four leading entries and the three counter
                    // blocks before them, CH0_PWM_FREQUENCY lands at index 28 when the lists were
                    // empty on entry, and CH0_PWM_DUTY eight places later at index 36.
                    ConfigTitle.Add("CH0_PWM_FREQUENCY"); ConfigCmd.Add("24C0F00100021F");
                    ConfigTitle.Add("CH1_PWM_FREQUENCY"); ConfigCmd.Add("24C1F00100021F");
                    ConfigTitle.Add("CH2_PWM_FREQUENCY"); ConfigCmd.Add("24C2F00100021F");
                    ConfigTitle.Add("CH3_PWM_FREQUENCY"); ConfigCmd.Add("24C3F00100021F");
                    ConfigTitle.Add("CH4_PWM_FREQUENCY"); ConfigCmd.Add("24C4F00100021F");
                    ConfigTitle.Add("CH5_PWM_FREQUENCY"); ConfigCmd.Add("24C5F00100021F");
                    ConfigTitle.Add("CH6_PWM_FREQUENCY"); ConfigCmd.Add("24C6F00100021F");
                    ConfigTitle.Add("CH7_PWM_FREQUENCY"); ConfigCmd.Add("24C7F00100021F");
                    ConfigTitle.Add("CH0_PWM_DUTY"); ConfigCmd.Add("24C0D50.021F");
                    ConfigTitle.Add("CH1_PWM_DUTY"); ConfigCmd.Add("24C1D50.021F");
                    ConfigTitle.Add("CH2_PWM_DUTY"); ConfigCmd.Add("24C2D50.021F");
                    ConfigTitle.Add("CH3_PWM_DUTY"); ConfigCmd.Add("24C3D50.021F");
                    ConfigTitle.Add("CH4_PWM_DUTY"); ConfigCmd.Add("24C4D50.021F");
                    ConfigTitle.Add("CH5_PWM_DUTY"); ConfigCmd.Add("24C5D50.021F");
                    ConfigTitle.Add("CH6_PWM_DUTY"); ConfigCmd.Add("24C6D50.021F");
                    ConfigTitle.Add("CH7_PWM_DUTY"); ConfigCmd.Add("24C7D50.021F");
                    ConfigTitle.Add("CH0_PWM_PULSECNT"); ConfigCmd.Add("24C0P000121F");
                    ConfigTitle.Add("CH1_PWM_PULSECNT"); ConfigCmd.Add("24C1P000121F");
                    ConfigTitle.Add("CH2_PWM_PULSECNT"); ConfigCmd.Add("24C2P000121F");
                    ConfigTitle.Add("CH3_PWM_PULSECNT"); ConfigCmd.Add("24C3P000121F");
                    ConfigTitle.Add("CH4_PWM_PULSECNT"); ConfigCmd.Add("24C4P000121F");
                    ConfigTitle.Add("CH5_PWM_PULSECNT"); ConfigCmd.Add("24C5P000121F");
                    ConfigTitle.Add("CH6_PWM_PULSECNT"); ConfigCmd.Add("24C6P000121F");
                    ConfigTitle.Add("CH7_PWM_PULSECNT"); ConfigCmd.Add("24C7P000121F");
                    ConfigTitle.Add("CH0_PWM_PULSEMODE"); ConfigCmd.Add("24C0M021F");
                    ConfigTitle.Add("CH1_PWM_PULSEMODE"); ConfigCmd.Add("24C1M021F");
                    ConfigTitle.Add("CH2_PWM_PULSEMODE"); ConfigCmd.Add("24C2M021F");
                    ConfigTitle.Add("CH3_PWM_PULSEMODE"); ConfigCmd.Add("24C3M021F");
                    ConfigTitle.Add("CH4_PWM_PULSEMODE"); ConfigCmd.Add("24C4M021F");
                    ConfigTitle.Add("CH5_PWM_PULSEMODE"); ConfigCmd.Add("24C5M021F");
                    ConfigTitle.Add("CH6_PWM_PULSEMODE"); ConfigCmd.Add("24C6M021F");
                    ConfigTitle.Add("CH7_PWM_PULSEMODE"); ConfigCmd.Add("24C7M021F");
                    ConfigTitle.Add("CH0_PWM_TRIGSTATE"); ConfigCmd.Add("24C0T021F");
                    ConfigTitle.Add("CH1_PWM_TRIGSTATE"); ConfigCmd.Add("24C1T021F");
                    ConfigTitle.Add("CH2_PWM_TRIGSTATE"); ConfigCmd.Add("24C2T021F");
                    ConfigTitle.Add("CH3_PWM_TRIGSTATE"); ConfigCmd.Add("24C3T021F");
                    ConfigTitle.Add("CH4_PWM_TRIGSTATE"); ConfigCmd.Add("24C4T021F");
                    ConfigTitle.Add("CH5_PWM_TRIGSTATE"); ConfigCmd.Add("24C5T021F");
                    ConfigTitle.Add("CH6_PWM_TRIGSTATE"); ConfigCmd.Add("24C6T021F");
                    ConfigTitle.Add("CH7_PWM_TRIGSTATE"); ConfigCmd.Add("24C7T021F");
                    ConfigTitle.Add("CH0_PWM_SYNCSTATE"); ConfigCmd.Add("24C0N021F");
                    ConfigTitle.Add("CH1_PWM_SYNCSTATE"); ConfigCmd.Add("24C1N021F");
                    ConfigTitle.Add("CH2_PWM_SYNCSTATE"); ConfigCmd.Add("24C2N021F");
                    ConfigTitle.Add("CH3_PWM_SYNCSTATE"); ConfigCmd.Add("24C3N021F");
                    ConfigTitle.Add("CH4_PWM_SYNCSTATE"); ConfigCmd.Add("24C4N021F");
                    ConfigTitle.Add("CH5_PWM_SYNCSTATE"); ConfigCmd.Add("24C5N021F");
                    ConfigTitle.Add("CH6_PWM_SYNCSTATE"); ConfigCmd.Add("24C6N021F");
                    ConfigTitle.Add("CH7_PWM_SYNCSTATE"); ConfigCmd.Add("24C7N021F");
                    // The watchdog set and clear entries, then SAVE_PWM, follow all PWM blocks, so
                    // in list order they come after every per-channel PWM entry and just before
                    // the closing delay pair.
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("SAVE_PWM"); ConfigCmd.Add("24W21F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87004 gets just two pairs, module configuration and response delay, with nothing
                // conditional.
                case "87004":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87H17 has the same two-pair shape as 87004 but a different MODULE_CONFIG
                // command, which is why it is a separate case rather than a stacked label.
                case "87H17":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501080A0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87013 gets module configuration and a channel-enable entry only, with no
                // response-delay pair.
                case "87013":
                    ret = true;
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501200A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2450F21F");
                    break;

                // The 7017 group mixes 87017, 7017, 7017F and the tAD5, tAD8 and tAD2 IDs. All
                // share one MODULE_CONFIG command; the channel-enable command is then chosen by
                // exact ID and the delay pair by prefix and firmware, giving two or three pairs in
                // total.
                case "87017":
                case "7017":
                case "7017F":
                case "tAD5": 
                case "tAD8": 
                case "tAD2":
                    ret = true;
                    // This MODULE_CONFIG command is shared with 87H17, the short branch of the
                    // 87017R group, and the 7012 and 7014 bodies.
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501080A0021F");
                    // Only tAD5 and tAD2 get their own channel-enable commands. Every other ID
                    // here, tAD8 included, fails both exact comparisons and falls through to the
                    // shared command in the innermost else.
                    if (io.module.ID == "tAD5")
                    {
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2451F21F");
                    }
                    else
                    {
                        if (io.module.ID == "tAD2")
                        {
                            ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2450321F");
                        }
                        else
                        {
                            ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                        }
                    }
                    // Because || short-circuits, IDs starting with t add the delay pair without
                    // Substring(0, 4) ever running and without any firmware test. For the rest,
                    // the first four characters must be exactly 7017, which 7017 and 7017F pass
                    // but 87017 (prefix 8701) does not, so 87017 never gets this pair. Example: a
                    // 7017F whose firmware converts to 45825 gets it and ends with 3 pairs; one at
                    // 45824 ends with 2.
                    if ((io.module.ID.Substring(0, 1) == "t") || ((io.module.ID.Substring(0, 4) == "7017") && (Utility.ToFirmware(io.module.Firmware) >= 45825)))
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // The C-suffixed group repeats the 7017 pattern with a different MODULE_CONFIG
                // command and no tAD2 special case, again giving two or three pairs.
                case "87017RC":
                case "7017C":
                case "7017FC":
                case "7017RC":
                case "tAD5C": 
                case "tAD8C":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25010D0A0021F");
                    // Only tAD5C takes the alternative channel-enable command; tAD8C and the
                    // numeric IDs share the other one.
                    if (io.module.ID == "tAD5C")
                    {
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2451F21F");
                    }
                    else
                    {
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    }
                    // Same delay rule as the plain 7017 group: tAD5C and tAD8C always qualify
                    // through the t test, 7017C, 7017FC and 7017RC qualify at a firmware value of
                    // 45825 or more, and 87017RC, whose first four characters are 8701, never
                    // does.
                    if ((io.module.ID.Substring(0, 1) == "t") || ((io.module.ID.Substring(0, 4) == "7017") && (Utility.ToFirmware(io.module.Firmware) >= 45825)))
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // The cases for 87017ML, the A5 IDs and 87017E5 each append the same two pairs
                // with identical commands and no conditions, so each yields exactly two entries.
                case "87017ML":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25011B0A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    break;

                // Identical body to the 87017ML case, shared by both A5 IDs. Unlike the plain 7017
                // group, 7017A5 gets no delay pair here at any firmware.
                case "87017A5":
                case "7017A5":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25011B0A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    break;

                // A third copy of the same two-pair body, for 87017E5 alone.
                case "87017E5":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25011B0A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    break;

                // For these R, RM and RMS IDs the shape of the list is chosen first by firmware
                // value and only then by ID.
                case "87017R":
                case "7017R":
                case "87017RM":
                case "87017RMS":
                case "7017RMS":
                    ret = true;
                    // bR is true when the firmware value is below 45833 or at least 62208, and
                    // false only from 45833 to 62207 inclusive. A false bR selects the longer list
                    // with per-channel input ranges; a true one selects the short list. Example:
                    // firmware 45840 gives bR false and the long branch, while 45832 or 62208
                    // gives bR true and the short branch.
                    bool bR = (Utility.ToFirmware(io.module.Firmware) < 45833 || Utility.ToFirmware(io.module.Firmware) >= 62208);
                    if (!bR)
                    {
                        // The long branch appends ten pairs: module configuration, channel enable
                        // and eight input ranges. Its MODULE_CONFIG command differs from the short
                        // branch's, so the first pair already shows which branch ran.
                        ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501FF0A0021F");
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                        ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                        ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                        ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                        ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                        ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                        ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                        ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                        ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                        // Only the exact ID 7017R adds the delay pair in this branch, as an
                        // eleventh entry; 7017RMS shares the prefix but is excluded by the exact
                        // comparison, and the 87 IDs also stop at ten.
                        if (io.module.ID == "7017R")
                        {
                            ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                        }
                    }
                    else
                    {
                        // The short branch adds only module configuration and channel enable
                        // before the optional delay pair.
                        ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501080A0021F");
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                        // Here the test uses the prefix, so both 7017R and 7017RMS can qualify,
                        // and only at firmware 45825 or more. Since this branch runs for values
                        // below 45833 or from 62208 up, a 7017R at 45830 qualifies (45830 is at
                        // least 45825), one at 45820 does not, and one at 62208 does. The 87 IDs
                        // start with 8701 and never qualify.
                        if ((io.module.ID.Substring(0, 4) == "7017") && (Utility.ToFirmware(io.module.Firmware) >= 45825))
                        {
                            ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                        }
                    }

                    break;

                // 87017D sizes its list from io.module.aiCh: exactly 16 selects the wider
                // channel-enable command and eight extra input-range pairs, for 18 pairs, while
                // any other value, 0 and 20 included, gives the eight-channel form with 10 pairs.
                case "87017D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    if (io.module.aiCh == 16)
                    {
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FFFF21F");
                    }
                    else
                    {
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    }
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                    // This second test of aiCh repeats the first, so the channel-enable entry and
                    // the number of input-range entries always describe the same channel count;
                    // changing one comparison without the other would make them disagree.
                    if (io.module.aiCh == 16)
                    {
                        ConfigTitle.Add("CH8_INPUT_RANGE"); ConfigCmd.Add("247C8R0821F");
                        ConfigTitle.Add("CH9_INPUT_RANGE"); ConfigCmd.Add("247C9R0821F");
                        ConfigTitle.Add("CH10_INPUT_RANGE"); ConfigCmd.Add("247CAR0821F");
                        ConfigTitle.Add("CH11_INPUT_RANGE"); ConfigCmd.Add("247CBR0821F");
                        ConfigTitle.Add("CH12_INPUT_RANGE"); ConfigCmd.Add("247CCR0821F");
                        ConfigTitle.Add("CH13_INPUT_RANGE"); ConfigCmd.Add("247CDR0821F");
                        ConfigTitle.Add("CH14_INPUT_RANGE"); ConfigCmd.Add("247CER0821F");
                        ConfigTitle.Add("CH15_INPUT_RANGE"); ConfigCmd.Add("247CFR0821F");
                    }
                    break;

                // The Z group chooses its channel count from aiCh but only tells exactly 10 apart
                // from everything else: 10 gives ten input-range pairs, any other value gives
                // twenty.
                case "87017Z": 
                case "97017Z": 
                case "7017Z":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    // Only the exact ID 7017Z gets the single-ended/differential entry, and it
                    // goes second, ahead of the channel-enable entry, so for 7017Z every later
                    // pair sits one index further on than for 87017Z.
                    if (io.module.ID == "7017Z")
                    {
                        ConfigTitle.Add("SINGLEENDED_DIFFERENTIAL"); ConfigCmd.Add("40S021F");
                    }
                    // Example: 7017Z with aiCh 10 gives MODULE_CONFIG, SINGLEENDED_DIFFERENTIAL,
                    // channel enable, ten ranges and the delay pair, 14 in all; with aiCh 20 it
                    // gives 24. 87017Z with aiCh 10 gives 12, having neither the second entry nor
                    // the delay pair.
                    if (io.module.aiCh == 10)
                    {
                        // The ten-channel channel-enable command differs from the twenty-channel
                        // one in the else branch, matching the number of range entries that follow
                        // it.
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("24503FF21F");
                        ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                        ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                        ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                        ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                        ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                        ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                        ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                        ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                        ConfigTitle.Add("CH8_INPUT_RANGE"); ConfigCmd.Add("247C8R0821F");
                        ConfigTitle.Add("CH9_INPUT_RANGE"); ConfigCmd.Add("247C9R0821F");
                    }
                    else
                    {
                        // This branch also runs for aiCh values such as 0 or 16, since it is the
                        // else of an exact comparison with 10. Its range commands use a different
                        // layout from the ten-channel branch for the same titles, so one list is
                        // not a prefix of the other.
                        ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2450FFFFF21F");
                        ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C00R0821F");
                        ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C01R0821F");
                        ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C02R0821F");
                        ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C03R0821F");
                        ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C04R0821F");
                        ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C05R0821F");
                        ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C06R0821F");
                        ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C07R0821F");
                        ConfigTitle.Add("CH8_INPUT_RANGE"); ConfigCmd.Add("247C08R0821F");
                        ConfigTitle.Add("CH9_INPUT_RANGE"); ConfigCmd.Add("247C09R0821F");
                        ConfigTitle.Add("CH10_INPUT_RANGE"); ConfigCmd.Add("247C0AR0821F");
                        ConfigTitle.Add("CH11_INPUT_RANGE"); ConfigCmd.Add("247C0BR0821F");
                        ConfigTitle.Add("CH12_INPUT_RANGE"); ConfigCmd.Add("247C0CR0821F");
                        ConfigTitle.Add("CH13_INPUT_RANGE"); ConfigCmd.Add("247C0DR0821F");
                        ConfigTitle.Add("CH14_INPUT_RANGE"); ConfigCmd.Add("247C0ER0821F");
                        ConfigTitle.Add("CH15_INPUT_RANGE"); ConfigCmd.Add("247C0FR0821F");
                        ConfigTitle.Add("CH16_INPUT_RANGE"); ConfigCmd.Add("247C10R0821F");
                        ConfigTitle.Add("CH17_INPUT_RANGE"); ConfigCmd.Add("247C11R0821F");
                        ConfigTitle.Add("CH18_INPUT_RANGE"); ConfigCmd.Add("247C12R0821F");
                        ConfigTitle.Add("CH19_INPUT_RANGE"); ConfigCmd.Add("247C13R0821F");
                    }
                    // 7017Z passes the prefix test and 97017Z is named explicitly, so those two
                    // get the delay pair without any firmware check; 87017Z, whose first four
                    // characters are 8701, never does.
                    if ((io.module.ID.Substring(0, 4) == "7017") || (io.module.ID == "97017Z"))
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // 7017mC16 gets a fixed list of 26 pairs: module configuration,
                // single-ended/differential, channel enable, sixteen input ranges, six logging
                // entries and the delay pair. No ID, aiCh or firmware test applies.
                case "7017mC16":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("SINGLEENDED_DIFFERENTIAL"); ConfigCmd.Add("40S021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2450FFFF21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0721F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0721F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0721F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0721F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0721F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0721F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0721F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0721F");
                    ConfigTitle.Add("CH8_INPUT_RANGE"); ConfigCmd.Add("247C8R0721F");
                    ConfigTitle.Add("CH9_INPUT_RANGE"); ConfigCmd.Add("247C9R0721F");
                    ConfigTitle.Add("CH10_INPUT_RANGE"); ConfigCmd.Add("247CAR0721F");
                    ConfigTitle.Add("CH11_INPUT_RANGE"); ConfigCmd.Add("247CBR0721F");
                    ConfigTitle.Add("CH12_INPUT_RANGE"); ConfigCmd.Add("247CCR0721F");
                    ConfigTitle.Add("CH13_INPUT_RANGE"); ConfigCmd.Add("247CDR0721F");
                    ConfigTitle.Add("CH14_INPUT_RANGE"); ConfigCmd.Add("247CER0721F");
                    ConfigTitle.Add("CH15_INPUT_RANGE"); ConfigCmd.Add("247CFR0721F");
                    // The logging entries go in the order clock, sample mode, overwrite, period,
                    // start time and end time. Their commands carry fixed literal parameters; this
                    // method does not substitute the current time or any module value into them.
                    ConfigTitle.Add("LOG_RTC"); ConfigCmd.Add("40RT2016101000000121F");
                    ConfigTitle.Add("LOG_SAMPLE_MODE"); ConfigCmd.Add("40DLC021F");
                    ConfigTitle.Add("LOG_OVERWRITE"); ConfigCmd.Add("40DLO121F");
                    ConfigTitle.Add("LOG_SAMPLE_PERIOD"); ConfigCmd.Add("40DLP00000121F");
                    ConfigTitle.Add("LOG_START_TIME"); ConfigCmd.Add("40DLB2016101000000121F");
                    ConfigTitle.Add("LOG_END_TIME"); ConfigCmd.Add("40DLE2016101000000121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // The 7018 group appends twelve fixed pairs, module configuration, channel enable,
                // CJC enable, a module CJC offset and eight per-channel offsets, and then up to
                // two firmware-dependent extras.
                case "87018":
                case "7018":
                case "7018R":
                case "7018BL":
                case "87018R":
                case "7018P":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501050A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    // b4 defaults to true, which suppresses the delay pair. Only IDs whose first
                    // four characters are 7018 can turn it false, so 87018 and 87018R (prefix
                    // 8701) never get the delay pair. For 7018, 7018R, 7018BL and 7018P, a
                    // firmware value of 45830 or more makes b4 false and adds the pair.
                    bool b4 = true;
                    // Substring(0, 4) cannot throw here because every label in this case has at
                    // least four characters; a shorter label added to this case would make this
                    // line throw ArgumentOutOfRangeException.
                    if (io.module.ID.Substring(0, 4) == "7018")
                        b4 = (Utility.ToFirmware(io.module.Firmware) < 45830);
                    if (!b4)
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    // The open-detection pair needs the exact ID 7018R and firmware of at least
                    // 46085. Because 46085 is above 45830, any 7018R that gets this pair has
                    // already got the delay pair, so the delay entry always precedes it. Example:
                    // 7018R at 46085 yields 14 pairs, at 45900 yields 13, at 45000 yields 12.
                    if (io.module.ID == "7018R" && Utility.ToFirmware(io.module.Firmware) >= 46085)
                    {
                        ConfigTitle.Add("ENABLE_THERMOCOUPLE_OPEN_DETECTION"); ConfigCmd.Add("7EEO021W");
                    }
                    break;

                // The four 16-channel IDs share a fixed list of 21 pairs with no conditions: the
                // wider channel-enable command, CJC enable, module offset, sixteen per-channel CJC
                // offsets and an unconditional delay pair.
                case "701816":
                case "701816K": 
                case "601816": 
                case "201816":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501050A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FFFF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    ConfigTitle.Add("CH8_CJC_OFFSET"); ConfigCmd.Add("249+0000C821F");
                    ConfigTitle.Add("CH9_CJC_OFFSET"); ConfigCmd.Add("249+0000C921F");
                    ConfigTitle.Add("CH10_CJC_OFFSET"); ConfigCmd.Add("249+0000CA21F");
                    ConfigTitle.Add("CH11_CJC_OFFSET"); ConfigCmd.Add("249+0000CB21F");
                    ConfigTitle.Add("CH12_CJC_OFFSET"); ConfigCmd.Add("249+0000CC21F");
                    ConfigTitle.Add("CH13_CJC_OFFSET"); ConfigCmd.Add("249+0000CD21F");
                    ConfigTitle.Add("CH14_CJC_OFFSET"); ConfigCmd.Add("249+0000CE21F");
                    ConfigTitle.Add("CH15_CJC_OFFSET"); ConfigCmd.Add("249+0000CF21F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87018P gets 20 fixed pairs, the eight-channel CJC entries of the 7018 group
                // followed by eight input ranges, with its own MODULE_CONFIG command and no delay
                // pair.
                case "87018P":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0521F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0521F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0521F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0521F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0521F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0521F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0521F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0521F");
                    break;

                // The 7019 group appends 28 fixed pairs: module configuration, channel enable, CJC
                // enable and offsets, eight input ranges and eight temperature offsets, then
                // possibly a delay pair.
                case "87019R":
                case "87019":
                case "87019P":
                case "7019R":
                case "7019":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                    ConfigTitle.Add("CH0_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C0T0021F");
                    ConfigTitle.Add("CH1_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C1T0021F");
                    ConfigTitle.Add("CH2_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C2T0021F");
                    ConfigTitle.Add("CH3_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C3T0021F");
                    ConfigTitle.Add("CH4_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C4T0021F");
                    ConfigTitle.Add("CH5_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C5T0021F");
                    ConfigTitle.Add("CH6_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C6T0021F");
                    ConfigTitle.Add("CH7_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C7T0021F");
                    // As with b4 in the 7018 group, b7019 starts true and only 7019-prefixed IDs,
                    // 7019 and 7019R, can clear it, at a firmware value of 45829 or more. 87019,
                    // 87019R and 87019P start with 8701 and always stop at 28 pairs. Example:
                    // 7019R at 45829 yields 29 pairs, at 45828 yields 28.
                    bool b7019 = true;
                    if (io.module.ID.Substring(0, 4) == "7019")
                        b7019 = (Utility.ToFirmware(io.module.Firmware) < 45829);
                    if (!b7019)
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // The ten-channel Z variants of 7019 get 35 fixed pairs, each per-channel block
                // running from channel 0 to 9, and always end with the delay pair, with no
                // firmware test.
                case "87019Z":
                case "7019Z":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    // This channel-enable command matches the ten-channel form used by 7017Z,
                    // 87018Z and 7018Z, consistent with the ten entries in each block below.
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("24503FF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    ConfigTitle.Add("CH8_CJC_OFFSET"); ConfigCmd.Add("249+0000C821F");
                    ConfigTitle.Add("CH9_CJC_OFFSET"); ConfigCmd.Add("249+0000C921F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                    ConfigTitle.Add("CH8_INPUT_RANGE"); ConfigCmd.Add("247C8R0821F");
                    ConfigTitle.Add("CH9_INPUT_RANGE"); ConfigCmd.Add("247C9R0821F");
                    ConfigTitle.Add("CH0_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C0T0021F");
                    ConfigTitle.Add("CH1_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C1T0021F");
                    ConfigTitle.Add("CH2_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C2T0021F");
                    ConfigTitle.Add("CH3_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C3T0021F");
                    ConfigTitle.Add("CH4_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C4T0021F");
                    ConfigTitle.Add("CH5_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C5T0021F");
                    ConfigTitle.Add("CH6_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C6T0021F");
                    ConfigTitle.Add("CH7_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C7T0021F");
                    ConfigTitle.Add("CH8_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C8T0021F");
                    ConfigTitle.Add("CH9_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C9T0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87018Z and 7018Z follow the 87019Z layout without temperature offsets, giving 25
                // fixed pairs that also end with an unconditional delay pair.
                case "87018Z":
                case "7018Z":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("24503FF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    ConfigTitle.Add("CH8_CJC_OFFSET"); ConfigCmd.Add("249+0000C821F");
                    ConfigTitle.Add("CH9_CJC_OFFSET"); ConfigCmd.Add("249+0000C921F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0521F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0521F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0521F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0521F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0521F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0521F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0521F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0521F");
                    ConfigTitle.Add("CH8_INPUT_RANGE"); ConfigCmd.Add("247C8R0521F");
                    ConfigTitle.Add("CH9_INPUT_RANGE"); ConfigCmd.Add("247C9R0521F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 97018 pairs the eight-channel CJC entries with eight input ranges and an
                // unconditional delay pair, 21 pairs in total.
                case "97018":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CJC_ENABLE_STATUS"); ConfigCmd.Add("7EC121F");
                    ConfigTitle.Add("MODULE_CJC_OFFSET"); ConfigCmd.Add("249+000021F");
                    ConfigTitle.Add("CH0_CJC_OFFSET"); ConfigCmd.Add("249+0000C021F");
                    ConfigTitle.Add("CH1_CJC_OFFSET"); ConfigCmd.Add("249+0000C121F");
                    ConfigTitle.Add("CH2_CJC_OFFSET"); ConfigCmd.Add("249+0000C221F");
                    ConfigTitle.Add("CH3_CJC_OFFSET"); ConfigCmd.Add("249+0000C321F");
                    ConfigTitle.Add("CH4_CJC_OFFSET"); ConfigCmd.Add("249+0000C421F");
                    ConfigTitle.Add("CH5_CJC_OFFSET"); ConfigCmd.Add("249+0000C521F");
                    ConfigTitle.Add("CH6_CJC_OFFSET"); ConfigCmd.Add("249+0000C621F");
                    ConfigTitle.Add("CH7_CJC_OFFSET"); ConfigCmd.Add("249+0000C721F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0521F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0521F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0521F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0521F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0521F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0521F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0521F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0521F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87015, 97015 and 87015P share seven-channel input-range and temperature-offset
                // blocks. The exact ID 97015 extends each block with a channel 7 entry, giving 18
                // pairs against 16 for the other two, and none of the three gets a delay pair.
                case "87015": 
                case "97015": 
                case "87015P":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2457F21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R2021F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R2021F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R2021F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R2021F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R2021F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R2021F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R2021F");
                    // The CH7 entry is inserted at the end of the range block rather than at the
                    // end of the list, so for 97015 every temperature-offset pair sits one index
                    // later than for 87015.
                    if (io.module.ID == "97015")
                    {
                        ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R2021F");
                    }
                    ConfigTitle.Add("CH0_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C0T0021F");
                    ConfigTitle.Add("CH1_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C1T0021F");
                    ConfigTitle.Add("CH2_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C2T0021F");
                    ConfigTitle.Add("CH3_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C3T0021F");
                    ConfigTitle.Add("CH4_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C4T0021F");
                    ConfigTitle.Add("CH5_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C5T0021F");
                    ConfigTitle.Add("CH6_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C6T0021F");
                    // This second exact-ID test repeats the first so that the temperature-offset
                    // block has the same length as the input-range block.
                    if (io.module.ID == "97015")
                    {
                        ConfigTitle.Add("CH7_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C7T0021F");
                    }
                    break;

                // 7015 and 7015P cover six channels with their own channel-enable command, 14
                // fixed pairs, plus the delay pair when firmware is high enough.
                case "7015":
                case "7015P":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2453F21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R2021F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R2021F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R2021F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R2021F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R2021F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R2021F");
                    ConfigTitle.Add("CH0_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C0T0021F");
                    ConfigTitle.Add("CH1_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C1T0021F");
                    ConfigTitle.Add("CH2_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C2T0021F");
                    ConfigTitle.Add("CH3_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C3T0021F");
                    ConfigTitle.Add("CH4_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C4T0021F");
                    ConfigTitle.Add("CH5_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C5T0021F");
                    // Both labels here start with 7015, so the prefix test always passes and only
                    // firmware decides: a value of 518 or more clears b7015 and adds the delay
                    // pair, for 15 pairs, while 517 or less leaves 14.
                    bool b7015 = true;
                    if (io.module.ID.Substring(0, 4) == "7015")
                        b7015 = (Utility.ToFirmware(io.module.Firmware) < 518);
                    if (!b7015)
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // 87015T gets ten fixed pairs, module configuration, channel enable and eight
                // input ranges, and no delay pair.
                case "87015T":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R6021F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R6021F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R6021F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R6021F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R6021F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R6021F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R6021F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R6021F");
                    break;

                // 87016 gets 24 fixed pairs for two channels: ranges, sample rate, half-bridge,
                // excitation output, per-channel linear-mapping limits, alarm limits and status,
                // power-on safe value, watchdog and delay. No test applies.
                case "87016":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2450321F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0521F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0521F");
                    ConfigTitle.Add("MODULE_SAMPLERATE"); ConfigCmd.Add("7ED0021F");
                    ConfigTitle.Add("HALF_BRIGDE"); ConfigCmd.Add("7EHB0021F");
                    // EXCITATION_AO here uses a different command from the entry of the same title
                    // in the 7016 group, so a title alone does not fix its command across modules.
                    ConfigTitle.Add("EXCITATION_AO"); ConfigCmd.Add("24S+00.00021F");
                    ConfigTitle.Add("AO_POWER_ON_VALUE"); ConfigCmd.Add("24S21F");
                    ConfigTitle.Add("LINEAR_MAPPING_STATUS"); ConfigCmd.Add("40A021F");
                    // The linear-map entries come in per-channel groups of four, source low,
                    // source high, target low, target high, with channel 0's group before channel
                    // 1's.
                    ConfigTitle.Add("CH0_LO_SOURCE_LINEAR_MAP"); ConfigCmd.Add("406C0L-2.500021F");
                    ConfigTitle.Add("CH0_HI_SOURCE_LINEAR_MAP"); ConfigCmd.Add("406C0H+2.500021F");
                    ConfigTitle.Add("CH0_LO_TARGET_LINEAR_MAP"); ConfigCmd.Add("407C0L-2.500021F");
                    ConfigTitle.Add("CH0_HI_TARGET_LINEAR_MAP"); ConfigCmd.Add("407C0H+2.500021F");
                    ConfigTitle.Add("CH1_LO_SOURCE_LINEAR_MAP"); ConfigCmd.Add("406C1L-2.500021F");
                    ConfigTitle.Add("CH1_HI_SOURCE_LINEAR_MAP"); ConfigCmd.Add("406C1H+2.500021F");
                    ConfigTitle.Add("CH1_LO_TARGET_LINEAR_MAP"); ConfigCmd.Add("407C1L-2.500021F");
                    ConfigTitle.Add("CH1_HI_TARGET_LINEAR_MAP"); ConfigCmd.Add("407C1H+2.500021F");
                    ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-2.500021F");
                    ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+2.500021F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // The 7016 variants use a single module-wide source and target linear map instead
                // of the per-channel entries of 87016, giving 13 fixed pairs before the optional
                // delay pair.
                case "7016":
                case "7016D":
                case "7016P":
                case "7016PD":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501050A0021F");
                    ConfigTitle.Add("CHANNEL_SELECTED"); ConfigCmd.Add("243021F");
                    ConfigTitle.Add("EXCITATION_AO"); ConfigCmd.Add("247+00.00021F");
                    ConfigTitle.Add("AO_POWER_ON_VALUE"); ConfigCmd.Add("24S21F");
                    ConfigTitle.Add("LINEAR_MAPPING_STATUS"); ConfigCmd.Add("40A021F");
                    ConfigTitle.Add("7016_SOURCE_LINEAR_MAP"); ConfigCmd.Add("406-10.000+10.00021F");
                    ConfigTitle.Add("7016_TARGET_LINEAR_MAP"); ConfigCmd.Add("407-10.000+10.00021F");
                    ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-10.00021F");
                    ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+10.00021F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // All four labels start with 7016, so only firmware decides: 264 or more adds
                    // the delay pair as the 14th entry, anything lower leaves 13.
                    bool b7016 = true;
                    if (io.module.ID.Substring(0, 4) == "7016")
                        b7016 = (Utility.ToFirmware(io.module.Firmware) < 264);
                    if (!b7016)
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // The 7011 variants get seven fixed pairs, with an eighth LED-mode pair for IDs
                // containing D, and no delay pair.
                case "7011":
                case "7011P":
                case "7011D":
                case "7011PD":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501050A0021F");
                    ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-2.500021F");
                    ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+2.500021F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // IndexOf returns -1 when D is absent, so the test is true for 7011D and
                    // 7011PD and false for 7011 and 7011P. It searches the whole ID rather than
                    // checking only its last character.
                    if (io.module.ID.IndexOf("D") >= 0) { ConfigTitle.Add("SET_LED_MODE"); ConfigCmd.Add("248121F"); }  // 7011D  7011PD
                    break;

                // Same shape as the 7011 group with a different MODULE_CONFIG command and alarm
                // limits; 7012D and 7012FD add the LED-mode pair, for seven or eight pairs.
                case "7012":
                case "7012D":
                case "7012F":
                case "7012FD":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501080A0021F");
                    ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-10.00021F");
                    ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+10.00021F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    if (io.module.ID.IndexOf("D") >= 0) { ConfigTitle.Add("SET_LED_MODE"); ConfigCmd.Add("248121F"); }  // 7012D  7012FD
                    break;

                // 7013 and 7013D start from a single MODULE_CONFIG pair and add up to three more
                // by ID and firmware.
                case "7013":
                case "7013D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501200A0021F");
                    if (io.module.ID.IndexOf("D") >= 0) { ConfigTitle.Add("SET_LED_MODE"); ConfigCmd.Add("248121F"); }  // 7013D
                    // The sample-rate entry needs firmware of at least 45321 and has no ID test,
                    // so it applies equally to 7013 and 7013D, after the LED-mode pair when that
                    // is present.
                    if (Utility.ToFirmware(io.module.Firmware) >= 45321)
                    {
                        ConfigTitle.Add("MODULE_SAMPLERATE"); ConfigCmd.Add("7ED0021F");
                    }
                    // Both IDs here begin with 7013, so the prefix test always passes and only the
                    // threshold of 512 matters. Since 45321 exceeds 512, a module that got the
                    // sample-rate entry also gets the delay pair, while a value from 512 to 45320
                    // yields the delay pair alone. Example: 7013D at 45321 yields 4 pairs, at 600
                    // yields 3, at 100 yields 2.
                    if ((io.module.ID.Substring(0, 4) == "7013") && (Utility.ToFirmware(io.module.Firmware) >= 512))
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // 7013P and 7013PD add alarm, safe-value and watchdog entries to the 7013 layout,
                // then apply the same D, 45321 and 512 tests, so their lists run from 7 to 10
                // pairs.
                case "7013P":
                case "7013PD":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501200A0021F");
                    ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-100.0021F");
                    ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+100.0021F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    if (io.module.ID.IndexOf("D") >= 0) { ConfigTitle.Add("SET_LED_MODE"); ConfigCmd.Add("248121F"); }  // 7013PD
                    if (Utility.ToFirmware(io.module.Firmware) >= 45321)
                    {
                        ConfigTitle.Add("MODULE_SAMPLERATE"); ConfigCmd.Add("7ED0021F");
                    }
                    if ((io.module.ID.Substring(0, 4) == "7013") && (Utility.ToFirmware(io.module.Firmware) >= 512))
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // 7014 and 7014D get ten fixed pairs including a module-wide linear map, plus the
                // LED-mode pair for 7014D; this group has no delay pair at any firmware.
                case "7014":
                case "7014D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501080A0021F");
                    // These mapping titles carry a 7014 prefix and use different commands from the
                    // 7016 mapping entries, so the two families never share a mapping pair.
                    ConfigTitle.Add("7014_LINEAR_MAPPING_STATUS"); ConfigCmd.Add("24A021F");
                    ConfigTitle.Add("7014_SOURCE_LINEAR_MAP"); ConfigCmd.Add("246-10.000+10.00021F");
                    ConfigTitle.Add("7014_TARGET_LINEAR_MAP"); ConfigCmd.Add("247-10.000+10.00021F");
                    ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-10.00021F");
                    ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+10.00021F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    if (io.module.ID.IndexOf("D") >= 0) { ConfigTitle.Add("SET_LED_MODE"); ConfigCmd.Add("248121F"); }  // 7014D
                    break;

                // 7033 and 7033D follow the 7013 pattern without the sample-rate step:
                // MODULE_CONFIG, the LED-mode pair for 7033D, and the delay pair at firmware 512
                // or above.
                case "7033":
                case "7033D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    if (io.module.ID.IndexOf("D") >= 0) { ConfigTitle.Add("SET_LED_MODE"); ConfigCmd.Add("248121F"); }  // 7033D
                    if ((io.module.ID.Substring(0, 4) == "7033") && (Utility.ToFirmware(io.module.Firmware) >= 512))
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // LC101 gets nine fixed pairs with no conditions, ending in the delay pair.
                case "LC101":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("252000060021F");
                    // The DO power-on entries run READ, COMPARE, _EEP, the value, then SET. The
                    // same five-title order recurs in every body in this method that has DO
                    // safe-value or power-on sequences, so keeping it here keeps lists consistent
                    // across modules.
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P000021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("ENABLE_DI_CONNECTION"); ConfigCmd.Add("24LC0021F");
                    ConfigTitle.Add("SET_POWERON_DELAY"); ConfigCmd.Add("24LC20BB821F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // LC104, SC4104 and SC6104 take the LC101 list, add a temperature-format entry,
                // four alarm and relay entries when firmware is 257 or more, then watchdog and
                // delay pairs: 12 pairs below 257, 16 at or above.
                case "LC104": 
                case "SC4104": 
                case "SC6104":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("252000060021F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P000021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("ENABLE_DI_CONNECTION"); ConfigCmd.Add("24LC0021F");
                    ConfigTitle.Add("SET_POWERON_DELAY"); ConfigCmd.Add("24LC20BB821F");
                    ConfigTitle.Add("TEMPERATURE_FORMAT"); ConfigCmd.Add("7EDC21F");
                    // The four alarm and relay pairs are inserted before the watchdog entries, so
                    // with newer firmware the watchdog and delay pairs move four indices later in
                    // the list.
                    if (Utility.ToFirmware(io.module.Firmware) >= 257)
                    {
                        ConfigTitle.Add("SET_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO-0040.021F");
                        ConfigTitle.Add("SET_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+0080.021F");
                        ConfigTitle.Add("SET_ALARM_RANGE"); ConfigCmd.Add("40DT+10.00021F");
                        ConfigTitle.Add("SET_RELAY_DELAY_PROTECT"); ConfigCmd.Add("40PT7821F");
                    }
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // This large group shares one MODULE_CONFIG command and then adds DIO_CONFIG and
                // delay pairs through independent tests on supportedProtocol, the ID prefix and
                // firmware. The 87 IDs have prefixes such as 8704 or 8705 that match none of the
                // prefix tests below, so for them only supportedProtocol matters.
                case "7058":
                case "7058D":
                case "7059":
                case "7059D":
                case "87040":
                case "87046":
                case "87046W":
                case "87051": 
                case "87052": 
                case "87053":
                case "87053ML":
                case "87053A5": 
                case "87053E5":
                case "87058": 
                case "87059": 
                case "7041": 
                case "7041D": 
                case "7051": 
                case "7051D": 
                case "7052": 
                case "7052D": 
                case "7053": 
                case "7053D":
                case "tP8":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    // A positive supportedProtocol adds DIO_CONFIG regardless of ID or firmware.
                    // The firmware-based DIO_CONFIG below requires supportedProtocol of zero or
                    // less, so the two tests cannot both succeed and the pair is added at most
                    // once.
                    if (io.supportedProtocol > 0)
                    {
                        ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    }
                    // The length guard protects the Substring(0, 4) calls below, which would throw
                    // ArgumentOutOfRangeException for an ID shorter than four characters; among
                    // this case's labels only tP8 is that short, and it takes the else branch.
                    if (io.module.ID.Length >= 4)
                    {
                        // b7051 is true for 7041, 7051 and 7053 with or without the D suffix;
                        // 7052, 7058 and 7059 do not set it.
                        bool b7051 = (io.module.ID.Substring(0, 4) == "7041" || io.module.ID.Substring(0, 4) == "7051" || io.module.ID.Substring(0, 4) == "7053");
                        // Example: 7051D with supportedProtocol 0 and firmware 45319 gets
                        // DIO_CONFIG here; with supportedProtocol 1 it already got the pair above
                        // and this test is false.
                        if (io.supportedProtocol <= 0 && b7051 && Utility.ToFirmware(io.module.Firmware) >= 45319)
                        {
                            ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                        }
                        // Two routes lead to the delay pair: a b7051 ID at firmware 45568 or more,
                        // or a 7058 or 7059 ID at 41219 or more. 7052 and 7052D match neither
                        // prefix and never get it. Example: 7059D at 41219 qualifies, while 7051
                        // at 45567 does not.
                        if (((b7051 && Utility.ToFirmware(io.module.Firmware) >= 45568) ||
                            ((io.module.ID.Substring(0, 4) == "7058" || io.module.ID.Substring(0, 4) == "7059") && Utility.ToFirmware(io.module.Firmware) >= 41219)))
                        {
                            ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                            // The filter-width pair is nested inside the delay test, and a 7051
                            // prefix can only pass that test through the b7051 route needing at
                            // least 45568, so the 517 comparison holds for every 7051 that reaches
                            // it. Such a module ends with DIO_CONFIG, delay and filter-width pairs
                            // in that order.
                            if (io.module.ID.Substring(0, 4) == "7051" && Utility.ToFirmware(io.module.Firmware) >= 517)
                            {
                                ConfigTitle.Add("SET_FILTER_WIDTH"); ConfigCmd.Add("7ESF0321W");
                            }
                        }
                    }
                    else
                    {
                        // Only tP8 reaches this branch among the case's labels; it starts with t
                        // and so always gets the delay pair. Example: tP8 with supportedProtocol 1
                        // yields MODULE_CONFIG, DIO_CONFIG and RESPONSE_DELAY_TIME, 3 pairs, and
                        // with supportedProtocol 0 yields 2.
                        if (io.module.ID.Substring(0, 1) == "t")
                        {
                            ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                        }
                    }
                    break;

                // 87041 gets 13 fixed pairs: a DO safe-value sequence and a DO power-on sequence,
                // each READ, COMPARE, _EEP, value, SET, then watchdog set and clear. Its compare,
                // _EEP and value commands are longer than those of the similar groups below.
                case "87041":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("40000000003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0000000021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("40000000003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("40000000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0000000021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("40000000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    break;

                // This group appends 13 common pairs, the same safe-value and power-on sequences
                // as 87041 with shorter commands, then extras for 7046 and a firmware- or
                // ID-dependent delay pair.
                case "87037": 
                case "87057P": 
                case "87057": 
                case "87061": 
                case "87042": 
                case "7043": 
                case "7043D": 
                case "7045": 
                case "7045D": 
                case "7046": 
                case "7042": 
                case "7042D": 
                case "7054": 
                case "7061": 
                case "7061D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    // The compare and value commands here are shared by both sequences, so the
                    // safe-value and power-on halves differ only in their READ, _EEP and SET
                    // commands.
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S000021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P000021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // Only the exact ID 7046 gets the DI_REVERSE, DIO_CONFIG and DOPWM_MODE pairs,
                    // placed after the watchdog entries.
                    if (io.module.ID == "7046")
                    {
                        ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                        ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                        ConfigTitle.Add("DOPWM_MODE"); ConfigCmd.Add("24PM000021F");
                    }
                    // b7061 starts false, so an ID shorter than four characters skips the
                    // Substring tests and gets no delay pair. For this case's labels it becomes
                    // true for the 7043, 7045 and 7042 families at firmware 45319 or more, for
                    // 7046 at any firmware, and for 7061 and 7061D at 45318 or more; 7054 and the
                    // 87 IDs never match. Example: 7045D at 45318 stays false while 7061D at 45318
                    // becomes true.
                    bool b7061 = false;
                    if (io.module.ID.Length >= 4)
                        b7061 = ((io.module.ID.Substring(0, 4) == "7043" || io.module.ID.Substring(0, 4) == "7045" || io.module.ID.Substring(0, 4) == "7042") && Utility.ToFirmware(io.module.Firmware) >= 45319) ||
                            io.module.ID.Substring(0, 1) == "t" || io.module.ID.Substring(0, 4) == "7046" || (io.module.ID.Substring(0, 4) == "7061" && Utility.ToFirmware(io.module.Firmware) >= 45318);
                    // When b7061 is true the delay pair becomes the last of this module's list:
                    // the 14th entry for most IDs and the 17th for 7046, which carries three extra
                    // pairs.
                    if (b7061)
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // The 87064 group uses shorter compare, _EEP and value commands than the groups
                // above, giving 13 fixed pairs, and only IDs starting with t add the delay pair.
                case "87064": 
                case "87065": 
                case "87066": 
                case "87068": 
                case "87069": 
                case "7066": 
                case "7066D": 
                case "7067": 
                case "7067D": 
                case "tC8": 
                case "tR5":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("40003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("40003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("40003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("40003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // Testing the first character alone is enough here and never calls
                    // Substring(0, 4) on the three-character tC8 and tR5. Those two finish with 14
                    // pairs, the other IDs in this case with 13.
                    if (io.module.ID.Substring(0, 1) == "t")
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // The 87054 group appends the same 13-pair pattern, then DI_REVERSE and DIO_CONFIG
                // and the delay pair by protocol, channel count, prefix and firmware.
                case "87054": 
                case "87055": 
                case "87063": 
                case "7055": 
                case "7055D": 
                case "7044": 
                case "7044D": 
                case "7050": 
                case "7050A": 
                case "7050AD": 
                case "7050D": 
                case "7065": 
                case "7065A": 
                case "7065AD": 
                case "7065B": 
                case "7065BD": 
                case "7065D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    // Here the compare commands match the 87037 group while the _EEP and value
                    // commands match the 87064 group, so this group's sequences mix the two forms.
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("40003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("40003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // Both supportedProtocol and diCh must be positive for this route. If either
                    // is zero or less, control goes to the else-if, which still adds the same two
                    // pairs for 7044, 7050, 7055 and 7065 prefixes at firmware 45319 or more.
                    // Example: 7050D with supportedProtocol 1 and diCh 0 at firmware 45319 gets
                    // them through the else-if; 87055 with diCh 0 gets none.
                    if (io.supportedProtocol > 0 && io.module.diCh > 0)
                    {
                        ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                        ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    }
                    else if (io.module.ID.Length >= 4)
                    {
                        // This b7044 is scoped to the else-if block, so it does not exist when the
                        // first branch ran.
                        bool b7044 = (io.module.ID.Substring(0, 4) == "7044" || io.module.ID.Substring(0, 4) == "7050" || io.module.ID.Substring(0, 4) == "7055" || io.module.ID.Substring(0, 4) == "7065");
                        if (b7044 && Utility.ToFirmware(io.module.Firmware) >= 45319)
                        {
                            ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                            ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                        }
                    }
                    // This length guard is separate from the one above because the else-if is
                    // skipped whenever the first branch ran. The delay pair needs a 7044, 7050,
                    // 7055 or 7065 prefix and firmware of at least 45568, independent of
                    // supportedProtocol and diCh; 87054, 87055 and 87063 never qualify.
                    if (io.module.ID.Length >= 4)
                    {
                        // C# allows the same name in these sibling blocks, so this b7044 is a new
                        // variable computed afresh rather than the one from the else-if.
                        bool b7044 = (io.module.ID.Substring(0, 4) == "7044" || io.module.ID.Substring(0, 4) == "7050" ||
                            io.module.ID.Substring(0, 4) == "7055" || io.module.ID.Substring(0, 4) == "7065");
                        if (b7044 && Utility.ToFirmware(io.module.Firmware) >= 45568)
                        {
                            ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                        }
                    }
                    break;

                // The 7060 and 7063 group also covers t-prefixed and PDS or PPDS IDs. After 13
                // common pairs it adds a single DIO_CONFIG, with no DI_REVERSE, by protocol or
                // firmware, and the delay pair by a mixed prefix test.
                case "7063": 
                case "7063A": 
                case "7063AD": 
                case "7063B": 
                case "7063BD": 
                case "7063D": 
                case "7060": 
                case "7060D": 
                case "tP4A4": 
                case "tP4C4": 
                case "tZT-P4C4": 
                case "tP3R3": 
                case "tP3POR3": 
                case "PDS-732": 
                case "PDS-734": 
                case "PDS-743": 
                case "PDS-721": 
                case "PDS-762": 
                case "PPDS-732-MTCP": 
                case "PPDS-734-MTCP": 
                case "PPDS-743-MTCP": 
                case "PPDS-721-MTCP": 
                case "PPDS-762-MTCP":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("4000003EF");
                    // The _EEP and value commands here are shorter than in the 87037 and 87054
                    // groups, while the compare commands match theirs.
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4000003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // As in the group above, the else-if only runs when supportedProtocol or diCh
                    // is not positive; it then requires a 7060 or 7063 prefix and firmware of at
                    // least 45319. PDS-732 has prefix PDS- and tP4A4 has tP4A, so neither gets
                    // DIO_CONFIG through the else-if.
                    if (io.supportedProtocol > 0 && io.module.diCh > 0)
                    {
                        ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    }
                    else if (io.module.ID.Length >= 4)
                    {
                        // Despite its name, this b7044 tests only the 7060 and 7063 prefixes.
                        bool b7044 = (io.module.ID.Substring(0, 4) == "7060" || io.module.ID.Substring(0, 4) == "7063");
                        if (b7044 && Utility.ToFirmware(io.module.Firmware) >= 45319)
                        {
                            ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                        }
                    }
                    // && binds tighter than ||, so this reads: t prefix, or (length at least 4 and
                    // a 7060 or 7063 prefix and firmware at least 45319). Every t ID gets the
                    // delay pair at any firmware, 7060 and 7063 IDs need 45319, and PDS or PPDS
                    // IDs never get it. The t test runs first and the length test precedes
                    // Substring(0, 4). Example: tP3R3 at firmware 0 qualifies, 7063AD at 45318
                    // does not.
                    if ((io.module.ID.Substring(0, 1) == "t") ||
                            (io.module.ID.Length >= 4 && (io.module.ID.Substring(0, 4) == "7060" || io.module.ID.Substring(0, 4) == "7063")) &&
                            Utility.ToFirmware(io.module.Firmware) >= 45319)
                    {
                            ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // 87211 and GPS721 get 13 fixed pairs with the shortest compare commands of the DO
                // groups, and no DIO or delay pairs.
                case "87211": 
                case "GPS721":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    break;

                // 87089 gets three fixed pairs, module configuration and two VW entries.
                case "87089":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501400A0021F");
                    ConfigTitle.Add("VW_FREQUENCY_INDEX"); ConfigCmd.Add("24VS021F");
                    ConfigTitle.Add("VW_TRIGGER_TIME"); ConfigCmd.Add("24G0021F");
                    break;

                // The 7024 group covers four channels, each contributing ten pairs, a safe-value
                // sequence of READ, COMPARE, _EEP, FOR_SAFE and SET followed by the same five for
                // power-on, for 43 fixed pairs with the module and watchdog entries.
                case "7024":
                case "7024R":
                case "87024":
                case "87024D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501330A0021F");
                    ConfigTitle.Add("CH0_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_SAFE"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_SAFE"); ConfigCmd.Add("7E5021F");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("247021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_SAFE"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_SAFE"); ConfigCmd.Add("7E5121F");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("247121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_SAFE"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_SAFE"); ConfigCmd.Add("7E5221F");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("247221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_SAFE"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_SAFE"); ConfigCmd.Add("7E5321F");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("247321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    // The watchdog entries follow the last channel block and come before the
                    // optional delay pair, so that pair is always the 44th entry when present.
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // b starts as "ID is not 7024R", so 7024R alone begins with b false and always
                    // gets the delay pair. 7024 then replaces b with a firmware test, clearing it
                    // at 45568 or more. 87024 and 87024D keep b true and never get it. Example:
                    // 7024 at 45568 yields 44 pairs, at 45567 yields 43; 7024R yields 44 at any
                    // firmware.
                    bool b = io.module.ID != "7024R";
                    if (io.module.ID == "7024")
                        b = (Utility.ToFirmware(io.module.Firmware) < 45568);
                    if (!b)
                    {
                        ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    }
                    break;

                // 7021 and 7021P get nine fixed pairs for one channel, with no _EEP entries, no
                // power-on READ or COMPARE entries and no delay pair.
                case "7021":
                case "7021P":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501320A0021F");
                    ConfigTitle.Add("CH0_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E421R");
                    ConfigTitle.Add("CH0_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("2300.0003EF");
                    ConfigTitle.Add("CH0_AO_FOR_SAFE"); ConfigCmd.Add("2300.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_SAFE"); ConfigCmd.Add("7E521F");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("2300.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("24421F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    break;

                // 7021A mirrors 7021 with its own MODULE_CONFIG command and value formats and adds
                // the delay pair, ten pairs in total.
                case "7021A":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501330A0021F");
                    ConfigTitle.Add("CH0_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E421R");
                    ConfigTitle.Add("CH0_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_FOR_SAFE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_SAFE"); ConfigCmd.Add("7E521F");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("24421F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 7022 covers two channels, with a range/slew entry in front of each channel's
                // safe-value and power-on entries, 18 fixed pairs ending in the delay pair.
                case "7022":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25013F0A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24900021F");
                    ConfigTitle.Add("CH0_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_FOR_SAFE"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_SAFE"); ConfigCmd.Add("7E5021F");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24910021F");
                    ConfigTitle.Add("CH1_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_FOR_SAFE"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_SAFE"); ConfigCmd.Add("7E5121F");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87022 mirrors 7022 with different compare and value formats and no delay pair,
                // 17 fixed pairs.
                case "87022":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25013F0A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24900021F");
                    ConfigTitle.Add("CH0_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("2300.0003EF");
                    ConfigTitle.Add("CH0_AO_FOR_SAFE"); ConfigCmd.Add("23000.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_SAFE"); ConfigCmd.Add("7E5021F");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("23000.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24910021F");
                    ConfigTitle.Add("CH1_READ_AO_SAFE_VALUE"); ConfigCmd.Add("7E4121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_SAFE_VALUE"); ConfigCmd.Add("2300.0003EF");
                    ConfigTitle.Add("CH1_AO_FOR_SAFE"); ConfigCmd.Add("23100.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_SAFE"); ConfigCmd.Add("7E5121F");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("23100.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    break;

                // The 87028 variants append seven pairs per channel for eight channels:
                // range/slew, safe-value _EEP, then READ, COMPARE, _EEP, FOR_POWER and SET for
                // power-on. With module, watchdog and delay pairs that makes 60. 87028C, 87028V
                // and 87028V2 differ only in their range/slew commands.
                case "87028C":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25013F0A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24900021F");
                    // This layout has no safe-value READ, COMPARE or SET entries; each channel's
                    // safe value appears only as its _EEP pair.
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24910021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24920021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24930021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("CH4_SET_RANGE_SLEW"); ConfigCmd.Add("24940021F");
                    ConfigTitle.Add("CH4_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S4+00.00021P");
                    ConfigTitle.Add("CH4_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7421R");
                    ConfigTitle.Add("CH4_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH4_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P4+00.00021P");
                    ConfigTitle.Add("CH4_AO_FOR_POWER"); ConfigCmd.Add("234+00.0003EF");
                    ConfigTitle.Add("CH4_SET_AO_POWER"); ConfigCmd.Add("244421F");
                    ConfigTitle.Add("CH5_SET_RANGE_SLEW"); ConfigCmd.Add("24950021F");
                    ConfigTitle.Add("CH5_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S5+00.00021P");
                    ConfigTitle.Add("CH5_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7521R");
                    ConfigTitle.Add("CH5_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH5_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P5+00.00021P");
                    ConfigTitle.Add("CH5_AO_FOR_POWER"); ConfigCmd.Add("235+00.0003EF");
                    ConfigTitle.Add("CH5_SET_AO_POWER"); ConfigCmd.Add("244521F");
                    ConfigTitle.Add("CH6_SET_RANGE_SLEW"); ConfigCmd.Add("24960021F");
                    ConfigTitle.Add("CH6_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S6+00.00021P");
                    ConfigTitle.Add("CH6_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7621R");
                    ConfigTitle.Add("CH6_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH6_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P6+00.00021P");
                    ConfigTitle.Add("CH6_AO_FOR_POWER"); ConfigCmd.Add("236+00.0003EF");
                    ConfigTitle.Add("CH6_SET_AO_POWER"); ConfigCmd.Add("244621F");
                    ConfigTitle.Add("CH7_SET_RANGE_SLEW"); ConfigCmd.Add("24970021F");
                    ConfigTitle.Add("CH7_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S7+00.00021P");
                    ConfigTitle.Add("CH7_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7721R");
                    ConfigTitle.Add("CH7_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH7_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P7+00.00021P");
                    ConfigTitle.Add("CH7_AO_FOR_POWER"); ConfigCmd.Add("237+00.0003EF");
                    ConfigTitle.Add("CH7_SET_AO_POWER"); ConfigCmd.Add("244721F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // Same 60-pair layout as 87028C, with its own range/slew commands.
                case "87028V":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25013F0A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24902021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24912021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24922021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24932021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("CH4_SET_RANGE_SLEW"); ConfigCmd.Add("24942021F");
                    ConfigTitle.Add("CH4_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S4+00.00021P");
                    ConfigTitle.Add("CH4_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7421R");
                    ConfigTitle.Add("CH4_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH4_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P4+00.00021P");
                    ConfigTitle.Add("CH4_AO_FOR_POWER"); ConfigCmd.Add("234+00.0003EF");
                    ConfigTitle.Add("CH4_SET_AO_POWER"); ConfigCmd.Add("244421F");
                    ConfigTitle.Add("CH5_SET_RANGE_SLEW"); ConfigCmd.Add("24952021F");
                    ConfigTitle.Add("CH5_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S5+00.00021P");
                    ConfigTitle.Add("CH5_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7521R");
                    ConfigTitle.Add("CH5_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH5_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P5+00.00021P");
                    ConfigTitle.Add("CH5_AO_FOR_POWER"); ConfigCmd.Add("235+00.0003EF");
                    ConfigTitle.Add("CH5_SET_AO_POWER"); ConfigCmd.Add("244521F");
                    ConfigTitle.Add("CH6_SET_RANGE_SLEW"); ConfigCmd.Add("24962021F");
                    ConfigTitle.Add("CH6_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S6+00.00021P");
                    ConfigTitle.Add("CH6_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7621R");
                    ConfigTitle.Add("CH6_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH6_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P6+00.00021P");
                    ConfigTitle.Add("CH6_AO_FOR_POWER"); ConfigCmd.Add("236+00.0003EF");
                    ConfigTitle.Add("CH6_SET_AO_POWER"); ConfigCmd.Add("244621F");
                    ConfigTitle.Add("CH7_SET_RANGE_SLEW"); ConfigCmd.Add("24972021F");
                    ConfigTitle.Add("CH7_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S7+00.00021P");
                    ConfigTitle.Add("CH7_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7721R");
                    ConfigTitle.Add("CH7_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH7_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P7+00.00021P");
                    ConfigTitle.Add("CH7_AO_FOR_POWER"); ConfigCmd.Add("237+00.0003EF");
                    ConfigTitle.Add("CH7_SET_AO_POWER"); ConfigCmd.Add("244721F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // Same 60-pair layout again, differing from 87028C and 87028V only in the
                // range/slew commands.
                case "87028V2":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25013F0A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24906021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24916021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24926021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24936021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("CH4_SET_RANGE_SLEW"); ConfigCmd.Add("24946021F");
                    ConfigTitle.Add("CH4_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S4+00.00021P");
                    ConfigTitle.Add("CH4_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7421R");
                    ConfigTitle.Add("CH4_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH4_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P4+00.00021P");
                    ConfigTitle.Add("CH4_AO_FOR_POWER"); ConfigCmd.Add("234+00.0003EF");
                    ConfigTitle.Add("CH4_SET_AO_POWER"); ConfigCmd.Add("244421F");
                    ConfigTitle.Add("CH5_SET_RANGE_SLEW"); ConfigCmd.Add("24956021F");
                    ConfigTitle.Add("CH5_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S5+00.00021P");
                    ConfigTitle.Add("CH5_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7521R");
                    ConfigTitle.Add("CH5_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH5_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P5+00.00021P");
                    ConfigTitle.Add("CH5_AO_FOR_POWER"); ConfigCmd.Add("235+00.0003EF");
                    ConfigTitle.Add("CH5_SET_AO_POWER"); ConfigCmd.Add("244521F");
                    ConfigTitle.Add("CH6_SET_RANGE_SLEW"); ConfigCmd.Add("24966021F");
                    ConfigTitle.Add("CH6_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S6+00.00021P");
                    ConfigTitle.Add("CH6_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7621R");
                    ConfigTitle.Add("CH6_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH6_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P6+00.00021P");
                    ConfigTitle.Add("CH6_AO_FOR_POWER"); ConfigCmd.Add("236+00.0003EF");
                    ConfigTitle.Add("CH6_SET_AO_POWER"); ConfigCmd.Add("244621F");
                    ConfigTitle.Add("CH7_SET_RANGE_SLEW"); ConfigCmd.Add("24976021F");
                    ConfigTitle.Add("CH7_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S7+00.00021P");
                    ConfigTitle.Add("CH7_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7721R");
                    ConfigTitle.Add("CH7_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH7_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P7+00.00021P");
                    ConfigTitle.Add("CH7_AO_FOR_POWER"); ConfigCmd.Add("237+00.0003EF");
                    ConfigTitle.Add("CH7_SET_AO_POWER"); ConfigCmd.Add("244721F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87028U, 97028 and 97028U use the eight-channel seven-pair layout with a
                // different MODULE_CONFIG command and add a battery-backup pair before the delay
                // pair, 61 pairs in total.
                case "87028U": 
                case "97028": 
                case "97028U":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24903021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("247021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24913021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("247121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24923021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24933021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("247321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("CH4_SET_RANGE_SLEW"); ConfigCmd.Add("24943021F");
                    ConfigTitle.Add("CH4_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S4+00.00021P");
                    ConfigTitle.Add("CH4_READ_AO_POWER_VALUE"); ConfigCmd.Add("247421R");
                    ConfigTitle.Add("CH4_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH4_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P4+00.00021P");
                    ConfigTitle.Add("CH4_AO_FOR_POWER"); ConfigCmd.Add("234+00.0003EF");
                    ConfigTitle.Add("CH4_SET_AO_POWER"); ConfigCmd.Add("244421F");
                    ConfigTitle.Add("CH5_SET_RANGE_SLEW"); ConfigCmd.Add("24953021F");
                    ConfigTitle.Add("CH5_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S5+00.00021P");
                    ConfigTitle.Add("CH5_READ_AO_POWER_VALUE"); ConfigCmd.Add("247521R");
                    ConfigTitle.Add("CH5_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH5_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P5+00.00021P");
                    ConfigTitle.Add("CH5_AO_FOR_POWER"); ConfigCmd.Add("235+00.0003EF");
                    ConfigTitle.Add("CH5_SET_AO_POWER"); ConfigCmd.Add("244521F");
                    ConfigTitle.Add("CH6_SET_RANGE_SLEW"); ConfigCmd.Add("24963021F");
                    ConfigTitle.Add("CH6_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S6+00.00021P");
                    ConfigTitle.Add("CH6_READ_AO_POWER_VALUE"); ConfigCmd.Add("247621R");
                    ConfigTitle.Add("CH6_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH6_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P6+00.00021P");
                    ConfigTitle.Add("CH6_AO_FOR_POWER"); ConfigCmd.Add("236+00.0003EF");
                    ConfigTitle.Add("CH6_SET_AO_POWER"); ConfigCmd.Add("244621F");
                    ConfigTitle.Add("CH7_SET_RANGE_SLEW"); ConfigCmd.Add("24973021F");
                    ConfigTitle.Add("CH7_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S7+00.00021P");
                    ConfigTitle.Add("CH7_READ_AO_POWER_VALUE"); ConfigCmd.Add("247721R");
                    ConfigTitle.Add("CH7_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH7_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P7+00.00021P");
                    ConfigTitle.Add("CH7_AO_FOR_POWER"); ConfigCmd.Add("237+00.0003EF");
                    ConfigTitle.Add("CH7_SET_AO_POWER"); ConfigCmd.Add("244721F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // BATTERY_BACKUP_STATUS precedes RESPONSE_DELAY_TIME here, as in the 7084 and
                    // 7028 bodies.
                    ConfigTitle.Add("BATTERY_BACKUP_STATUS"); ConfigCmd.Add("40BB0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // The U variants of 7024 use the seven-pair layout for four channels, 31 common
                // pairs plus the battery-backup and delay pairs, and the two 7024U IDs insert
                // three DIO pairs before them: 33 pairs for 87024U, 97024 and 97024U, 36 for 7024U
                // and 7024UD.
                case "87024U": 
                case "7024U": 
                case "7024UD": 
                case "97024": 
                case "97024U":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24903021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("247021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24913021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("247121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24923021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("247221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24933021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("247321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // The comparisons are exact, so 97024U, although it contains 7024U, does not
                    // get these three pairs.
                    if (io.module.ID == "7024U" || io.module.ID == "7024UD")
                    {
                        ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                        ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                        ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    }
                    ConfigTitle.Add("BATTERY_BACKUP_STATUS"); ConfigCmd.Add("40BB0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 7028 and 7028D use the eight-channel seven-pair layout with battery-backup and
                // delay pairs, 61 fixed pairs with no conditions.
                case "7028":
                case "7028D":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24903021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24913021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24923021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24933021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("CH4_SET_RANGE_SLEW"); ConfigCmd.Add("24943021F");
                    ConfigTitle.Add("CH4_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S4+00.00021P");
                    ConfigTitle.Add("CH4_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7421R");
                    ConfigTitle.Add("CH4_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH4_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P4+00.00021P");
                    ConfigTitle.Add("CH4_AO_FOR_POWER"); ConfigCmd.Add("234+00.0003EF");
                    ConfigTitle.Add("CH4_SET_AO_POWER"); ConfigCmd.Add("244421F");
                    ConfigTitle.Add("CH5_SET_RANGE_SLEW"); ConfigCmd.Add("24953021F");
                    ConfigTitle.Add("CH5_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S5+00.00021P");
                    ConfigTitle.Add("CH5_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7521R");
                    ConfigTitle.Add("CH5_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH5_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P5+00.00021P");
                    ConfigTitle.Add("CH5_AO_FOR_POWER"); ConfigCmd.Add("235+00.0003EF");
                    ConfigTitle.Add("CH5_SET_AO_POWER"); ConfigCmd.Add("244521F");
                    ConfigTitle.Add("CH6_SET_RANGE_SLEW"); ConfigCmd.Add("24963021F");
                    ConfigTitle.Add("CH6_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S6+00.00021P");
                    ConfigTitle.Add("CH6_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7621R");
                    ConfigTitle.Add("CH6_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH6_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P6+00.00021P");
                    ConfigTitle.Add("CH6_AO_FOR_POWER"); ConfigCmd.Add("236+00.0003EF");
                    ConfigTitle.Add("CH6_SET_AO_POWER"); ConfigCmd.Add("244621F");
                    ConfigTitle.Add("CH7_SET_RANGE_SLEW"); ConfigCmd.Add("24973021F");
                    ConfigTitle.Add("CH7_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S7+00.00021P");
                    ConfigTitle.Add("CH7_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7721R");
                    ConfigTitle.Add("CH7_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH7_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P7+00.00021P");
                    ConfigTitle.Add("CH7_AO_FOR_POWER"); ConfigCmd.Add("237+00.0003EF");
                    ConfigTitle.Add("CH7_SET_AO_POWER"); ConfigCmd.Add("244721F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("BATTERY_BACKUP_STATUS"); ConfigCmd.Add("40BB0021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87024C uses the four-channel seven-pair layout with a delay pair but no
                // battery-backup pair, 32 fixed pairs.
                case "87024C":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("25013F0A0021F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24900021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24910021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CH2_SET_RANGE_SLEW"); ConfigCmd.Add("24920021F");
                    ConfigTitle.Add("CH2_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S2+00.00021P");
                    ConfigTitle.Add("CH2_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7221R");
                    ConfigTitle.Add("CH2_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH2_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P2+00.00021P");
                    ConfigTitle.Add("CH2_AO_FOR_POWER"); ConfigCmd.Add("232+00.0003EF");
                    ConfigTitle.Add("CH2_SET_AO_POWER"); ConfigCmd.Add("244221F");
                    ConfigTitle.Add("CH3_SET_RANGE_SLEW"); ConfigCmd.Add("24930021F");
                    ConfigTitle.Add("CH3_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S3+00.00021P");
                    ConfigTitle.Add("CH3_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E7321R");
                    ConfigTitle.Add("CH3_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH3_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P3+00.00021P");
                    ConfigTitle.Add("CH3_AO_FOR_POWER"); ConfigCmd.Add("233+00.0003EF");
                    ConfigTitle.Add("CH3_SET_AO_POWER"); ConfigCmd.Add("244321F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87005 and 7005 get 63 fixed pairs: eight-channel ranges, temperature offsets and
                // low and high alarms, then three user-defined values for each of the eight titles
                // T70 to T77, watchdog and delay.
                case "87005": 
                case "7005":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R6021F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R6021F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R6021F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R6021F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R6021F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R6021F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R6021F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R6021F");
                    ConfigTitle.Add("CH0_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C0T0021F");
                    ConfigTitle.Add("CH1_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C1T0021F");
                    ConfigTitle.Add("CH2_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C2T0021F");
                    ConfigTitle.Add("CH3_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C3T0021F");
                    ConfigTitle.Add("CH4_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C4T0021F");
                    ConfigTitle.Add("CH5_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C5T0021F");
                    ConfigTitle.Add("CH6_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C6T0021F");
                    ConfigTitle.Add("CH7_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C7T0021F");
                    // The low-alarm block for all eight channels comes before the high-alarm
                    // block, rather than alternating per channel.
                    ConfigTitle.Add("CH0_LOW_ALARM"); ConfigCmd.Add("40DLC021F");
                    ConfigTitle.Add("CH1_LOW_ALARM"); ConfigCmd.Add("40DLC121F");
                    ConfigTitle.Add("CH2_LOW_ALARM"); ConfigCmd.Add("40DLC221F");
                    ConfigTitle.Add("CH3_LOW_ALARM"); ConfigCmd.Add("40DLC321F");
                    ConfigTitle.Add("CH4_LOW_ALARM"); ConfigCmd.Add("40DLC421F");
                    ConfigTitle.Add("CH5_LOW_ALARM"); ConfigCmd.Add("40DLC521F");
                    ConfigTitle.Add("CH6_LOW_ALARM"); ConfigCmd.Add("40DLC621F");
                    ConfigTitle.Add("CH7_LOW_ALARM"); ConfigCmd.Add("40DLC721F");
                    ConfigTitle.Add("CH0_HIGH_ALARM"); ConfigCmd.Add("40DHC021F");
                    ConfigTitle.Add("CH1_HIGH_ALARM"); ConfigCmd.Add("40DHC121F");
                    ConfigTitle.Add("CH2_HIGH_ALARM"); ConfigCmd.Add("40DHC221F");
                    ConfigTitle.Add("CH3_HIGH_ALARM"); ConfigCmd.Add("40DHC321F");
                    ConfigTitle.Add("CH4_HIGH_ALARM"); ConfigCmd.Add("40DHC421F");
                    ConfigTitle.Add("CH5_HIGH_ALARM"); ConfigCmd.Add("40DHC521F");
                    ConfigTitle.Add("CH6_HIGH_ALARM"); ConfigCmd.Add("40DHC621F");
                    ConfigTitle.Add("CH7_HIGH_ALARM"); ConfigCmd.Add("40DHC721F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("TEMPERATURE_FORMAT"); ConfigCmd.Add("7EDC21F");
                    // The user-defined values come in groups of three per title, A then B then C,
                    // so each T7n block occupies three consecutive indices; the three commands
                    // repeat across the eight blocks with only the title number changed.
                    ConfigTitle.Add("T70_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT70C3A86F00B21F");
                    ConfigTitle.Add("T70_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT70C397AB12C21F");
                    ConfigTitle.Add("T70_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT70C3428615B21F");
                    ConfigTitle.Add("T71_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT71C3A86F00B21F");
                    ConfigTitle.Add("T71_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT71C397AB12C21F");
                    ConfigTitle.Add("T71_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT71C3428615B21F");
                    ConfigTitle.Add("T72_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT72C3A86F00B21F");
                    ConfigTitle.Add("T72_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT72C397AB12C21F");
                    ConfigTitle.Add("T72_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT72C3428615B21F");
                    ConfigTitle.Add("T73_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT73C3A86F00B21F");
                    ConfigTitle.Add("T73_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT73C397AB12C21F");
                    ConfigTitle.Add("T73_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT73C3428615B21F");
                    ConfigTitle.Add("T74_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT74C3A86F00B21F");
                    ConfigTitle.Add("T74_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT74C397AB12C21F");
                    ConfigTitle.Add("T74_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT74C3428615B21F");
                    ConfigTitle.Add("T75_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT75C3A86F00B21F");
                    ConfigTitle.Add("T75_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT75C397AB12C21F");
                    ConfigTitle.Add("T75_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT75C3428615B21F");
                    ConfigTitle.Add("T76_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT76C3A86F00B21F");
                    ConfigTitle.Add("T76_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT76C397AB12C21F");
                    ConfigTitle.Add("T76_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT76C3428615B21F");
                    ConfigTitle.Add("T77_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT77C3A86F00B21F");
                    ConfigTitle.Add("T77_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT77C397AB12C21F");
                    ConfigTitle.Add("T77_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT77C3428615B21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // tTH8 shares the 87005 layout without the alarm, safe-value and watchdog entries,
                // 44 fixed pairs ending in the delay pair.
                case "tTH8":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R6021F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R6021F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R6021F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R6021F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R6021F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R6021F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R6021F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R6021F");
                    ConfigTitle.Add("CH0_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C0T0021F");
                    ConfigTitle.Add("CH1_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C1T0021F");
                    ConfigTitle.Add("CH2_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C2T0021F");
                    ConfigTitle.Add("CH3_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C3T0021F");
                    ConfigTitle.Add("CH4_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C4T0021F");
                    ConfigTitle.Add("CH5_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C5T0021F");
                    ConfigTitle.Add("CH6_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C6T0021F");
                    ConfigTitle.Add("CH7_TEMPERATURE_OFFSET"); ConfigCmd.Add("40A2C7T0021F");
                    ConfigTitle.Add("TEMPERATURE_FORMAT"); ConfigCmd.Add("7EDC21F");
                    ConfigTitle.Add("T70_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT70C3A86F00B21F");
                    ConfigTitle.Add("T70_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT70C397AB12C21F");
                    ConfigTitle.Add("T70_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT70C3428615B21F");
                    ConfigTitle.Add("T71_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT71C3A86F00B21F");
                    ConfigTitle.Add("T71_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT71C397AB12C21F");
                    ConfigTitle.Add("T71_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT71C3428615B21F");
                    ConfigTitle.Add("T72_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT72C3A86F00B21F");
                    ConfigTitle.Add("T72_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT72C397AB12C21F");
                    ConfigTitle.Add("T72_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT72C3428615B21F");
                    ConfigTitle.Add("T73_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT73C3A86F00B21F");
                    ConfigTitle.Add("T73_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT73C397AB12C21F");
                    ConfigTitle.Add("T73_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT73C3428615B21F");
                    ConfigTitle.Add("T74_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT74C3A86F00B21F");
                    ConfigTitle.Add("T74_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT74C397AB12C21F");
                    ConfigTitle.Add("T74_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT74C3428615B21F");
                    ConfigTitle.Add("T75_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT75C3A86F00B21F");
                    ConfigTitle.Add("T75_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT75C397AB12C21F");
                    ConfigTitle.Add("T75_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT75C3428615B21F");
                    ConfigTitle.Add("T76_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT76C3A86F00B21F");
                    ConfigTitle.Add("T76_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT76C397AB12C21F");
                    ConfigTitle.Add("T76_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT76C3428615B21F");
                    ConfigTitle.Add("T77_USER_DEFINE_VALUE_A"); ConfigCmd.Add("40SAT77C3A86F00B21F");
                    ConfigTitle.Add("T77_USER_DEFINE_VALUE_B"); ConfigCmd.Add("40SBT77C397AB12C21F");
                    ConfigTitle.Add("T77_USER_DEFINE_VALUE_C"); ConfigCmd.Add("40SCT77C3428615B21F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 87026P combines DIO entries, two AO channels, six input ranges with low and high
                // alarms, safe-value, watchdog, counter-edge and delay entries, 41 fixed pairs.
                // The AO entries come before the input entries.
                case "87026P":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("249033021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E4021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("249133021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E4121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    // The channel-enable entry follows the AO block, so unlike most input modules
                    // here it is not the second pair in the list.
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2453F21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                    ConfigTitle.Add("CH0_LOW_ALARM"); ConfigCmd.Add("40DLC021F");
                    ConfigTitle.Add("CH1_LOW_ALARM"); ConfigCmd.Add("40DLC121F");
                    ConfigTitle.Add("CH2_LOW_ALARM"); ConfigCmd.Add("40DLC221F");
                    ConfigTitle.Add("CH3_LOW_ALARM"); ConfigCmd.Add("40DLC321F");
                    ConfigTitle.Add("CH4_LOW_ALARM"); ConfigCmd.Add("40DLC421F");
                    ConfigTitle.Add("CH5_LOW_ALARM"); ConfigCmd.Add("40DLC521F");
                    ConfigTitle.Add("CH0_HIGH_ALARM"); ConfigCmd.Add("40DHC021F");
                    ConfigTitle.Add("CH1_HIGH_ALARM"); ConfigCmd.Add("40DHC121F");
                    ConfigTitle.Add("CH2_HIGH_ALARM"); ConfigCmd.Add("40DHC221F");
                    ConfigTitle.Add("CH3_HIGH_ALARM"); ConfigCmd.Add("40DHC321F");
                    ConfigTitle.Add("CH4_HIGH_ALARM"); ConfigCmd.Add("40DHC421F");
                    ConfigTitle.Add("CH5_HIGH_ALARM"); ConfigCmd.Add("40DHC521F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    // SET_DI_COUNTER_EDGE sits after the watchdog entries and before the delay
                    // pair, here and in the 7026 body.
                    ConfigTitle.Add("SET_DI_COUNTER_EDGE"); ConfigCmd.Add("24E0321F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // tDA1P1R1 and LC221 combine one AO channel with the DO safe-value and power-on
                // sequences, 23 fixed pairs ending in the delay pair.
                case "tDA1P1R1":
                case "LC221":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24902021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E4021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("READ_DO_SAFE_VALUE"); ConfigCmd.Add("7E4S21R");
                    ConfigTitle.Add("COMPARE_DO_SAFE_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S021P");
                    ConfigTitle.Add("DO_SAFE_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_SAFE_VALUE"); ConfigCmd.Add("7E5S21F");
                    ConfigTitle.Add("READ_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E4P21R");
                    ConfigTitle.Add("COMPARE_DO_POWER"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P021P");
                    ConfigTitle.Add("DO_POWER_ON_VALUE"); ConfigCmd.Add("4003EF");
                    ConfigTitle.Add("SET_DO_POWER_ON_VALUE"); ConfigCmd.Add("7E5P21F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 7026 has the 87026P AO block, four input ranges and alarm modes and limits for
                // three channels, 36 fixed pairs.
                case "7026":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("CH0_SET_RANGE_SLEW"); ConfigCmd.Add("24903021F");
                    ConfigTitle.Add("CH0_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S0+00.00021P");
                    ConfigTitle.Add("CH0_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E4021R");
                    ConfigTitle.Add("CH0_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH0_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P0+00.00021P");
                    ConfigTitle.Add("CH0_AO_FOR_POWER"); ConfigCmd.Add("230+00.0003EF");
                    ConfigTitle.Add("CH0_SET_AO_POWER"); ConfigCmd.Add("244021F");
                    ConfigTitle.Add("CH1_SET_RANGE_SLEW"); ConfigCmd.Add("24913021F");
                    ConfigTitle.Add("CH1_AO_SAFE_VALUE_EEP"); ConfigCmd.Add("7E6S1+00.00021P");
                    ConfigTitle.Add("CH1_READ_AO_POWER_VALUE"); ConfigCmd.Add("7E4121R");
                    ConfigTitle.Add("CH1_COMPARE_AO_POWER_VALUE"); ConfigCmd.Add("23+00.0003EF");
                    ConfigTitle.Add("CH1_AO_POWER_ON_VALUE_EEP"); ConfigCmd.Add("7E6P1+00.00021P");
                    ConfigTitle.Add("CH1_AO_FOR_POWER"); ConfigCmd.Add("231+00.0003EF");
                    ConfigTitle.Add("CH1_SET_AO_POWER"); ConfigCmd.Add("244121F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2453F21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    // Alarm entries cover channels 0 to 2 only, although four input ranges precede
                    // them.
                    ConfigTitle.Add("CH0_ALARM_MODE"); ConfigCmd.Add("40DAC021F");
                    ConfigTitle.Add("CH1_ALARM_MODE"); ConfigCmd.Add("40DAC121F");
                    ConfigTitle.Add("CH2_ALARM_MODE"); ConfigCmd.Add("40DAC221F");
                    ConfigTitle.Add("CH0_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C021F");
                    ConfigTitle.Add("CH1_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C121F");
                    ConfigTitle.Add("CH2_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C221F");
                    ConfigTitle.Add("CH0_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C021F");
                    ConfigTitle.Add("CH1_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C121F");
                    ConfigTitle.Add("CH2_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C221F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("SET_DI_COUNTER_EDGE"); ConfigCmd.Add("24E0321F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // This mixed group shares a four-channel base, module, channel enable, DIO pairs
                // and four ranges, then branches on exact ID for the extra channels and alarm
                // entries.
                case "87002": 
                case "tAD4P2C2": 
                case "XV308": 
                case "7002":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("2450F21F");
                    ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    // Only XV308 adds four more input ranges, directly after the first four, so
                    // its ranges run CH0 to CH7 in order.
                    if (io.module.ID == "XV308")
                    {
                        ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                        ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                        ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                        ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                    }
                    // 7002 gets one module-wide alarm-status pair in place of per-channel alarm
                    // modes; the other three IDs take the else branch.
                    if (io.module.ID == "7002")
                    {
                        ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    }
                    else
                    {
                        // In the else branch every ID gets CH0 and CH1 modes, 87002 and XV308 add
                        // CH2 and CH3, and XV308 adds CH4 to CH7, while tAD4P2C2 stops at two.
                        ConfigTitle.Add("CH0_ALARM_MODE"); ConfigCmd.Add("40DAC021F");
                        ConfigTitle.Add("CH1_ALARM_MODE"); ConfigCmd.Add("40DAC121F");
                        if (io.module.ID == "87002" || io.module.ID == "XV308")
                        {
                            ConfigTitle.Add("CH2_ALARM_MODE"); ConfigCmd.Add("40DAC221F");
                            ConfigTitle.Add("CH3_ALARM_MODE"); ConfigCmd.Add("40DAC321F");
                        }
                        if (io.module.ID == "XV308")
                        {
                            ConfigTitle.Add("CH4_ALARM_MODE"); ConfigCmd.Add("40DAC421F");
                            ConfigTitle.Add("CH5_ALARM_MODE"); ConfigCmd.Add("40DAC521F");
                            ConfigTitle.Add("CH6_ALARM_MODE"); ConfigCmd.Add("40DAC621F");
                            ConfigTitle.Add("CH7_ALARM_MODE"); ConfigCmd.Add("40DAC721F");
                        }
                    }
                    ConfigTitle.Add("CH0_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C021F");
                    ConfigTitle.Add("CH1_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C121F");
                    // Limits for CH2 and CH3 go to 87002, XV308 and 7002 but not tAD4P2C2, so 7002
                    // gets four channels of limits though it has no per-channel modes.
                    if (io.module.ID == "87002" || io.module.ID == "XV308" || io.module.ID == "7002")
                    {
                        ConfigTitle.Add("CH2_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C221F");
                        ConfigTitle.Add("CH3_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C321F");
                    }
                    if (io.module.ID == "XV308")
                    {
                        ConfigTitle.Add("CH4_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C421F");
                        ConfigTitle.Add("CH5_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C521F");
                        ConfigTitle.Add("CH6_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C621F");
                        ConfigTitle.Add("CH7_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C721F");
                    }
                    // The high limits repeat the low-limit conditions exactly, so each module's
                    // low and high blocks always have the same length.
                    ConfigTitle.Add("CH0_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C021F");
                    ConfigTitle.Add("CH1_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C121F");
                    if (io.module.ID == "87002" || io.module.ID == "XV308" || io.module.ID == "7002")
                    {
                        ConfigTitle.Add("CH2_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C221F");
                        ConfigTitle.Add("CH3_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C321F");
                    }
                    if (io.module.ID == "XV308")
                    {
                        ConfigTitle.Add("CH4_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C421F");
                        ConfigTitle.Add("CH5_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C521F");
                        ConfigTitle.Add("CH6_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C621F");
                        ConfigTitle.Add("CH7_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C721F");
                    }
                    // Example totals: XV308 ends with 40 pairs, 87002 with 24, 7002 with 21 and
                    // tAD4P2C2 with 18, the last four of each coming from these unconditional
                    // lines.
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // 7003 gets 27 fixed pairs: eight ranges, a module alarm status, four-channel
                // modes and limits, safe value, watchdog and delay.
                case "7003":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("2501000A0021F");
                    ConfigTitle.Add("CHANNEL_ENABLE_STATUS"); ConfigCmd.Add("245FF21F");
                    ConfigTitle.Add("CH0_INPUT_RANGE"); ConfigCmd.Add("247C0R0821F");
                    ConfigTitle.Add("CH1_INPUT_RANGE"); ConfigCmd.Add("247C1R0821F");
                    ConfigTitle.Add("CH2_INPUT_RANGE"); ConfigCmd.Add("247C2R0821F");
                    ConfigTitle.Add("CH3_INPUT_RANGE"); ConfigCmd.Add("247C3R0821F");
                    ConfigTitle.Add("CH4_INPUT_RANGE"); ConfigCmd.Add("247C4R0821F");
                    ConfigTitle.Add("CH5_INPUT_RANGE"); ConfigCmd.Add("247C5R0821F");
                    ConfigTitle.Add("CH6_INPUT_RANGE"); ConfigCmd.Add("247C6R0821F");
                    ConfigTitle.Add("CH7_INPUT_RANGE"); ConfigCmd.Add("247C7R0821F");
                    // 7003 has both the module-wide alarm-status pair and per-channel modes, where
                    // 7002 takes only the former.
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("CH0_ALARM_MODE"); ConfigCmd.Add("40DAC021F");
                    ConfigTitle.Add("CH1_ALARM_MODE"); ConfigCmd.Add("40DAC121F");
                    ConfigTitle.Add("CH2_ALARM_MODE"); ConfigCmd.Add("40DAC221F");
                    ConfigTitle.Add("CH3_ALARM_MODE"); ConfigCmd.Add("40DAC321F");
                    ConfigTitle.Add("CH0_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C021F");
                    ConfigTitle.Add("CH1_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C121F");
                    ConfigTitle.Add("CH2_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C221F");
                    ConfigTitle.Add("CH3_LOW_ALARM_LIMIT"); ConfigCmd.Add("40LO+00.000C321F");
                    ConfigTitle.Add("CH0_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C021F");
                    ConfigTitle.Add("CH1_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C121F");
                    ConfigTitle.Add("CH2_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C221F");
                    ConfigTitle.Add("CH3_HIGH_ALARM_LIMIT"); ConfigCmd.Add("40HI+00.000C321F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // LC131 gets ten fixed pairs of DIO, alarm, safe-value, watchdog and delay
                // entries, with a MODULE_CONFIG command used by no other case.
                case "LC131":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("256040060021F");
                    ConfigTitle.Add("DI_REVERSE"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("DIO_CONFIG"); ConfigCmd.Add("7ED0121F");
                    ConfigTitle.Add("SET_ALARM_STATUS"); ConfigCmd.Add("40DA21F");
                    ConfigTitle.Add("DI_CHALARM"); ConfigCmd.Add("40AD0021F");
                    ConfigTitle.Add("DI_CHSHORTALARM"); ConfigCmd.Add("40AS0021F");
                    ConfigTitle.Add("DO_POWER_ON_SAFE_VALUE"); ConfigCmd.Add("7E5000021F");
                    ConfigTitle.Add("SET_WDT_STATUS_TIMER"); ConfigCmd.Add("7E30FF21F");
                    ConfigTitle.Add("CLEAR_WDT_FLAG"); ConfigCmd.Add("7E121F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // The PIR IDs share seven fixed pairs: power-on delay, four PIR settings and the
                // delay pair. Their MODULE_CONFIG command is the same as LC101's and LC104's.
                case "PIR130": 
                case "PIR230E": 
                case "PIR231E":
                    ret = true;
                    ConfigTitle.Add("MODULE_CONFIG"); ConfigCmd.Add("252000060021F");
                    // SET_POWERON_DELAY here uses a different command from the LC101 and LC104
                    // entries of the same title, so titles alone do not determine commands across
                    // modules.
                    ConfigTitle.Add("SET_POWERON_DELAY"); ConfigCmd.Add("24LC2C0BB821F");
                    ConfigTitle.Add("SET_PIR_LUMINANCE"); ConfigCmd.Add("24LC5C00021F");
                    ConfigTitle.Add("SET_PIR_ON_DELAY"); ConfigCmd.Add("24LC7C00021F");
                    ConfigTitle.Add("SET_PIR_BUZZER_MODE"); ConfigCmd.Add("24LC9C00021F");
                    ConfigTitle.Add("SET_PIR_SENSITIVITY"); ConfigCmd.Add("24LCBC00021F");
                    ConfigTitle.Add("RESPONSE_DELAY_TIME"); ConfigCmd.Add("7ERD0021W");
                    break;

                // Any ID not listed, including a null one, lands here: no pair is appended and
                // false is returned, so the caller's lists keep exactly what they held before the
                // call.
                default: ret = false; break;
            }
            // ret is true exactly when a case other than default ran, and each such case has
            // already appended all its pairs by this point.
            return ret;
        }
    }
}
