using System.Collections.Generic;

namespace LANNOTRA
{
    public static partial class OffLineIO
    {
        // OffLine Slot State Define
		public static readonly short SLOTOK = 0;
		public static readonly short SLOTEMPTY = 1;
		public static readonly short SLOTFIRM = 2;
		public static readonly short SLOTCMDERR = 3;		//cmd error
		public static readonly short SLOTCMDFORMATERR = 4;	//command format error
		public static readonly short SLOTCMDFAIL = 5;		//command fail response error
		public static readonly short SLOTLOSTIO = 6;
		public static readonly short SLOTWRONGID = 7;		
		public static readonly short SLOTINITFAIL = 8;		//init fail
		public static readonly short SLOTADDRESSERR = 9;
		public static readonly short SLOTCMDCNTERR = 10;	//執行command 失敗次數過多routine
		
		// AutoConfig Slot State
		public static readonly short AUTODISABLE = 128;	//auto config disable
		public static readonly short AUTOINITFAIL = 129;	//auto config init fail
		
		// OffLine Command State Define
		public static readonly short CMDOK = 0;
		public static readonly short CMDFAILED = 1;		//command execute failed
		public static readonly short CMDNORESPONSE = 2; //command no response
		public static readonly short CMDNOEXECUTE = 3;		
		public static readonly short CMDNOTSUPPORT = 4;
		public static readonly short CMDCHECKSUMERROR = 5;
		
		// Protocol Not Support
		public static readonly short PROTOCOLNOTSUPPORT = 256;	//not support protocol identifier
		
		public static List<string> supportID = new List<string>(); // support module ID from ini file of support IO
		public static string[] slotID = new string[8];      // module ID from ini file of all slots(CPU<Slot 0>, Slot 1~7)
		public static List<string>[] AutoConfigTitle = new List<string>[8];
		public static List<string>[] AutoConfigCmd = new List<string>[8];
		public static List<string> INIComment = new List<string>();
		public static string oldPath = string.Empty;
		public static string oldFile = string.Empty;
		
		public static bool useDefaultINI = true;
    }
}
