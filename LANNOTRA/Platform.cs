/*
 * Works out the controller's operating system and hardware family from registry keys, then reads
 * and writes the plug-in I/O cards through PACNET port and slot calls. GetPlatForm must run first.
 * It fills CPUName, HWID, OSID, SlotCount and the private stride Diff, and the slot routines
 * depend on them: IsSlot picks its status port by OSID, and every card register offset is
 * multiplied by Diff. ChangeSlot turns a card's ID register into a numeric code, and ChangeToSlot
 * maps that code to a name. Digital output writes are cached per slot so they can be read back
 * later.
 */
using System;
using PACNET;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
namespace LANNOTRA
{
	public static class Platform
	{
		/// <summary>
		/// Last value passed to i8KWriteDO for each slot 0 to 7. i8KReadDO returns this cache, so
		/// it shows only writes made through that method.
		/// </summary>
		private static uint[] i8KDOVal = new uint[8];
		public static int OSID = 0;
		public static string HWID = string.Empty;
		public static string PlatformType=string.Empty;
		public static string CPUName=string.Empty;
		public static int SlotCount = 0;
		static Assembly assem = Assembly.GetExecutingAssembly();
		static AssemblyName assemN = assem.GetName();
		public static string assemName = assemN.Name;
		public static string assemVer = assemN.Version.ToString();
		/// <summary>
		/// Multiplier for every card register offset. GetPlatForm sets it to 2 for CE5 and for CE7
		/// on an AM33 CPU, and to 1 otherwise; with 2, register 7 is read at offset 14.
		/// </summary>
		private static ushort Diff=1;

		const int SW_HIDE = 0;
		const int SW_NORMAL = 1;
		const int SW_MAXIMIZE = 3;
		const int SW_SHOWNOACTIVATE = 4;
		const int SW_SHOW = 5;
		const int SW_MINIMIZE = 6;
		const int SW_RESTORE = 9;
		const int SW_SHOWDEFAULT = 10;

		public static string HardwareType = "8000";

		public static void MiniMize(IntPtr handle)
		{
		}
		/// <summary>
		/// Local-time milliseconds cut to 32 bits, so the value wraps about every 49.7 days;
		/// unsigned subtraction of two readings still gives the interval across a wrap.
		/// </summary>
		public static uint Ticks()
		{
			return (uint)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
		}
		private static StreamWriter ALog = null;

		private static void Append(string msg)
		{
		}

		public static string GetVersion()
		{
			Assembly g = System.Reflection.Assembly.GetExecutingAssembly();
			AssemblyName aName = g.GetName();
			return aName.Version.ToString();
		}

		public static string GetAppPath()
		{
			string appPath = string.Empty;
			string path = string.Empty;

			path = Assembly.GetExecutingAssembly().GetName().CodeBase;
			if (path.Substring(0, 8) == "file:///")
				path = Assembly.GetExecutingAssembly().GetName().CodeBase.Substring(Path.DirectorySeparatorChar == '/' ? 7 : 8);
			else
				path = Assembly.GetExecutingAssembly().GetName().CodeBase.Substring(0);
			appPath = Path.GetDirectoryName(path);
			return appPath;
		}

