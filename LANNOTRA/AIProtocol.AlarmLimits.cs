/*
 * Reads and writes analog-input alarm limits, the software watchdog enable flag and per-channel
 * alarm settings on a module. Protocol values below 1 take an ASCII DCON path and 1 to 3 a Modbus
 * path. On DCON, the alarm methods use the OffLineIO store when the module sits in a slot or is
 * offline and is not remote8K: reads get a synthesized reply from it, writes record the new
 * setting in it, and the wire exchange runs only while online. Successful DCON alarm reads write
 * the value back into that store. On Modbus, ModbusTool.GetModbusCmd supplies function and
 * address, and a logged hard-coded fallback is used when it has none.
 */
using System;

namespace LANNOTRA {
	public static partial class AIProtocol {
		/// <summary>
		/// Reads one low (HiLo 0) or high alarm limit into limit, for the whole module when chIndex
		/// is -1 or for one channel otherwise. The DCON path also counts the decimal places in the
		/// reply and stores the count in io.module.alarmWPoint, which SetSimpleAI_AlarmLimit uses
		/// to format what it writes, so a read must come before a DCON write. It returns 12 when
		/// the reply does not start with '!', and otherwise the exchange or store status.
		/// </summary>
		public static short GetSimpleAI_AlarmLimit(CIO io, ref CmdDebug p, short chIndex, short HiLo, ref float limit) {  // 0 for Low, chIndex == -1 overall
			short b = 0;
			short s = 0;
			short result = 0;

			p.cmdType = 10;
			// HiLo indexes Var.HiLoStr directly, so it must be a valid index of that array.
			if (chIndex == -1)
				p.cmdName = "SIMPLE_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";
			else
				p.cmdName = Var.CHStr(chIndex) + "SIMPLE_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

			if (io.useProtocol<1) {
				string cmd = string.Empty;
				string rec = string.Empty;
				// Module-wide reads are '@AARL' or '@AARH'. Per-channel reads add 'C' and the
				// channel masked to 0–15, so address 0x1A, channel 3, low gives '@1ARLC3'. A
				// non-DCON module type leaves cmd empty.
				if (io.module.moduleType == -1) {  // DCON
					if (chIndex == -1) {
						if (HiLo == 0) {
							cmd = string.Format("@{0:X2}RL", io.netAddress);
						} else {
							cmd = string.Format("@{0:X2}RH", io.netAddress);
						}
					} else {
						if (HiLo == 0) {
							cmd = string.Format("@{0:X2}RLC{1}", io.netAddress, chIndex & 15);
						} else {
							cmd = string.Format("@{0:X2}RHC{1}", io.netAddress, chIndex & 15);
						}
					}
				} else {  // DeviceIO
				}
				p.cmd = cmd;

				// Module-wide and per-channel limits live under different store keys:
				// SET_LOW/HIGH_ALARM_LIMIT versus CHn_LOW/HIGH_ALARM_LIMIT.
				if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) {
					int err = -1;
					string key = string.Empty;
					if (chIndex == -1) {
						if (HiLo == 0) key = "SET_LOW_ALARM_LIMIT"; else key = "SET_HIGH_ALARM_LIMIT";
					} else {
						if (HiLo == 0) key = "CH" + chIndex.ToString() + "_LOW_ALARM_LIMIT"; else key = "CH" + chIndex.ToString() + "_HIGH_ALARM_LIMIT";
					}
					string offLineCmd = OffLineIO.GetCmd(io.slotLocate, key, ref err);
					// A missing entry or a negative err gives 15. When the module is online, the
					// live exchange below overwrites this, so 15 only survives offline.
					if (offLineCmd == string.Empty || err < 0) result = 15;
					else {
						// A reply is rebuilt from the stored command. The two hex digits just
						// before its last character become the reply's first character, the
						// address is reinserted, and the seven characters after the four-character
						// prefix become the value. This matches the '40LO' + value layout written
						// back below.
						string hd = System.Convert.ToChar(System.Convert.ToByte(offLineCmd.Substring(offLineCmd.Length - 3, 2), 16)).ToString();
						string cf = offLineCmd.Substring(4, 7);
						rec = string.Format("{0}{1:X2}{2}", hd, io.netAddress, cf);
						result= 0;
					}
				}

				// Online, the live exchange replaces both result and any synthesized rec. Offline,
				// the synthesized rec is parsed as if the module had sent it.
				if (!io.isOffline) {
					result = IOAPI.doDCONCmd(io, p, ref b, p.cmd, ref rec, ref s);
				}

				if (result == 0) {
					p.responseTime = s;
					p.rec = rec;

					if (rec.Length > 0 && rec[0]=='!') {  // good return
						limit = Convert.ToSingle(rec.Substring(3), Var.provider);
						// AISF is the index just past the decimal separator ('.' first, then ','),
						// or 2 when neither is present. alarmWPoint is therefore the number of
						// digits after the separator: '!01+012.50' gives limit 12.5, AISF 8 and
						// alarmWPoint 10 - 8 = 2.
						short AISF = 2;
						if (rec.IndexOf(".") >= 0) {
							AISF = (short) (rec.IndexOf(".") + 1);
						} else if (rec.IndexOf(",") >= 0) {
							AISF = (short)(rec.IndexOf(",") + 1);
						}
						io.module.alarmWPoint = (short)(rec.Length - AISF);
						// A good reply refreshes the offline entry so later offline reads return
						// it. The entry is '40LO' or '40HI', then the value, then 'C' plus the
						// channel for per-channel keys, then '21F'.
						if ((io.slotLocate>=0 || io.isOffline) && !io.module.remote8K) {
							int err = -1;
							string key = string.Empty;
							string offLineCmd = string.Empty;
							string ncmd = string.Empty;
							string recData = string.Empty;
							if (chIndex == -1) {
								if (HiLo == 0) {
									key = "SET_LOW_ALARM_LIMIT";
									offLineCmd = OffLineIO.GetCmd(io.slotLocate, key, ref err);
									recData = rec.Substring(3);
									offLineCmd = "40LO" + recData + "21F";
									ncmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref err, key, offLineCmd);
								} else {
									key = "SET_HIGH_ALARM_LIMIT";
									offLineCmd = OffLineIO.GetCmd(io.slotLocate, key, ref err);
									recData = rec.Substring(3);
									offLineCmd = "40HI" + recData + "21F";
									ncmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref err, key, offLineCmd);
								}
							} else {
								if (HiLo == 0) {
									key = "CH" + chIndex.ToString() + "_LOW_ALARM_LIMIT";
									offLineCmd = OffLineIO.GetCmd(io.slotLocate, key, ref err);
									recData = rec.Substring(3);
									offLineCmd = "40LO" + recData + "C" + chIndex.ToString() + "21F";
									ncmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref err, key, offLineCmd);
								} else {
									key = "CH" + chIndex.ToString() + "_HIGH_ALARM_LIMIT";
									offLineCmd = OffLineIO.GetCmd(io.slotLocate, key, ref err);
									recData = rec.Substring(3);
									offLineCmd = "40HI" + recData + "C" + chIndex.ToString() + "21F";
									ncmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref err, key, offLineCmd);
								}
							}
						}
						result = 0;
					} else result = 12;
				}
			} else {
				p.cmdType = 10;
				if (chIndex == -1)
					p.cmdName = "SIMPLE_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";
				else
					p.cmdName = Var.CHStr(chIndex) + "SIMPLE_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

				ushort f = 0; ushort locAddr = 3;
				ushort r = 0; string rec = string.Empty;
				// locAddr starts at 3 and f at 0, and GetModbusCmd may replace both. Without a
				// mapping, the register is 0x00E0 or 0x00E1 module-wide, 0x00E8 + channel for a
				// channel's low limit and 0x00E0 + channel for its high limit; for example,
				// channel 2 low reads 0x00EA.
				if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref locAddr, ref f)) {
					Document.TLog(io.module.ID, p.cmdName + " not supported");
					if (chIndex == -1) {
						if (HiLo == 0) f = 0x00E0; else f = 0x00E1;
					} else {
						if (HiLo == 0) f = (ushort) (0x00E8 + chIndex); else f = (ushort) (0x00E0 + chIndex);
					}
				}
				result = ModFun.modReadInt(io, ref p, locAddr, f, ref r);
				if (result == 0) {
					// The register is reinterpreted as signed, so 0xFF38 becomes -200. On this
					// path the limit is a whole number and alarmWPoint is not touched.
					limit = (short)r;
					result = 0;
				}
			}

			return result;
		}

		/// <summary>
		/// Writes the module-wide linear alarm limit. The decimal count depends on magnitude so the
		/// field keeps one width: four decimals below 10, three below 100, two below 1000 and one
		/// below 10000. Only counts 1–4 have a format, so on DCON any |limit| of 10000 or more
		/// returns 4.
		/// </summary>
		public static short SetLinearAI_AlarmLimit(CIO io, ref CmdDebug p, short HiLo, float limit) {  // 0:Low, 1:High
			short b = 0;
			short s = 0;
			short result = 0;
			short point = 0;
			string rec = string.Empty;
			float absLimit;
			if (limit >= 0) absLimit = limit; else absLimit = -1 * limit;
			if (absLimit >= 0 && absLimit < 10) point = 4;
			else if (absLimit >= 10 && absLimit < 100) point = 3;
			else if (absLimit >= 100 && absLimit < 1000) point = 2;
			else if (absLimit >= 1000 && absLimit < 10000) point = 1;
			else if (absLimit >= 10000 && absLimit < 20000) point = 0;

			string cmd = string.Empty;
			string rc = string.Empty;

			p.cmdType = 11;
			p.cmdName = "AI_LINEAR_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

			switch (io.useProtocol) {
				case -1:
				case 0:
					if (io.module.moduleType == -1) {  // DCON
						// For example, 12.3 gives point 3 and '+12.300'. -12.3 gives '-12.300'
						// because the negative format prints its own minus sign.
						switch (point) {
							case 1: // +/-0000.0
								if (limit >= 0)
									rec = string.Format("+{0:0000.0}", limit);
								else
									rec = string.Format("{0:0000.0}", limit);
								break;
							case 2: // +/-000.00
								if (limit >= 0)
									rec = string.Format("+{0:000.00}", limit);
								else
									rec = string.Format("{0:000.00}", limit);
								break;
							case 3: // +/-00.000
								if (limit >= 0)
									rec = string.Format("+{0:00.000}", limit);
								else
									rec = string.Format("{0:00.000}", limit);
								break;
							case 4: // +/-0.0000
								if (limit >= 0)
									rec = string.Format("+{0:0.0000}", limit);
								else
									rec = string.Format("{0:0.0000}", limit);
								break;
							default:
								return 4;
						}
						if (HiLo == 0) {
							cmd = string.Format("@{0:X2}LO{1}", io.netAddress, rec);
						} else {
							cmd = string.Format("@{0:X2}HI{1}", io.netAddress, rec);
						}
					}
					p.cmd = cmd;
					// An empty command (non-DCON module type) fails with 15 when the store
					// applies. Otherwise the store receives the first command character as two hex
					// digits and everything after '@' and the address.
					if (cmd == string.Empty && (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) {
						result = 15;
					} else if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) {
						int err = -1;
						string setCmdPara = cmd.Substring(3);
						string key = string.Empty;
						if (HiLo == 0) key = "SET_LOW_ALARM_LIMIT";else key = "SET_HIGH_ALARM_LIMIT";
						rc = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref err, string.Format("{0:X2}",Convert.ToByte(cmd[0])), key, setCmdPara);
						if (err < 0) result =15;else result = 0;
					}

					// Online, the live status replaces the store status, and a reply not starting
					// with '!' gives 12.
					if (!io.isOffline) {
						result = IOAPI.doDCONCmd(io, p, ref b, p.cmd, ref rc, ref s);
					}

					if (result == 0) {
						p.responseTime = s;
						p.rec = rc;
						
						if (rc.Length > 0 && rc[0]=='!') {  // good return
							result = 0;
						} else {
							result = 12;
						}
					}
					break;
				case 1:
				case 2:
				case 3:
					// f starts at 6 and l at 0. Without a mapping, a raw frame goes to register
					// 0x00E0 (low) or 0x00E1 (high), carrying the limit truncated to a 16-bit
					// word, high byte first: -5 becomes 'FF FB' and 300.7 becomes '01 2C'. With a
					// mapping, modWriteInt writes to l.
					ushort f = 6; ushort l = 0;
					string r = string.Empty;
					if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref f, ref l)) {
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						if (HiLo == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 E0 {2:X2} {3:X2}", io.netAddress, f, ((ushort)(short)limit) >> 8, ((ushort)(short)limit) & 0x00FF);
						else p.cmd = string.Format("{0:X2} {1:X2} 00 E1 {2:X2} {3:X2}", io.netAddress, f, ((ushort)(short)limit) >> 8, ((ushort)(short)limit) & 0x00FF);
						
						byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
						byte[] rdata = new byte[1024];
						result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
						if (result == 0) {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
							result = 0;
						} else {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
						}
					} else {
						result = ModFun.modWriteInt(io, ref p, l, (short)limit);
					}
					break;
				default:
					result = 13;
					break;
			}
			return result;
		}

		/// <summary>
		/// Turns the software watchdog on (EnStatus &gt; 0) or off. The DCON branch sends nothing
		/// and returns 0. On Modbus, the fallback is a write-single-coil frame to coil 0x0115 with
		/// FF00 for on and 0000 for off.
		/// </summary>
		public static short SetSoftWDT(CIO io, ref CmdDebug p, short EnStatus) {
			short b = 0;
			short s = 0;
			short result = 0;

			p.cmdType = 11;
			p.cmdName = "SOFTWARE_WDT_ENABLE_STATUS";

			switch (io.useProtocol) {
				case -1:
				case 0:
					if (io.module.moduleType== -1) {  // DCON
						return result;
					}
					break;
				case 1:
				case 2:
				case 3:
					// channel receives the coil address when GetModbusCmd has a mapping. locAddr
					// starts at 5 and fills the function position of the fallback frame.
					ushort locAddr = 5; ushort channel = 0;
					string rec = string.Empty;
					if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref locAddr, ref channel)) {
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						if (EnStatus > 0) p.cmd = string.Format("{0:X2} {1:X2} 01 15 FF 00", io.netAddress, locAddr);
						else p.cmd = string.Format("{0:X2} {1:X2} 01 15 00 00", io.netAddress, locAddr);
						byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
						byte[] rdata = new byte[1024];
						result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
						if (result == 0) {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
							result = 0;
						} else {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
						}
					} else {
						if (EnStatus > 0) result = ModFun.modWriteSingleCoil(io, ref p, channel, true);
						else result = ModFun.modWriteSingleCoil(io, ref p, channel, false);
					}
					break;
				default:
					result = 13;
					break;
			}
			return result;
		}

		/// <summary>
		/// Reads the watchdog flag into EnStatus. DCON sends '~AARD' and parses the two decimal
		/// digits after '!' and the address, so '!0101' gives 1; this path has no store and runs
		/// even when the module is marked offline. Modbus reads one coil, with function 1 at 0x0115
		/// in the fallback.
		/// </summary>
		public static short GetSoftWDT(CIO io, ref CmdDebug p, ref short EnStatus) {
			short b = 0;
			short s = 0;
			short result = 0;

			p.cmdType = 10;
			p.cmdName = "SOFTWARE_WDT_ENABLE_STATUS";

			switch (io.useProtocol) {
				case -1:
				case 0:
					if (io.module.moduleType == -1) {  // DCON
						string cmd = string.Empty;
						string rec = string.Empty;
						if (io.module.moduleType == -1) {
							cmd = string.Format("~{0:X2}RD", io.netAddress);
						} else {
							return 13;
						}
						p.cmd = cmd;

						result = IOAPI.doDCONCmd(io, p, ref b, cmd, ref rec, ref s);

						if (result == 0) {
							p.responseTime = s;
							p.rec = rec;
							if (rec[0]=='!') {  // good return
								EnStatus = Convert.ToInt16(rec.Substring(3, 2));
								result = 0;
							} else {
								result = 12;
							}
						}
						return result;
					}
					break;
				case 1:
				case 2:
				case 3:
					ushort locAddr = 1; ushort channel = 0;
					string modbusRec = string.Empty;
					// The fallback takes the fourth reply byte as the coil state. With a mapping,
					// modReadCoils fills a one-byte buffer and EnStatus receives that raw byte.
					if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref locAddr, ref channel)) {
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						p.cmd = string.Format("{0:X2} {1:X2} 01 15 00 01", io.netAddress, locAddr);
						byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
						byte[] rdata = new byte[1024];
						result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
						if (result == 0) {
							EnStatus = (short) rdata[3];
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
							result = 0;
						} else {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
						}
					} else {
						byte[] rdata = new byte[1];
						result = ModFun.modReadCoils(io, ref p, locAddr, channel, 1, 1, rdata);
						if (result == 0) {
							EnStatus = (short) rdata[0];
							result = 0;
						}
					}
					break;
				default:
					result = 13;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Reads one channel's low (HiLo 0) or high alarm limit, mode and DO channel. Mode 0 means
		/// disabled; enabled alarms report 1 or 2. DCON returns everything in one reply. Modbus
		/// needs up to four reads, each with a fresh CmdDebug, so on return p describes only the
		/// last step. The default protocol case returns 0 and leaves the outputs untouched.
		/// </summary>
		public static short GetMultiAI_ChAlarmSetting_HiLo(CIO io, ref CmdDebug p, short HiLo, short chIndex, ref float limit, 
											   ref short alarmMode, ref short alarmDOCh) {  // by Channel, 0:Low, 1:High
			short b = 0;
			short s = 0;
			short result = 0;

			p.cmdType = 10;
			p.cmdName = "CH" + chIndex.ToString() + Var.HiLoStr[HiLo] + "ALARM_CONFIG";

			switch (io.useProtocol) {
				case -1:
				case 0:
					string cmd = string.Empty;
					string rec = string.Empty;
					if (io.module.moduleType == -1) {  // DCON
						if (HiLo == 0) {
							// X1 prints the channel as one hex digit, so channels 10–15 appear as
							// 'A'–'F'.
							cmd = string.Format("@{0:X2}RLC{1:X1}", io.netAddress, chIndex);
						} else {
							cmd = string.Format("@{0:X2}RHC{1:X1}", io.netAddress, chIndex);
						}
					} else {  // DeviceIO
					}
					p.cmd = cmd;
					
					if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K ) {
						int err = -1;
						string key = string.Empty;
						if (HiLo == 0) key = string.Format("CH{0}_LOW_ALARM", chIndex); else key = string.Format("CH{0}_HIGH_ALARM", chIndex);
						string offLineCmd = OffLineIO.GetCmd(io.slotLocate, key, ref err);
						if (offLineCmd == string.Empty || err < 0) result = 15;
						else {
							string hd = System.Convert.ToChar(System.Convert.ToByte(offLineCmd.Substring(offLineCmd.Length - 3, 2), 16)).ToString();
							string cf = string.Empty;
							// A stored disabled entry (DL/DH) becomes a reply with a fixed ±10
							// value, mode 0 and DO 0. An enabled entry ('LO'/'HI', value, 'C',
							// single-digit channel, 'M' or 'L', 'O', DO digit) maps 'M' to mode 1
							// and 'L' to mode 2, mirroring the write-back below. Any other layout
							// leaves cf empty.
							if (offLineCmd.Substring(2, 2) == "DL" || offLineCmd.Substring(2, 2) == "DH") {
								if (offLineCmd.Substring(2, 2) == "DL") cf = "-010.000O0"; else cf = "+010.000O0";
							} else if (offLineCmd.Substring(2, 2) == "LO" || offLineCmd.Substring(2, 2) == "HI") {
								if (offLineCmd.Substring(13, 1) == "M") cf = offLineCmd.Substring(4, 7) + "1O" + offLineCmd.Substring(15, 1);
								else if (offLineCmd.Substring(13, 1) == "L") cf = offLineCmd.Substring(4, 7) + "2O" + offLineCmd.Substring(15, 1);
							}
							rec = string.Format("{0}{1:X2}{2}", hd, io.netAddress, cf);
							result = 0;
						}
					}

					if (!io.isOffline) {
						result = IOAPI.doDCONCmd(io, p, ref b, p.cmd, ref rec, ref s);
					}

					if (result == 0) {
						p.responseTime = s;
						p.rec = rec;
						// After '!' and the address come seven value characters (indices 3–9), the
						// mode digit at 10 and the DO digit at 12. For example, '!01+012.501O2'
						// gives limit 12.5, mode 1 and DO 2.
						if (rec.Length > 0 && rec[0]=='!') {  // good return
							limit = Convert.ToSingle(rec.Substring(3, 7), Var.provider);
							alarmMode = Convert.ToInt16(rec.Substring(10, 1));
							alarmDOCh = Convert.ToInt16(rec.Substring(12, 1));
							// Alarm mode and output DO
							if (io.slotLocate >= 0 && !io.module.remote8K) {
								// Only a located slot triggers this write-back. Mode 0 stores the
								// short disabled form; modes 1 and 2 store 'M' or 'L' before 'O'
								// and the DO digit, so the offline branch above can rebuild this
								// reply.
								int err = -1;
								string key = string.Empty;
								string offLineCmd = string.Empty;
								string ncmd = string.Empty;
								if (HiLo == 0) {
									key = string.Format("CH{0}_LOW_ALARM", chIndex);
									if (alarmMode == 0) {
										offLineCmd = "40DLC" + chIndex.ToString() + "21F";
									} else if (alarmMode == 1) {
										offLineCmd = "40LO" + rec.Substring(3, 7) + "C" + chIndex.ToString() + "MO" + rec.Substring(12, 1) + "21F";
									} else {
										offLineCmd = "40LO" + rec.Substring(3, 7) + "C" + chIndex.ToString() + "LO" + rec.Substring(12, 1) + "21F";
									}
									ncmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref err, key, offLineCmd);
								} else {
									key = string.Format("CH{0}_HIGH_ALARM", chIndex);
									if (alarmMode == 0) {
										offLineCmd = "40DHC" + chIndex.ToString() + "21F";
									} else if (alarmMode == 1) {
										offLineCmd = "40HI" + rec.Substring(3, 7) + "C" + chIndex.ToString() + "MO" + rec.Substring(12, 1) + "21F";
									} else {
										offLineCmd = "40HI" + rec.Substring(3, 7) + "C" + chIndex.ToString() + "LO" + rec.Substring(12, 1) + "21F";
									}
									ncmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref err, key, offLineCmd);
								}
							}
						
							result = 0;
						} else result = 12;
					}
					break;
				case 1:  // Modbus TCP
				case 2:
				case 3:
					// channel holds the function code and locAddr the address, and both carry over
					// between steps. The enable step reads one coil: in the fallback, base 0x0148
					// (low) or 0x0140 (high), or 0x0260/0x0240 for Z2026 and ZT-2026, with the
					// channel added in the frame. For example, address 1, low, channel 3 sends '01
					// 01 01 4B 00 01'.
					ushort enabled = 0; ushort locAddr = 0; ushort channel = 1;
					p = new CmdDebug("");
					p.cmdType = 10;
					p.cmdName = Var.CHStr(chIndex) + Var.HiLoStr[HiLo] + "ALARM_ENABLE_STATUS";
					rec = string.Empty;
					if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref channel, ref locAddr)) {  // Get Status
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						channel = 1;
						if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026") {
							if (HiLo == 0) locAddr = 0x0260;
							else locAddr = 0x0240;
						} else {
							if (HiLo == 0) locAddr = 0x0140 + 0x0008;
							else locAddr = 0x0140;
						}
						p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01", io.netAddress, channel, locAddr / 256, locAddr % 256 + chIndex);
						byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
						byte[] rdata = new byte[1024];
						result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
						if (result == 0) {
							enabled = (ushort) rdata[3];
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
							result = 0;
						} else {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
						}
					} else {
						byte[] rdata = new byte[1];
						result = ModFun.modReadCoils(io, ref p, channel, locAddr, 1, 1, rdata);
						if (result == 0) {
							enabled = (ushort) rdata[0];
							result = 0;
						}
					}
					if (result != 0) break;
					// A disabled alarm reports mode 0 and skips the mode read. Otherwise the mode
					// bit is shifted by one, so enabled alarms report 1 or 2, matching the DCON
					// numbering. Any failed step ends the sequence and leaves later outputs
					// unchanged.
					if (enabled == 0) {
						alarmMode = 0;
 					} else {
						p = new CmdDebug("");
						p.cmdType = 10;
						p.cmdName = Var.CHStr(chIndex) + Var.HiLoStr[HiLo] + "ALARM_MODE";
						if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref channel, ref locAddr)) {  // Get Mode
							Document.TLog(io.module.ID, p.cmdName + " not supported");
							channel = 1;
							if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026") {
								if (HiLo == 0) locAddr = (ushort) (0x02A0 + chIndex);
								else locAddr = (ushort) (0x0280 + chIndex);
							} else {
								if (HiLo == 0) locAddr = (ushort) (0x0150 + 0x0008 + chIndex);
								else locAddr = (ushort) (0x0150 + chIndex);
							}
							p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01", io.netAddress, channel, locAddr / 256, locAddr % 256);
							byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
							byte[] rdata = new byte[1024];
							result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
							if (result == 0) {
								alarmMode = (short)(rdata[3] + 1);
								p.responseTime = s;
								p.rec = Protocol.ModbusByteToStr(rdata, b);
								result = 0;
							} else {
								p.responseTime = s;
								p.rec = Protocol.ModbusByteToStr(rdata, b);
							}
						} else {
							byte[] rdata = new byte[1];
							result = ModFun.modReadCoils(io, ref p, channel, locAddr, 1, 1, rdata);
							if (result == 0) {
								alarmMode = (short)(rdata[0] + 1);
								result = 0;
							}
						}
					}
					if (result != 0) break;

					p = new CmdDebug("");
					p.cmdType = 10;
					p.cmdName = Var.CHStr(chIndex) + Var.HiLoStr[HiLo] + "ALARM_LIMIT";
					if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref channel, ref locAddr)) {  // Get limit
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						// The limit is one holding register read with function 3. It is taken as
						// signed 16-bit, high byte first, so FF 9C gives -100.
						channel = 3;
						if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026") {
							if (HiLo == 0) locAddr = (ushort)(0x0260 + chIndex);
							else locAddr = (ushort)(0x0240 + chIndex);
						} else {
							if (HiLo == 0) locAddr = (ushort)(0x00E0 + 0x0008 + chIndex);
							else locAddr = (ushort)(0x00E0 + chIndex);
						}
						p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01", io.netAddress, channel, locAddr / 256, locAddr % 256);
						byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
						byte[] rdata = new byte[1024];
						result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
						if (result == 0) {
							limit = (short) (rdata[3] * 256 + rdata[4]);
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
							result = 0;
						} else {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
						}
					} else {
						ushort ralarmLimit = 0;
						result = ModFun.modReadInt(io, ref p, channel, locAddr, ref ralarmLimit);
						if (result == 0) {
							limit = (short) ralarmLimit;
						}
					}
					if (result != 0) break;

					p = new CmdDebug("");
					p.cmdType = 10;
					p.cmdName = Var.CHStr(chIndex) + Var.HiLoStr[HiLo] + "ALARM_DOCH";
					if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref channel, ref locAddr)) {  // Get DO
						Document.TLog(io.module.ID, p.cmdName + " not supported");
						// The DO step uses the enable step's non-Z2026 addresses, but as a
						// function-3 register read. The fallback keeps only the low data byte.
						channel = 3;
						if (HiLo == 0) locAddr = (ushort) (0x0140 + 0x0008 + chIndex);
						else locAddr = (ushort) (0x0140 + chIndex);
						p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01", io.netAddress, channel, locAddr / 256, locAddr % 256);
						byte[] iodata = Protocol.ModbusStrToByte(p.cmd);
						byte[] rdata = new byte[1024];
						result = IOAPI.doModbusCmd(io, p, (short)iodata.Length, iodata, ref b, rdata, ref s);
						if (result == 0) {
							alarmDOCh = (short) rdata[4];
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
							result = 0;
						} else {
							p.responseTime = s;
							p.rec = Protocol.ModbusByteToStr(rdata, b);
						}
					} else {
						ushort ralarmDOCh = 0;
						result = ModFun.modReadInt(io, ref p, channel, locAddr, ref ralarmDOCh);
						if (result == 0) {
							alarmDOCh = (short) ralarmDOCh;
						}
					}
					break;
				default:
					break;
			}
			
			return result;
		}
	}
}
