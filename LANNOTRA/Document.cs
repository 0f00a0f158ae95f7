/*
 * Keeps the application's folder paths and loads and saves its INI and registry settings. These
 * cover the serial search options, each module's channel counts and the form DLL and class to
 * load, UI language tables, the saved list of interfaces and devices, and slot-by-slot auto
 * configuration commands. Init has to run before the other loaders: it settles autoConfigPath from
 * config.ini and then the registry, creates Utility.sOption and fills it from config.ini. Most
 * methods write their results into shared static state in Utility, IOAPI or configArr instead of
 * returning it. Most failures are reported through EventCenter.Raise together with a false return.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;

namespace LANNOTRA
{
    /// <summary>
    /// Document Manager.
    /// </summary>
    public static partial class Document
    {
        /// <summary>
        /// DCON ico
        /// </summary>
        public static string icoPath = Platform.GetAppPath() + "\\ico\\utility.ico";

        /// <summary>
        /// Search options ini configuration path
        /// </summary>
        static string configPath = Platform.GetAppPath() + "\\system\\config.ini";
        /// <summary>
        /// modbus register ini file path
        /// </summary>
        public static string modulePath = Platform.GetAppPath() + "\\system\\module\\";
        /// <summary>
        /// dcon ini file path
        /// </summary>
        static string dconPath = Platform.GetAppPath() + "\\system\\dcon.ini";
        /// <summary>
        /// searchIO ini file path
        /// </summary>
        static string searchIOPath = Platform.GetAppPath() + "\\system\\io.ini";
        /// <summary>
        /// log report file path
        /// </summary>
        public static string logPath = Platform.GetAppPath() + "\\log_report\\";
        /// <summary>
        /// language ini file path
        /// </summary>
        static string languagePath = Platform.GetAppPath() + "\\language\\";
        /// <summary>
        /// configuration file path
        /// </summary>
        public static string autoConfigPath = Platform.GetAppPath() + "\\auto_config\\";
        /// <summary>
        /// configuration file path
        /// </summary>
        public static string remoteConfigPath = Platform.GetAppPath() + "\\remote_config\\";
        /// <summary>
        /// image file path
        /// </summary>
        public static string imgPath = Platform.GetAppPath() + "\\system\\image\\";
        /// <summary>
        /// modbus path
        /// </summary>
        public static string modbusPath = Platform.GetAppPath() + "\\cmd_Config\\modbus\\";
        /// <summary>
        /// oem or not flag
        /// </summary>
        public static bool OEM = false;
        /// <summary>
        /// auto config ini
        /// </summary>
        static string autoConfigINI = "autoConfig.ini";

        /// <summary>
        /// auto config
        /// </summary>
        public static AutoConfigStruct[] configArr;

        /// <summary>
        /// Dcon_Config Initialization
        /// </summary>
        public static void Init()
        {          
            // Startup routine with a fixed order. It calls FileUtil.MKDir on the remote folder and
            // settles autoConfigPath from config.ini. It then builds a fresh Utility.sOption and
            // loads it, writing defaults first when config.ini is absent. Last, it reads or seeds
            // the Path and Remote registry values, which can replace both public paths. bDebug is
            // a local switch; setting it true sends trace lines through TLog into the OEM_Log
            // files.
            bool bDebug = false;

            // Holds remoteConfigPath as it stands before the registry is read: the application's
            // remote_config folder, unless the public field was changed before Init. It becomes
            // the Remote value written when the registry has none.
            string str = remoteConfigPath;
            // Default auto-config folder, written to the registry Path value whenever that value
            // is missing.
            string app_par = Platform.GetAppPath() + "\\auto_config\\";
            //key path
            string subKey = "SOFTWARE\\Apps\\Dcon_Utility";

            // MKDir is handed the pre-registry remote folder, so that folder is the one prepared
            // even if a registry Remote value later points remoteConfigPath elsewhere.
            FileUtil.MKDir(remoteConfigPath);
            // HKEY_CURRENT_USER, so the Path and Remote values are kept separately for each
            // Windows user.
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey sk;
            string ss = string.Empty;
            INI ini;
            // Captured before any save, so the branch below can tell a first start (no config.ini
            // yet) from a normal one.
            FileInfo f = new FileInfo(configPath);
            if (bDebug) TLog("OEM", "configPath " + configPath);
           
            // GetAutoConfigPath returns "\\" when config.ini has no AUTOCONFIG/path entry, and the
            // next check catches that.
            autoConfigPath = GetAutoConfigPath();

            // A missing entry, an empty string or a folder that no longer exists all fall back to
            // the auto_config folder under the application. The registry Path value below can
            // still replace the result.
            if (autoConfigPath == "\\" || autoConfigPath == "" || !FileUtil.DirectoryExists(autoConfigPath))
                autoConfigPath = Platform.GetAppPath() + "\\auto_config\\";

            // A new options object is created before loading, so fields that config.ini does not
            // mention keep the defaults of SearchComportOption.
            Utility.sOption = new SearchComportOption();

            if (f.Exists)
            {
                ini = new INI(configPath, true);
                try
                {
                    // LoadSearchOption throws on a malformed value such as a non-numeric port. The
                    // exception is reported and startup continues, with only the fields read
                    // before the bad key updated.
                    LoadSearchOption();
                }
                catch (Exception ex)
                {
                    // The message text goes out through the application's event channel; nothing
                    // is retried.
                    LANNOTRA.EventCenter.Raise(ex.Message, "Exception when tring to load search options");
                }
            }
            else
            {
                // First start: the defaults held by the new sOption are written out and then read
                // back through the same checks a later start applies.
                try
                {
                    // Writes every COM key from the fresh sOption. The language entry is forced to
                    // English.
                    SaveSearchOption();
                    LoadSearchOption();     // as at every later start: an unlisted port falls back to the first listed one
                }
                catch (Exception ex)
                {
                    LANNOTRA.EventCenter.Raise(ex.Message, "Exception when tring to save search options");
                }
            }


            // When the subkey exists, its Path value overrides the folder just resolved from
            // config.ini. So the AUTOCONFIG entry in config.ini only matters on a start where the
            // subkey is still absent.
            sk = rk.OpenSubKey(subKey);
            // OpenSubKey(string) opens the key read-only, which is why the write paths below
            // reopen it with CreateSubKey before calling SetValue.
            if (sk != null) //if the subkey does not exist, the OpenSubKey return null
            {
                //load the key values
                autoConfigPath = (string)sk.GetValue("Path"); //kv.key equals Path
                // No Path value under an existing key: the in-memory path becomes app_par instead
                // of the config.ini result, and the value is stored for later starts.
                if (autoConfigPath == null) //if the key doesnot exist, create it and set its value 
                {
                    autoConfigPath = app_par;
                    // CreateSubKey opens the existing key with write access; SetValue on the
                    // read-only handle from OpenSubKey would throw UnauthorizedAccessException.
                    sk = rk.CreateSubKey(subKey);
                    sk.SetValue("Path", app_par);
                }
                // Same rule for Remote: a stored value replaces remoteConfigPath, and a missing
                // one is seeded with str.
                remoteConfigPath = (string)sk.GetValue("Remote");
                if (remoteConfigPath == null) //if the key doesnot exist, create it and set its value 
                {
                    remoteConfigPath = str;
                    // Reopened for writing even if line-level Path handling already did so,
                    // because sk may still be the read-only handle when Path existed.
                    sk = rk.CreateSubKey(subKey);
                    sk.SetValue("Remote", str);
                    sk.Close();
                }
               if(bDebug) TLog("OEM", (string)sk.GetValue("Path"));
             
            }
            else
            {
                // First start for this user: the key is created and both values seeded. The
                // in-memory autoConfigPath and remoteConfigPath keep the values already resolved
                // above.
                sk = rk.CreateSubKey(subKey);
                sk.SetValue("Path", app_par);
                sk.SetValue("Remote", str);
                sk.Close();
            }

        }

        /// <summary>
        /// load modbus register file
        /// </summary>
        /// <param name="io"></param>
        /// <returns></returns>
        public static bool LoadModReg(CIO io)
        {
            // Fills io.modPool from modbusPath\<module ID>.ini. The list returned by ReadAll is
            // taken in groups of four items. The first item is a bracketed register name whose
            // first and last characters are stripped. The second and fourth items are key=value
            // texts giving the function code and the reference address; the third is skipped.
            // Returns false, leaving the pool untouched, when the file is missing.
            List<string> strList = new List<string>();
            FileInfo f = new FileInfo(modbusPath + io.module.ID + ".ini");
            if (f.Exists)
            {
                Log aLog = new Log(modbusPath, io.module.ID + ".ini");
                strList = aLog.ReadAll(-1, ',', -1, false);
                // A trailing group of fewer than four items makes strList[i + 1] or strList[i + 3]
                // go out of range. That exception is not caught here, and the registers added so
                // far stay in the pool.
                for (int i = 0; i < strList.Count; i = i + 4)
                {
                    ModbusReg reg = new ModbusReg();
                    // Example: "[AI0]" becomes "AI0". An item shorter than two characters makes
                    // Substring throw.
                    reg.cmdName = strList[i].Substring(1, strList[i].Length - 2);
                    string str = strList[i + 1];
                    string[] strTemp = str.Split('=');
                    // Only the text after the first '=' is parsed. For example "FunCode=4" gives
                    // 4. Non-numeric text, or a value above 65535, throws in Convert.ToUInt16.
                    reg.funCode = Convert.ToUInt16(strTemp[1]);
                    string str1 = strList[i + 3];
                    string[] strTemp1 = str1.Split('=');
                    reg.refAddr = Convert.ToUInt16(strTemp1[1]);
                    // Marks the entry as coming from the file rather than being built at run time.
                    reg.hasRecorded = true;
                    io.modPool.Add(reg);
                }
                // Set only after every group parsed, so hasFile means the whole file was loaded.
                io.modPool.hasFile = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// save the modbus register file
        /// </summary>
        /// <param name="io"></param>
        /// <returns></returns>
        public static bool SaveModReg(CIO io)
        {
            return false;
        }
        /// <summary>
        /// Load module FORM and CLASS
        /// If the module does not exist,return false,else return true
        /// </summary>
        /// <param name="id">The module id</param>
        /// <param name="o">The module io</param>       
        public static bool LoadModuleINI(string id, ref CIO o)
        {
            // Fills o.module from modulePath\<id>.ini: six channel counts, the description, and
            // the DLL, namespace and class used to open the module's form. The section name inside
            // the file equals the file name, after the id rewrites below. Returns false when the
            // file is missing or any exception occurs, after raising an event. It also returns
            // false without an event when DESCRIPTION is absent.
            try
            {
                INI ini;
                // This first FileInfo is replaced in both branches below.
                FileInfo f = new FileInfo(modulePath + id + ".ini");
                if (o.module.moduleType == 1)
                {
                    // For moduleType 1, a '7' is inserted after the first character: "1234" looks
                    // up "17234.ini". An empty id makes Substring throw, which ends in the catch
                    // below.
                    f = new FileInfo(modulePath + id.Substring(0, 1) + "7" + id.Substring(1) + ".ini");
                    // id is rewritten too, so the section name and any error text use the same
                    // name as the file.
                    id = id.Substring(0, 1) + "7" + id.Substring(1);
                }
                else
                {
                    // '/' cannot appear in a Windows file name, so this one id is mapped to the
                    // underscore form for both the file and the section.
                    if (id == "8017H/HS")
                        id = "8017H_HS";
                    f = new FileInfo(modulePath + id + ".ini");
                }
                string str;
                if (f.Exists)
                {
                    ini = new INI(modulePath + id + ".ini", false);
                    str = string.Empty;
                    // str is reused for every key. A missing count reads as "0" and becomes 0, and
                    // non-numeric text throws into the catch.
                    ini.ReadINI(id, "DI_CHANNEL_COUNT", "0", ref str);
                    o.module.diCh = Convert.ToInt16(str);
                    ini.ReadINI(id, "DO_CHANNEL_COUNT", "0", ref str);
                    o.module.doCh = Convert.ToInt16(str);
                    ini.ReadINI(id, "AI_CHANNEL_COUNT", "0", ref str);
                    o.module.aiCh = Convert.ToInt16(str);
                    ini.ReadINI(id, "AO_CHANNEL_COUNT", "0", ref str);
                    o.module.aoCh = Convert.ToInt16(str);
                    ini.ReadINI(id, "COUNT_FREQ_CHANNEL_COUNT", "0", ref str);
                    o.module.cfCh = Convert.ToInt16(str);
                    ini.ReadINI(id, "PWM_CHANNEL_COUNT", "0", ref str);
                    o.module.pwmCh = Convert.ToInt16(str);
                    ini.ReadINI(id, "DESCRIPTION", "0", ref str);
                    // DESCRIPTION's default "0" doubles as the unsupported marker. The channel
                    // counts read above stay in o.module even though false is returned.
                    o.module.ioDescr = str; if (str == "0")
                    {
                        o.module.ioDescr = "NOT SUPPORTED Module";
                        return false;
                    }
                    // remote8K modules take their DLL from REMOTE8KDLL instead of FORMDLL. In
                    // editor mode with useProtocol 1, the value read is discarded for the fixed
                    // ModbusEditor DLL.
                    if (o.module.remote8K)
                        ini.ReadINI(id, "REMOTE8KDLL", "0", ref str);
                    else ini.ReadINI(id, "FORMDLL", "0", ref str); if (Utility.Editor && o.useProtocol == 1)
                        o.module.moduleDLL = "ModbusEditor";
                    else
                        o.module.moduleDLL = str;

                    // NAMESPACE is taken from the file in every mode, including the editor case.
                    ini.ReadINI(id, "NAMESPACE", "0", ref str);
                    o.module.moduleNameSpace = str; if (Utility.Editor && o.useProtocol == 1)
                    {
                        o.module.moduleClass = "ModEditor";
                    }
                    else
                    {
                        // Same split as the DLL: REMOTE8KCLASS for remote8K modules, CLASS
                        // otherwise, unless the editor override above chose ModEditor.
                        if (o.module.remote8K)
                            ini.ReadINI(id, "REMOTE8KCLASS", "0", ref str);
                        else ini.ReadINI(id, "CLASS", "0", ref str);
                        o.module.moduleClass = str;
                    }
                    return true;
                }

                // Reached only when the module file is missing. Unless OEM is set, a support
                // contact line is appended before the event is raised.
                str = "Can not find " + id + ".ini at path" + modulePath + "\n";
                if (!OEM)
                    str += "Please mail to service@vendor.example";
                EventCenter.Raise(str, "Not Supported Module " + id);            
                return false;
            }
            catch (Exception exc)
            {
                // Conversion and Substring failures from the code above all end here with the same
                // title as a missing file.
                EventCenter.Raise(exc.Message, "Not Supported Module " + id);              
                return false;
            }          
        }

        /// <summary>
        /// Save module FORM and CLASS
        /// </summary>
        /// <param name="id">the module id</param>
        public static bool SaveModuleINI(string id, CIO o)
        {
            // Writes o.module's fields back into modulePath\<id>.ini, but only when that file
            // already exists; otherwise it raises an event and returns false. Unlike
            // LoadModuleINI, the id is used as given with no rewriting. The DLL and class always
            // go to FORMDLL and CLASS, never to the REMOTE8K keys.
            INI ini;
            string ss = string.Empty;
            FileInfo f = new FileInfo(modulePath + id + ".ini");
            bool note = false;
            int cc;
            if (f.Exists)
            {
                note = false;
                ini = new INI(modulePath + id + ".ini", true);
                // The MODULE section keeps an index of ids: TOTAL plus keys M000, M001 and so on.
                // A non-numeric TOTAL throws, and that exception is not caught here.
                ini.ReadINI("MODULE", "TOTAL", "0", ref ss);
                cc = Convert.ToInt32(ss);
                // Example: TOTAL=2 with M000=A and M001=B. Saving C writes M002=C and TOTAL=3;
                // saving B leaves the index as it is.
                for (int t = 0; t < cc; t++)
                {
                    ini.ReadINI("MODULE", "M" + string.Format("{0:000}", t), "0", ref ss);
                    if (ss == id)
                    {
                        note = true;
                        break;
                    }
                }
                if (!note)
                {
                    ini.WriteINI("MODULE", "TOTAL", (cc + 1).ToString());
                    ini.WriteINI("MODULE", "M" + string.Format("{0:000}", cc), id);
                }
                // Counts are written with ToString of the short fields, the same text
                // LoadModuleINI parses back with Convert.ToInt16.
                ini.WriteINI(id, "DI_CHANNEL_COUNT", o.module.diCh.ToString());
                ini.WriteINI(id, "DI_CHANNEL_COUNT", o.module.diCh.ToString());
                ini.WriteINI(id, "DO_CHANNEL_COUNT", o.module.doCh.ToString());
                ini.WriteINI(id, "AI_CHANNEL_COUNT", o.module.aiCh.ToString());
                ini.WriteINI(id, "AO_CHANNEL_COUNT", o.module.aoCh.ToString());
                ini.WriteINI(id, "COUNT_FREQ_CHANNEL_COUNT", o.module.cfCh.ToString());
                ini.WriteINI(id, "PWM_CHANNEL_COUNT", o.module.pwmCh.ToString());
                ini.WriteINI(id, "DESCRIPTION", o.module.ioDescr);
                ini.WriteINI(id, "FORMDLL", o.module.moduleDLL);
                ini.WriteINI(id, "NAMESPACE", o.module.moduleNameSpace);
                ini.WriteINI(id, "CLASS", o.module.moduleClass);            
              
                return true;
            }
            else
            {
                EventCenter.Raise("Can not save " + id + ".ini at path" + modulePath, "Save module ini file failed ");
                return false;
            }
        }

        // Determine whether a file exists.
        public static bool FileExist(string file)
        {
            // FileInfo.Exists is false for a directory, a missing file or a path that cannot be
            // accessed. A null path throws in the FileInfo constructor.
            FileInfo f = new FileInfo(file);
            return (f.Exists) ? true : false;
        }

        /// <summary>
        /// Stores the folder under AUTOCONFIG/path in config.ini, where GetAutoConfigPath and Init
        /// read it. autoConfigPath itself is not changed here.
        /// </summary>
        public static bool SetAutoConfigPath(string path)
        {
            INI ini = new INI(configPath, true);
            ini.WriteINI("AUTOCONFIG", "path", path);            
            return true;
        }

        /// <summary>
        /// Returns the raw AUTOCONFIG/path value, or "\\" when the entry is missing. Init treats
        /// "\\" and "" as "not set".
        /// </summary>
        public static string GetAutoConfigPath()
        {
            string strPath = string.Empty;
            INI ini = new INI(configPath, false);
            ini.ReadINI("AUTOCONFIG", "path", "\\", ref strPath);           
            return strPath;
        }

        /// <summary>
        /// Reads config.ini into Utility's SYSTEM flags and into Utility.sOption's COM settings.
        /// Fallbacks leave each option group (baud rates, checksum, protocol, framing) with at
        /// least one choice enabled. Utility.sOption must already exist, as Init ensures.
        /// IOAPI.pacPortList is used to check the stored port. Malformed text throws from Convert
        /// and leaves the fields read before it already changed.
        /// </summary>
        public static bool LoadSearchOption()
        {
            bool bDebug = false;
            bool notChooseBaudrate = false;
            byte btemp = 0;
            string str = string.Empty;
            INI ini = new INI(configPath, false);
            // str is reused by every read. Each ReadINI overwrites it with the file value or with
            // the default given.
            ini.ReadINI("SYSTEM", "debug", "False", ref str);

            // Convert.ToBoolean accepts "True" or "False" in any letter case, which is the form
            // bool.ToString writes in SaveSearchOption. Any other text throws.
            Utility.Debug = Convert.ToBoolean(str);
            ini.ReadINI("SYSTEM", "usb", "False", ref str);
            Utility.USB = Convert.ToBoolean(str);
            ini.ReadINI("SYSTEM", "editor", "False", ref str);
            Utility.Editor = Convert.ToBoolean(str);
            ini.ReadINI("SYSTEM", "whatsnew", "True", ref str);
            Utility.WhatsNew = Convert.ToBoolean(str);
            ini.ReadINI("SYSTEM", "language", "English", ref str);
            Utility.Language = str;
            // The port is stored as a bare number and compared against names of the form "COM"
            // plus that number.
            ini.ReadINI("COM", "port", "1", ref str);
            // Example: the list holds COM3 and COM5 and the file says 5, so portNumber becomes 5.
            // With an empty list the stored value is not used and port 1 is chosen.
            if (IOAPI.pacPortList.Count > 0)
            {
                bool found = false;
                foreach (pacCOM p in IOAPI.pacPortList)
                {
                    if (p.portName == "COM" + str)
                    {
                        found = true;
                        Utility.sOption.portNumber = Convert.ToInt16(str);
                        break;
                    }
                }
                if (!found)
                    Utility.sOption.portNumber = IOAPI.pacPortList[0].portNum;
            }
            else
                Utility.sOption.portNumber = 1;
            ini.ReadINI("COM", "start", "1", ref str);
            if (bDebug) TLog("LoadSearchOption", "start " + str);
            // Convert.ToInt16 throws on text outside -32768 to 32767, so an out-of-range address
            // ends the load here.
            Utility.sOption.startAddress = Convert.ToInt16(str);
            ini.ReadINI("COM", "end", "1", ref str);
            if (bDebug) TLog("LoadSearchOption", "end " + str);
            Utility.sOption.endAddress = Convert.ToInt16(str);
            // An inverted range such as start 20 and end 10 is replaced by the full range 0 to
            // 255. Equal values are kept as a single-address scan.
            if (Utility.sOption.endAddress < Utility.sOption.startAddress)
            {
                Utility.sOption.startAddress = 0;
                Utility.sOption.endAddress = 255;
            }
            ini.ReadINI("COM", "timeout", "300", ref str);
            if (bDebug) TLog("LoadSearchOption", "timeout " + str);
            Utility.sOption.useTimeout = Convert.ToInt16(str);
            // Cleared first, so loading twice does not duplicate entries in the baud rate list.
            Utility.sOption.baudrate.Clear();
            // Reads keys cc3 to ccA (btemp 3 to 10 in hex), from 10 downward, so the list comes
            // out in descending order. A missing key defaults to "1" and counts as chosen.
            // Example: ccA=1, cc6=1 and the others 0 give the list [10, 6].
            for (btemp = 10; btemp > 2; btemp--)
            {
                ini.ReadINI("COM", "cc" + string.Format("{0:X}", btemp), "1", ref str);
                if (str == "1")
                {
                    notChooseBaudrate = true;
                    Utility.sOption.baudrate.Add(btemp);
                }
            }

            // Only reached when all eight keys exist and none reads "1", for example after
            // SaveSearchOption ran with an empty baud rate list.
            if (!notChooseBaudrate)
            {
                Utility.sOption.baudrate.Add(10); //115200
                Utility.sOption.baudrate.Add(6);  //38400

            }
            ini.ReadINI("COM", "check0", "True", ref str);
            Utility.sOption.noChecksum = Convert.ToBoolean(str);
            ini.ReadINI("COM", "check1", "True", ref str);
            Utility.sOption.needChecksum = Convert.ToBoolean(str);
            // With both checksum modes off, checksumless search is switched back on.
            if (!Utility.sOption.noChecksum && !Utility.sOption.needChecksum)
                Utility.sOption.noChecksum = true;
            ini.ReadINI("COM", "dcon", "True", ref str);
            Utility.sOption.useDCON = Convert.ToBoolean(str);
            ini.ReadINI("COM", "rtu", "True", ref str);
            Utility.sOption.useRTU = Convert.ToBoolean(str);
            ini.ReadINI("COM", "ascii", "True", ref str);
            Utility.sOption.useASCII = Convert.ToBoolean(str);
            // If no protocol is enabled, DCON is enabled.
            if (!Utility.sOption.useDCON && !Utility.sOption.useRTU && !Utility.sOption.useASCII)
                Utility.sOption.useDCON = true;
            ini.ReadINI("COM", "n81", "True", ref str);
            Utility.sOption.useN81 = Convert.ToBoolean(str);
            ini.ReadINI("COM", "n82", "True", ref str);
            Utility.sOption.useN82 = Convert.ToBoolean(str);
            ini.ReadINI("COM", "even", "True", ref str);
            Utility.sOption.useEven = Convert.ToBoolean(str);
            ini.ReadINI("COM", "odd", "True", ref str);
            Utility.sOption.useOdd = Convert.ToBoolean(str);
            // If no framing is enabled, N81 is enabled.
            if (!Utility.sOption.useN81 && !Utility.sOption.useN82 && !Utility.sOption.useEven && !Utility.sOption.useOdd)
                Utility.sOption.useN81 = true;

            return true;
        }

        /// <summary>
        /// save options which have been set.
        /// </summary>
        /// <returns>true:</returns>      
        public static bool SaveSearchOption()
        {
            // Writes Utility.sOption back to config.ini, using the keys LoadSearchOption reads.
            // The SYSTEM language is written as English on every call, whatever Utility.Language
            // holds. The debug, usb, editor and whatsnew flags are not written.
            INI ini = new INI(configPath, true);
            ini.WriteINI("SYSTEM", "language", "English");

            ini.WriteINI("COM", "port", Utility.sOption.portNumber.ToString());
            ini.WriteINI("COM", "start", Utility.sOption.startAddress.ToString());
            ini.WriteINI("COM", "end", Utility.sOption.endAddress.ToString());
            ini.WriteINI("COM", "timeout", Utility.sOption.useTimeout.ToString());
            // All eight baud keys are first reset to "0", so a rate removed from the list does not
            // keep an old "1".
            for (int index = 3; index <= 10; index++)
            {
                ini.WriteINI("COM", "cc" + string.Format("{0:X}", index), "0");
            }
            // Each listed rate then sets its own key. Example: [10, 6] writes ccA=1 and cc6=1. The
            // {0:X} format of 10 is "A", which matches the name LoadSearchOption builds from a
            // byte.
            for (int index = 0; index < Utility.sOption.baudrate.Count; index++)
            {
                short t = Convert.ToInt16(Utility.sOption.baudrate[index].ToString());
                ini.WriteINI("COM", "cc" + string.Format("{0:X}", t), "1");
            }
            ini.WriteINI("COM", "check0", Utility.sOption.noChecksum.ToString());
            ini.WriteINI("COM", "check1", Utility.sOption.needChecksum.ToString());
            ini.WriteINI("COM", "dcon", Utility.sOption.useDCON.ToString());
            ini.WriteINI("COM", "rtu", Utility.sOption.useRTU.ToString());
            ini.WriteINI("COM", "ascii", Utility.sOption.useASCII.ToString());
            ini.WriteINI("COM", "n81", Utility.sOption.useN81.ToString());
            ini.WriteINI("COM", "n82", Utility.sOption.useN82.ToString());
            ini.WriteINI("COM", "even", Utility.sOption.useEven.ToString());
            ini.WriteINI("COM", "odd", Utility.sOption.useOdd.ToString());
            ini.WriteINI("COM", "rts_toggle", Utility.sOption.needRTSToggle.ToString());
            ini.WriteINI("COM", "set_rts", Utility.sOption.needSetRTS.ToString());

            return true;
        }

        /// <summary>
        /// save search configuration
        /// </summary>
        /// <returns></returns>
        public static bool SaveSearchIOInfo()
        {          
            // Writes every interface in IOAPI.InterfaceContainer, with each device and service on
            // it, into io.ini. The sections are nested by name so that LoadSearchIOInfo can
            // rebuild the container. The hardware table gives names only for Utility.OSPlatform
            // values 0 to 3.
            string[] hardware = new string[10];
            hardware[0] = "PC";
            hardware[1] = "WINPAC";
            hardware[2] = "XPE";
            hardware[3] = "CE_XPE";
            INI ini = new INI(searchIOPath, false);
            // The System section (hardware, utility version, date) is descriptive;
            // LoadSearchIOInfo does not read it back.
            ini.WriteINI("System","Hardware",hardware[Utility.OSPlatform]);
            ini.WriteINI("System","Utility",Utility.GetVersion());
            ini.WriteINI("System", "Date", DateTime.Now.ToShortDateString());
            int ifcCnt = IOAPI.InterfaceContainer.Count;
            ini.WriteINI("Driver", "InterfaceCount", ifcCnt.ToString());
            short autoNumber=0;
            for (int i = 0; i < ifcCnt; i++) //save all of driver 
            {
                ClientInterface ifc = IOAPI.InterfaceContainer[i];
                int ioCount = ifc.Count;
                // Section names are zero-padded: interface 3 is "Interface_03", its device 12 is
                // "Interface_03_Device_012", and that device's service 1 is
                // "Interface_03_Device_012_Service_01".
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "DeviceCount", ioCount.ToString());               
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "InterfaceType", ifc.interfaceType.ToString());
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "Port", ifc.portIndex.ToString());
                // Serial settings come from the interface's live port. Parity and stop bits are
                // written with ToString, and the loader matches the texts None, Odd, Even, One and
                // Two.
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "Baudrate", ifc._IOPort.BaudRate.ToString());
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "Databit", ifc._IOPort.DataBits.ToString());
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "Parity", ifc._IOPort.Parity.ToString());
                ini.WriteINI("Interface" + "_" + string.Format("{0:00}", i), "Stopbit", ifc._IOPort.StopBits.ToString());
                for (int j = 0; j < ioCount; j++) //save each devices
                {
                    string section = "Interface" + "_" + string.Format("{0:00}", i) + "_Device" + "_" + string.Format("{0:000}", j);
                    CIO io = ifc[j];
                    // Protocol 0 devices are named with an "I-" prefix and all others with "M-".
                    // The loader strips any two leading characters.
                    if (io.useProtocol == 0)
                        ini.WriteINI(section, "DeviceName", "I-" + io.module.ID);
                    else
                        ini.WriteINI(section, "DeviceName", "M-" + io.module.ID);
                    ini.WriteINI(section, "IOType", io.module.moduleType.ToString());
                    // ServiceCount is written from serviceCnt, while the loop below writes
                    // cmdList.Count services. The loader reads back serviceCnt services, so the
                    // two counts need to agree for a faithful round trip.
                    ini.WriteINI(section, "ServiceCount", io.module.serviceCnt.ToString());
                    ini.WriteINI(section, "NetID", io.netAddress.ToString());
                    ini.WriteINI(section, "Slot", io.slotLocate.ToString());
                    ini.WriteINI(section, "Description", io.module.ioDescr);
                    ini.WriteINI(section, "AICh", io.module.aiCh.ToString());
                    ini.WriteINI(section, "AOCh", io.module.aoCh.ToString());
                    ini.WriteINI(section, "DICh", io.module.diCh.ToString());
                    ini.WriteINI(section, "DOCh", io.module.doCh.ToString());
                    ini.WriteINI(section, "CFCh", io.module.cfCh.ToString());
                    ini.WriteINI(section, "Timeout", io.useTimeout.ToString());
                    CmdStruct cmdlist = io.module.cmdList;
                    int cmdCount = cmdlist.Count;
                    for (int k = 0; k < cmdCount; k++) //save each service
                    {
                        string serSection = section + "_Service" + "_" + string.Format("{0:00}", k);
                        ServiceCmd sr = io.module.cmdList[k];                       
                        ini.WriteINI(serSection, "ServiceType", sr.serviceType.ToString());
                        ini.WriteINI(serSection, "ReadCmd", sr.readCmd);
                        ini.WriteINI(serSection, "ReadRegType", sr.readRegType.ToString());
                        ini.WriteINI(serSection, "ReadRegOffset", sr.readRegOffset.ToString());
                        ini.WriteINI(serSection, "ReadDataSize", sr.readRegDataSize.ToString());
                        ini.WriteINI(serSection, "ReadRegCount", sr.readRegCount.ToString());
                        // Type codes are written as two-digit hex, for example 10 as "0A", and the
                        // loader parses them with base 16.
                        ini.WriteINI(serSection, "ReadTypeCode", string.Format("{0:X2}", sr.readTypeCode));//I8 U8 ...
                        ini.WriteINI(serSection, "WriteCmd", sr.writeCmd);
                        ini.WriteINI(serSection, "WriteRegType", sr.writeRegType.ToString());
                        ini.WriteINI(serSection, "WriteRegOffset", sr.writeRegOffset.ToString());
                        ini.WriteINI(serSection, "WriteDataSize", sr.writeRegDataSize.ToString());
                        ini.WriteINI(serSection, "WriteRegCount", sr.writeRegCount.ToString());
                        ini.WriteINI(serSection, "WriteTypeCode", string.Format("{0:X2}", sr.writeTypeCode));
                        ini.WriteINI(serSection, "UpdateInterval", sr.updateInterval.ToString());
                    }
                }
            }
            // All sections are collected on the same INI object and saved to io.ini in this one
            // call.
            ini.Save(searchIOPath);
            return true;
        }

        /// <summary>
        /// load search configuration
        /// </summary>
        /// <returns></returns>
        public static bool LoadSearchIOInfo()
        {
            // Rebuilds IOAPI.InterfaceContainer from io.ini, but only when the container is empty;
            // otherwise it returns true without reading. Returns false when the file reports zero
            // interfaces. Nothing here catches exceptions: a malformed number throws to the caller
            // and leaves the interfaces and devices added so far in the container.
            string[] hardware = new string[10];
            hardware[0] = "PC";
            hardware[1] = "WINPAC";
            hardware[2] = "XPE";
            hardware[3] = "CE_XPE";
            string str = string.Empty;
            if (IOAPI.InterfaceContainer.Count == 0)
            {
                INI ini = new INI(searchIOPath, false);
                IOAPI.InterfaceContainer.Clear();
                int ifcCnt = 0;
                ini.ReadINI("Driver", "InterfaceCount", "0", ref str);
                ifcCnt = Convert.ToInt32(str);

                if (ifcCnt == 0)
                    return false;
                short autoNumber = 0;
                for (int i = 0; i < ifcCnt; i++) //load all of driver 
                {
                    short port = 0;
                    short iType = 0;
                    // These defaults are what devices get when the interface is not a uart,
                    // because only the uart branch reads the serial keys.
                    int baud = 115200;
                    byte databit = 8;
                    byte parity = 0;
                    byte stopbit = 1;
                    ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "InterfaceType", "0", ref str);
                    iType = Convert.ToInt16(str);
                    // Interface type 0 is the uart kind, created through IOAPI with the saved
                    // serial settings.
                    if (iType == 0) //uart
                    {
                        ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "Port", "0", ref str);
                        port = Convert.ToInt16(str);
                        ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "Baudrate", "115200", ref str);
                        baud = Convert.ToInt32(str);
                        ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "Databit", "8", ref str);
                        databit = Convert.ToByte(str);
                        ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "Parity", "0", ref str);
                        // Texts are mapped to codes: None 0, Odd 1, Even 2. Any other text, such
                        // as Mark or Space, becomes 0. Stop bits map Two to 2 and everything else
                        // to 1.
                        if (str == "None")
                            parity = 0;
                        else if (str == "Odd")
                            parity = 1;
                        else if (str == "Even")
                            parity = 2;
                        else parity = 0;
                        ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "Stopbit", "1", ref str);
                        if (str == "One")
                            stopbit = 1;
                        else if (str == "Two")
                            stopbit = 2;
                        else stopbit = 1;
                        // The lookup by index i below depends on uart_Create adding exactly one
                        // entry to InterfaceContainer for this interface.
                        IOAPI.uart_Create(port, baud, databit, parity, stopbit);
                    }
                    else //IP
                    {
                        string ip;
                        ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "IP", "192.168.0.1", ref str);
                        ip = str;
                        // Other interface types get a ClientInterface built from the type, port 0
                        // and no port object.
                        IOAPI.InterfaceContainer.Add(new ClientInterface(iType, port, null));
                    }
                    // Index i lines up only because each iteration adds one interface, in file
                    // order, to a container that started empty.
                    ClientInterface ifc = IOAPI.InterfaceContainer[i];
                    ini.ReadINI("Interface" + "_" + string.Format("{0:00}", i), "DeviceCount", "0", ref str);
                    int ioCount = Convert.ToInt32(str);
                    for (int j = 0; j < ioCount; j++) //load each devices
                    {
                        string section = "Interface" + "_" + string.Format("{0:00}", i) + "_Device" + "_" + string.Format("{0:000}", j);
                        CIO io = new CIO();
                        io.usePort = port;
                        // Var.GetBaudIndex turns the stored baud rate back into the index form
                        // that useBaudrate holds.
                        io.useBaudrate = Var.GetBaudIndex(baud);
                        io.useDataBit = databit;
                        io.useParity = parity;
                        io.useStopBit = stopbit;
                        ini.ReadINI(section, "DeviceName", "0", ref str);
                        // Substring(2) drops the "I-" or "M-" prefix. A missing DeviceName reads
                        // as "0", which is one character long, so Substring throws.
                        io.module.ID = str.Substring(2);
                        ini.ReadINI(section, "Description", "0", ref str);
                        io.module.ioDescr = str;
                        ini.ReadINI(section, "IOType", "0", ref str);
                        io.module.moduleType = Convert.ToInt16(str);
                        ini.ReadINI(section, "ServiceCount", "0", ref str);
                        io.module.serviceCnt = Convert.ToInt16(str);
                        ini.ReadINI(section, "NetID", "0", ref str);
                        io.netAddress = Convert.ToInt16(str);
                        ini.ReadINI(section, "Slot", "0", ref str);
                        io.slotLocate = Convert.ToInt16(str);
                        ini.ReadINI(section, "AICh", "0", ref str);
                        io.module.aiCh = Convert.ToInt16(str);
                        ini.ReadINI(section, "AOCh", "0", ref str);
                        io.module.aoCh = Convert.ToInt16(str);
                        ini.ReadINI(section, "DICh", "0", ref str);
                        io.module.diCh = Convert.ToInt16(str);
                        ini.ReadINI(section, "DOCh", "0", ref str);
                        io.module.doCh = Convert.ToInt16(str);
                        ini.ReadINI(section, "CFCh", "0", ref str);
                        io.module.cfCh = Convert.ToInt16(str);
                        ini.ReadINI(section, "Timeout", "0", ref str);
                        io.useTimeout = Convert.ToInt16(str);
                        // Cleared so that only the services from the file remain on the new
                        // device.
                        io.module.cmdList.Clear();
                        CmdStruct cmdlist = io.module.cmdList;
                        // The service count comes from ServiceCount, not from the sections
                        // actually present. A missing service section yields a service whose
                        // numeric fields are 0 and whose command texts are "0".
                        int cmdCount = io.module.serviceCnt;
                        for (int k = 0; k < cmdCount; k++) //load each service
                        {
                            string serSection = section + "_Service" + "_" + string.Format("{0:00}", k);
                            ServiceCmd sr = new ServiceCmd();
                            ini.ReadINI(serSection, "ServiceType", "0", ref str);
                            sr.serviceType = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "ReadCmd", "0", ref str);
                            sr.readCmd = str;
                            ini.ReadINI(serSection, "ReadRegType", "0", ref str);
                            sr.readRegType = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "ReadRegOffset", "0", ref str);
                            sr.readRegOffset = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "ReadDataSize", "0", ref str);
                            sr.readRegDataSize = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "ReadRegCount", "0", ref str);
                            sr.readRegCount = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "ReadTypeCode", "0", ref str);
                            // Parsed in base 16 to match the X2 writer: "0A" gives 10.
                            sr.readTypeCode = Convert.ToInt16(str, 16); //I8 U8 ...
                            ini.ReadINI(serSection, "WriteCmd", "0", ref str);
                            sr.writeCmd = str;
                            ini.ReadINI(serSection, "WriteRegType", "0", ref str);
                            sr.writeRegType = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "WriteRegOffset", "0", ref str);
                            sr.writeRegOffset = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "WriteDataSize", "0", ref str);
                            sr.writeRegDataSize = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "WriteRegCount", "0", ref str);
                            sr.writeRegCount = Convert.ToInt16(str);
                            ini.ReadINI(serSection, "WriteTypeCode", "0", ref str);
                            sr.writeTypeCode = Convert.ToInt16(str, 16);
                            ini.ReadINI(serSection, "UpdateInterval", "0", ref str);
                            // UpdateInterval is unsigned, so a negative or non-numeric value
                            // throws here.
                            sr.updateInterval = Convert.ToUInt32(str);
                            cmdlist.Add(sr);
                        }
                        ifc.Add(io);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Save debugging information.
        /// </summary>
        /// <param name="id">The log file prefix.</param>
        /// <param name="eventStr">The debugging information.</param>
        public static void TLog(string id, string eventStr)
        {
            // One log file per id per hour, named id_Log_month_day_hour.txt under logPath. The
            // year is not in the name, so the same hour a year later appends to the same file.
            string s = System.DateTime.Now.Month + "_" + System.DateTime.Now.Day + "_" + System.DateTime.Now.Hour;
            string file = logPath + id + "_Log_" + s + ".txt";
            string msg = string.Empty;
            try
            {
                // Opened in append mode with the system default encoding. Only IOException is
                // caught; an UnauthorizedAccessException, for example, reaches the caller.
                StreamWriter logWriter = new StreamWriter(file, true, System.Text.Encoding.Default);
                if (logWriter != null)
                {
                    HiPerfTimer timer = new HiPerfTimer();
                    s = timer.TimeStamp();
                    msg = s + "-> " + eventStr;
                    // The written line carries the wall-clock long time. The HiPerfTimer stamp
                    // goes only into msg, which is printed to the console if writing fails.
                    logWriter.WriteLine(DateTime.Now.ToLongTimeString() + "-> " + eventStr);
                }
                logWriter.Close();
            }
            catch (IOException e)
            {
                Console.WriteLine("ei0 {0}", e.Message);
                Console.WriteLine("ei file = {0}", file);
                Console.WriteLine("ei msg = {0}", msg);
            }
        }

        /// <summary>
        /// Appends a module's UI strings to key and val. The key names come from
        /// language\&lt;id&gt;.ini (section id, TOTAL, then U000, U001 and so on). Each value comes
        /// from the LANGUAGE section of language\UI_&lt;language&gt;.ini, or from UI_English.ini
        /// when that file does not exist. Returns false when modulePath\&lt;id&gt;.ini is missing
        /// or TOTAL is absent or zero. The lists are not cleared first.
        /// </summary>
        public static bool LoadLanguage(string id, string language, ref System.Collections.ArrayList key, ref System.Collections.ArrayList val)
        {
            string str = string.Empty;
            string v = string.Empty;
            string DefaultFile = languagePath + "UI_English.ini";
            string file = string.Empty;
            FileInfo f1 = new FileInfo(configPath);
            INI ini;
            if (f1.Exists)
            {
                ini = new INI(configPath, true);
                // If config.ini exists but has no OS/language entry, the requested language is
                // replaced by English. When the entry exists, its value is not used and the
                // caller's language stands.
                ini.ReadINI("OS", "language", "0", ref str);
                if (str == "0")
                    language = "English";
            }

            if (language == "")
                language = "English";

            file = languagePath + "UI_" + language + ".ini";
            f1 = new FileInfo(file);
            // Falls back to UI_English.ini for a language that has no UI file.
            if (!f1.Exists)
                file = DefaultFile;

            // The module's own INI only has to exist; the key names are read from the language
            // folder.
            FileInfo f = new FileInfo(modulePath + id + ".ini");
            if (f.Exists)
            {
                ini = new INI(modulePath + id + ".ini", false);
                INI langIni = new INI(languagePath + id + ".ini", false);
                langIni.ReadINI(id, "TOTAL", "0", ref str);
                if (str == "0")
                    return false;
                else
                {
                    int cc = Convert.ToInt32(str);
                    string key0 = string.Empty;
                    string key1 = string.Empty;
                    INI iniLang1 = new INI(file, false);
                    for (int t = 0; t < cc; t++)
                    {
                        langIni.ReadINI(id, "U" + string.Format("{0:000}", t), "0", ref str);
                        key0 = str;                          
                        // Missing U entries read as "0" and are skipped, so key and val stay the
                        // same length. A key with no translation still gets an entry whose value
                        // is "0".
                        if (key0 != "0")
                        {
                            key.Add(key0);
                            iniLang1.ReadINI("LANGUAGE", key0, "0", ref key1);
                            val.Add(key1);
                        }
                    }
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Appends every language name from language\List.ini (LANGUAGE TOTAL, then L000 and so on)
        /// to list. currentIndex is set to the position that matches config.ini's OS/language, and
        /// is left unchanged when nothing matches. With duplicate names, the last match wins
        /// because the loop does not stop. Example: L000=English and L001=German with
        /// OS/language=German sets currentIndex to 1.
        /// </summary>
        public static bool LoadLanguageList(ref System.Collections.ArrayList list, ref int currentIndex)
        {
            INI ini;
            string str = string.Empty;
            string lang = string.Empty;

            ini = new INI(configPath, true);
            ini.ReadINI("OS", "language", "0", ref lang);

            INI langIni = new INI(languagePath + "List.ini", true);
            langIni.ReadINI("LANGUAGE", "TOTAL", "0", ref str);
            // A non-numeric TOTAL throws here; nothing in this method catches it.
            int cc = Convert.ToInt32(str);
            for (int i = 0; i < cc; i++)
            {
                langIni.ReadINI("LANGUAGE", "L" + string.Format("{0:000}", i), "0", ref str);
                if (str == lang)
                {
                    currentIndex = i;
                }
                list.Add(str);
            }
            return true;
        }

        /// <summary>
        /// Saves a module's UI strings for one language. A new language name is added to List.ini,
        /// the key names go to language\&lt;id&gt;.ini, and the values go to
        /// language\UI_&lt;language&gt;.ini. The module INI is then marked LANGUAGE=SAVED. Once
        /// marked, later calls with needSave false return true without writing. Returns false only
        /// when modulePath\&lt;id&gt;.ini is missing.
        /// </summary>
        public static bool SaveUILanguage(string id, string language, System.Collections.ArrayList key, System.Collections.ArrayList val, bool needSave)
        {
            string str = string.Empty;
            string ss = string.Empty;
            bool note = false;
            if (language == "")
                language = "English";
            else
            {
                INI ini1 = new INI(languagePath + "List.ini", true);
                ini1.ReadINI("LANGUAGE", "TOTAL", "0", ref str);
                int len0 = Convert.ToInt32(str);
                // Uses the same index pattern as the MODULE section: only a name not yet listed is
                // appended as L<TOTAL>, and TOTAL is raised by one. An empty language becomes
                // English and is not registered.
                for (int t = 0; t < len0; t++)
                {
                    ini1.ReadINI("LANGUAGE", "L" + string.Format("{0:000}", t), "0", ref str);
                    if (str == language)
                    {
                        note = true;
                        break;
                    }
                }
                if (!note)
                {
                    ini1.WriteINI("LANGUAGE", "TOTAL", (len0 + 1).ToString());
                    ini1.WriteINI("LANGUAGE", "L" + string.Format("{0:000}", len0), language);
                }
            }
            INI ini;
            bool ret = FileUtil.IsFileExist(modulePath + id + ".ini");
            FileInfo f = new FileInfo(modulePath + id + ".ini");
            if (ret)
            {
                ini = new INI(modulePath + id + ".ini", true);
                ini.ReadINI(id, "LANGUAGE", "NOTSAVED", ref str);
                // The SAVED marker together with needSave false skips every write below.
                if (!needSave && str == "SAVED")
                    return true;
                else
                {
                    INI modIni = new INI(languagePath + id + ".ini", false);
                    // TOTAL is set to the new count. Older U entries beyond it stay in the file,
                    // but LoadLanguage reads only TOTAL of them.
                    modIni.WriteINI(id, "TOTAL", key.Count.ToString());
                    for (int t = 0; t < key.Count; t++)
                    {
                        modIni.WriteINI(id, "U" + string.Format("{0:000}", t), (string)key[t]);
                    }
                    modIni.Save("");
                    INI iniLang = new INI(languagePath + "UI_" + language + ".ini", false);
                    for (int w = 0; w < key.Count; w++)
                    {
                        // key and val must be parallel lists of strings: a non-string entry throws
                        // InvalidCastException, and a val shorter than key throws
                        // ArgumentOutOfRangeException.
                        iniLang.WriteINI("LANGUAGE", (string)key[w], (string)val[w]);
                    }
                    iniLang.Save("");
                    // The marker is written only after both language files are saved.
                    ini.WriteINI(id, "LANGUAGE", "SAVED");
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Reads section 87K of module_list.ini, where TOTAL and the ID keys are both hex. For
        /// example TOTAL=1A gives 26 ids, from ID00 to ID19. The caller must pass an idList with
        /// room for cnt entries. cnt is left unchanged when TOTAL is missing or "0". Returns true
        /// whenever the file exists.
        /// </summary>
        public static bool LoadModuleList(string[] idList, ref int cnt)
        {
            string str = string.Empty;
            INI ini;
            FileInfo f = new FileInfo(modulePath + "module_list.ini");
            if (f.Exists)
            {
                ini = new INI(modulePath + "module_list.ini", false);
                ini.ReadINI("87K", "TOTAL", "0", ref str);
                if (str != "0")
                {
                    cnt = Convert.ToInt32(str, 16);
                    for (int t = 0; t < cnt; t++)
                    {
                        ini.ReadINI("87K", "ID" + string.Format("{0:X2}", t), "0", ref str);
                        idList[t]=str;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// load auto configuration comands to arraylist for one slot
        /// </summary>
        /// <param name="file">the auto configuation file path </param>
        /// <param name="slot">modules in other slot no need to be auto configuration </param>
        /// <param name="ID">module id</param>
        /// <param name="configCmd">the configuration commands of the slot</param>
        /// <returns></returns>
        public static short GetSlotAutoConfigCmd(string file, int slot, ref string ID,string[] configCmd)
        {
            // Reads one slot's "Slot<n>" section from an auto configuration file under
            // autoConfigPath, using autoConfig.ini when file is empty. It sets ID, fills configCmd
            // from index 0, and returns the command count. When the file or the slot's ID is
            // missing, it returns 0 and leaves ID and configCmd unchanged.
            short ret = 0;
            string str = string.Empty;
            if (file == string.Empty)
                file = autoConfigINI;

            INI ini;
            FileInfo f = new FileInfo(autoConfigPath + file);
           
            if (f.Exists)
            {               
                AutoConfigStruct configStruct = new AutoConfigStruct();
                ini = new INI(autoConfigPath + file, false);
                ini.ReadINI("Slot" + slot.ToString(), "ID", "0", ref str);
                if (str != "0")
                {
                    ID = str;
                    ini.ReadINI("Slot" + slot.ToString(), "TOTAL", "0", ref str);
                    // TOTAL is hex: "0C" gives 12 commands, keys C00 to C0B. configCmd must hold
                    // at least that many entries, and bad hex throws to the caller.
                    ret = Convert.ToInt16(str, 16);
                    for (int i = 0; i < ret; i++)
                    {
                        ini.ReadINI("Slot" + slot.ToString(), "C" + string.Format("{0:X2}", i), "0", ref str);
                        configCmd[i] = str;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// load auto configuration commands to array
        /// </summary>
        /// <param name="file">file path</param>
        /// <returns>
        /// true: configuration successful. 
        /// false: configuration failed
        /// </returns>
        public static bool LoadAutoConfigCmd(string file)
        {
            // Runs the auto configuration for all slots. For each slot it reads the expected
            // module ID and commands and checks their format. It then asks the module in that slot
            // for its name over the serial port and, when the name matches, sends the commands in
            // order. Each slot's replies and statuses are passed to EventCenter.OnAutoConfig. The
            // result is whether ret equals 0, where ret is the code of the last name query or
            // command. ret stays -1, giving false, when the file is missing or an exception
            // reaches the outer handler.
            short cnt = 0;
            short ret = -1;
            string str = string.Empty;          
            if (file == string.Empty)
                return false;

            // configArr is allocated before the file is checked, so any earlier call, even a
            // failed one, makes every later call return true here.
            if (configArr != null)
            {
                return true;
            }
            INI ini;

            short portnum=0;
            // OSPlatform 1 uses port 0, and OSPlatform 2, 3 and 4 use port 1. Any other value
            // keeps port 0.
            if (Utility.OSPlatform == 1)
            {
                portnum = 0;
            }
            else if (Utility.OSPlatform == 2)
            {
                portnum = 1;
            }
            else if (Utility.OSPlatform == 3)
            {
                portnum = 1;
            }
            else if (Utility.OSPlatform == 4)
            {
                portnum = 1;
            }
            // One array entry per slot reported by Platform.GetSlotCount.
            configArr = new AutoConfigStruct[Platform.GetSlotCount()];
            FileInfo f = new FileInfo(autoConfigPath + file);            
            if (f.Exists)
            {
                try
                {
                     // The port is opened at 115200, 8 data bits, parity code 0 and stop bit code
                     // 1, the same codes LoadSearchIOInfo uses. Any nonzero result closes the port
                     // and returns false.
                     if (IOAPI.uart_Open(portnum, 115200, 8, 0, 1) == 0)
                    {
                        ini = new INI(autoConfigPath + file, false);
                        for (short i = 0; i < Platform.GetSlotCount(); i++)
                        {
                            // Each slot starts with a 20 ms pause.
                            System.Threading.Thread.Sleep(20);
                            AutoConfigStruct configStruct = new AutoConfigStruct();
                            // -1 means no status has been decided yet. The reporting step below
                            // turns a remaining -1 into SLOTOK.
                            configStruct.SlotStatus = -1;
                            ini.ReadINI("Slot" + i.ToString(), "ID", "0", ref str);
                            if (str != "0")
                            {
                                configStruct.ConfigID = str;
                                ini.ReadINI("Slot" + i.ToString(), "TOTAL", "0", ref str);
                                // The command count is hex, like TOTAL in GetSlotAutoConfigCmd.
                                cnt = Convert.ToInt16(str, 16);
                                for (int j = 0; j < cnt; j++)
                                {
                                    ini.ReadINI("Slot" + i.ToString(), "C" + string.Format("{0:X2}", j), "0", ref str);
                                    #region Format Validation
                                    configStruct.ConfigCmd.Add(str);
                                    string temp1 = string.Empty;
                                    string temp2 = string.Empty;
                                    string temp3 = configStruct.ConfigCmd[j];
                                    string str0 = temp3;
                                    // The type is the command's last character. Math.Max keeps an
                                    // empty command from giving a negative index, so its type is
                                    // "". Types "R" and "P" drive the skipping rules in the send
                                    // loop.
                                    configStruct.CmdType.Add(temp3.Substring(Math.Max(temp3.Length - 1, 0)));
                                    try
                                    {
                                        // Commands are stored as hex-coded text followed by a type
                                        // letter. The two hex digits before the letter must decode
                                        // to '!' or '>', and the first two must decode to one of @
                                        // # $ ~ %.
                                        temp1 = Convert.ToChar(Convert.ToInt16(temp3.Substring(temp3.Length - 3, 2), 16)).ToString();
                                        if (temp1 != "!" && temp1 != ">")
                                            configStruct.SlotStatus = AutoConfig.SLOTCMDFORMATERR;
                                        temp2 = Convert.ToChar(Convert.ToInt16(temp3.Substring(0, 2), 16)).ToString();
                                        if (temp2 != "@" && temp2 != "#" && temp2 != "$" && temp2 != "~" && temp2 != "%")
                                            configStruct.SlotStatus = AutoConfig.SLOTCMDFORMATERR;
                                        // The form actually sent: the decoded first character,
                                        // then "00", then the middle characters unchanged, with
                                        // the reply character and the type letter dropped.
                                        // Example: "23AB21R" checks '#' and '!' and gives "#00AB".
                                        // On an exception, str0 stays the raw command.
                                        str0 = Convert.ToChar(Convert.ToInt16(temp3.Substring(0, 2), 16)).ToString() + "00" + temp3.Substring(2, temp3.Length - 5);
                                    }
                                    catch (Exception)       // not hex, or too short for a lead character, a reply character and the type
                                    {
                                        configStruct.SlotStatus = AutoConfig.SLOTCMDFORMATERR;
                                    }
                                    configStruct.DebugCmd.Add(str0);
                                    configStruct.DebugRec.Add("");

                                    // Once any command in the slot fails the check, SlotStatus
                                    // stays SLOTCMDFORMATERR. That command and every later one in
                                    // the slot are marked CMDDIDNOTRUN, while earlier ones keep
                                    // CMDNOEXECUTE.
                                    if (configStruct.SlotStatus == AutoConfig.SLOTCMDFORMATERR)
                                        configStruct.CmdExecuteStatus.Add(AutoConfig.CMDDIDNOTRUN);
                                    else
                                        configStruct.CmdExecuteStatus.Add(AutoConfig.CMDNOEXECUTE);
                                    #endregion
                                }
                            }
                            // When Platform.IsSlot(i) is true the slot is probed over the port;
                            // otherwise only the file's expected ID decides the status.
                            if (Platform.IsSlot(i))
                            {
                                #region SendingCmd
                                try
                                {
                                    string moduleID = string.Empty;
                                    CIO io = new CIO();
                                    // Settings for the name query: baud index 10, 8 data bits,
                                    // parity 0, 1 stop bit, address 0, one retry and timeout 100,
                                    // on the port chosen above.
                                    io.useBaudrate = 10;
                                    io.useDataBit = 8;
                                    io.useParity = 0;
                                    io.useStopBit = 1;
                                    io.netAddress = 0;
                                    io.retry = 1;
                                    io.useTimeout = 100;
                                    io.slotLocate = i;
                                    io.usePort = portnum;
                                    // The slot is selected before each query; the send loop
                                    // selects it again before every command.
                                    Platform.ChangeToSlot((byte)i);
                                    ret = Protocol.GetModuleName(i, ref io);
                                    // When the name query fails, no status is set here, so the
                                    // slot ends as SLOTOK unless a format error was found.
                                    if (ret == (short)ErrorCode.NoError)  //if module type is supported,need read configuration
                                    {
                                        moduleID = io.module.ID;
                                        configStruct.ScanedID = io.module.ID;
                                        // An exact string match between the file's ID and the
                                        // scanned ID is needed before any command is sent.
                                        if (configStruct.ConfigID == moduleID)
                                        {
                                            // Commands go out only when the slot has some and none
                                            // failed the format check.
                                            if (cnt > 0 && configStruct.SlotStatus != AutoConfig.SLOTCMDFORMATERR)
                                            {
                                                bool debugFlag = false;
                                                io.module.ID = moduleID;
                                                io.slotLocate = i;
                                                io.usePort = portnum;
                                                io.useProtocol = 0;
                                                // Commands use protocol 0, checksum 0 and timeout
                                                // 200, which is longer than the name query's.
                                                io.useTimeout = 200;
                                                io.useChecksum = 0;//没有做属性设置,对发送字符串强制进行ascii
                                                // Skipping rules. After an "R" command at k above 0,
                                                // the next command is not sent. Instead, its sent
                                                // form after the first three characters is compared
                                                // with the R reply minus its first character; on a
                                                // match the following four commands are skipped as
                                                // well. After a "P" command at k above 0 that
                                                // returns NoError, the next two commands are
                                                // skipped. Example: R at 1 replies "!AB" and command
                                                // 2 is "#00AB", which matches, so the next command
                                                // sent is 7.
                                                for (int k = 0; k < cnt; k++)
                                                {
                                                    string strReceive = string.Empty;
                                                    short valueReceive = 0;
                                                    short T = 0;

                                                    CmdDebug cmd0 = new CmdDebug(("Slot_" + i.ToString() + "_Cmd_" + k.ToString()));
                                                    try
                                                    {
                                                        if (debugFlag == false)
                                                        {
                                                            Platform.ChangeToSlot((byte)i);
                                                            // The decoded DebugCmd form is sent, not the raw
                                                            // file text.
                                                            ret = IOAPI.doDCONCmd(io, cmd0, ref valueReceive, configStruct.DebugCmd[k], ref strReceive, ref T);
                                                        }
                                                        
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A send exception leaves ret at its previous value
                                                        // and strReceive at "". Both are still recorded
                                                        // below.
                                                        Console.WriteLine("SendCmd Exception " + k + "  " + configStruct.ConfigCmd[k] + "  " + debugFlag + "  " + ex.Message);
                                                    }
                                                    if (debugFlag == false)
                                                    {
                                                        // The reply is kept for display and for the "R"
                                                        // comparison on the next pass.
                                                        configStruct.DebugRec[k] = strReceive;
                                                        switch (ret)
                                                        {
                                                            case (short)ErrorCode.NoError:
                                                                {
                                                                    // A NoError reply that starts with '?', or is just
                                                                    // "!", counts as a failed command and fails the
                                                                    // slot. Any other reply is OK.
                                                                    if (strReceive.Substring(0, 1) == "?")
                                                                    {
                                                                        configStruct.CmdExecuteStatus[k] = AutoConfig.CMDFAILED; 
                                                                        configStruct.SlotStatus = AutoConfig.SLOTCMDFAIL;
                                                                    }
                                                                    else if(strReceive.Substring(0,1) == "!" && strReceive.Length == 1)
                                                                     {configStruct.SlotStatus = AutoConfig.SLOTCMDFAIL;
                                                                        configStruct.CmdExecuteStatus[k] = AutoConfig.CMDFAILED;
                                                                    }
                                                                    else
                                                                    {
                                                                        configStruct.CmdExecuteStatus[k] = AutoConfig.CMDOK;
                                                                    }
                                                                } break;
                                                            // A timeout marks the command CMDFAILED. NoResponse
                                                            // and ModuleIdError get their own command codes, and
                                                            // all three mark the slot SLOTCMDFAIL.
                                                            case (short)ErrorCode.TimeOut: //Did not response
                                                                {
                                                                    configStruct.CmdExecuteStatus[k] = AutoConfig.CMDFAILED; 
                                                                    configStruct.SlotStatus = AutoConfig.SLOTCMDFAIL;
                                                                }
                                                                break;
                                                            case (short)ErrorCode.NoResponse:
                                                                {
                                                                       configStruct.CmdExecuteStatus[k] = AutoConfig.CMDNORESPONSE; 
                                                                    configStruct.SlotStatus = AutoConfig.SLOTCMDFAIL;
                                                                }
                                                                break;
                                                            case (short)ErrorCode.ModuleIdError:
                                                                { 
                                                                     configStruct.CmdExecuteStatus[k] = AutoConfig.CMDCHECKSUMERROR; 
                                                                    configStruct.SlotStatus = AutoConfig.SLOTCMDFAIL;
                                                                }
                                                                break;
                                                            // A port held by something else, and any code not
                                                            // listed, leave the statuses as they were.
                                                            case (short)ErrorCode.ComPortNotOpen: //COM PORT Occupied by others
                                                                break;                                                            
                                                        }
                                                    }
                                                    // The first command (k = 0) never triggers the R or
                                                    // P skipping rules.
                                                    if (k > 0)
                                                    {
                                                        if (configStruct.CmdType[k] == "R" && !debugFlag)
                                                        {
                                                            debugFlag = true;
                                                        }
                                                        else if (debugFlag)
                                                        {
                                                            debugFlag = false;
                                                            string strTemp1 = configStruct.DebugRec[k - 1].Substring(1);
                                                            string strTemp2 = configStruct.DebugCmd[k].Substring(3);
                                                            if (strTemp1 == strTemp2)
                                                                k = k + 4;
                                                        }
                                                        else if (configStruct.CmdType[k] == "P" && !debugFlag)
                                                        {
                                                            if (ret == (short)ErrorCode.NoError)
                                                            {
                                                                k = k + 2;
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The module answered but with a different name: an
                                            // empty expected ID gives SLOTEMPTY and any other
                                            // gives SLOTWRONGID. No commands are sent.
                                            if(configStruct.ConfigID == string.Empty)
                                                configStruct.SlotStatus = AutoConfig.SLOTEMPTY;
                                            else
                                                configStruct.SlotStatus = AutoConfig.SLOTWRONGID; ;
                                        }
                                    }

                                }
                                catch (IOException)
                                {
                                    // Only IOException is handled per slot. Any other exception
                                    // leaves the slot loop through the outer handler, and the
                                    // remaining slots are not processed or reported.
                                    Console.WriteLine("Exception ccxxffgg");
                                }
                                #endregion
                            }
                            else
                            {
                                // No module present: a slot the file expects to be filled is
                                // marked SLOTLOSTIO, and an empty slot is fine.
                                if (configStruct.ConfigID != string.Empty)
                                {
                                    configStruct.SlotStatus = AutoConfig.SLOTLOSTIO; //缺少模块
                                }
                                else if(configStruct.ConfigID == string.Empty)
                                {
                                    configStruct.SlotStatus = AutoConfig.SLOTOK;
                                }
                            }
                            #region Show
                            try
                            {
                                System.Threading.Thread.Sleep(20);                                
                                if (configStruct.SlotStatus == -1)
                                    configStruct.SlotStatus = AutoConfig.SLOTOK;
                                // Each slot is reported as soon as it is finished. A handler
                                // exception is printed and the loop moves on to the next slot.
                                EventCenter.OnAutoConfig(i, configStruct);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("OnAutoConfig Exception " + ex.Message);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                         IOAPI.uart_Close(portnum);
                         return false;
                    }
                }

                catch (Exception exc)
                {
                    // Forces a false result after the error is raised.
                    ret = -1;
                    EventCenter.Raise("Exception to load " + autoConfigPath + file + exc.Message, "Can not load auto configuration commands ");
                }
                // The port is closed after the loop or after a caught exception; the open-failure
                // path above has already closed it and returned.
                IOAPI.uart_Close(portnum);
            }
            return ret == 0;
        }

        /// <summary>
        /// load the comments and the module id of each slot from an auto configuration file
        /// </summary>
        /// <param name="file">the auto configuation file path </param>
        /// <returns></returns>
        public static List<string> LoadConfigComments(string file)
        {
            // Builds summary lines from an auto configuration file: "SYSTEM_UNIT=<value>",
            // "COMMENTS=<value>", then "Slot<n>=<id>" for every slot that has an ID. For example,
            // slot 2 with ID X adds "Slot2=X". Missing SYSTEM or COMMENTS keys appear as "0". An
            // empty name or missing file gives an empty list. An exception is raised as an event
            // and the lines built so far are returned.
            List<string> packList = new List<string>();
            string str = string.Empty;
            if (file == string.Empty)
                return packList;

            INI ini;
            FileInfo f = new FileInfo(autoConfigPath + file);
            if (f.Exists)
            {
                try
                {
                    ini = new INI(autoConfigPath + file, false);
                    ini.ReadINI("SYSTEM", "UNIT", "0", ref str);
                    packList.Add("SYSTEM_UNIT"+"="+str);
                    ini.ReadINI("COMMENTS", "Description", "0", ref str);
                    packList.Add("COMMENTS" + "=" + str);
                    for (short i = 0; i < Platform.GetSlotCount(); i++)
                    {
                        // Each slot read is preceded by a 20 ms pause, the same pacing as
                        // LoadAutoConfigCmd.
                        System.Threading.Thread.Sleep(20);                        
                        AutoConfigStruct configStruct = new AutoConfigStruct();
                        configStruct.SlotStatus = -1;
                        ini.ReadINI("Slot" + i.ToString(), "ID", "0", ref str);
                        if (str != "0")
                        {
                            packList.Add("Slot"+i.ToString()+"="+str);                            
                        }

                    }
                }
                catch (Exception exc)
                {
                    EventCenter.Raise("Exception to load " + autoConfigPath + file + exc.Message, "Can not load auto configuration commands ");
                }

            }
            return packList;
        }

        /// <summary>
        /// save auto commands to auto configuration ini file
        /// </summary>
        /// <param name="file">file path</param>
        public static void SaveSlotAutoConfigCmd(string file)
        {
            // Writes configArr back to autoConfigPath\file, or to autoConfig.ini when file is
            // empty, in the format GetSlotAutoConfigCmd and LoadAutoConfigCmd read. Slots 0 to 7
            // that hold at least one command get their Slot<n>_Comments pairs, the ID, a TOTAL and
            // the C keys. Slots with no entry or no commands are not written, so their existing
            // sections stay in the file. A null configArr or one shorter than eight ends in the
            // catch below.
            int cnt = 0;
            if (file == string.Empty)
                file = autoConfigINI;
            try
            {
                INI ini = new INI(autoConfigPath + file, false);
                for (int i = 0; i < 8; i++)
                {
                    if (configArr[i] != null)
                    {
                        if (configArr[i].ConfigCmd.Count > 0)                       
                        {
                            for (int k = 0; k < configArr[i].ConfigDescrName.Count; k++)
                            {
                                // Comment names and texts are paired by index, so ConfigDescr must
                                // have at least as many entries as ConfigDescrName.
                                ini.WriteINI("Slot" + i.ToString() + "_Comments", configArr[i].ConfigDescrName[k], configArr[i].ConfigDescr[k]);
                            }                       
                            ini.WriteINI("Slot" + i.ToString(), "ID", configArr[i].ConfigID);
                            // Written as two-digit hex, for example 12 commands as "0C", which the
                            // loaders parse with base 16.
                            ini.WriteINI("Slot" + i.ToString(), "TOTAL", string.Format("{0:X2}", configArr[i].ConfigCmd.Count));
                            for (int k = 0; k < configArr[i].ConfigCmd.Count; k++)
                            {
                                ini.WriteINI("Slot" + i.ToString(), "C" + string.Format("{0:X2}", k), configArr[i].ConfigCmd[k]);
                            }
                        }
                    }
                }
                // All the slot sections are written to disk by this one explicit save.
                ini.Save(autoConfigPath + file);
            }
            catch (Exception exc)
            {
                EventCenter.Raise("Exception to save " + autoConfigPath + file + " " + exc.Message, "SaveSlotAutoConfigCmd failed");
            }
        }

    }
}
