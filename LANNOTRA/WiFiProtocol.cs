/*
 * Reads and writes a device's WiFi settings as 16-bit registers through ModFun, one public method
 * per setting. Each call first stamps the shared CmdDebug record with a command type and name (10
 * for reads, 11 for writes), then makes a single ModFun read or write at a fixed register address.
 * Each method returns ModFun's result code, and an out value is assigned only when that code is 0.
 * Input that cannot be encoded is rejected with 4 before any I/O. Strings and IP addresses are
 * packed two bytes per register, high byte first.
 */
using System;

namespace LANNOTRA
{
	public static class WiFiProtocol
	{
		/// <summary>
		/// 读取WiFi模式
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static Int16 GetWiFi_Mode(CIO io, ref CmdDebug p, ref Int16 mode)
		{
			Int16 ret = 0;
			// cmdType and cmdName are set before the I/O call, so p describes this request even
			// when the read fails.
			p.cmdType = 10;
			p.cmdName = "WIFI_MODE";
			UInt16 type = 3;
			UInt16 address = 641;
			UInt16 val = 0;
			{
				// mode is assigned only when ret is 0; on failure the caller's value stays
				// unchanged and the nonzero code is returned.
				ret = ModFun.modReadInt(io, ref p, type, address, ref val);
				if(ret==0)
				{
					mode = (Int16)val;
				}
			}
			return ret;
		}
		//-----------------------------------------------
		/// <summary>
		/// 设置WiFi模式
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static Int16 SetWiFi_Mode(CIO io, ref CmdDebug p, Int16 mode)
		{
			Int16 ret = 0;
			// Write methods set cmdType 11 and pass the value to ModFun without checking its
			// range.
			p.cmdType = 11;
			p.cmdName = "WIFI_MODE";
			UInt16 address = 641;
			{
				ret = ModFun.modWriteInt(io, ref p, address, mode);
			}
			return ret;
		}
		//---------------------------------------
		/// <summary>
		/// 读取WiFi安全模式
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static Int16 GetWifi_Security(CIO io, ref CmdDebug p, ref Int16 security)
		{
			Int16 ret = 0;
			p.cmdType = 10;
			p.cmdName = "WIFI_SECURITY";
			UInt16 type = 3;
			UInt16 address = 642;
			UInt16 val = 0;
			{
				ret = ModFun.modReadInt(io, ref p,type, address, ref val);
				if(ret==0)
				{
					security =(Int16) val;
				}
			}
			return ret;
		}
		//------------------------------------------------
		/// <summary>
		/// 设置WiFi安全模式
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="security"></param>
		/// <returns></returns>
		public static Int16 SetWiFi_Security(CIO io, ref CmdDebug p, Int16 security)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_SECURITY";
			UInt16 address=642;
			{
				ret=ModFun.modWriteInt(io, ref p, address, security);
			}
			return ret;
		}
		//------------------------------------------------
		/// <summary>
		/// 读取WiFi密码
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="securityMode"></param>
		/// <param name="pwd"></param>
		/// <returns></returns>
		public static Int16 GetWifi_Password(CIO io, ref CmdDebug p, Int16 securityMode, ref string pwd)
		{
			Int16 ret = 0;
			p.cmdType = 10;
			p.cmdName = "WIFI_PASSWORD";
			UInt16 type = 3;
			// This 642 is always replaced below, because the password block address depends on
			// securityMode.
			UInt16 address = 642;
			Int16 len = 32;
			UInt16[] vals = new UInt16[64];
			#region WiFi工作模式
			// The WEP block is 7 registers (643–649) and the WPA block is 32 registers (650–681),
			// ending right before the DHCP register at 682. The first byte of each block is a
			// length, so 13 and 63 characters fit, the same limits SetWifi_Password enforces.
			if(securityMode==1)
			{
				len = 7;
				address = 643;//WEP
			}
			else if(securityMode==2)
			{
				len = 32;
				address = 650;//WPA/WPA2
			}
			else
			{
				// An unsupported mode returns 4 before any I/O, leaving pwd untouched, although p
				// has already been stamped.
				return 4;
			}
			#endregion
			Byte[] temp_pData = new Byte[len * 2];
			{
				ret = ModFun.modReadRegisters(io, ref p,type, address, len, vals);
				if(ret==0)
				{
					Byte[] pData = new Byte[len * 2];
					// BlockCopy copies the UInt16 values in host memory order, which is low byte
					// first on a little-endian host. The loop then swaps each pair back into
					// register order, high byte first.
					Buffer.BlockCopy(vals, 0, temp_pData, 0, len * 2);
					for(int i=0;i<len*2;i+=2)
					{
						pData[i] = temp_pData[i+1];
						pData[i+1] = temp_pData[i];
					}
					Int32 strlen = 0;
					// pData[0] is the length byte written by SetWifi_Password, and the characters
					// follow from pData[1]. For example, a first register of 0x0361 followed by
					// 0x6263 gives length 3 and the text "abc".
					strlen = (int)pData[0];
					// pwd is rebuilt only on success, and each byte maps to the char with the same
					// value (0–255).
					pwd = "";
					for(int i=0;i<strlen;i++)
						pwd += Convert.ToChar(pData[i + 1]); 
				}
			}
			return ret;
		}
		//-----------------------------------------------
		/// <summary>
		/// 设置WiFi密码
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="securityMode"></param>
		/// <param name="pwd"></param>
		/// <returns></returns>
		public static Int16 SetWifi_Password(CIO io, ref CmdDebug p, Int16 securityMode, string pwd)
		{
			Int16 ret = 0;
			p.cmdType = 11;
			p.cmdName = "WIFI_PASSWORD";
			UInt16 address = 642;
			Int16 num = 0;
			UInt16[] data = new UInt16[64];
			// A null pwd throws here instead of returning 4.
			Int32 pwdLen = pwd.Length;
			#region WiFi工作模式
			if(securityMode==1)
			{
				address = 643;//WEP
				if(pwdLen>13)
					return 4;
			}
			else if(securityMode==2)
			{
				address = 650;//WPA/WPA2
				if(pwdLen>63)
					return 4;
			}
			else
			{
				return 4;
			}
			#endregion
			// An empty password is rejected only after the mode check, so both checks return the
			// same code, 4.
			if(pwdLen==0)
				return 4;
			Byte[] pData = new Byte[pwdLen];
			for(int i=0;i<pwdLen;i++)
			{
				// Each character must fit in one byte. After this check, Convert.ToByte cannot
				// overflow.
				if(pwd[i]>255)
					return 4;
				pData[i] = Convert.ToByte(pwd[i]);
			}
			// The first register holds the length in its high byte and the first character in its
			// low byte. Every following register holds the next two characters.
			data[0] = (UInt16)((pwdLen << 8) | pData[0]);
			Int16 count = 1;
			// Even length, for example 4 characters: num is 3. The loop runs once (i=1) and packs
			// characters 1 and 2, and the line after the loop puts character 3 in the high half of
			// data[2] with a zero low half.
			if(pwdLen%2==0)
			{
				num = (Int16)((pwdLen >> 1) + 1);
				for(int i=1;i<(num-2)*2;i+=2)
				{
					data[count] = (UInt16)((pData[i] << 8) | pData[i + 1]);
					count ++;
				}
				data[count] = (UInt16)(pData[pwdLen-1] << 8);
			}
			else
			{
				// Odd length, for example 5 characters: num is 3. The loop packs characters 1–2
				// and 3–4 into data[1] and data[2], so no padding register is needed.
				num = (Int16)((pwdLen + 1 )>> 1);
				for(int i=1;i<(num-1)*2;i+=2)
				{
					data[count] = (UInt16)((pData[i]<<8) | pData[i+1]);
					count ++;
				}
			}
			{
				// Only num registers are written, and later registers in the block keep their old
				// contents. GetWifi_Password relies on the length byte to ignore them.
				ret = ModFun.modWriteRegisters(io, ref p, address, num, data);
			}
			return ret;
		}
		//----------------------------------------------
		/// <summary>
		/// 读取WiFi IP地址分配方式
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="ipMode"></param>
		/// <returns></returns>
		public static Int16 GetWifi_StationIPMode(CIO io, ref CmdDebug p, ref Int16 ipMode)
		{
			Int16 ret=0;
			p.cmdType=10;
			p.cmdName = "WIFI_IPMODE";
			UInt16 type = 3;
			UInt16 address=686;
			UInt16 result=0;
			{
				// Address 686 is read as one register. Address 685 lies between the DHCP start IP
				// and this register and is not used by this class.
				ret=ModFun.modReadInt(io, ref p,type, address, ref result);
				if(ret==0)
				{
					ipMode=(Int16)result;
				}
			}
			return ret;
		}
		//------------------------------
		/// <summary>
		/// 设置WiFi IP地址分配方式
		/// </summary>
		/// <param name="io"></param>
		/// <param name="iPMode"></param>
		/// <returns></returns>
		public static Int16 SetWifi_StationIPMode(CIO io,ref CmdDebug p, Int16 iPMode)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_IPMODE";
			UInt16 address=686;
			{
				ret=ModFun.modWriteInt(io, ref p, address, iPMode);
			}
			return ret;
		}
		//----------------------------------------------------------
		/// <summary>
		/// 读取WiFi DHCP IP 自动分配开启状态
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="enStatus"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_DHCPEnStatus(CIO io, ref CmdDebug p, ref Int16 enStatus)
		{
			Int16 ret=0;
			p.cmdType=10;
			p.cmdName = "WIFI_DHCP";
			UInt16 type = 3;
			UInt16 address=682;
			UInt16 result=0;
			{
				// 682 directly follows the 32-register WPA password block.
				ret=ModFun.modReadInt(io, ref p ,type, address, ref result);
				if(ret==0)
				{
					enStatus=(Int16)result;
				}
			}
			return ret;
		}
		//------------------
		/// <summary>
		/// 设置WiFi DHCP IP 自动分配开启状态
		/// </summary>
		/// <param name="io"></param>
		/// <param name="enStatus"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_DHCPEnStatus(CIO io, ref CmdDebug p, Int16 enStatus)
		{
			Int16 ret=0;
			p.cmdType = 11;
			p.cmdName = "WIFI_DHCP";
			UInt16 address=682;
			{
				ret=ModFun.modWriteInt(io, ref p, address, enStatus);
			}
			return ret;
		}
		//------------------
		/// <summary>
		/// 读取 WiFi DHCP起始 IP
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="startIP"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_DHCPStartIP(CIO io, ref CmdDebug p, ref string startIP)
		{
			Int16 ret = 0;
			p.cmdType = 10;
			p.cmdName = "WIFI_STARTIP";
			UInt16 type = 3;
			UInt16 address = 683;
			UInt16[] vals = new UInt16[2];
			Int16 num = 2;
			Byte[] pData = new Byte[4];
			{
				// The start IP occupies two registers, 683 and 684, with two octets in each.
				ret = ModFun.modReadRegisters(io, ref p, type, address, num, vals);
				if(ret==0)
				{
					Buffer.BlockCopy(vals, 0, pData, 0, num * 2);
					startIP = string.Format("{0}.{1}.{2}.{3}",
						pData[1], pData[0],
						pData[3],pData[2]);
				}
			}
			return ret;
		}
		//------------------
		/// <summary>
		/// 设置WiFi DHCP起始 IP
		/// </summary>
		/// <param name="io"></param>
		/// <param name="startIP"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_DHCPStartIP(CIO io, ref CmdDebug p, string startIP)
		{
			Int16 ret = 0;
			p.cmdType = 11;
			p.cmdName = "WIFI_STARTIP";
			UInt16 address = 683;
			UInt16[] vals = new UInt16[2];
			Int16 num = 2;

			// Anything other than exactly four dot-separated parts returns 4. A part that is not a
			// number from 0 to 255 makes Convert.ToByte throw (FormatException or
			// OverflowException) instead of returning 4.
			string[] str = startIP.Split('.');
			if (str.Length != 4)
				return 4;
			vals[0] = (UInt16)(Convert.ToByte(str[1]) + (Convert.ToByte(str[0]) << 8));
			vals[1] = (UInt16)(Convert.ToByte(str[3]) + (Convert.ToByte(str[2]) << 8));

			{
				ret = ModFun.modWriteRegisters(io, ref p, address, num, vals);
			}
			return ret;
		}
		
		//------------------------
		/// <summary>
		/// 读取WiFi IP
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="ip"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_StaticIP(CIO io, ref CmdDebug p, ref string ip)
		{
			Int16 ret = 0;
			p.cmdType = 10;
			p.cmdName = "WIFI_STATIC_IP";
			UInt16 type = 3;
			// The static IP uses registers 687–688, with the same two-octets-per-register layout
			// as the DHCP start IP.
			UInt16 address = 687;
			UInt16[] vals = new UInt16[2];
			Int16 num = 2;
			Byte[] pData = new Byte[4];
			{
				ret = ModFun.modReadRegisters(io, ref p, type, address, num, vals);
				if(ret==0)
				{
					Buffer.BlockCopy(vals, 0, pData, 0, num * 2);
					ip = string.Format("{0}.{1}.{2}.{3}",
						pData[1], pData[0],
						pData[3],pData[2]);
				}
			}
			return ret;
		}
		//------------------------
		/// <summary>
		/// 设置WiFi IP
		/// </summary>
		/// <param name="io"></param>
		/// <param name="ip"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_StaticIP(CIO io, ref CmdDebug p, string ip)
		{
			Int16 ret = 0;
			p.cmdType = 11;
			p.cmdName = "WIFI_STATIC_IP";
			UInt16 address = 687;
			UInt16[] vals = new UInt16[2];
			Int16 num = 2;

			// Validation and packing match SetWifi_AP_DHCPStartIP, including the exception on an
			// octet that is not a valid number.
			string[] str = ip.Split('.');
			if (str.Length != 4)
				return 4;
			vals[0] = (UInt16)(Convert.ToByte(str[1]) + (Convert.ToByte(str[0]) << 8));
			vals[1] = (UInt16)(Convert.ToByte(str[3]) + (Convert.ToByte(str[2]) << 8));

			{
				ret = ModFun.modWriteRegisters(io, ref p, address, num, vals);
			}
			return ret;
		}

		//-----------------------------
		/// <summary>
		/// 读取WiFi掩码
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="mask"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_Mask(CIO io, ref CmdDebug p, ref string mask)
		{
			Int16 ret=0;
			p.cmdType=10;
			p.cmdName = "WIFI_MASK";
			UInt16 type = 3;
			// The mask uses registers 689–690 and is decoded the same way as the IP addresses.
			UInt16 address=689;
			UInt16[] vals=new UInt16[2];
			Int16 num=2;
			Byte[] pData=new Byte[4];
			{
				ret=ModFun.modReadRegisters(io,ref p, type, address, num, vals);
				if(ret==0)
				{
					Buffer.BlockCopy(vals, 0, pData, 0, num * 2);
					mask=string.Format("{0}.{1}.{2}.{3}"
						,pData[1],pData[0]
						,pData[3],pData[2]);
				}
			}
			return ret;
		}
		//-----------------------------
		/// <summary>
		/// 设置WiFi掩码
		/// </summary>
		/// <param name="io"></param>
		/// <param name="mask"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_Mask(CIO io,ref CmdDebug p ,string mask)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_MASK";
			UInt16 address=689;
			UInt16[] vals=new UInt16[2];
			Int16 num=2;

			// As with the other address setters, only the part count is checked before
			// Convert.ToByte.
			string[] str = mask.Split('.');
			if (str.Length != 4)
				return 4;
			vals[0] = (UInt16)(Convert.ToByte(str[1]) + (Convert.ToByte(str[0]) << 8));
			vals[1] = (UInt16)(Convert.ToByte(str[3]) + (Convert.ToByte(str[2]) << 8));

			{
				ret=ModFun.modWriteRegisters(io,ref p, address, num, vals);
			}
			return ret;
		}
		//---------------
		/// <summary>
		/// 读取WiFi默认网关
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="gateway"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_Gateway(CIO io, ref CmdDebug p, ref string gateway)
		{
			Int16 ret = 0;
			p.cmdType = 10;
			p.cmdName = "WIFI_STATIC_GATEWAY";
			UInt16 type = 3;
			// The gateway uses registers 691–692.
			UInt16 address = 691;
			UInt16[] vals = new UInt16[2];
			Int16 num = 2;
			Byte[] pData = new Byte[4];
			{
				ret = ModFun.modReadRegisters(io, ref p, type, address, num, vals);
				if(ret==0)
				{
					Buffer.BlockCopy(vals, 0, pData, 0, num * 2);
					gateway = string.Format("{0}.{1}.{2}.{3}",
						pData[1], pData[0],
						pData[3],pData[2]);
				}
			}
			return ret;
		}
		//---------------
		/// <summary>
		/// 设置WiFi 默认网关
		/// </summary>
		/// <param name="io"></param>
		/// <param name="gateway"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_Gateway(CIO io, ref CmdDebug p, string gateway)
		{
			Int16 ret = 0;
			p.cmdType = 11;
			p.cmdName = "WIFI_STATIC_GATEWAY";
			UInt16 address = 691;
			UInt16[] vals = new UInt16[2];
			Int16 num = 2;

			string[] str = gateway.Split('.');
			if (str.Length != 4)
				return 4;
			vals[0] = (UInt16)(Convert.ToByte(str[1]) + (Convert.ToByte(str[0]) << 8));
			vals[1] = (UInt16)(Convert.ToByte(str[3]) + (Convert.ToByte(str[2]) << 8));

			{
				ret = ModFun.modWriteRegisters(io, ref p, address, num, vals);
			}
			return ret;
		}
		//----------------------------------
		/// <summary>
		/// 读取WiFi SSID
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="ssid"></param>
		/// <returns></returns>
		public static Int16 GetWifi_SSID(CIO io, ref CmdDebug p, ref string ssid)
		{
			Int16 ret=0;
			p.cmdType=10;
			p.cmdName = "WIFI_SSID";
			UInt16 type = 3;
			// The SSID block is 16 registers (693–708), which is 32 bytes, with no length prefix,
			// unlike the password block.
			UInt16 address=693;
			Int16 num=16;
			UInt16[] vals=new UInt16[16];
			Byte[] pData=new Byte[32];
			{
				ret=ModFun.modReadRegisters(io, ref p, type, address, num, vals);
				if(ret==0)
				{
					Byte[] pSSID=new Byte[32];
					Buffer.BlockCopy(vals, 0, pData, 0, num * 2);
					// This swaps each byte pair into high-byte-first order, the order SetWifi_SSID
					// packs characters.
					for(int i=0;i<32;i+=2)
					{
						pSSID[i]=pData[i + 1]; 
						pSSID[i + 1]=pData[i]; 
					}
					// The text is cut at the first NUL, so the zero padding of an odd-length SSID
					// is dropped. A full 32-character SSID contains no NUL and is returned whole.
					ssid = IOAPI.AscArr2Str(pSSID).Split('\0')[0];
				}
			}
			return ret;
		}
		//----------------------------
		/// <summary>
		/// 设置WiFi SSID
		/// </summary>
		/// <param name="io"></param>
		/// <param name="ssid"></param>
		/// <returns></returns>
		public static Int16 SetWifi_SSID(CIO io, ref CmdDebug p, string ssid)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_SSID";
			UInt16 address=693;
			Int16 num=0;
			Int32 ssidLen=0;
			UInt16[] pData =new UInt16[16];
			// A null ssid throws here. The 32-character limit matches the 16-register block.
			ssidLen=ssid.Length;
			if(ssidLen>32)
				return 4;
			Byte[] pSSD=new Byte[ssidLen];
			for(int i=0;i<ssidLen;i++)
			{
				if(ssid[i]>255)
					return 4;
				pSSD[i]=Convert.ToByte(ssid[i]);
			}
			Int16 count=0;
			// Even length, for example 4 characters: num is 2, and the loop packs characters 0–1
			// and 2–3 into two registers.
			if(ssidLen % 2 == 0)
			{
				num=(Int16)(ssidLen >> 1);
				for(int i=0;i<num*2;i+=2)
				{
					pData[count]=(UInt16)((pSSD[i] << 8) | pSSD[i + 1]);
					count ++;
				}
			}
			else
			{
				// Odd length, for example 3 characters: num is 2. The loop packs characters 0–1,
				// then the last character goes into the high half of the next register with a zero
				// low byte, which the reader treats as the end of the text.
				num=(Int16)((ssidLen + 1) >> 1);
				for(int i=0;i<(num-1)*2;i+=2)
				{
					pData[count]=(UInt16)((pSSD[i] << 8) | pSSD[i + 1]);
					count ++;
				}
				pData[count]=(UInt16)(pSSD[ssidLen - 1] << 8); 
			}
			{
				ret=ModFun.modWriteRegisters(io, ref p,address, num, pData);
			}
			return ret;
		}
		//------------------------
		/// <summary>
		/// 读取WiFi 通道
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_Channel(CIO io, ref CmdDebug p, ref Int16 channel)
		{
			Int16 ret=0;
			p.cmdType=10;
			p.cmdName = "WIFI_CHANNEL";
			UInt16 type = 3;
			// 709 directly follows the SSID block.
			UInt16 address=709;
			UInt16 result=0;
			{
				ret=ModFun.modReadInt(io, ref p, type, address, ref result);
				if(ret==0)
				{
					channel=(Int16)result;
				}
			}
			return ret;
		}
		//------------------------
		/// <summary>
		/// 设置WiFi 通道
		/// </summary>
		/// <param name="io"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_Channel(CIO io, ref CmdDebug p, Int16 channel)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_CHANNEL";
			UInt16 address=709;
			{
				ret=ModFun.modWriteInt(io, ref p,address, channel);
			}

			return ret;
		}
		//------------------
		/// <summary>
		/// 读取WiFi MODBUS 端口
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		public static Int16 GetWifi_AP_ModbusPort(CIO io, ref CmdDebug p, ref Int16 port)
		{
			Int16 ret=0;
			p.cmdType=10;
			p.cmdName = "WIFI_MODBUS_PORT";
			UInt16 type = 3;
			UInt16 address=710;
			UInt16 result=0;
			{
				ret=ModFun.modReadInt(io, ref p, type, address, ref result);
				if(ret==0)
				{
					// The register is cast from UInt16 to Int16, so values above 32767 come back
					// negative; for example, 40000 reads as -25536.
					port=(Int16)result;
				}
			}
			return ret;
		}
		//-------------------------
		/// <summary>
		/// 设置WiFi MODBUS 端口
		/// </summary>
		/// <param name="io"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		public static Int16 SetWifi_AP_ModbusPort(CIO io, ref CmdDebug p, Int16 port)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_MODBUS_PORT";
			UInt16 address=710;
			{
				ret=ModFun.modWriteInt(io, ref p, address, port);
			}
			return ret;
		}
		//-----------------------------
		/// <summary>
		/// 设置WiFi 还原出厂设置
		/// </summary>
		/// <param name="io"></param>
		/// <returns></returns>
		public static Int16 SetWifi_Reset(CIO io,ref CmdDebug p)
		{
			Int16 ret=0;
			p.cmdType=11;
			p.cmdName = "WIFI_REST";
			UInt16 address=714;
			{
				// The constant 1 is written to register 714; this method takes no other input.
				ret=ModFun.modWriteInt(io, ref p, address,1);
			}
			return ret;
		}
	}
}
