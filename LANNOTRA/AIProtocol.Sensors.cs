/*
 * Reads and configures per-channel temperature sensors and SC alarm settings on an AI module. It
 * uses DCON ASCII commands when io.useProtocol is below 1 and Modbus reads and writes otherwise.
 * Each method tags p with a command type and stores the sent text in p.cmd. On a DCON exchange it
 * copies the response time and reply into p, then parses the reply after checking its leading
 * character. Results come back through ref parameters plus a short status: 0 for success, 12 for a
 * malformed reply, 13 for unsupported, 15 for a send/receive failure, or the transport's code. The
 * SC setters and getters also keep an OffLineIO command store in step.
 */
using System;

namespace LANNOTRA
{
    //------------------------------------------------------------------------------------
    //  9.1.4 AI Protocol
    //------------------------------------------------------------------------------------
    public static partial class AIProtocol
    {
        //-----------------------------------------
        //   Get Sensor Count
        //-----------------------------------------
        public static short GetCH_SensorCnt(LANNOTRA.CIO io, ref CmdDebug p,
                                            int	port,
                                            ref ushort	sensorCnt)
        {
            // Returns the number of sensors on one channel through sensorCnt, which is left
            // unchanged unless the read succeeds. nChar and nTime are filled by the DCON
            // transport, and nTime becomes p.responseTime.
            short	nChar = 0;
	        short	nTime = 0;
	        short	ret = 0;

            // 10 is the type the read methods in this class use; the setters use 11.
            p.cmdType = 10;

            // useProtocol values below 1 take the DCON ASCII path; every other value reads a
            // Modbus input register.
            if (io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
		        String	str = String.Empty;

		        // Only moduleType -1 builds a command. For netAddress 1 and port 2 the text is
		        // "@01NS2", with the port in hex and no padding.
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}NS{1:X}", io.netAddress, port);
		        else
		        {
                }

                // p.cmd is recorded before the send, so the debug record holds the request even
                // when the exchange fails.
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
                }

