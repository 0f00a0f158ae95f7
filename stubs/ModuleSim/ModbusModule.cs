/*
 * STAND-IN for real I/O modules (see Simulator.cs): a Modbus RTU or Modbus ASCII module.
 * RTU frame: address, function, data, CRC-16 (low byte first). ASCII frame: ':', the same bytes
 * (without CRC) as hex digits, the LRC as two hex digits, CR LF.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace ModuleSim
{
    /// <summary>
    /// Answers from its register table: coils (functions 1, 5, 15), discrete inputs (2), input
    /// registers (4) and holding registers (3, 6, 16); and function 0x46 as Protocol.Modbus46 reads
    /// it: sub-function 0 its name and 3 its firmware (address, 0x46, sub, the ASCII bytes), 5 its
    /// line parameters (data bits, npe 0 N81/1 O81/2 E81/3 N82, protocol in use, supported 1).
    /// </summary>
    public class ModbusModule : Module
    {
        /// <summary>
        /// Answers one Modbus request at a time from four in-memory tables. Answer unwraps an RTU
        /// or ASCII frame and stays silent when the check or the address does not fit. It then
        /// passes the address-first request to the virtual Function and wraps the reply the same
        /// way. Subclasses override Function and update their tables around base.Function, so their
        /// changes show in later reads. An exception reply is the function code with its high bit
        /// set, followed by a one-byte code.
        /// </summary>
        public bool Ascii;                  // Modbus ASCII framing instead of RTU
        public int SsidRegister = -1;       // a write (16) starting here replaces the whole SSID, 16 registers
        public bool[] Coils;
        public bool[] DiscreteInputs;
        public ushort[] InputRegisters;
        public ushort[] HoldingRegisters;

        public ModbusModule(string name, int address, int size) : base(name, address)
        {
            Coils = new bool[size];
            DiscreteInputs = new bool[size];
            InputRegisters = new ushort[size];
            HoldingRegisters = new ushort[size];
        }

        public override byte[] Answer(byte[] frame)
        {
            byte[] request = Ascii ? FromAscii(frame) : FromRtu(frame);
            // A request to address 0 gets no reply and changes nothing here, whereas Modbus treats
            // address 0 as a broadcast that every slave carries out without answering.
            if (request == null || request.Length < 2 || request[0] != Address)
                return null;
            List<byte> reply = new List<byte> { request[0] };
            reply.AddRange(Function(request));
            return Ascii ? ToAscii(reply.ToArray()) : ToRtu(reply.ToArray());
        }

        // The function code and data of the reply to one request (address first).
        protected virtual byte[] Function(byte[] req)
        {
            byte fn = req[1];
            if (fn == 0x46 && req.Length >= 3 && (req[2] == 0 || req[2] == 3))
            {
                List<byte> text = new List<byte> { 0x46, req[2] };
                text.AddRange(Encoding.ASCII.GetBytes(req[2] == 0 ? Name : Firmware));
                return text.ToArray();
            }
            if (fn == 0x46 && req.Length >= 3 && req[2] == 5)
            {
                byte npe = (byte)(Line.Parity == Parity.Odd ? 1 : Line.Parity == Parity.Even ? 2 : Line.StopBits == 2 ? 3 : 0);
                return new byte[] { 0x46, 5, (byte)Line.DataBits, npe, (byte)(Ascii ? 3 : 1), 1 };
            }
            if (req.Length < 6)
                return Exception(fn, 3);
            int start = req[2] << 8 | req[3];
            int count = req[4] << 8 | req[5];
            switch (fn)
            {
                case 1:
                case 2:
                    bool[] bits = fn == 1 ? Coils : DiscreteInputs;
                    if (count < 1 || start + count > bits.Length)
                        return Exception(fn, 2);
                    byte[] packed = new byte[2 + (count + 7) / 8];
                    packed[0] = fn;
                    packed[1] = (byte)((count + 7) / 8);
                    for (int i = 0; i < count; i++)
                        if (bits[start + i])
                            packed[2 + i / 8] |= (byte)(1 << (i % 8));
                    return packed;
                case 3:
                case 4:
                    ushort[] regs = fn == 3 ? HoldingRegisters : InputRegisters;
                    if (count < 1 || start + count > regs.Length)
                        return Exception(fn, 2);
                    byte[] words = new byte[2 + 2 * count];
                    words[0] = fn;
                    words[1] = (byte)(2 * count);
                    for (int i = 0; i < count; i++)
                    {
                        words[2 + 2 * i] = (byte)(regs[start + i] >> 8);
                        words[3 + 2 * i] = (byte)regs[start + i];
                    }
                    return words;
                case 5:
                    if (start >= Coils.Length || (count != 0xFF00 && count != 0))
                        return Exception(fn, (byte)(start >= Coils.Length ? 2 : 3));
                    Coils[start] = count == 0xFF00;
                    return Echo(req);
                case 6:
                    if (start >= HoldingRegisters.Length)
                        return Exception(fn, 2);
                    HoldingRegisters[start] = (ushort)count;
                    return Echo(req);
                case 15:
                    if (count < 1 || start + count > Coils.Length || req.Length < 7 + (count + 7) / 8)
                        return Exception(fn, 2);
                    for (int i = 0; i < count; i++)
                        Coils[start + i] = (req[7 + i / 8] >> (i % 8) & 1) != 0;
                    return Echo(req);
                case 16:
                    if (count < 1 || start + count > HoldingRegisters.Length || req.Length < 7 + 2 * count)
                        return Exception(fn, 2);
                    if (start == SsidRegister)
                        Array.Clear(HoldingRegisters, start, 16);
                    for (int i = 0; i < count; i++)
                        HoldingRegisters[start + i] = (ushort)(req[7 + 2 * i] << 8 | req[8 + 2 * i]);
                    return Echo(req);
            }
            return Exception(fn, 1);
        }

        // function, start and count (or value) of the request
        static byte[] Echo(byte[] req)
        {
            byte[] echo = new byte[5];
            Array.Copy(req, 1, echo, 0, 5);
            return echo;
        }

        static byte[] Exception(byte fn, byte code)
        {
            return new byte[] { (byte)(fn | 0x80), code };
        }

        static byte[] FromRtu(byte[] frame)
        {
            if (frame.Length < 4)
                return null;
            ushort crc = Crc(frame, frame.Length - 2);
            if (frame[frame.Length - 2] != (byte)crc || frame[frame.Length - 1] != (byte)(crc >> 8))
                return null;
            byte[] req = new byte[frame.Length - 2];
            Array.Copy(frame, req, req.Length);
            return req;
        }

        static byte[] ToRtu(byte[] reply)
        {
            ushort crc = Crc(reply, reply.Length);
            byte[] frame = new byte[reply.Length + 2];
            Array.Copy(reply, frame, reply.Length);
            frame[reply.Length] = (byte)crc;
            frame[reply.Length + 1] = (byte)(crc >> 8);
            return frame;
        }

        static byte[] FromAscii(byte[] frame)
        {
            string s = Encoding.ASCII.GetString(frame);
            if (!s.StartsWith(":") || !s.EndsWith("\r\n") || s.Length % 2 != 1 || s.Length < 9)
                return null;
            byte[] bytes = new byte[(s.Length - 3) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int v;
                if (!DconModule.Hex(s.Substring(1 + 2 * i, 2), out v))
                    return null;
                bytes[i] = (byte)v;
            }
            byte[] req = new byte[bytes.Length - 1];
            Array.Copy(bytes, req, req.Length);
            if (Lrc(req) != bytes[bytes.Length - 1])
                return null;
            return req;
        }

        static byte[] ToAscii(byte[] reply)
        {
            StringBuilder sb = new StringBuilder(":");
            foreach (byte b in reply)
                sb.Append(b.ToString("X2"));
            sb.Append(Lrc(reply).ToString("X2")).Append("\r\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        // CRC-16/Modbus: init 0xFFFF, reflected polynomial 0xA001
        public static ushort Crc(byte[] data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        // the two's complement of the byte sum
        public static byte Lrc(byte[] data)
        {
            byte sum = 0;
            foreach (byte b in data)
                sum += b;
            return (byte)(-sum);
        }
    }
}
