/*
 * Holds the data types that describe IO modules, their ports and their commands, plus a static
 * event hub. IOStruct describes one module and carries its ServiceCmd entries in a CmdStruct.
 * ClientInterface groups CIO objects reached over one interface. ModbusCmdPool keeps ModbusReg
 * entries unique by command name and resolves a CmdDebug to one of them through a prefixed log
 * name. IOModule exposes the executing assembly's name and version, and EventCenter lets code
 * signal other parts of the program through static events, as the INI loader does when a file
 * fails to load.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.IO.Ports;

namespace LANNOTRA
{
    public class IOStruct:System.Collections.CollectionBase
    {
        public string ID;
        public string Firmware;
        public string ParentFirmware;
        public short moduleType;
        public short supportedProtocol;
        public short serviceCnt;
        public short alarmWPoint;
        public short diCh;
        public short doCh;
        public short aiCh;
        public short aoCh;
        public short cfCh;
        public short pwmCh;
        public short slotCount;
        /// <summary>
        /// slotStatus has no initializer and stays null until assigned, unlike dioConfig, which
        /// starts as eight zero bytes.
        /// </summary>
        public short[] slotStatus;
        public short specialVer;
        public short defaultDIActive;
        public bool hasDIActive;
        public bool supportRU;

        public string Aliases = string.Empty;
        public bool autoConfig = false;
        public bool ru87K = false;
        public bool remote8K = false;
        public bool hasDIFilter = false;
        public string ioDescr;
        public byte[] dioConfig = new byte[8];
        public bool support32BitDICounter = false;

        public string moduleDLL;
        public string moduleNameSpace;
        public string moduleClass;
        public string configFirmware;

        public string searchedIDResult = string.Empty;

        /// <summary>
        /// Each IOStruct gets its own empty command list, so ServiceCmd entries can be added to it
        /// without a null check.
        /// </summary>
        public CmdStruct cmdList = new CmdStruct();
    }

    public class UDPInterface
    {
        public UDPInterface(string adapter, string macAddress, string ipAddress)
        {
            AdapterName = adapter;
            MAC = macAddress;
            IP = ipAddress;
        }
        public string AdapterName;
        public string MAC;
        public string IP;
    }

    //ModbusTCPClient
    public class ClientInterface : System.Collections.CollectionBase
    {

        /// <summary>
        /// An interfaceType below 1 is the only case that stores the given SerialPort. With
        /// interfaceType 0, _IOPort holds serial; with 1 or more it stays null whatever is passed.
        /// portIndex is stored in both cases.
        /// </summary>
        public ClientInterface(short intface, int portNo, SerialPort serial)
        {
            interfaceType = intface;
            portIndex = portNo;
            if (intface < 1)
            {
                _IOPort = serial;
            }
        }

        /// <summary>
        /// Returns the count after adding, so the new item's index is the result minus one; adding
        /// the first CIO returns 1.
        /// </summary>
        public int Add(CIO pI)
        {
            List.Add(pI);
            return this.List.Count;
        }

        /// <summary>
        /// An index at or past Count returns -1 and changes nothing; otherwise the item is removed
        /// and the new count is returned. A negative index is not caught here, and CollectionBase
        /// throws ArgumentOutOfRangeException for it.
        /// </summary>
        public int RemoveAt(int index)
        {
            if (index >= this.List.Count)
                return -1;
            else
            {
                List.RemoveAt(index);
                return this.List.Count;
            }
        }

        public CIO this[int index]
        {
            get { return (CIO)List[index]; }
            set { List[index] = value; }
        }

        public short interfaceType;
        public int portIndex;
        public bool connectedState;
        public SerialPort _IOPort;

        //the initial value is 115200, the actual value has to be negotiated
        public int currentBaudRate = 115200;
        /// <summary>
        /// Framing starts at 8 data bits, parity 0 and 1 stop bit; like the baud rate, these are
        /// only starting values held in plain public fields.
        /// </summary>
        public byte currentDataBit = 8;
        public byte currentParity = 0;
        public byte currentStopBit = 1;
    }

    //cmdBase class
    public class CmdDebug
    {
        /// <summary>
        /// Starts empty; ModbusCmdPool.GetModReg overwrites it with a type prefix plus cmdName and
        /// then uses it as the pool key.
        /// </summary>
        public string logName;
        public string cmdName;
        public string cmd;

        public string rec;

        public string originalCmd;

        public string asciiRec;
        public short cmdType;

        public string binaryRec;

        public bool enableService;

        public bool useSharedMemory;

        public List<MemoryReg> memRegList;

        /// <summary>
        /// 暂时只用于模块参数配置
        /// </summary>
        public UseDataType dataType;

        public RegType registerType;

        public ushort refAddress;
        public ushort dataSize;
        public short registerCount;
        public short useTypeCode;
        public bool useDataFormat;

        public long preSendTicks;
        public long sendInterval;
        public short responseTime;

        /// <summary>
        /// Sets the name and clears the text and timing fields. memRegList, the register fields and
        /// dataType keep their language defaults, so memRegList is null until a caller assigns a
        /// list.
        /// </summary>
        public CmdDebug(string name)
        {
            cmdName = name;
            logName = string.Empty;
            cmd = string.Empty;
            rec = string.Empty;
            asciiRec = string.Empty;
            originalCmd = string.Empty;
            cmdType = 0;
            preSendTicks = 0;
            sendInterval = 0;
            responseTime = 0;

            useSharedMemory = false;

            binaryRec = string.Empty;
        }
    }

    public class MemoryReg
    {
        public MemoryReg(string name) { RegName = name; }
        public string RegName;
        public RegType regType;
        public int RefAddress;
        public int RegCount;
        public string TagName;
        public string Location;
        public string Note;
        public short typeCode;
        public float Scaling;
    }


    /// <summary>
    /// There is no constructor, so every numeric field starts at 0 and the strings and MemoyRegList
    /// start null.
    /// </summary>
    public class ServiceCmd
    {
        //UDP Service Searching
        public short searchIndex;

        public long sendTime;
        public long recTime;
        public long interval;//-1 ~ not set, no send, 0 ~ asap send, >0 wait and send

        public short slotIndex;
        public short netAddress;
        public short useProtocol;

        public short serviceIndex;
        public short serviceType;

        public string writeCmd;
        public string writeRec;
        public short writeRegType;
        public short writeRegOffset;
        public short writeRegCount;
        public short writeRegDataSize;
        public short writeTypeCode;
        public byte writeStatus;

        public string readCmd;
        public string readRec;
        public short readRegType;
        public short readRegOffset;
        public short readRegDataSize;
        public short readRegCount;
        public short readTypeCode;
        public byte readStatus;

        public uint updateInterval;
        public short recLen;
        public short cmdPort;
        public short timeOut;
        public short useCheckSum;
        public short retryCount;

        public bool serviceLock;

        public bool ifForceCmd;

        public List<MemoryReg> MemoyRegList;

        public uint lastUpdateTime;
        public string serviceCmd;
        public string response;
        public byte serviceStatus;
    }

    public class CmdStruct : System.Collections.CollectionBase
    {
        public int Add(ServiceCmd pI)
        {
            List.Add(pI);
            return this.List.Count;
        }

        /// <summary>
        /// Same bounds rule as ClientInterface.RemoveAt: an index at or past Count gives -1 and
        /// leaves the list unchanged.
        /// </summary>
        public int RemoveAt(int index)
        {
            if (index >= this.List.Count)
                return -1;
            else
            {
                List.RemoveAt(index);
                return this.List.Count;
            }
        }

        public ServiceCmd this[int index]
        {
            get { return (ServiceCmd)List[index]; }
            set { List[index] = value; }
        }
    }

    /// <summary>
    /// hasRecorded is set by ModbusCmdPool.Add when an entry with the same cmdName is added again;
    /// refAddr starts at 0xffff rather than 0.
    /// </summary>
    public class ModbusReg
    {
        public string cmdName = string.Empty;
        public UInt16 funCode = 0;
        public UInt16 subCode = 0;
        public UInt16 refAddr = 0xffff;

        public bool hasRecorded = false;
        public bool hasFile = false;
        public bool hasDefined = false;
    }

    public class ModbusCmdPool : System.Collections.CollectionBase
    {
        /// <summary>
        /// Entries are unique by cmdName, compared case-sensitively. Adding a name already present
        /// marks the stored entry's hasRecorded and discards pI, so the returned count does not
        /// grow. Example: with "READ_DI" stored, adding another "READ_DI" keeps Count at 1 and sets
        /// the stored entry's hasRecorded to true.
        /// </summary>
        public int Add(ModbusReg pI)
        {
            bool isFound = false;
            foreach (ModbusReg p in List)
            {
                //if find the command, stop executing
                if (pI.cmdName == p.cmdName)
                {
                    p.hasRecorded = true;
                    isFound = true;
                    break;
                }
            }

            //if not found ,add new command
            if (!isFound)
                List.Add(pI);

            return this.List.Count;
        }

        public int RemoveAt(int index)
        {
            if (index >= this.List.Count)
                return -1;
            else
            {
                List.RemoveAt(index);
                return this.List.Count;
            }
        }

        /// <summary>
        /// Resolves a command to its pool entry through p.logName, which it also writes. With an
        /// empty pool nothing is changed and a new ModbusReg with an empty cmdName is returned.
        /// When no entry matches, the result is a new ModbusReg named after the log name that is
        /// not added to the pool. When one matches, the pool's own object is returned, so changes
        /// to it show in the pool.
        /// </summary>
        public ModbusReg GetModReg(CmdDebug p)
        {
            bool isFound = false;
            ModbusReg tReg = new ModbusReg();

            if (List.Count > 0)
            {
                //some refine process
                switch (p.cmdType)
                {
                    case 0: break;
                    case (short)CmdType.READ: p.logName = "READ_" + p.cmdName; break;
                    case (short)CmdType.SET: p.logName = "SET_" + p.cmdName; break;
                    case (short)CmdType.OUTPUT: p.logName = "OUTPUT_" + p.cmdName; break;
                    case (short)CmdType.CLEAR: p.logName = "CLEAR_" + p.cmdName; break;
                    case (short)CmdType.SET_INIT: p.logName = "SET_" + p.cmdName; break;
                    case (short)CmdType.GET:
                    case (short)CmdType.GET_QUIET: p.logName = "GET_" + p.cmdName; break;
                    default: break;
                }

                // Add admits no duplicate names, so the first match found here is the only one.
                foreach (ModbusReg tmp in List)
                {
                    //if find the command, stop executing
                    if (p.logName == tmp.cmdName)
                    {
                        isFound = true;
                        tReg = tmp;
                        break;
                    }
                }

                if (!isFound)
                {
                    tReg.cmdName = p.logName;
                }
            }

            return tReg;
        }

        public bool hasFile = false;
        public bool hasLoaded = false;
    }


    public class AutoConfigStruct
    {
        public string ConfigID = string.Empty;
        public string ScanedID = string.Empty;
        public short SlotStatus = 0;
        public List<string> ConfigCmd = new List<string>();
        public List<string> DebugCmd = new List<string>();
        public List<string> DebugRec = new List<string>();
        public List<short> CmdExecuteStatus = new List<short>();
        public List<string> ConfigDescrName = new List<string>();
        public List<string> ConfigDescr = new List<string>();
        public List<string> CmdType = new List<string>();
    }

    public static class IOModule
    {
        // DIO command names: their text is the offline table key and the log name.
        public enum DIO_Const { DI_SHORT_CIRCUIT, DI_ALARM_LATCH, SET_ALARM_STATUS, DI_ALARM_ENABLE_STATUS, DI_ALARM_MODE,
                                DO_PWM_MODE, DOPWM_MODE, FILTER_WIDTH, SET_FILTER_WIDTH }

        /// <summary>
        /// Reads the version again on each call; the result equals assemVer, which is computed
        /// once.
        /// </summary>
        public static string GetVersion()
        {
            Assembly assem = Assembly.GetExecutingAssembly();
            AssemblyName assemName = assem.GetName();
            Version ver = assemName.Version;
            return ver.ToString();
        }

        /// <summary>
        /// Static field initializers run in textual order. assem must stay above assemN, and assemN
        /// above the two public strings; otherwise assem is still null when used and type
        /// initialization fails.
        /// </summary>
        static Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
        static AssemblyName assemN = assem.GetName();
        public static string assemName = assemN.Name;
        public static string assemVer = assemN.Version.ToString();
    }

    [Serializable()]
    public static class EventCenter
    {
        public delegate void UpdatedIOHandler(CIO io);
        public delegate void IOFoundEventHandler(CIO ioModule);
        public delegate void SearchingProgressHandler(CIO ioModule);
        public delegate void ChangeAddressHandler(byte address);
        public delegate void ConfigEventHandler(int grade, string title, string message);
        public delegate void ExceptionHandler(string exceptionSource, string msg);
        public delegate void FormActivatedHandler(string id, IntPtr handle);
        public delegate void SearchingUDPHandler(int cntIndex);
        public delegate void AutoConfigEventHandler(short slot, AutoConfigStruct configStruct);
        public delegate void ProtocolChangedHandler(int protocol);
        public delegate void ForIOConfigEventHandler(CIO io, int grade, string title, string message);
        public delegate void ForIOExceptionHandler(CIO io, string exceptionSource, string msg);

        //EventHandler
        public static event ExceptionHandler ExceptionEvent;
        public static event IOFoundEventHandler FindIOEvent;
        public static event SearchingProgressHandler SearchingEvent;
        public static event UpdatedIOHandler doUpdateIOEvent;
        /// <summary>
        /// To inform communication thread, config event occurred, the handler is processed by Moduleform
        /// </summary>
        public static event ConfigEventHandler doConfigEvent;
        /// <summary>
        /// To inform communication thread, main address address is changed
        /// </summary>
        public static event ChangeAddressHandler updateAddressEvent;
        public static event FormActivatedHandler FormActivatedEvent;
        public static event SearchingUDPHandler UDPSearchEvent;
        public static event AutoConfigEventHandler AutoConfigEvent;
        public static event ProtocolChangedHandler ProtocolChangedEvent;

        //events carrying the io object
        public static event ForIOConfigEventHandler doIOConfigEvent;
        public static event ForIOExceptionHandler IOExceptionEvent;

        /// <summary>
        /// Every method in this class invokes its event directly with no null check. At least one
        /// handler must be attached first, or the call throws NullReferenceException. Handlers run
        /// synchronously on the caller's thread.
        /// </summary>
        public static void OnIORase(CIO io, string exceptionSource, string msg)
        {
            IOExceptionEvent(io, exceptionSource, msg);
        }
        public static void OnIOConfigEvent(CIO io, int grade, string title, string message)
        {
            doIOConfigEvent(io, grade, title, message);
        }

        public static void OnProtocolChanged(int protocol)
        {
            ProtocolChangedEvent(protocol);
        }
        public static void OnAutoConfig(short slot, AutoConfigStruct configStruct)
        {
            AutoConfigEvent(slot, configStruct);
        }
        public static void UDPSearchProgess(int cntIndex)
        {
            UDPSearchEvent(cntIndex);
        }

        /// <summary>
        /// The INI constructor calls this when loading an existing file throws. An ExceptionEvent
        /// handler must therefore be attached before such an INI is built, or the report itself
        /// throws.
        /// </summary>
        public static void Raise(string exceptionSource, string message)
        {
            ExceptionEvent(exceptionSource, message);
        }
        public static void FindIO(CIO io)
        {
            FindIOEvent(io);
        }
        public static void ActivatedEvent(string id, IntPtr handle)
        {
            FormActivatedEvent(id, handle);
        }
        public static void SearchProgress(CIO io)
        {
            SearchingEvent(io);
        }

        public static void UpdateAddress(byte address)
        {
            updateAddressEvent(address);
        }
        public static void ConfigEvent(int grade, string title, string message)
        {
            doConfigEvent(grade, title, message);
        }
        public static void OnUpdateIOEvent(CIO io)
        {
            doUpdateIOEvent(io);
        }
    }
}