		/// <summary>
		/// Lookup failures in either OS query are caught and leave "0", which ends in the PC
		/// branch. The SOFTWARE key is read only when the first key reports neither CE5 nor CE7.
		/// </summary>
		public static int GetPlatForm()
		{
			string os= "0";
			string os1= "0";
			CPUName = GetCPU();
			HWID = GetHWID();
			try
			{
				os = GetOSType();
			}
			catch (System.Exception ex)
			{
				Append("GetOSType Exception " + ex.Message.ToString());
			}


			if (os == "CE5")
			{
				SlotCount = GetSlotCount();
				OSID = 1;
				Diff = 2;
			}
			else if (os == "CE7")
			{
				// When CE7 runs on a CPU whose name lacks AM33, it is treated as CE7_X86 with Diff 1.
				SlotCount = GetSlotCount();
				//ARM CPU have other register , EX (AM33)
				if (CPUName.IndexOf("AM33") >= 0)
				{
					OSID = 5 ;
					Append("CE7_ARM");
					Diff = 2;
				}
				else
				{
					OSID = (int)OSType.CE7_X86;
					Append("CE7_X86");
					Diff = 1;
				}

			}
			else
			{
				try
				{
					os1 = GetOSType1();
				}
				catch (System.Exception ex)
				{
					Append("GetOSType1 Exception " + ex.Message.ToString());
				}

				// Any OSType that contains WES counts as WES. Everything else is treated as a PC
				// with OSID 0 and no slot count.
				if (os1 == "CE6")
				{
					SlotCount = GetSlotCount();
					OSID = 2;
					Append("CE6");
					Diff = 1;
				}
				else if (os1.IndexOf("WES") >= 0)
				{
					SlotCount = GetSlotCount();
					OSID = 3;
					Append("WES");
					Diff = 1;

				}
				else
				{
					Append("PC");
					OSID = (int)0;
					Diff =1;
				}
			}

			return OSID;
		}

		static public string GetCPU()
		{
			string os = "0";
			string sKeyName = string.Empty;
			Append("GetCPU");
			RegistryKey HKLM = Registry.LocalMachine;
			sKeyName = @"HARDWARE\MODULETYPE";

			RegistryKey skey = HKLM.OpenSubKey(sKeyName);

			if (skey != null)
			{
				os = (string)skey.GetValue("CPU");
				Append(os);
				skey.Close();
			}
			return os;
		}

		static public string GetOSType()
		{
			string os = "0";
			string sKeyName = string.Empty;
			RegistryKey HKLM = Registry.LocalMachine;
			sKeyName = @"LANNOTRA\OS";

			RegistryKey skey = HKLM.OpenSubKey(sKeyName);

			if (skey != null)  // no OSType means CE6
			{
				os = (string)skey.GetValue("OSType");
				Append(os);
				skey.Close();
			}
			return os;
		}
		static public string GetOSType1()
		{
			string os = "0";
			string sKeyName = string.Empty;
			RegistryKey HKLM = Registry.LocalMachine;
			sKeyName = @"SOFTWARE\LANNOTRA\OS";

			RegistryKey skey = HKLM.OpenSubKey(sKeyName);

			if (skey != null)
			{
				os = (string)skey.GetValue("OSType");
				Append(os);
				skey.Close();
			}
			return (os);
		}
		/// <summary>
		/// Sorts the raw HWID value into a family: WP9000, or anything containing XP9X, becomes
		/// "9000"; three IDs map to themselves; all others become "8000". The method returns the
		/// family, and ChangeSlot compares HWID with "9000" to choose its code base.
		/// </summary>
		static public string GetHWID()
		{
			string os = "0";
			string sKeyName = string.Empty;
			RegistryKey HKLM = Registry.LocalMachine;
			sKeyName = @"HARDWARE\MODULETYPE";

			RegistryKey skey = HKLM.OpenSubKey(sKeyName);

			if (skey != null)
			{
				os = (string)skey.GetValue("HWID");
				if ((os == "WP9000")||(os.IndexOf("XP9X")>=0))
				{
					HardwareType = "9000";
				}
				else if (os == "WP5231")
				{
					HardwareType = "WP5231";
				}
				else if (os == "XP2X3X")
				{
					HardwareType = "XP2X3X";
				}
				else if (os == "IBPC4081")
				{
					HardwareType = "IBPC4081";
				}
				else
				{
					HardwareType = "8000";
				}
				Append(os);
				skey.Close();
			}
			return HardwareType;
		}

		static public string GetMCUModelName()
		{
			string name = string.Empty;
			return name;
		}