                // When io.isOffline is set nothing is sent, str stays empty and ret stays 0, so
                // the reply check below yields 12.
                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        // A nonzero transport code is returned as it is, and p keeps its earlier
		        // responseTime and rec.
		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        // A good reply starts with '!' followed by the two-hex-digit address, and the
			        // count is the next two hex digits, so "!0105" gives 5.
			        if(str.Length > 0 && str[0] == '!')
			        {
				        sensorCnt = Convert.ToUInt16( str.Substring(3, 2), 16 );

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
                ushort cnt = 0;
                ushort func = 4;
                // Input registers from 80 hold one count per channel, so port 2 reads register 82
                // with function 4.
                ushort addr = (ushort)(port + 80);
                    ret = ModFun.modReadInt(io, ref p, func, addr, ref cnt);

		        if(ret == 0)
		        {
			        sensorCnt = cnt;
		        }
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Rescan channel Sensor
        //-----------------------------------------
        public static short ReScanCH_Sensor(LANNOTRA.CIO io, ref CmdDebug p,
                                            int port)
        {

	        // Asks the module to rescan the sensors on one channel. No data comes back, only the
	        // status.
	        short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 11;

	        if (io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
		        String	str = String.Empty;

		        // The DCON text is "@" plus the address, "RS" and the port, e.g. "@01RS2" for
		        // address 1, port 2.
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}RS{1:X}", io.netAddress, port);
		        else
		        {
                }

                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
					ret = IOAPI.doDCONCmd(io, p,
						    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        // Success needs only the '!' prefix; no further fields are read.
			        if(str.Length > 0 && str[0] == '!')
			        {
				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else {
                // The Modbus path turns coil 0 on for any port, so port only shapes the DCON
                // command.
                ushort coil = 0;
                ret = ModFun.modWriteSingleCoil(io, ref p, coil, true);
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get Sensor Serial No
        //-----------------------------------------
        public static short GetCH_SensorSerialNo(LANNOTRA.CIO io, ref CmdDebug p,
                                                 int port,
                                                 int sensorIndex,
                                                 ref string serialNo)
        {

	        // Reads one sensor's serial number as a 16-character hex string; sensorIndex picks the
	        // sensor within the channel.
	        short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;

	        if (io.useProtocol < 1)         // for DCON
            {
                string cmd = String.Empty;
                string str = String.Empty;

                // The port goes out as one hex digit and sensorIndex as two, so address 1, port 1,
                // sensor 10 gives "@01SN10A".
                if (io.module.moduleType == -1)          // for AI Module
			        cmd = String.Format("@{0:X2}SN{1:X1}{2:X2}", io.netAddress, port, sensorIndex);
		        else
		        {
		        }
		
	            p.cmd	= cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if (str.Length > 0 && str[0] == '!')
			        {
				        // The serial is the 16 characters after "!" and the two-digit address.
				        serialNo = str.Substring(3, 16);

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else {
                ushort[] tmp;
                tmp = new UInt16[4];

                ushort func = 4;
                // Each channel spans 80 registers and each sensor 4, starting at 160. Port 1,
                // sensor 2 reads registers 248 to 251.
                ushort addr = (ushort)(port * 80 + sensorIndex * 4 + 160);
                ret = ModFun.modReadRegisters(io, ref p, func, addr, 4, tmp);

		        if(ret == 0)
		        {
			        // tmp[3] is printed first, so the last register read forms the leading four
			        // hex digits. Four X4 fields give the same 16-character width as the DCON
			        // reply.
			        serialNo = string.Format("{0:X4}{1:X4}{2:X4}{3:X4}", tmp[3], tmp[2], tmp[1], tmp[0]);
		        }

	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get Sensor AI
        //-----------------------------------------
        public static short GetCH_SensorAI(LANNOTRA.CIO io, ref CmdDebug p,
                                                int port,
                                                int sensorIndex,
                                                ref float ai)
        {
            // Reads one sensor's temperature reading as a float; ai changes only when the read
            // succeeds.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        // This read uses type -1 instead of the 10 the other reads use, and its cmdName is
	        // built from the sensor index through Var.CHStr.
	        p.cmdType = -1;
            p.cmdName = Var.CHStr(sensorIndex) + "SENSOR_AI";

            if (io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;
        	
		        // This command starts with '#' and has no letters: address 1, port 2, sensor 3
		        // gives "#01203".
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("#{0:X2}{1:X1}{2:X2}", io.netAddress, port, sensorIndex );
		        else
		        {
		        }
		
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        // Unlike the '!' replies, a reading reply starts with '>', and all the text
			        // after it is the number, parsed with Var.provider.
			        if(str.Length > 0 && str[0] == '>')
			        {
                        ai = Convert.ToSingle(str.Substring(1), Var.provider);

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
                ushort ax = 0;
                ushort func = 4;
                // Readings lie 20 registers apart per channel, one per sensor from 0, so port 1,
                // sensor 3 reads register 23.
                ushort addr = (ushort)(port * 20 + sensorIndex);
                    ret = ModFun.modReadInt(io, ref p, func, addr, ref ax);

		        if(ret == 0)
		        {
                    // The cast to short makes the register signed before the 1/100 scaling: 65336
                    // becomes -200 and then -2.00, while 2550 gives 25.5.
                    ai = (short)ax / 100f;
		        }
	        }


	        return (ret);
        }

        //-----------------------------------------
        // Get New Sensor Count
        //-----------------------------------------
        public static short GetCH_NewSensorCount(LANNOTRA.CIO io, ref CmdDebug p,
                                                   int port,
                                                   ref ushort cnt)
        {
            // Returns how many newly found sensors a channel reports, using the same reply layout
            // as GetCH_SensorCnt.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;


	        if (io.useProtocol < 1)				// for DCON
	        {
                String cmd = String.Empty;
		        String str = String.Empty;

		        // For address 1, port 2 the command is "@01NSN2".
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}NSN{1:X1}", io.netAddress, port );
		        else
		        {
		        }
		
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if(str.Length > 0 && str[0] == '!')
			        {
				        // The count is the two hex digits after "!" and the address, as in
				        // GetCH_SensorCnt.
				        cnt = Convert.ToUInt16( str.Substring(3, 2), 16 );

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
                ushort cx = 0;
                ushort func = 4;
                // New-sensor counts sit at register 96 plus the port, 16 above the sensor counts
                // at 80.
                ushort addr = (ushort)(port + 96);
                    ret = ModFun.modReadInt(io, ref p, func, addr, ref cx);

		        if (ret == 0)
		        {
			        cnt = cx;
		        }
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get New Sensor Serial No
        //-----------------------------------------
        public static short GetCH_NewSensorSerialNo(LANNOTRA.CIO io, ref CmdDebug p,
                                                     int port,
                                                     int sensorIndex,
                                                     ref string serialNo)
        {
            // Serial number of a newly found sensor. The layout matches GetCH_SensorSerialNo, but
            // it uses the SNN command and a different register block.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;

        	
	        if (io.useProtocol < 1)		// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;

		        if (io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}SNN{1:X1}{2:X2}", io.netAddress, port, sensorIndex);
		        else
		        {

		        }
		
	            p.cmd	= cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if(str.Length > 0 && str[0] == '!')
			        {
				        serialNo = str.Substring(3, 16);

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else {
                ushort[] tmp;
                tmp = new UInt16[4];

                ushort func = 4;
                // Same layout as the sensor serials (80 registers per channel, 4 per sensor) but
                // based at 752, so port 0, sensor 1 reads 756 to 759.
                ushort addr = (ushort)(port * 80 + sensorIndex * 4 + 752);
                ret = ModFun.modReadRegisters(io, ref p, func, addr, 4, tmp);

		        if(ret == 0)
		        {
			        serialNo = string.Format("{0:X4}{1:X4}{2:X4}{3:X4}", tmp[3], tmp[2], tmp[1], tmp[0]);
		        }

	        }

	        return (ret);
        }

        //-----------------------------------------
        // Assigned channel Sensor index to temperature 
        //-----------------------------------------
        public static short AssignedCH_SensorIndex(LANNOTRA.CIO io, ref CmdDebug p,
                                                   int port,
                                                   int tempIndex,
                                                   int sensorIndex)
        {
	        // Binds a sensor to a temperature slot on a channel: tempIndex selects the slot and
	        // sensorIndex the sensor placed in it.
	        short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 11;

            if(io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;
        	
		        // The port is one hex digit and tempIndex and sensorIndex two each, so address 1,
		        // port 2, slot 3, sensor 4 gives "@01AS20304".
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}AS{1:X1}{2:X2}{3:X2}", io.netAddress, port, tempIndex, sensorIndex );
		        else
		        {
		        }
               
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if(str.Length > 0 && str[0] == '!')
			        {
				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
            else
            {
                // Assignment registers start at 512 with 20 per channel, so port 1, slot 2 writes
                // register 534. The value written is the sensor index.
                ushort addr = (ushort)(512 + port * 20 + tempIndex);
                ret = ModFun.modWriteInt(io, ref p, addr, (short)(sensorIndex));
            }


	        return (ret);
        }

        //-----------------------------------------
        //  Get  Remove Sensor Count
        //-----------------------------------------
        public static short GetCH_RemoveSensorCount(LANNOTRA.CIO io, ref CmdDebug p,
                                                    int port,
                                                    ref ushort cnt)
        {
	        // Number of sensors a channel reports as removed, in the same reply layout as the
	        // other counts.
	        short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;

            if(io.useProtocol < 1)		// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;

		        // For address 1, port 2 the command is "@01NSR2".
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}NSR{1:X1}", io.netAddress, port );
		        else
		        {
		        }
		
	            p.cmd	= cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if(str.Length > 0 && str[0] == '!')
			        {
				        cnt = Convert.ToUInt16( str.Substring(3, 2), 16 );

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
                ushort cx = 0;
                ushort func = 4;
                // Removed counts follow at register 112 plus the port, after the new-sensor counts
                // at 96.
                ushort addr = (ushort)(port + 112);
                    ret = ModFun.modReadInt(io, ref p, func, addr, ref cx);

		        if(ret == 0)
		        {
			        cnt = cx;
		        }
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get Removed Sensor Serial No
        //-----------------------------------------
        public static short GetCH_RemovedSensorSerialNo(LANNOTRA.CIO io, ref CmdDebug p,
                                                        int port,
                                                        int sensorIndex,
                                                        ref string serialNo)
        {
            // Serial number of a removed sensor, with the same reply and register layout as the
            // other serial reads.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;

            if(io.useProtocol < 1)		// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;

		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}SNR{1:X1}{2:X2}", io.netAddress, port, sensorIndex );
		        else
		        {
		        }
		
	            p.cmd	= cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if(str.Length > 0 && str[0] == '!')
			        {
				        serialNo = str.Substring(3, 16);

				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else {
                ushort[] tmp;
                tmp = new ushort[4];

                ushort func = 4;
                // Removed serials are based at 1072, so port 1, sensor 0 reads 1152 to 1155.
                ushort addr = (ushort)(port * 80 + sensorIndex * 4 + 1072);
                ret = ModFun.modReadRegisters(io, ref p, func, addr, 4, tmp);

		        if(ret == 0)
		        {
			        serialNo = string.Format("{0:X4}{1:X4}{2:X4}{3:X4}", tmp[3], tmp[2], tmp[1], tmp[0]);
		        }
	        }

	        return (ret);
	
        }

        //-----------------------------------------
        // Remove channel  Sensor index 
        //-----------------------------------------
        public static short RemoveCH_SensorIndex(LANNOTRA.CIO io, ref CmdDebug p,
                                                 int port,
                                                 int sensorIndex)
        {
            // Drops one sensor from a channel; only the status is returned.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 11;

            if(io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;
        	
		        // For address 1, port 2, sensor 3 the command is "@01RM203".
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}RM{1:X1}{2:X2}", io.netAddress, port, sensorIndex );
		        else
		        {
		        }
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;
			        if(str.Length > 0 && str[0] == '!')
			        {
				        if(io.slotLocate >= 0 && !io.module.remote8K)
				        {
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
                // Coils start at 32 with 20 per channel, and the removal is a single coil turned
                // on: port 1, sensor 3 is coil 55.
                ushort addr = (ushort)(32 + port * 20 + sensorIndex);
                ret = ModFun.modWriteSingleCoil(io, ref p, addr, true);
            }

	        return (ret);
        }

        //-----------------------------------------
        // Set SC temperature module Relay Output activate Protect time
        //-----------------------------------------
        public static short Set_SC_Relay_DelayProtect(LANNOTRA.CIO io, ref CmdDebug p,
                                                      short time)
        {
	        // Sets the relay protect time. The DCON path can also record the setting in the
	        // OffLineIO store; the Modbus path looks up its register through ModbusTool.
	        short	nChar = 0;
	        short	nTime = 0;
	        short	ret = 0;
    
	        short	ch;
            string buf = string.Empty;
            string cmd = string.Empty;
            string rec = string.Empty;


	        p.cmdType	= 11;	//	set command type
	        p.cmdName	= "SC_RELAY_PROTECT_TIME";

	        // useProtocol -1 and 0 use DCON text, 1 to 3 use Modbus, and any other value returns
	        // 13 without I/O.
	        switch( io.useProtocol )
	        {
	        case -1:		//better DCON protocol
	        case 0:		//DCON protocol

		        //------------------------
		        // Construct Command
		        //------------------------
		        if( io.module.moduleType == -1 )
		        {
			        // time goes out as at least two hex digits, so 30 at address 1 gives
			        // "@01PT1E".
			        buf = string.Format("@{0:X2}PT{1:X2}", io.netAddress, time);
		        }

	            p.cmd	= buf;

		        // The command is saved in the OffLineIO store for a module in a slot, or for any
		        // offline module, unless it sits on a remote8K unit.
		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
			        //	Do OffLine DCON command file manager
			        int				entry = -1;
			        // send drops the "@" and the two address digits, leaving e.g. "PT1E". The
			        // prefix is passed separately as the hex code of buf[0], so '@' becomes "40".
			        string	send = buf.Substring(3);
			        string cmdName = string.Empty;

			        cmdName = "SET_RELAY_DELAY_PROTECT";
			        rec = OffLineIO.SetCmd( io, io.netAddress, io.slotLocate,
									        ref entry, string.Format("{0:X2}", Convert.ToByte(buf[0])),
									        cmdName, send);

			        // A negative entry from SetCmd means the store did not take the command, which
			        // gives 15.
			        if( entry < 0 )
				        ret = 15;			//  sendrecv error
			        else
                        ret = 0;
		        }

                // When online, the send runs after the store update and its status replaces
                // SetCmd's. When offline, rec is SetCmd's return value and is checked as the
                // reply.
                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref rec,
                            ref nTime);

		        if( ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = rec;
			        // A setter reads nothing from the reply; it fails with 12 unless the reply is
			        // non-empty and starts with '!'.
			        if( rec.Length == 0 || rec[0] != '!' )
			        {
                        ret = 12;			//  data Format error
			        }
		        }
		        break;

	        case 1:
	        case 2:
	        case 3:

		        // cno and add are preset here and then filled in by GetModbusCmd; add becomes the
		        // register written.
		        ushort cno = 6;	//	get command number
		        ushort add = 0;	//	get modbus entry address
                string msg = string.Empty;
		        // If the lookup fails, the miss is logged under the module ID and 13 is returned
		        // with nothing written.
		        if(!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref cno, ref add))
		        {
			        Document.TLog( io.module.ID, p.cmdName + " not supported" );
                    ret = 13;			//  function not supported
		        }
		        else
		        {
                    // The raw time value is written to the register without scaling.
                    ret = ModFun.modWriteInt(io, ref p, add, time);
		        }

		        break;

	        default:
                ret = 13;			//  function not supported
		        break;
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get SC temperature module Relay Output activate Protect time
        //-----------------------------------------
        public static short Get_SC_Relay_DelayProtect(LANNOTRA.CIO io, ref CmdDebug p,
                                                             ref short	time)
        {
            // Reads the relay protect time. When offline, the reply is rebuilt from the stored set
            // command instead of read from the module.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;
	        p.cmdName = "SC_RELAY_PROTECT_TIME";

            if (io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;
        	
		        // For address 1 the command is "@01PT": the set command's letters without a value.
		        if(io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}PT", io.netAddress);
		        else
		        {
                }
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
			        //	Do OffLine DCON command file manager
			        int entry = -1;
			        string cmdName = string.Empty;
			        string cmdBuf = string.Empty;
			        string buf = string.Empty;
			        string sAddr = string.Empty;

			        cmdName = "SET_RELAY_DELAY_PROTECT";
			        // The entry is looked up under the set command's name, because the store holds
			        // the last value written.
			        cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry);

			        //  Error Check  begin
			        if( (	cmdBuf == String.Empty )	//	Module not supported the cmd
					        || (entry < 0) )			//	Get cmd Fail
					        ret = 15;							//  sendrecv error
			        else   // Error Check  end
			        {
				        // The stored entry ends in three characters, and the first two of them are
				        // read as a hex character code. For an entry ending "21F" this yields '!',
				        // which becomes the leading character of the rebuilt reply.
				        sAddr = Convert.ToChar(Convert.ToByte(cmdBuf.Substring(cmdBuf.Length-3, 2), 16)).ToString();
				        // Skipping the 4-character prefix and the 3-character tail leaves only the
				        // value, so "40PT1E21F" gives "1E".
				        buf = cmdBuf.Substring(4, cmdBuf.Length - 7);
				        // The rebuilt reply is that character, the address in two hex digits and
				        // the value, e.g. "!011E", so the parse below treats it like a live reply.
				        str = string.Format("{0}{1:X2}{2}", sAddr, io.netAddress, buf);

                        ret = 0;
			        }
		        }

                // When online, the live reply in str replaces the rebuilt one, and the transport
                // status replaces ret.
                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;

			        if (str.Length > 0 && str[0] == '!')
			        {
                        // Everything after "!" and the address is read as hex, so "!011E" gives
                        // 30.
                        time = Convert.ToInt16(str.Substring(3), 16);

				        // After a good read, the store entry is rewritten with the value just
				        // read, so later offline reads return it.
				        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
				        {
				            int entry = -1;
				            string cmdName = string.Empty, cmdBuf = string.Empty;
				            string rec = string.Empty, send = string.Empty;

				            //	Do OffLine DCON command file manager
				            cmdName = "SET_RELAY_DELAY_PROTECT";
				            cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry);
				            send = str.Substring(3);

				            // The entry is rebuilt in the layout the offline read above takes
				            // apart: "40PT", the value, then "21F".
				            cmdBuf = "40PT" + send + "21F";
				            rec = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref entry, cmdName, cmdBuf);
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
		        p.cmdType = 10;
		        p.cmdName = "SC_RELAY_PROTECT_TIME";

                ushort cno = 0;	//	get command number
		        ushort add = 3;	//	get modbus entry address
                string msg = string.Empty;

		        // add and cno trade places against the setter. The first value GetModbusCmd fills
		        // (add, preset 3) becomes the function code of modReadInt, and the second (cno)
		        // becomes the register.
		        if(!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref add, ref cno))
		        {
			        // A failed lookup is only logged, and the read below still runs with whatever
			        // add and cno hold.
			        Document.TLog( io.module.ID, p.cmdName + " not supported");
		        }

		        ushort tm = 0;
                ret = ModFun.modReadInt(io, ref p, add, cno, ref tm);

		        if(ret == 0)
		        {
			        // The register is taken as a signed 16-bit value.
			        time = (short)tm;
                    ret = 0;
		        }
	        }

	        return ret;
        }

        //-----------------------------------------
        // set SC temperature module  Temperature Alarm Limis
        //-----------------------------------------
        public static short Set_SC_TemperatureAlarmLimit(LANNOTRA.CIO io, ref CmdDebug p,
                                                         short HiLo,
                                                         float limit)
        {
	        // Sets the low (HiLo 0) or high (any other value) temperature alarm limit. The value
	        // travels as text with one decimal on DCON and as tenths on Modbus.
	        short nChar = 0;
	        short nTime = 0;
	        short ret = 0;
    
	        short ch;
            string buf = string.Empty;
            string cmd = string.Empty;
            string rec = string.Empty;


	        p.cmdType	= 11;	//	set command type
	        // Var.HiLoStr is indexed by HiLo, so HiLo must be a valid index into it.
	        p.cmdName	= "SC_TEMPERATURE_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

	        switch( io.useProtocol )
	        {
	        case -1:		//better DCON protocol
	        case 0:		//DCON protocol

		        //------------------------
		        // Construct Command
		        //------------------------
		        if( io.module.moduleType == -1 )
		        {
                    // Non-negative limits get an explicit '+' and negatives carry their own '-'.
                    // For sizes under 10000 the value field is 7 characters: 50 gives "+0050.0"
                    // and -5 gives "-0005.0".
                    if(limit >= 0.0f)
				        buf = String.Format("+{0:0000.0}", limit);
                    else
                        buf = String.Format("{0:0000.0}", limit);

			        // HiLo 0 sends "LO" and any other value sends "HI", e.g. "@01HI+0050.0".
			        if(HiLo == 0)
                        cmd = String.Format("@{0:X2}LO{1}", io.netAddress, buf);
			        else
                        cmd = String.Format("@{0:X2}HI{1}", io.netAddress, buf);
		        }

                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
			        //	Do OffLine DCON command file manager
			        int	 	entry = -1;
			        // Dropping "@" and the address leaves e.g. "LO+0050.0", which is stored under
			        // SET_LOW_ALARM_LIMIT or SET_HIGH_ALARM_LIMIT.
			        string	send = cmd.Substring(3);
			        string	cmdName = string.Empty;

			        if(HiLo == 0)
				        cmdName = "SET_LOW_ALARM_LIMIT";
			        else
				        cmdName = "SET_HIGH_ALARM_LIMIT";
					        
			        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate,
									        ref entry, String.Format("{0:X2}", Convert.ToByte(cmd[0])),
									        cmdName, send);

                    if(entry < 0)
                        ret = 15;			//  sendrecv error
                    else
                        ret = 0;
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref rec,
                            ref nTime);

		        if( ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = rec;
			        // Only the '!' prefix of the reply is checked.
			        if( rec.Length == 0 || rec[0] != '!' )
			        {
                        ret = 12;			//  data Format error
			        }
		        }
		        break;

	        case 1:
	        case 2:
	        case 3:

		        ushort cno = 6;	//	get command number
		        ushort add = 0;	//	get modbus entry address
                string msg = string.Empty;

                // If no Modbus mapping is found, a raw frame is sent instead of returning 13.
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref cno, ref add))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");

                    if (HiLo == 0)
                    {
                        // The frame is the address, cno, register 00E0 for low, then the value in
                        // tenths as high and low bytes. -2.5 becomes -25, read as 65511 unsigned,
                        // giving "FF E7"; 25.5 gives "00 FF".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 E0 {2:X2} {3:X2}",
                                                io.netAddress, cno, ((ushort)(short)(limit * 10)) / 256, ((ushort)(short)(limit * 10)) % 256);
                    }
                    else
                    {
                        // The high limit uses register 00E1 with the same value encoding.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 E1 {2:X2} {3:X2}",
                                                io.netAddress, cno, ((ushort)(short)(limit * 10)) / 256, ((ushort)(short)(limit * 10)) % 256);
                    }

                    // The space-separated hex text becomes bytes. e_msg has room for 1024 reply
                    // bytes, and nChar reports how many came back.
                    byte[] s_msg = Protocol.ModbusStrToByte(p.cmd);
                    byte[] e_msg = new byte[1024];

                    ret = IOAPI.doModbusCmd(io, p, (short)s_msg.Length, s_msg, ref nChar, e_msg, ref nTime);

                    if (ret == 0)
                    {
                        p.responseTime = nTime;
                        p.rec = Protocol.ModbusByteToStr(e_msg, nChar);
                        ret = 0;
                    }
                    else
                    {
                        // Timing and reply are recorded even when the exchange fails, and the
                        // failure code is returned.
                        p.responseTime = nTime;
                        p.rec = Protocol.ModbusByteToStr(e_msg, nChar);
                    }
                }
                else
                {
                    // The mapped path writes the limit in tenths, cut toward zero: 50 becomes 500
                    // and 2.57 becomes 25.
                    ret = ModFun.modWriteInt(io, ref p, add, (short)(limit * 10));
                }

		        break;

	        default:
                ret = 13;			//  function not supported
		        break;
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get SC temperature module Temperature Alarm Limis
        //-----------------------------------------
        public static short Get_SC_TemperatureAlarmLimit(LANNOTRA.CIO io, ref CmdDebug p,
                                                         short	HiLo,
                                                         ref float limit)
        {
            // Reads the low or high alarm limit. It uses the same offline rebuild and write-back
            // as the relay protect time, keyed by the low or high set entry.
            short nChar = 0;
	        short nTime = 0;
	        short ret = 0;

	        p.cmdType = 10;
	        p.cmdName = "SC_TEMPERATURE_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

            if (io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;
        	
		        if (io.module.moduleType == -1)          // for AI Module
		        {
			        // HiLo 0 asks with "RL" and other values with "RH".
			        if(HiLo == 0)
                        cmd = String.Format("@{0:X2}RL", io.netAddress);
			        else
                        cmd = String.Format("@{0:X2}RH", io.netAddress);
		        }
		        else
		        {
		        }
                p.cmd = cmd;

		        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
			        //	Do OffLine DCON command file manager
			        int 	entry = -1;
			        string	cmdName = string.Empty;
			        string	cmdBuf = string.Empty;
			        string	buf = string.Empty;
			        string	sAddr = string.Empty;

			        if(HiLo == 0)
				        cmdName = "SET_LOW_ALARM_LIMIT";
			        else
				        cmdName = "SET_HIGH_ALARM_LIMIT";

			        // The entry name is chosen to match the one the setter stores for this HiLo.
			        cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry);

			        //  Error Check  begin
			        if( (	cmdBuf == String.Empty )	//	Module not supported the cmd
					        || ( entry < 0 ) )			//	Get cmd Fail
					        ret = 15;							//  sendrecv error
			        else  // Error Check  end
			        {
				        sAddr = Convert.ToChar(Convert.ToByte(cmdBuf.Substring(cmdBuf.Length - 3, 2), 16)).ToString();
				        // The seven characters after the 4-character prefix are the setter's value
				        // field, such as "+0050.0", so a rebuilt reply reads "!01+0050.0".
				        buf = cmdBuf.Substring(4, 7);
                        str = String.Format("{0}{1:X2}{2}", sAddr, io.netAddress, buf);

                        ret = 0;
			        }
		        }

                // When offline, str holds the rebuilt reply and ret the store lookup status, and
                // the checks below use them as if the module had answered.
                if(!io.isOffline)
                ret = IOAPI.doDCONCmd(io, p,
                        ref nChar,
                        p.cmd,
                        ref str,
                        ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;

			        if (str.Length > 0 && str[0] == '!') {
				        // The text after "!" and the address is parsed as a decimal with
				        // Var.provider, so "!01+0050.0" gives 50.
				        limit = Convert.ToSingle(str.Substring(3), Var.provider);
                    		        
				        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
				        {
					        //  Do OffLine DCON command file manager
					        int entry = -1;
					        string cmdName = string.Empty, cmdBuf = string.Empty;
					        string rec = string.Empty, send = string.Empty;
        			        
					        // The write-back uses the same entry name and letters the setter used
					        // for this HiLo.
					        if(HiLo == 0)
					        {
						        cmdName = "SET_LOW_ALARM_LIMIT";
						        cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry);
						        send = str.Substring(3);

						        // The entry is stored as "40LO", the value and the tail, the
						        // layout the offline read above expects.
						        cmdBuf = "40LO" + send + "21F";
                                rec = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref entry, cmdName, cmdBuf);
					        }
					        else
					        {
						        cmdName = "SET_HIGH_ALARM_LIMIT";
						        cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry);
						        send = str.Substring(3);

						        cmdBuf ="40HI" + send + "21F";
						        rec = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref entry, cmdName, cmdBuf);
					        }
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
		        p.cmdType = 10;
		        p.cmdName = "SC_TEMPERATURE_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

                ushort cno = 0;	//	get command number
		        ushort add = 3;	//	get modbus entry address
                string msg = string.Empty;

		        // As in the relay getter, add (preset 3) becomes the function code and cno the
		        // register, and a failed lookup is only logged.
		        if(!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref add, ref cno))
		        {
			        Document.TLog( io.module.ID, p.cmdName + " not supported");
		        }

		        ushort lmt = 0;
                ret = ModFun.modReadInt(io, ref p, add, cno, ref lmt);

		        if(ret == 0)
		        {
			        // The register holds signed tenths, so 65511 becomes -25 and then -2.5.
			        limit = (short)lmt/10.0f;
                    ret = 0;
		        }
	        }

	        return ret;
        }

        //-----------------------------------------
        // set SC temperature module  Temperature Alarm Range
        //-----------------------------------------
        public static short Set_SC_TemperatureAlarmRange(LANNOTRA.CIO io, ref CmdDebug p,
                                                         float range)
        {
	        // Sets the temperature alarm range, sent with one decimal on DCON and as tenths on
	        // Modbus.
	        short nChar = 0;
	        short nTime = 0;
	        short ret = 0;
    
	        short ch;
        	
	        string buf = String.Empty;
	        string cmd = String.Empty;
	        string rec = String.Empty;


	        p.cmdType	= 11;	//	set command type
	        p.cmdName	= "SC_TEMPERATURE_ALARM_RANGE";

            switch (io.useProtocol)
	        {
	        case -1:		//better DCON protocol
	        case 0:		//DCON protocol

		        //------------------------
		        // Construct Command
		        //------------------------
		        if( io.module.moduleType == -1 )
		        {
						// The value always gets a leading '+', so 12.5 gives "+0012.5" and the
						// command for address 1 is "@01DT+0012.5".
						buf = String.Format("+{0:0000.0}", range);

                    cmd = String.Format("@{0:X2}DT{1}", io.netAddress, buf);
		        }

	            p.cmd	= cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
			        //	Do OffLine DCON command file manager
			        int entry = -1;
			        // The store keeps e.g. "DT+0012.5" under SET_ALARM_RANGE.
			        string	send = cmd.Substring(3);
			        string cmdName = string.Empty;

			        cmdName = "SET_ALARM_RANGE";
			        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate,
									        ref entry, String.Format("{0:X2}", Convert.ToByte(cmd[0])),
									        cmdName, send);

			        if( entry < 0 )
				        ret = 15;			//  sendrecv error
			        else
                        ret = 0;
		        }

                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref rec,
                            ref nTime);

		        if( ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = rec;
			        // As with the other setters, only the '!' prefix is checked.
			        if( rec.Length == 0 || rec[0] != '!' )
			        {
                        ret = 12;			//  data Format error
			        }
		        }
		        break;

	        case 1:
	        case 2:
	        case 3:

		        ushort cno = 6;	//	get command number
		        ushort add = 0;	//	get modbus entry address
                string msg = string.Empty;
		        if(!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref cno, ref add))
		        {
			        Document.TLog( io.module.ID, p.cmdName + " not supported" );
                    ret = 13;			//  function not supported
		        }
		        else
		        {
                    // 12.5 is written as 125; anything below a tenth is cut toward zero.
                    ret = ModFun.modWriteInt(io, ref p, add, (short)(range * 10));
		        }

		        break;

	        default:
                ret = 13;			//  function not supported
		        break;
	        }

