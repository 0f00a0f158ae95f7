/*
 * Writes the configuration of one I/O slot as INI-style lines and builds the lists of module IDs
 * that can be picked for 87K and 97K slots. SaveSlotConfig reads shared OffLineIO state: slotID to
 * check the slot's module, INIComment and IOConfigComment for comment lines, and AutoConfigCmd for
 * the slot's command strings. Load87KList and Load97KList both refill and return the one shared
 * supportID list.
 */
using System;
using System.Collections.Generic;

namespace LANNOTRA {
    public static partial class OffLineIO {

        public static bool SaveSlotConfig(CIO io, String path, String name) {
            bool m_TF = false;

            // Nothing is written and false is returned when the module ID stored for this slot
            // does not match the module's own ID.
            if (OffLineIO.slotID[(int)io.slotLocate] != io.module.ID)
                m_TF = false;
            else
                try {
                    // All lines are gathered in m_Data first and handed to Overwrite in a single
                    // call after "[SYSTEM]" has been passed to OpenOverwrite.
                    Log Btry = new Log(path, name);
                    Btry.OpenOverwrite("[SYSTEM]");
                    List<String> m_Data = new List<String>();
                    //INI頭
                    if (io.isRemote) {
                        m_Data.Add("UNIT=REMOTE " + io.module.ID);
                        m_Data.Add("FIRMWARE=" + io.module.Firmware);
                    } else
                        switch (Utility.OSPlatform) {
                            case 1: m_Data.Add("UNIT=WINPAC");
                                break;
                            case 2: m_Data.Add("UNIT=XPAC-CE6");
                                break;
                            case 3: m_Data.Add("UNIT=XPAC-WES");
                                break;
                            case 4: m_Data.Add("UNIT=VP-6000");
                                break;
                        }
                    //重要注釋
                    m_Data.Add("[COMMENTS]");
                    // Empty strings are skipped here and in the slot comments below, so blank
                    // entries never reach the file.
                    foreach (string item in OffLineIO.INIComment) {
                        if (item.Length > 0) m_Data.Add(item);
                    }
                    List<String> m_List = OffLineIO.IOConfigComment(io.slotLocate, io);
                    foreach (string item in m_List) {
                        if (item.Length > 0) m_Data.Add(item);
                    }
                    m_Data.Add("\n");
                    // Remote slots are named from the slot and protocol, for example slotLocate 2
                    // gives "[R2_" plus the protocol text plus "]"; local slot 2 gives "[Slot2]".
                    if (io.isRemote) m_Data.Add("[R" + io.slotLocate.ToString() + "_" + io.wantSetProtocol.ToString() + "]");
                    else m_Data.Add("[Slot" + io.slotLocate.ToString() + "]");
                    m_Data.Add("ID=" + io.module.ID);
                    // The count is written in hex without padding, so 12 commands give "TOTAL=C".
                    m_Data.Add("TOTAL=" + String.Format("{0:X}", OffLineIO.AutoConfigCmd[(int)io.slotLocate].Count));
                    int m_Start = 0;
                    foreach (string item in OffLineIO.AutoConfigCmd[(int)io.slotLocate]) {
                        // Keys number the commands in two-digit hex from C00, so the eleventh
                        // command is C0A and the seventeenth is C10; past 255 commands the key
                        // grows to three digits.
                        m_Data.Add(String.Format("C{0:X2}={1}", m_Start, item));
                        m_Start++;
                    }
                    Btry.Overwrite(m_Data);
                    m_TF = true;
                } catch (Exception) { m_TF = false; }
            return m_TF;
        }

        private static bool LoadModuleOutputService(CIO io, List<String> cmdTitle, List<String> outputCmdList, List<String> outputRange) {
            return true;
        }
        private static bool LoadModuleInputService(CIO io, List<String> cmdTitle, List<String> inputCmdList) {
            return true;
        }