		/// <param name="slot"> begin from 0 , CPU</param>
		/// <returns>
		///   return  string module name
		///   return  string.Empty , No module insert
		/// </returns>
		public static string ChangeToSlot(byte slot)
		{
			int id;
			id = ChangeSlot(slot);
			string func = string.Format("ChangeSlot " + slot.ToString() + " " + id.ToString());
			Append(func);

			// The exact codes are tested before the id > 8000 case because several, such as 0x9017
			// (36887) and 0x814C (33100), exceed 8000 and would otherwise come back as decimal
			// text. Table-based codes return their own digits; -1, small unknown codes and exactly
			// 8000 give string.Empty.
			if (id == -1)
				return string.Empty;
			else if (id == 0x70) return "8017H";
			else if (id == 0x7C) return "8017C";
			else if (id == 0x7D) return "8017D";
			else if (id == 0x917) return "8017H";
			else if (id == 0x9017)  return "9017";
			else if (id == 0x9175)  return "9017-15";
			else if (id == 0x917C5)  return "9017C-15";
			else if (id == 0x814) return "8014";
			else if (id == 0x914) return "9014";
			else if (id == 0x814C)  return "8014C";
			else if (id == 0x914C)  return "9014C";
			else if (id == 0x928) return "9028U";
			else if (id == 0x924) return "9024U";
			else if (id > 8000)
			{
				return id.ToString();
			}
			//Not found
			else
				return string.Empty;
		}

		/// <summary>
		/// Indexed by the byte in a card's register 0. An entry of 255 makes ChangeSlot report no
		/// card (-1); any other entry is added to 8000 or 9000 to form the code.
		/// </summary>
		static byte[] ID_8K_Table = {
		                /* 00*/  255, 255, 12, 17, 26, 24, 255, 255,
		                /* 08*/  14, 255, 255, 255, 255, 90, 91, 92,
		                /* 16*/  60, 68, 52, 58, 57, 54, 55, 51,
		                /* 24*/  53, 64, 65, 66, 56, 63, 50, 69,
		                /* 32*/  172, 112, 142, 142, 30, 114, 144, 255,
		                /* 40*/  74, 34, 211, 210, 40, 37, 42, 41,
		                /* 48*/  72, 73, 93, 255, 255, 255, 255, 77,
		                /* 56*/  61, 62, 255, 255, 255, 255, 255, 255,
		                /* 64*/  255, 255, 114, 255, 94, 94, 54, 174,
		                /* 72*/  48, 75, 255, 255, 255, 255, 255, 255,
		                /* 80*/  81, 255, 92, 94, 255, 94, 44, 255,
		                /* 88*/  255, 59, 255, 255, 255, 255, 255, 255,
		                /* 96*/  255, 80, 46, 135, 88, 114, 255, 67,
		                /* 104*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 112*/ 255, 84, 123, 255, 255, 255, 255, 255,
		                /* 120*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 128*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 136*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 144*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 152*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 160*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 168*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 176*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 184*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 192*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 200*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 208*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 216*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 224*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 232*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 240*/ 255, 255, 255, 255, 255, 255, 255, 255,
		                /* 248*/ 255, 255, 255, 255, 255, 255, 255, 255 };

