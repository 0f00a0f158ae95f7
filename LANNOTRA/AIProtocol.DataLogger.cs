/*
 * Reads and writes a data-logger module's thermocouple open-detection flag and its logging
 * settings: log status, sample mode, overwrite, sample period, and start and end times. Protocol
 * values -1 and 0 send an ASCII command through IOAPI.doDCONCmd and check that the reply starts
 * with '!'. Protocol values 1 to 3 read or write Modbus coils and registers through ModFun. When a
 * module has a slot or is offline, and is not remote8K, replies come from OffLineIO's stored
 * commands, and successful reads write the reply back there so later offline calls can replay it.
 * Every method fills the CmdDebug record and returns 0 on success or an error code: 12 for a bad
 * reply, 15 for a failed cache lookup, and 13 for an unknown protocol in the data-logger methods.
 */
using System;
namespace LANNOTRA
{
    public static partial class AIProtocol
    {
		#region Basic

		/// <summary>
		/// Reads the open-detection flag into enStatus. Unlike the data-logger methods, this switch
		/// has no default case, so a protocol value outside -1 to 3 returns 0 and leaves enStatus
		/// unchanged.
		/// </summary>
		public static short Get_Thermocouple_EnDetection(CIO io, ref CmdDebug p, ref short enStatus)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 10;//讀
			switch(io.useProtocol)
			{
				case -1:
				case 0:
					string cmd = string.Empty;	//Local string.
					string rec=string.Empty;
					// The command is built only for moduleType -1. For any other type cmd stays
					// empty but is still passed on.
					if (io.module.moduleType == -1)	//-1K
					    cmd =string.Format("~{0:X2}EO", io.netAddress);
					p.cmd=cmd;
					// Slotted or offline modules that are not remote8K get a reply built from the
					// stored command. If no entry is found, errCode becomes 15 and the later parse
					// is skipped.
					if(io.slotLocate>=0 || io.isOffline)
					{
						if(io.module.remote8K)
						{
							//do nothing
						}
						else
						{
							int io_Index=-1;
							string fullcmd=OffLineIO.GetCmd(io.slotLocate,"ENABLE_THERMOCOUPLE_OPEN_DETECTION",ref io_Index);
							if(fullcmd==string.Empty||io_Index<0)
								errCode=15;
							else
							{
								// The reply's first character comes from the two hex digits just
								// before the stored command's last character. The write-back below
								// stores "21" there, which parses to 0x21, the '!' that the reply
								// check needs.
								string head=System.Convert.ToChar(System.Convert.ToByte(fullcmd.Substring(fullcmd.Length-3,2),16)).ToString();
								// Offset 4 skips the four-character prefix of the stored command,
								// so "7EEO121F" yields the status digit "1".
								string tail=fullcmd.Substring(4,1);//Index from 0
								rec=string.Format("{0}{1:X2}{2}",head,io.netAddress,tail);
								errCode=0;
							}
						}
					}
					// When online, doDCONCmd overwrites both rec and errCode, so a reply built
					// from the cache only survives for offline modules.
					if(!io.isOffline)
						errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
					if(errCode==0)
					{
						p.responseTime=rTime;
						p.rec=rec;
						// An empty reply or one without a leading '!' is reported as error 12.
						if(rec.Length==0 || rec[0] != '!')
							errCode = 12;
						else
						{
							// The status is one hex digit after '!' and the two address
							// characters. For example, "!05A" gives 10.
							enStatus=System.Convert.ToInt16(rec.Substring(3,1),16);
							// Stores the digits after the address back into the offline cache, in
							// the same layout that the reply-building step above reads.
							if(io.slotLocate>=0 || io.isOffline)
							{
								if(io.module.remote8K)
								{
									//do nothing
								}
								else
								{
									int io_Index=-1;
									string fullcmd=OffLineIO.GetCmd(io.slotLocate,"ENABLE_THERMOCOUPLE_OPEN_DETECTION",ref io_Index);
									string result_str=rec.Substring(3);
									// For example, reply "!051" gives result_str "1", which is
									// stored as "7EEO121F".
									fullcmd=string.Format("7EEO{0}21F",result_str);
									string status=OffLineIO.UpdateCmd(io,io.netAddress,io.slotLocate, ref io_Index,"ENABLE_THERMOCOUPLE_OPEN_DETECTION",fullcmd);
								}
							}
							errCode=0;
						}
					}
					break;
				case 1:
				case 2:
				case 3:
					p.cmdType = 10;//讀
					p.cmdName = "ENABLE_THERMOCOUPLE_OPEN_DETECTION";
					ushort slave_memaddr=275;//命令存放的memory address
					ushort AddrNum=1;
					string rec_mod=string.Empty;
					// GetModbusCmd sets AddrNum and slave_memaddr through ref. If it returns
					// false, the code only logs and still reads, using whatever values are left,
					// starting from 1 and 275.
					if(!ModbusTool.GetModbusCmd(io,ref p,-1,1,ref AddrNum,ref slave_memaddr))
					{
						Document.TLog(io.module.ID,p.cmdName+" not supported");
					}
					byte[] dout=new byte[1];
					// Reads one coil into dout[0], which becomes enStatus, so the result is 0 or
					// 1.
					errCode=ModFun.modReadCoils(io , ref p, AddrNum, slave_memaddr, 1, 1, dout);
					if(errCode==0)
					{
						enStatus=(short)dout[0];
						errCode=0;
					}
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Writes the open-detection flag. The DCON path returns from inside its branch. For
		/// moduleType other than -1, and for protocols outside -1 to 3, it returns 0 without
		/// sending anything.
		/// </summary>
		public static short Set_Thermocouple_EnDetection(CIO io, ref CmdDebug p, short enStatus)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 11;
			p.cmdName="ENABLE_THERMOCOUPLE_OPEN_DETECTION";
			switch(io.useProtocol)
			{
				case -1:
				case 0:
					string rec=string.Empty;
					string cmd = string.Empty;	//Local string.
					if (io.module.moduleType == -1)	//-1K
					{
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("~{0:X2}EO{1:X1}" ,io.netAddress,enStatus);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//Do nothing.
							}
							else
							{
								int io_Index=-1;
								// Substring(3) drops the prefix character and the two address
								// digits, so "~05EO1" gives "EO1".
								string cmd_param=cmd.Substring(3);
								// The prefix character is passed as its two-digit hex code.
								// SetCmd's return value becomes the reply, and a negative io_Index
								// means the slot entry was not found.
								rec=(OffLineIO.SetCmd(io,io.netAddress,io.slotLocate,ref io_Index, string.Format("{0:X2}",System.Convert.ToByte(cmd[0])),"ENABLE_THERMOCOUPLE_OPEN_DETECTION",cmd_param));
								if(io_Index<0)
									errCode=15;
								else
									errCode=0;
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
						}
						return errCode;
					}
					break;
				case 1:
				case 2:
				case 3:
					// ModbusType is passed to GetModbusCmd only through ref. The write below
					// always uses the single-coil call.
					ushort ModbusType=0x5;	//功能碼 Write Coil Status
					ushort slave_memaddr=275;
					ushort[] dout=new ushort[14];
					string rec_mod=string.Empty;
					if(!ModbusTool.GetModbusCmd(io,ref p,-1,1,ref ModbusType,ref slave_memaddr))
					{
						Document.TLog(io.module.ID,p.cmdName+" not supported");
					}
					// Only an enStatus of 1 turns the coil on. Any other value, including 2 or -1,
					// writes false.
					if(enStatus==1)
						errCode=ModFun.modWriteSingleCoil(io , ref p, slave_memaddr, true);
					else
						errCode=ModFun.modWriteSingleCoil(io , ref p , slave_memaddr, false);
					if(errCode==0)
					{
						errCode=0;
					}
					break;
			}
			return errCode;
		}
		