        //87K
        public static List<String> Load87KList() {
            // The list is cleared and refilled on every call, and the same list object is
            // returned, so a later call to either loader changes a list an earlier caller still
            // holds.
            OffLineIO.supportID.Clear();
            // "Empty" is always entry 0, ahead of the module IDs.
            OffLineIO.supportID.Add("Empty");
            OffLineIO.supportID.Add("87002");
            OffLineIO.supportID.Add("87005");
            OffLineIO.supportID.Add("87013");
            OffLineIO.supportID.Add("87015");
            OffLineIO.supportID.Add("87015P");
            OffLineIO.supportID.Add("87016");
            OffLineIO.supportID.Add("87017");
            OffLineIO.supportID.Add("87017R");
            OffLineIO.supportID.Add("87017RC");
            OffLineIO.supportID.Add("87017ML");
            OffLineIO.supportID.Add("87017A5");
            OffLineIO.supportID.Add("87017E5");
            OffLineIO.supportID.Add("87017D");
            OffLineIO.supportID.Add("87017RM");
            OffLineIO.supportID.Add("87017Z");
            OffLineIO.supportID.Add("87018");
            OffLineIO.supportID.Add("87018P");
            OffLineIO.supportID.Add("87018R");
            OffLineIO.supportID.Add("87018Z");
            OffLineIO.supportID.Add("87019P");
            OffLineIO.supportID.Add("87019R");
            OffLineIO.supportID.Add("87019Z");
            OffLineIO.supportID.Add("87022");
            OffLineIO.supportID.Add("87024");
            OffLineIO.supportID.Add("87024D");
            OffLineIO.supportID.Add("87024C");
            OffLineIO.supportID.Add("87024U");
            OffLineIO.supportID.Add("87026P");
            OffLineIO.supportID.Add("87028C");
            OffLineIO.supportID.Add("87028U");
            OffLineIO.supportID.Add("87028V");
            OffLineIO.supportID.Add("87028V2");
            OffLineIO.supportID.Add("87037");
            OffLineIO.supportID.Add("87040");
            OffLineIO.supportID.Add("87041");
            OffLineIO.supportID.Add("87042");
            OffLineIO.supportID.Add("87046");
            OffLineIO.supportID.Add("87046W");
            OffLineIO.supportID.Add("87051");
            OffLineIO.supportID.Add("87052");
            OffLineIO.supportID.Add("87053");
            OffLineIO.supportID.Add("87053ML");
            OffLineIO.supportID.Add("87053A5");
            OffLineIO.supportID.Add("87053E5");
            OffLineIO.supportID.Add("87054");
            OffLineIO.supportID.Add("87055");
            OffLineIO.supportID.Add("87057");
            OffLineIO.supportID.Add("87057P");
            OffLineIO.supportID.Add("87058");
            OffLineIO.supportID.Add("87059");
            OffLineIO.supportID.Add("87061");
            OffLineIO.supportID.Add("87063");
            OffLineIO.supportID.Add("87064");
            OffLineIO.supportID.Add("87065");
            OffLineIO.supportID.Add("87066");
            OffLineIO.supportID.Add("87068");
            OffLineIO.supportID.Add("87069");
            OffLineIO.supportID.Add("87082");
            OffLineIO.supportID.Add("87084");
            OffLineIO.supportID.Add("87088");
            OffLineIO.supportID.Add("87089");
            OffLineIO.supportID.Add("87211");
            OffLineIO.supportID.Add("87H17");
            return OffLineIO.supportID;
        }

        //97K
        public static List<String> Load97KList() {
            // Uses the same shared list as Load87KList, leaving only "Empty" and the two 97K IDs.
            OffLineIO.supportID.Clear();
            OffLineIO.supportID.Add("Empty");
            OffLineIO.supportID.Add("97024");
            OffLineIO.supportID.Add("97017Z");
            return OffLineIO.supportID;
        }
    }//Class
}