		/// <summary>
		/// Reads the ID from register 0 before IsSlot runs and before the slot is switched. The
		/// slot is made current in both branches. The result is -1 for an empty slot or an unknown
		/// ID, and otherwise a code for ChangeToSlot. IDs of 254 and 255 are rejected before the
		/// table is indexed, but any other ID outside 0 to 255 makes the lookup throw.
		/// </summary>
		public static int ChangeSlot(byte slot)
		{
			String msg;		
			short module_ID;
			module_ID = (short)PACNET.Sys.slot_inp(slot, 0);
			msg = string.Format("inp {0}  id {1}", slot, PACNET.Sys.slot_inp(slot, 0));
			Append(msg);
			if (IsSlot(slot))
			{
				PACNET.Sys.ChangeSlot(slot);
				msg = string.Format("change to slot {0}   id {1}\n",
					slot, module_ID);
				Append(msg);
				if (((module_ID == 255) || (module_ID == 254)) || 
					(ID_8K_Table[module_ID] == 0xFF))
				{
					return -1;
				}
				else
				{
					switch (module_ID)
					{
						case 3:
							// On 9000 hardware, a clear bit 0x20 in register 3 gives 0x917. So
							// does a register 7 value other than 2, 3 or 4.
							if (HWID == "9000")
							{


								if ((PACNET.Sys.slot_inp(slot, (3 * Diff)) & 0x20) != 0)
								{
									if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 0)
										return 0x917;
									if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 2)  //-15机型判断
										return 0x9175;
									if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 3)  //-15C机型判断
										return 0x917C5;
									else if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 4)
										return 0x9017;
									return 0x917;

								}
								else
								{
									return 0x917;
								}
							}
							// On other hardware, a clear bit gives 0x70. With the bit set,
							// register 7 value 0 gives 0x7C, 4 gives 0x9017, 2 gives 0x9175, 3
							// gives 0x917C5, and any other value gives 0x7D. Each comparison reads
							// the register again.
							if (((PACNET.Sys.slot_inp(slot, (3 * Diff)) & 0x20) != 0))
							{
								if (PACNET.Sys.slot_inp(slot, (7 * Diff)) != 0)
								{
									if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 4)
										return 0x9017;
									else if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 2)
										return 0x9175;
										if (PACNET.Sys.slot_inp(slot, (7 * Diff)) == 3)
											return 0x917C5;
										else
											return 0x7D;
								}
								else
									return 0x7C;
							}
							else
								return 0x70;

						case 8:
							// A high nibble of 1 in register 10 selects the C code: a register
							// value of 0x1A gives (0x1A & 0xF0) >> 4 = 1.
							if (((PACNET.Sys.slot_inp(slot, (10 * Diff)) & 0xF0) >> 4) == 0x01)
							{
								if (HWID == "9000")
								{

									return 0x914C;
								}
								else
								{
									return 0x814C;
								}
							}
							else
							{
								if (HWID == "9000")
								{

									return 0x914;
								}
								else
								{
									return 0x814;
								}
							}
						case 5:

							// Register 4 values 128 and 192 select fixed codes. Any other value
							// falls back to the table code.
							int A8028USub = PACNET.Sys.slot_inp(slot, (4 * Diff));
							if (A8028USub == 128)
								return 0x928;
							else if (A8028USub == 192)
								return 0x924;
							else
							{
								if (HWID == "9000")
								{

									return 9000 + ID_8K_Table[module_ID];
								}
								else
								{
									return 8000 + ID_8K_Table[module_ID];
								}
							}
						case 50:
							// A value of 1 in register 45 forces the 9000 base even when HWID is
							// not "9000".
							if (PACNET.Sys.slot_inp(slot, (45 * Diff)) == 0x01)
								return 9000 + ID_8K_Table[module_ID];
							else
							{
								if (HWID == "9000")
								{

									return 9000 + ID_8K_Table[module_ID];
								}
								else
								{
									return 8000 + ID_8K_Table[module_ID];
								}
							}
						default:
							// For example, a table entry of 17 on non-9000 hardware yields 8017,
							// which ChangeToSlot returns as "8017".
							if (HWID == "9000")
							{
								return 9000 + ID_8K_Table[module_ID];
							}
							else
							{
								return 8000 + ID_8K_Table[module_ID];
							}
					}
				}
			}
			else
			{
				PACNET.Sys.ChangeSlot(slot);
				return -1;
			}
		}



		/// <summary>
		/// The status port is 0x7000 + 4 * Diff for CE6, XPE and CE7_X86, and 0x9000 + 4 * Diff for
		/// CE5 and CE7_ARM. The read is inverted, so a cleared bit marks an occupied slot: 0xFFFA
		/// becomes 0x0005, which means slots 0 and 2. With OSID 0 the status stays 0 and every slot
		/// reads as empty. A slot outside 0 to 7 throws when PlugIn is indexed.
		/// </summary>
		public static bool IsSlot(int slot)
		{
			ushort[] PlugIn = new ushort[] { 0x0001,
							 0x0002,
							 0x0004,
							 0x0008, 
							 0x0010,
							 0x0020, 
							 0x0040,
							 0x0080};

			ushort plugIn_status = 0;
			if ((OSID == (int)OSType.CE6) || (OSID == (int)OSType.XPE) || (OSID == (int)OSType.CE7_X86))
			{
				plugIn_status = (ushort)~PACNET.Sys.inp(0x7000 + 4 * Diff);
			}
			else if ((OSID == (int)OSType.CE5) || (OSID == (int)OSType.CE7_ARM))
			{
				plugIn_status = (ushort)~PACNET.Sys.inp(0x9000 + 4 * Diff);
			}

			string msg = string.Format("plugIn[{0}] ={1:X} , {2:X} \n", slot, plugIn_status, (plugIn_status & PlugIn[slot]));
			Append(msg);
			if ((plugIn_status & PlugIn[slot]) != 0)
				return true;
			return false;
		}

		public static int GetSlotCount()
		{
			int cnt=0;
			String msg = "string msg";
			Append("GetSlotCount");
			cnt = PACNET.Sys.GetSlotCount();
			Append(msg);
			msg = string.Format("slot cnt {0}" , cnt);
			Debug.WriteLine(msg);
			Append(msg);
			return (cnt);
		}
		/// <summary>
		/// The hardware write happens before the cache update. A slot outside 0 to 7 therefore
		/// still reaches the card and then throws on the cache.
		/// </summary>
		public static void i8KWriteDO(short slot, int DO_Ch, uint lData)
		{
			PAC_IO.WriteDO(IntPtr.Zero, slot, DO_Ch, lData);
			i8KDOVal[slot] = lData;
		}

		public static uint i8KReadDO(short slot)
		{
			return (i8KDOVal[slot]);
		}
		//i8KDI
		public static uint i8KDI(short slot, int DI_Ch)
		{
			uint val = 0;
			PAC_IO.ReadDI(IntPtr.Zero, slot, DI_Ch, ref val);
			uint bVal = val;
			return (bVal);
		}
		//Read_DI_LPF
		public static int Read_DI_LPF(int slot, ref short lpf_ms)
		{
			int state;
			short h ;
			short l;
			state = Has_DI_LPF(slot);

			if (state > 0)
			{
				h = PACNET.Sys.slot_inp(slot, (6 * Diff));
				l = PACNET.Sys.slot_inp(slot, (5 * Diff));
				// Registers 6 and 5 hold the high and low bytes of 100 times the result: 0x13 and
				// 0x88 form 5000, which gives 50. lpf_ms is left unchanged when the card has no
				// filter.
				lpf_ms = (short)((((h) << 8) + l) / 100);
			}
			return state;
		}
		//Set_DI_LPF
		public static int Set_DI_LPF(int slot, ushort LPF_value)
		{
			int state = Has_DI_LPF(slot);
			if (state > 0)
			{
				// Clamping to 100 keeps the scaled value at no more than 10000, so it fits the
				// ushort. An input of 50 becomes 0x1388: 0x88 is written to register 5 and 0x13 to
				// register 6, and Read_DI_LPF turns them back into 50.
				if (LPF_value > 100) LPF_value = 100;
				LPF_value = (ushort)(LPF_value * 100);
				int lpfL = (LPF_value & 0x00FF);
				int lpfH = ((LPF_value & 0xFF00) >> 8);
				PACNET.Sys.slot_outp(slot, (5 * Diff), (short)(lpfL));
				PACNET.Sys.slot_outp(slot, (6 * Diff), (short)(lpfH));
			}
			return (state);
		}
		//Has_DI_LPF
		static short[] LPF_mode = 
			{
			 0xFE , 0xF7  , 0xEF , 0xDF, 0xBF , 0x7F , 0xFF,   0XFF
			}; 

		 /// <summary>
		 /// Returns 1 only when register 0 holds card ID 24, 21 or 44 and the register at 8 * Diff
		 /// reads 1. Every other case gives -1, so callers test for a positive result.
		 /// </summary>
		 public static int Has_DI_LPF(int slot)
		{

			switch ((short)PACNET.Sys.slot_inp(slot, 0))
			{
				case 24: break;
				case 21: break;
				case 44: break;
				default:
					return (-1);
			}

			if (PACNET.Sys.slot_inp(slot, (8 * Diff)) == 0x0001)
				/* certain slot supports the LPF */
				return (1);

			return (-1);
		}

		//Read_DI_LPF_Switch
		public static int Read_DI_LPF_Switch(int slot, ref short lpf)
		{
			int state;
			short scb;
			short hpfEnable;
			short i;
			state = Has_DI_LPF(slot);

			if (state > 0)
			{
				scb = (PACNET.Sys.slot_inp(slot, (9 * Diff)));
				hpfEnable = (PACNET.Sys.slot_inp(slot, (10 * Diff)));

				// Register 9 is compared with the first seven LPF_mode entries. A match at index 0
				// to 5 becomes the mode. A match at index 6 takes 6 or 7 from register 10, and any
				// other register 10 value leaves lpf unchanged. With no match, lpf is also
				// unchanged.
				for (i = 0; i < 7; i++)
				{
					if (scb == LPF_mode[i])
					{
						if (i <= 5)
							lpf = i;  /* 0 to 5 */
						else {
							/* i = 6 */
							if (hpfEnable == 0) lpf = 6;
							else if (hpfEnable == 1) lpf = 7;
						}
					}
				}
			}

			return state;
		}


		//DI COUNT
		public static int Has_DI_Cnt(int slot)
		{
			// Same test as Has_DI_LPF, except that card ID 44 is not accepted.
			switch ((short)PACNET.Sys.slot_inp(slot, 0))
			{
				case 24: break;
				case 21: break;
				default:
					return (-1);
			}
			/* certain slot supports the DICNT */
			if (PACNET.Sys.slot_inp(slot, (8 * Diff)) == 0x0001)
				return (1);

			return (-1);
		}

		public static int Read_DI_Cnt(int slot, int ch, ref uint cnt)
		{
			int state = 0;
			uint diCntH = 0;
			uint diCntL = 0;

			state = Has_DI_Cnt(slot);
			cnt = 0;
			if (state > 0)
			{
				// Each channel's low byte is at (16 + 2 * ch) * Diff and its high byte at (17 + 2
				// * ch) * Diff; with ch 1 and Diff 2 these are 36 and 38. Writing 1 to the high
				// register comes before both reads. A high byte of 0x01 and a low byte of 0x2C
				// give 300. cnt was zeroed first, so an unsupported card returns -1 with cnt 0.
				PACNET.Sys.slot_outp(slot, ((17 + (ch * 2)) * Diff), 1);
				diCntH = (uint)((PACNET.Sys.slot_inp(slot, ((17 + (ch * 2)) * Diff)) & 0x00FF));
				diCntL = (uint)(PACNET.Sys.slot_inp(slot, ((16 + (ch * 2)) * Diff)));
				cnt = ((((diCntH) << 8) + diCntL) & 0xFFFF);
			}

			return state;
		}

		public static int Clear_DI_Cnt(int slot, int ch)
		{
			int state = 0;


			state = Has_DI_Cnt(slot);
			if (state > 0)
			{
				// Clearing writes 1 to the low-byte register, not to the high-byte register that
				// Read_DI_Cnt writes to.
				PACNET.Sys.slot_outp(slot, ((16 + (ch * 2)) * Diff), 1);
			}
			return state;
		}

		public static uint TicksCount()
		{
			// Milliseconds since system start, wrapping after about 49.7 days.
			return (winPlatform.GetTickCount());
		}
	};

}