		#endregion

		#region Data Logger Config
		/// <summary>
		/// Reads the logging status. cmdType is -1 here, and this method never writes back to the
		/// offline cache.
		/// </summary>
		public static short GetDLLogStatus(CIO io, ref CmdDebug p, ref short status)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = -1;
			p.cmdName = "LOG_STATUS";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLS", io.netAddress);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								// Offline or slotted modules always get the fixed reply "!000",
								// which parses to status 0.
								rec="!000";
								errCode=0;
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								// Convert.ToInt16 without a base parses the fourth character as a
								// decimal digit, unlike the hex parse in the thermocouple read.
								status=System.Convert.ToInt16(rec.Substring(3,1));
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=0;//命令存放的memory address
					ushort AddrNum=4;
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					if(!ModbusTool.GetModbusCmd(io,ref p,-1,1,ref AddrNum,ref slave_memaddr))
					{
						Document.TLog(io.module.ID,p.cmdName+" not supported");
						// Both branches end up at register 874. The assignment after this block
						// replaces whatever GetModbusCmd returned.
						slave_memaddr=874;//0x36A
					}
					slave_memaddr=874;
					// AddrNum may have been changed by GetModbusCmd. One register is read into
					// dout[0].
					errCode=ModFun.modReadRegisters(io , ref p, AddrNum, slave_memaddr, 1, dout);
					if(errCode==0)
					{
						status=(short)dout[0];
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Reads the sampling mode as a single decimal digit, with cache replay and write-back like
		/// the thermocouple read.
		/// </summary>
		public static short GetDLSampleMode(CIO io, ref CmdDebug p, ref short mode)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 10;//讀
			p.cmdName = "LOG_SAMPLE_MODE";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLC", io.netAddress);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								string fullcmd=string.Empty;
								fullcmd="LOG_SAMPLE_MODE";
								fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
								if(fullcmd==string.Empty||io_Index<0)
									errCode=15;
								else
								{
									string head=System.Convert.ToChar(System.Convert.ToByte(fullcmd.Substring(fullcmd.Length-3,2),16)).ToString();
									// Offset 5 skips the five-character stored prefix "40DLC", so
									// the tail is the single stored mode digit.
									string tail=fullcmd.Substring(5,1);//Index from 0
									rec=string.Format("{0}{1:X2}{2}",head,io.netAddress,tail);
									errCode=0;
								}
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							// The reply must be exactly four characters: '!', two address
							// characters and one digit. A longer reply is treated as error 12.
							if(rec.Length==0 || rec[0] != '!' || rec.Length !=4)
								errCode = 12;
							else
							{
								mode=System.Convert.ToInt16(rec.Substring(3,1));
								if(io.slotLocate>=0 || io.isOffline)
								{
									if(io.module.remote8K)
									{
										//do nothing
									}
									else
									{
										int io_Index=-1;
										string fullcmd=string.Empty;
										fullcmd="LOG_SAMPLE_MODE";
										fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
										string result_str=rec.Substring(3);
										// For example, reply "!052" is stored as "40DLC221F". The
										// "21" before the final character lets the reply-building
										// step recreate the leading '!'.
										fullcmd=string.Format("40DLC{0}21F",result_str);
										string status=OffLineIO.UpdateCmd(io,io.netAddress,io.slotLocate, ref io_Index,"LOG_SAMPLE_MODE",fullcmd);
									}
								}
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=875;//命令存放的memory address
					ushort AddrNum=3;
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					// Register 875 is used directly. This read does not call GetModbusCmd.
					slave_memaddr=875;
					errCode=ModFun.modReadRegisters(io , ref p, AddrNum, slave_memaddr, 1, dout);
					if(errCode==0)
					{
						mode=(short)dout[0];
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		public static short SetDLSampleMode(CIO io, ref CmdDebug p, short mode)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 11;
			p.cmdName="LOG_SAMPLE_MODE";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLC{1}" ,io.netAddress,mode);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								// The parameter passed to SetCmd is the text after "@" and the
								// address, for example "DLC3".
								string cmd_param=cmd.Substring(3);
								string fullcmd=string.Empty;
								fullcmd="LOG_SAMPLE_MODE";
								rec=(OffLineIO.SetCmd(io,io.netAddress,io.slotLocate,ref io_Index, string.Format("{0:X2}",System.Convert.ToByte(cmd[0])),fullcmd,cmd_param));
								if(io_Index<0)
									errCode=15;
								else
									errCode=0;
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort ModbusType=0x10;	//功能碼 Write holding register
					ushort slave_memaddr=0;//命令存放的memory address
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					// The "not supported" result is only logged. Register 875 is then forced, so
					// the write always goes to that register.
					if(!ModbusTool.GetModbusCmd(io,ref p,-1,1,ref ModbusType,ref slave_memaddr))
					{
						Document.TLog(io.module.ID,p.cmdName+" not supported");
						slave_memaddr=875;//0x36B
					}
					slave_memaddr=875;
					// The short is cast to ushort, so negative modes wrap: -1 is written as 65535.
					// The matching read casts it back to -1.
					dout[0]=(ushort)mode;
					// Only the first of the six dout slots is written, because the count argument
					// is 1.
					errCode=ModFun.modWriteRegisters(io , ref p, slave_memaddr, 1, dout);
					if(errCode==0)
					{
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Reads the overwrite flag. The DCON flow is the same as in GetDLSampleMode, with "DLO"
		/// and the LOG_OVERWRITE cache entry.
		/// </summary>
		public static short GetDLOverwrite(CIO io, ref CmdDebug p, ref short overwrite)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 10;//讀
			p.cmdName = "LOG_OVERWRITE";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLO", io.netAddress);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								string fullcmd=string.Empty;
								fullcmd="LOG_OVERWRITE";
								fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
								if(fullcmd==string.Empty||io_Index<0)
									errCode=15;
								else
								{
									string head=System.Convert.ToChar(System.Convert.ToByte(fullcmd.Substring(fullcmd.Length-3,2),16)).ToString();
									// Offset 5 skips the stored prefix "40DLO".
									string tail=fullcmd.Substring(5,1);//Index from 0
									rec=string.Format("{0}{1:X2}{2}",head,io.netAddress,tail);
									errCode=0;
								}
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							// This check has no length test, so extra characters after the fourth
							// are ignored by the parse below.
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								overwrite=System.Convert.ToInt16(rec.Substring(3,1));
								if(io.slotLocate>=0 || io.isOffline)
								{
									if(io.module.remote8K)
									{
										//do nothing
									}
									else
									{
										int io_Index=-1;
										string fullcmd=string.Empty;
										fullcmd="LOG_OVERWRITE";
										fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
										string result_str=rec.Substring(3);
										// For example, reply "!051" is stored as "40DLO121F".
										fullcmd=string.Format("40DLO{0}21F",result_str);
										string status=OffLineIO.UpdateCmd(io,io.netAddress,io.slotLocate, ref io_Index,"LOG_OVERWRITE",fullcmd);
									}
								}
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					// The register address 876 is fixed and no GetModbusCmd lookup is made.
					// AddrNum is only passed through to the read call.
					ushort slave_memaddr=876;//命令存放的memory address
					ushort AddrNum=3;
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					errCode=ModFun.modReadRegisters(io , ref p, AddrNum, slave_memaddr, 1, dout);
					if(errCode==0)
					{
						overwrite=(short)dout[0];
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		public static short SetDLOverwrite(CIO io, ref CmdDebug p, short overwrite)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 11;
			p.cmdName="LOG_OVERWRITE";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLO{1}" ,io.netAddress,overwrite);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								string cmd_param=cmd.Substring(3);
								string fullcmd=string.Empty;
								fullcmd="LOG_OVERWRITE";
								// On success SetCmd supplies the reply, and a negative io_Index
								// gives error 15. When the module is online, both are replaced by
								// the doDCONCmd result.
								rec=(OffLineIO.SetCmd(io,io.netAddress,io.slotLocate,ref io_Index, string.Format("{0:X2}",System.Convert.ToByte(cmd[0])),fullcmd,cmd_param));
								if(io_Index<0)
									errCode=15;
								else
									errCode=0;
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=876;//命令存放的memory address
					ushort ModbusType=0x10;	//功能碼 Write holding register
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					// As with the mode, the value is written to register 876 as a ushort, so
					// negative values wrap around.
					dout[0]=(ushort)overwrite;
					errCode=ModFun.modWriteRegisters(io , ref p, slave_memaddr, 1, dout);
					if(errCode==0)
					{
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Reads the sampling interval as hour, minute and second, each a two-digit decimal field
		/// in the DCON reply.
		/// </summary>
		public static short GetDLSamplePeriod(CIO io, ref CmdDebug p, ref short hour, ref short minute, ref short second)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 10;//讀
			p.cmdName = "LOG_SAMPLE_PERIOD";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLP", io.netAddress);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								string fullcmd=string.Empty;
								fullcmd="LOG_SAMPLE_PERIOD";
								fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
								if(fullcmd==string.Empty||io_Index<0)
									errCode=15;
								else
								{
									string head=System.Convert.ToChar(System.Convert.ToByte(fullcmd.Substring(fullcmd.Length-3,2),16)).ToString();
									// The tail is the six stored characters after "40DLP", in
									// hhmmss order, copied into the rebuilt reply.
									string tail=fullcmd.Substring(5,6);//Index from 0
									rec=string.Format("{0}{1:X2}{2}",head,io.netAddress,tail);
									errCode=0;
								}
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								// Fields start after '!' and the two address characters. For
								// example, "!05013000" gives hour 1, minute 30 and second 0.
								hour=System.Convert.ToInt16(rec.Substring(3,2));
								minute=System.Convert.ToInt16(rec.Substring(5,2));
								second=System.Convert.ToInt16(rec.Substring(7,2));
								if(io.slotLocate>=0 || io.isOffline)
								{
									if(io.module.remote8K)
									{
										//do nothing
									}
									else
									{
										int io_Index=-1;
										string fullcmd=string.Empty;
										fullcmd="LOG_SAMPLE_PERIOD";
										fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
										string result_str=rec.Substring(3);
										// The whole six-digit hhmmss part of the reply is stored,
										// so an offline read returns the last period seen.
										fullcmd=string.Format("40DLP{0}21F",result_str);
										string status=OffLineIO.UpdateCmd(io,io.netAddress,io.slotLocate, ref io_Index,"LOG_SAMPLE_PERIOD",fullcmd);
									}
								}
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=877;//命令存放的memory address
					ushort AddrNum=3;
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					slave_memaddr=877;
					// Reads three consecutive registers starting at 877: 877 is the hour, 878 the
					// minute and 879 the second.
					errCode=ModFun.modReadRegisters(io , ref p, AddrNum, slave_memaddr, 3, dout);
					if(errCode==0)
					{
						hour=(short)dout[0];
						minute=(short)dout[1];
						second=(short)dout[2];
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		public static short SetDLSamplePeriod(CIO io, ref CmdDebug p, short hour, short minute, short second)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 11;
			p.cmdName="LOG_SAMPLE_PERIOD";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLP{1:00}{2:00}{3:00}" ,io.netAddress,hour,minute,second);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								// The parameter passed to the cache is "DLP" followed by the six
								// digits, matching the layout that GetDLSamplePeriod reads back.
								string cmd_param=cmd.Substring(3);
								string fullcmd=string.Empty;
								fullcmd="LOG_SAMPLE_PERIOD";
								rec=(OffLineIO.SetCmd(io,io.netAddress,io.slotLocate,ref io_Index, string.Format("{0:X2}",System.Convert.ToByte(cmd[0])),fullcmd,cmd_param));
								if(io_Index<0)
									errCode=15;
								else
									errCode=0;
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=877;//命令存放的memory address
					ushort ModbusType=0x10;	//功能碼 Write holding register
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					slave_memaddr=877;
					// dout[0..2] fill registers 877 to 879 in hour, minute, second order, each
					// cast to ushort.
					dout[0]=(ushort)hour;
					dout[1]=(ushort)minute;
					dout[2]=(ushort)second;
					errCode=ModFun.modWriteRegisters(io , ref p, slave_memaddr, 3, dout);
					if(errCode==0)
					{
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Reads the logging start time as six decimal fields. The year has four digits and the
		/// other fields have two.
		/// </summary>
		public static short GetDLStartLog(CIO io, ref CmdDebug p, ref short year, ref short month, ref short day, ref short hour, ref short minute, ref short second)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 10;//讀
			p.cmdName = "LOG_START_TIME";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLB", io.netAddress);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								string fullcmd=string.Empty;
								fullcmd="LOG_START_TIME";
								fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
								if(fullcmd==string.Empty||io_Index<0)
									errCode=15;
								else
								{
									string head=System.Convert.ToChar(System.Convert.ToByte(fullcmd.Substring(fullcmd.Length-3,2),16)).ToString();
									// Fourteen stored characters follow "40DLB": four for the year
									// and two each for month, day, hour, minute and second.
									string tail=fullcmd.Substring(5,14);//Index from 0
									rec=string.Format("{0}{1:X2}{2}",head,io.netAddress,tail);
									errCode=0;
								}
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							// A valid reply is exactly 17 characters: '!', two address characters
							// and the 14 date-time digits.
							if(rec.Length==0 || rec[0] != '!' || rec.Length !=17)
								errCode = 12;
							else
							{
								// Offsets 3, 7, 9, 11, 13 and 15 split the 14 digits into year,
								// month, day, hour, minute and second.
								year=System.Convert.ToInt16(rec.Substring(3,4));
								month=System.Convert.ToInt16(rec.Substring(7,2));
								day=System.Convert.ToInt16(rec.Substring(9,2));
								hour=System.Convert.ToInt16(rec.Substring(11,2));
								minute=System.Convert.ToInt16(rec.Substring(13,2));
								second=System.Convert.ToInt16(rec.Substring(15,2));
								if(io.slotLocate>=0 || io.isOffline)
								{
									if(io.module.remote8K)
									{
										//do nothing
									}
									else
									{
										int io_Index=-1;
										string fullcmd=string.Empty;
										fullcmd="LOG_START_TIME";
										fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
										string result_str=rec.Substring(3);
										// Stores the 14 digits after the address under
										// LOG_START_TIME, so an offline read reproduces the same
										// start time.
										fullcmd=string.Format("40DLB{0}21F",result_str);
										string status=OffLineIO.UpdateCmd(io,io.netAddress,io.slotLocate, ref io_Index,"LOG_START_TIME",fullcmd);
									}
								}
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=880;//命令存放的memory address
					ushort AddrNum=3;
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					// Reads six registers starting at 880 in year, month, day, hour, minute,
					// second order, ending at 885.
					errCode=ModFun.modReadRegisters(io , ref p, AddrNum, slave_memaddr, 6, dout);
					if(errCode==0)
					{
						year=(short)dout[0];
						month=(short)dout[1];
						day=(short)dout[2];
						hour=(short)dout[3];
						minute=(short)dout[4];
						second=(short)dout[5];
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Writes the logging start time. Padding of {1:0000} and {2:00} through {6:00} keeps the
		/// 14-digit layout only while the year fits in four digits and the other fields fit in two.
		/// </summary>
		public static short SetDLStartLog(CIO io, ref CmdDebug p, short year, short month, short day, short hour, short minute, short second)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = 11;
			p.cmdName="LOG_START_TIME";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLB{1:0000}{2:00}{3:00}{4:00}{5:00}{6:00}" ,io.netAddress,year,month,day,hour,minute,second);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								// The parameter passed to the cache is "DLB" followed by the 14
								// digits, matching the layout GetDLStartLog expects.
								string cmd_param=cmd.Substring(3);
								string fullcmd=string.Empty;
								fullcmd="LOG_START_TIME";
								rec=(OffLineIO.SetCmd(io,io.netAddress,io.slotLocate,ref io_Index, string.Format("{0:X2}",System.Convert.ToByte(cmd[0])),fullcmd,cmd_param));
								if(io_Index<0)
									errCode=15;
								else
									errCode=0;
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							if(rec.Length==0 || rec[0] != '!')
								errCode = 12;
							else
							{
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=880;//命令存放的memory address
					ushort ModbusType=0x10;	//功能碼 Write holding register
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					dout[0]=(ushort)year;
					dout[1]=(ushort)month;
					dout[2]=(ushort)day;
					dout[3]=(ushort)hour;
					dout[4]=(ushort)minute;
					dout[5]=(ushort)second;
					// All six dout slots are written to registers 880 to 885, each short cast to
					// ushort.
					errCode=ModFun.modWriteRegisters(io , ref p, slave_memaddr, 6, dout);
					if(errCode==0)
					{
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			return errCode;
		}
		/// <summary>
		/// Reads the logging end time. It has the same layout and checks as GetDLStartLog but uses
		/// "DLE" and the LOG_END_TIME cache entry, and like the log status read it sets cmdType to
		/// -1.
		/// </summary>
		public static short GetDLEndLog(CIO io, ref CmdDebug p, ref short year, ref short month, ref short day, ref short hour, ref short minute, ref short second)
		{
			short transID=0;
			short rTime=0;
			short errCode=0;
			p.cmdType = -1;
			p.cmdName = "LOG_END_TIME";
			switch(io.useProtocol)
			{
				case -1:
				case 0:	//Normal DSP
					if (io.module.moduleType == -1)
					{
						string cmd = string.Empty;	//Local string.
						string rec=string.Empty;
						if (io.module.moduleType == -1)	//-1K
							cmd =string.Format("@{0:X2}DLE", io.netAddress);
						p.cmd=cmd;
						if(io.slotLocate>=0 || io.isOffline)
						{
							if(io.module.remote8K)
							{
								//do nothing
							}
							else
							{
								int io_Index=-1;
								string fullcmd=string.Empty;
								fullcmd="LOG_END_TIME";
								fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
								if(fullcmd==string.Empty||io_Index<0)
									errCode=15;
								else
								{
									string head=System.Convert.ToChar(System.Convert.ToByte(fullcmd.Substring(fullcmd.Length-3,2),16)).ToString();
									// The same 14-character tail as the start time, taken after
									// the stored prefix "40DLE".
									string tail=fullcmd.Substring(5,14);//Index from 0
									rec=string.Format("{0}{1:X2}{2}",head,io.netAddress,tail);
									errCode=0;
								}
							}
						}
						if(!io.isOffline)
							errCode=IOAPI.doDCONCmd(io,p,ref transID,cmd, ref rec, ref rTime);
						if(errCode==0)
						{
							p.responseTime=rTime;
							p.rec=rec;
							// The 17-character length rule is the same as for the start time. Any
							// other length gives error 12 and leaves the outputs unchanged.
							if(rec.Length==0 || rec[0] != '!' || rec.Length !=17)
								errCode = 12;
							else
							{
								year=System.Convert.ToInt16(rec.Substring(3,4));
								month=System.Convert.ToInt16(rec.Substring(7,2));
								day=System.Convert.ToInt16(rec.Substring(9,2));
								hour=System.Convert.ToInt16(rec.Substring(11,2));
								minute=System.Convert.ToInt16(rec.Substring(13,2));
								second=System.Convert.ToInt16(rec.Substring(15,2));
								if(io.slotLocate>=0 || io.isOffline)
								{
									if(io.module.remote8K)
									{
										//do nothing
									}
									else
									{
										int io_Index=-1;
										string fullcmd=string.Empty;
										fullcmd="LOG_END_TIME";
										fullcmd=OffLineIO.GetCmd(io.slotLocate,fullcmd,ref io_Index);
										string result_str=rec.Substring(3);
										// Stores the 14 digits under LOG_END_TIME. The "21" before
										// the final character rebuilds the '!' on the next offline
										// read.
										fullcmd=string.Format("40DLE{0}21F",result_str);
										string status=OffLineIO.UpdateCmd(io,io.netAddress,io.slotLocate, ref io_Index,"LOG_END_TIME",fullcmd);
									}
								}
								errCode=0;
							}
						}
					}
					break;
				case 1:	//Modbus
				case 2:
				case 3:
					ushort slave_memaddr=886;//命令存放的memory address
					ushort AddrNum=3;
					ushort[] dout=new ushort[6];
					string rec_mod=string.Empty;
					// The end time occupies the six registers just after the start time, 886 to
					// 891, in the same field order.
					errCode=ModFun.modReadRegisters(io , ref p, AddrNum, slave_memaddr, 6, dout);
					if(errCode==0)
					{
						year=(short)dout[0];
						month=(short)dout[1];
						day=(short)dout[2];
						hour=(short)dout[3];
						minute=(short)dout[4];
						second=(short)dout[5];
						errCode=0;
					}
					break;
				default:
					errCode=13;
					break;
			}
			// Returns 0 after a successful read, 12 or 15 from the DCON path, a ModFun error code,
			// or 13 for an unknown protocol.
			return errCode;
		}
		#endregion
    }
}