	        return (ret);
        }

        //-----------------------------------------
        // Get SC temperature module Temperature Alarm Range
        //-----------------------------------------
        public static short Get_SC_TemperatureAlarmRange(LANNOTRA.CIO io, ref CmdDebug p,
                                                         ref float range)
        {
	        // Reads the alarm range. Offline reads rebuild the reply from the SET_ALARM_RANGE
	        // entry, and successful reads refresh that entry.
	        short	nChar = 0;
	        short	nTime = 0;
	        short	ret = 0;
        	
	        p.cmdType = 10;
	        p.cmdName = "SC_TEMPERATURE_ALARM_RANGE";

	        if(io.useProtocol < 1)			// for DCON
	        {
                String cmd = String.Empty;
                String str = String.Empty;
        	
		        if (io.module.moduleType == -1)           // for AI Module
			        cmd = String.Format("@{0:X2}DT", io.netAddress);
		        else
		        {
		        }
                p.cmd = cmd;

		        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
		        {
			        //	Do OffLine DCON command file manager
			        int entry = -1;
			        string cmdName = string.Empty;
			        string cmdBuf = string.Empty;
			        string buf = string.Empty;
			        string sAddr = string.Empty;

			        cmdName = "SET_ALARM_RANGE";
			        cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry );

			        //  Error Check  begin
			        if( (	cmdBuf == String.Empty )	//	Module not supported the cmd
				        || ( entry < 0 ) )			//	Get cmd Fail
				        ret = 15;							//  sendrecv error
			        else  // Error Check  end
			        {
                        sAddr = Convert.ToChar(Convert.ToByte(cmdBuf.Substring(cmdBuf.Length - 3, 2), 16)).ToString();
                        // The seven characters after "40DT" match the value field the setter
                        // stores, e.g. "+0012.5".
                        buf = cmdBuf.Substring(4, 7);
                        str = String.Format("{0}{1:X2}{2}", sAddr, io.netAddress, buf);

                        ret = 0;
			        }
		        }

                // When offline, the rebuilt reply and the store status stand in for the module's
                // answer.
                if(!io.isOffline)
		            ret = IOAPI.doDCONCmd(io, p,
		                    ref nChar,
                            p.cmd,
                            ref str,
                            ref nTime);

		        if(ret == 0)
		        {
			        p.responseTime	= nTime;
			        p.rec = str;

                    if(str.Length > 0 && str[0] == '!')
			        {
                        // "!01+0012.5" gives 12.5, parsed with Var.provider.
                        range = Convert.ToSingle(str.Substring(3), Var.provider);
        			        
				        if( (io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
				        {
					        //  Do OffLine DCON command file manager
					        int entry = -1;
					        string cmdName = string.Empty, cmdBuf = string.Empty;
					        string rec = string.Empty, send = string.Empty;
    					        
					        cmdName = "SET_ALARM_RANGE";
					        cmdBuf = OffLineIO.GetCmd(io.slotLocate, cmdName, ref entry);
					        send = str.Substring(3);

					        // The entry is rebuilt in the layout the offline read above takes
					        // apart.
					        cmdBuf = "40DT" + send + "21F";
					        rec = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref entry, cmdName, cmdBuf);
				        }

                        ret = 0;
			        }
			        else
                        ret = 12;			//  data Format error
		        }
	        }
	        else
	        {
		        p.cmdType = 10;
		        p.cmdName = "SC_TEMPERATURE_ALARM_RANGE";

                ushort cno = 0;	//	get command number
		        ushort add = 3;	//	get modbus entry address
                string msg = string.Empty;

		        // add (preset 3) becomes the function code and cno the register; a failed lookup
		        // is only logged.
		        if(!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref add, ref cno ))
		        {
			        Document.TLog( io.module.ID, p.cmdName + " not supported");
		        }
		        ushort rng = 0;
                ret = ModFun.modReadInt(io, ref p, add, cno, ref rng);

		        if(ret == 0)
		        {
			        // The register holds signed tenths, so 125 gives 12.5 and 65411 gives -12.5.
			        range = (short)rng / 10.0f;
                    ret = 0;
		        }
	        }

	        return ret;
        }
    }
}
