/*
 * Holds hard-coded lists of module model IDs grouped by family, plus a routine that checks which
 * of them OffLineIO recognises. CheckOffLineSupport drives Check for four families. Check turns
 * each ID into a CIO with a fixed firmware string and slot 0, asks OffLineIO.GetOffLineIO about
 * it, and writes the accepted and rejected IDs to two text files through Log. Each Load method
 * builds a fresh list and sorts it before returning, so the order of the Add calls does not decide
 * the order callers see. The ZT, BA and XV lists are not part of the check.
 */
using System;
using System.Collections.Generic;

namespace LANNOTRA
{
    /// <summary>
    /// Define IO module lists
    /// </summary>
    public static class IOList
    {
        /// <summary>
        /// Types 0 to 3 map to the 7K, 87K, tM and "others" lists, so one run writes eight files,
        /// two per family.
        /// </summary>
        public static void CheckOffLineSupport()
        {
            for (int i = 0; i < 4; i++)
                Check(i);
        }
        /// <summary>
        /// Classifies every ID of one family as supported or not supported by OffLineIO, then
        /// writes both groups out.
        /// </summary>
        private static void Check(int type)
        {
            // The output directory is fixed. Both result files go there, named by the family
            // prefix plus "Supported.txt" or "NotSupported.txt".
            string offLineDir = @"D:\devuser\work\Released\DCON_Utility_Pro\offlineSupport\";
            List<string> tmpList = new List<string>();
            List<string> supportedList = new List<string>();
            List<string> notSupportedList = new List<string>();
            string fileName = string.Empty;
            // A type outside 0 to 3 leaves the list and the prefix empty, so Check would write
            // empty files named only "Supported.txt" and "NotSupported.txt".
            switch (type)
            {
                case 0:
                    tmpList = Load7KList();
                    fileName = "7K_";
                    break;
                case 1:
                    tmpList = Load87KList();
                    fileName = "87K_";
                    break;
                case 2:
                    tmpList = LoadtMList();
                    fileName = "tM_";
                    break;
                case 3:
                    tmpList = LoadOthers();
                    fileName = "others_";
                    break;
            }
            foreach (string item in tmpList)
            {
                // Each probe module carries only the ID, the firmware string "A1.00" and slot 0.
                // The result therefore shows whether OffLineIO accepts the ID with those values.
                CIO module = new CIO();
                module.module.ID = item;
                module.module.Firmware = "A1.00";
                module.slotLocate = 0;
                // The boolean returned by GetOffLineIO alone decides which list the ID joins.
                if (OffLineIO.GetOffLineIO(module))
                {
                    supportedList.Add(item);
                    for (int j = 0; j < OffLineIO.AutoConfigTitle[0].Count; j++)
                    {
                    }
                }
                else
                {
                    notSupportedList.Add(item);
                }
            }
            // Each list goes to its own Log instance. OpenOverwrite is called before Overwrite is
            // passed the list.
            Log log = new Log(offLineDir, fileName + "Supported.txt");
            log.OpenOverwrite("");
            log.Overwrite(supportedList);

            log = new Log(offLineDir, fileName + "NotSupported.txt");
            log.OpenOverwrite("");
            log.Overwrite(notSupportedList);
        }
        /// <summary>
        /// 7000-series IDs, many with suffix variants such as D, P or R, plus GPS721. Checked as
        /// type 0.
        /// </summary>
        public static List<string> Load7KList()
        {
            List<string> list = new List<string>();
            list.Add("7002");
            list.Add("7003");
            list.Add("7004");
            list.Add("7004PTO");
            list.Add("7005");
            list.Add("7011");
            list.Add("7011D");
            list.Add("7011P");
            list.Add("7011PD");
            list.Add("7012");
            list.Add("7012D");
            list.Add("7012F");
            list.Add("7012FD");
            list.Add("7013");
            list.Add("7013D");
            list.Add("7013P");
            list.Add("7014");
            list.Add("7014D");
            list.Add("7015");
            list.Add("7015P");
            list.Add("7016");
            list.Add("7016D");
            list.Add("7016P");
            list.Add("7016PD");
            list.Add("7017");
            list.Add("7017A5");
            list.Add("7017C");
            list.Add("7017F");
            list.Add("7017FC");
            list.Add("7017HL");
            list.Add("7017mC16");
            list.Add("7017R");
            list.Add("7017RC");
            list.Add("7017RM");
            list.Add("7017RMS");
            list.Add("7017Z");
            list.Add("7018");
            list.Add("701816");
            list.Add("701816K");
            list.Add("7018BL");
            list.Add("7018P");
            list.Add("7018R");
            list.Add("7018Z");
            list.Add("7019");
            list.Add("7019R");
            list.Add("7019Z");
            list.Add("7021");
            list.Add("7021A");
            list.Add("7021P");
            list.Add("7022");
            list.Add("7022A");
            list.Add("7024");
            list.Add("7024L");
            list.Add("7024R");
            list.Add("7024U");
            list.Add("7024UD");
            list.Add("7026");
            list.Add("7028");
            list.Add("7028D");
            list.Add("7033");
            list.Add("7033D");
            list.Add("7041");
            list.Add("7041D");
            list.Add("7042");
            list.Add("7042D");
            list.Add("7043");
            list.Add("7043D");
            list.Add("7044");
            list.Add("7044D");
            list.Add("7045");
            list.Add("7045D");
            list.Add("7046");
            list.Add("7046D");
            list.Add("7050");
            list.Add("7050A");
            list.Add("7050AD");
            list.Add("7050D");
            list.Add("7051");
            list.Add("7051D");
            list.Add("7052");
            list.Add("7052D");
            list.Add("7053");
            list.Add("7053D");
            list.Add("7054");
            list.Add("7054D");
            list.Add("7054P");
            list.Add("7054PD");
            list.Add("7055");
            list.Add("7055D");
            list.Add("7058");
            list.Add("7058D");
            list.Add("7059");
            list.Add("7059D");
            list.Add("7060");
            list.Add("7060D");
            list.Add("7061");
            list.Add("7061D");
            list.Add("7063");
            list.Add("7063A");
            list.Add("7063AD");
            list.Add("7063B");
            list.Add("7063BD");
            list.Add("7063D");
            list.Add("7064");
            list.Add("7064D");
            list.Add("7065");
            list.Add("7065A");
            list.Add("7065AD");
            list.Add("7065B");
            list.Add("7065BD");
            list.Add("7065D");
            list.Add("7066");
            list.Add("7066D");
            list.Add("7067");
            list.Add("7067D");
            list.Add("7068");
            list.Add("7068D");
            list.Add("7069");
            list.Add("7069D");
            list.Add("7080");
            list.Add("7080B");
            list.Add("7080BD");
            list.Add("7080D");
            list.Add("7083");
            list.Add("7083B");
            list.Add("7083BD");
            list.Add("7083D");
            list.Add("7084");
            list.Add("7088");
            list.Add("7088D");
            list.Add("GPS721");
            // Sort uses the default string comparer, so the result is alphabetical, not numeric.
            list.Sort();
            return list;
        }
        /// <summary>
        /// 87000-series IDs plus a few 97000-series IDs, checked as type 1.
        /// </summary>
        public static List<string> Load87KList()
        {
            List<string> list = new List<string>();
            list.Add("87002");
            list.Add("87004");
            list.Add("87005");
            list.Add("87013");
            list.Add("87015");
            list.Add("87015P");
            list.Add("87016");
            list.Add("87017");
            list.Add("87017A5");
            list.Add("87017D");
            list.Add("87017E5");
            list.Add("87017ML");
            list.Add("87017R");
            list.Add("87017RC");
            list.Add("87017RM");
            list.Add("87017RMS");
            list.Add("87017Z");
            list.Add("87018");
            list.Add("87018P");
            list.Add("87018R");
            list.Add("87018Z");
            list.Add("87019");
            list.Add("87019R");
            list.Add("87019Z");
            list.Add("87022");
            list.Add("87024");
            list.Add("87024C");
            list.Add("87024D");
            list.Add("87024U");
            list.Add("87026");
            list.Add("87026P");
            list.Add("87028C");
            list.Add("87028U");
            list.Add("87028V");
            list.Add("87028V2");
            list.Add("87037");
            list.Add("87040");
            list.Add("87041");
            list.Add("87042");
            list.Add("87046");
            list.Add("87046W");
            list.Add("87051");
            list.Add("87052");
            list.Add("87053");
            list.Add("87053A5");
            list.Add("87053E5");
            list.Add("87053ML");
            list.Add("87054");
            list.Add("87055");
            list.Add("87057");
            list.Add("87058");
            list.Add("87059");
            list.Add("87061");
            list.Add("87063");
            list.Add("87064");
            list.Add("87065");
            list.Add("87066");
            list.Add("87068");
            list.Add("87069");
            list.Add("87082");
            list.Add("87084");
            list.Add("87088");
            list.Add("87089");
            list.Add("87211");
            list.Add("97015");
            list.Add("97018");
            list.Add("97018Z");
            list.Add("97019");
            list.Add("97024U");
            list.Add("97028U");
            // Sorting here, as in every Load method, makes the returned order independent of the
            // order of the Add calls.
            list.Sort();
            return list;
        }
        /// <summary>
        /// IDs starting with "t", checked as type 2.
        /// </summary>
        public static List<string> LoadtMList()
        {
            List<string> list = new List<string>();
            list.Add("tAD2");
            list.Add("tAD4P2C2");
            list.Add("tAD5");
            list.Add("tAD5C");
            list.Add("tAD8");
            list.Add("tAD8C");
            list.Add("tC8");
            list.Add("tDA1P1R1");
            list.Add("tP2POR2");
            list.Add("tP2R2");
            list.Add("tP3POR3");
            list.Add("tP3R3");
            list.Add("tP4A4");
            list.Add("tP4C4");
            list.Add("tP8");
            list.Add("tR5");
            list.Add("tTH8");
            list.Sort();
            return list;
        }
        /// <summary>
        /// Holds both the short forms ("2060", "Z2015") and the hyphenated "ZT-20xx" forms. This
        /// list is not used by Check.
        /// </summary>
        public static List<string> LoadZTList()
        {
            List<string> list = new List<string>();
            list.Add("2060");
            list.Add("Z2015");
            list.Add("Z2017");
            list.Add("Z2017C");
            list.Add("Z2018");
            list.Add("Z2024");
            list.Add("Z2026");
            list.Add("ZT-2005-C1");
            list.Add("ZT-2005-C8");
            list.Add("ZT-2015");
            list.Add("ZT-2017");
            list.Add("ZT-2017C");
            list.Add("ZT-2018");
            list.Add("ZT-2024");
            list.Add("ZT-2026");
            list.Add("ZT-2042");
            list.Add("ZT-2043");
            list.Add("ZT-2052");
            list.Add("ZT-2053");
            list.Add("ZT-2055");
            list.Add("ZT-2060");
            list.Sort();
            return list;
        }
        /// <summary>
        /// "CL203E" is added after the DL entries, but Sort moves it among the CL entries before
        /// the list is returned. Not used by Check.
        /// </summary>
        public static List<string> LoadBAList()
        {
            List<string> list = new List<string>();
            list.Add("CL211");
            list.Add("CL211E");
            list.Add("CL212");
            list.Add("CL212E");
            list.Add("CL213");
            list.Add("CL213E");
            list.Add("DGW521");
            list.Add("DL10");
            list.Add("DL301");
            list.Add("DL301WF");
            list.Add("DL301BLE");
            list.Add("DL301IP65");
            list.Add("DL301WFIP65");
            list.Add("DL301BLEIP65");
            list.Add("DL302");
            list.Add("DL302IP65");
            list.Add("DL302WF");
            list.Add("DL302WFIP65");
            list.Add("DL302BLE");
            list.Add("DL302BLEIP65");
            list.Add("DL303");
            list.Add("DL303IP65");
            list.Add("DL303BLE");
            list.Add("DL303BLEIP65");
            list.Add("DL303WF");
            list.Add("DL303WFIP65");
            list.Add("CL203E");
            list.Add("LC101");
            list.Add("LC104");
            list.Add("LC131");
            list.Add("LC221");
            list.Add("PIR130");
            list.Add("PIR230");
            list.Add("PIR230E");
            list.Add("PIR231E");
            list.Add("SC4104");
            list.Add("SC6104");
            list.Sort();
            return list;
        }
        
        /// <summary>
        /// The XV list, returned sorted. Not used by Check.
        /// </summary>
        public static List<string> LoadXV()
        {
            List<string> list = new List<string>();
            list.Add("XV107");
            list.Add("XV111");
            list.Add("XV116");
            list.Add("XV306");
            list.Add("XV307");
            list.Add("XV308");
            list.Add("XV310");
            list.Sort();
            return list;
        }
        /// <summary>
        /// Includes PDS IDs and their "PPDS-...-MTCP" counterparts, checked as type 3.
        /// </summary>
        public static List<string> LoadOthers()
        {
            List<string> list = new List<string>();
            list.Add("DDC6026");
            list.Add("M2004");
            list.Add("M2017");
            list.Add("PDS-721");
            list.Add("PDS-732");
            list.Add("PDS-734");
            list.Add("PDS-743");
            list.Add("PDS-762");
            list.Add("PPDS-721-MTCP");
            list.Add("PPDS-732-MTCP");
            list.Add("PPDS-734-MTCP");
            list.Add("PPDS-743-MTCP");
            list.Add("PPDS-762-MTCP");
            // Sort places the "PDS-" entries before the "PPDS-" entries, whatever order they were
            // added in.
            list.Sort();
            return list;
        }
    }
}
