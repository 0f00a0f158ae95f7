/*
 * STAND-IN for real I/O modules (see Simulator.cs): the line settings of the program's end of the
 * socat pty pair, which a device would see as the shape of the characters on its wire.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace ModuleSim
{
    /// <summary>Baud rate and character format of a serial line ("N,8,1" is None, 8, 1).</summary>
    public struct LineSettings
    {
        public int Baud;
        public int DataBits;
        public Parity Parity;
        public int StopBits;

        public LineSettings(int baud, int dataBits, Parity parity, int stopBits)
        {
            Baud = baud;
            DataBits = dataBits;
            Parity = parity;
            StopBits = stopBits;
        }

        // "N81", "N82", "E81", "O81"
        public static LineSettings Parse(int baud, string format)
        {
            Parity parity = format[0] == 'E' ? Parity.Even : format[0] == 'O' ? Parity.Odd : Parity.None;
            return new LineSettings(baud, format[1] - '0', parity, format[2] - '0');
        }

        public override string ToString()
        {
            return string.Format("{0} {1}{2}{3}", Baud, Parity.ToString()[0], DataBits, StopBits);
        }
    }

    /// <summary>
    /// Reads the line settings the program set on its end of the pty pair. The pty keeps the baud
    /// rate and the stop bits in its termios; it clears the parity, so the parity (and the rest of
    /// c_cflag as asked) comes from the file stubs/ptyshim writes, /dev/shm/ptyshim-pts-N.
    /// </summary>
    public class PortLine : IDisposable
    {
        const uint CSIZE = 0x30, CSTOPB = 0x40, PARENB = 0x100, PARODD = 0x200;
        const int O_RDONLY = 0, O_NONBLOCK = 0x800, O_NOCTTY = 0x100;
        const int TermiosSize = 60, CflagOffset = 8;

        int fd;
        string shimFile;

        public PortLine(string path)
        {
            fd = Native.open(path, O_RDONLY | O_NOCTTY | O_NONBLOCK);
            if (fd < 0)
                throw new IOException("cannot open " + path);
            string pts = Marshal.PtrToStringAnsi(Native.ttyname(fd));
            shimFile = "/dev/shm/ptyshim-pts-" + pts.Substring(pts.LastIndexOf('/') + 1);
        }

        public LineSettings Read()
        {
            byte[] termios = new byte[TermiosSize];
            Native.tcgetattr(fd, termios);
            uint kept = BitConverter.ToUInt32(termios, CflagOffset);
            uint asked = kept;
            if (File.Exists(shimFile))
                uint.TryParse(File.ReadAllText(shimFile).Trim(), out asked);
            LineSettings line;
            line.Baud = Baud(Native.cfgetospeed(termios));
            line.StopBits = (kept & CSTOPB) != 0 ? 2 : 1;
            line.DataBits = 5 + (int)((asked & CSIZE) >> 4);
            line.Parity = (asked & PARENB) == 0 ? Parity.None : (asked & PARODD) != 0 ? Parity.Odd : Parity.Even;
            return line;
        }

        // termios speed codes (Linux B300 ... B115200)
        static int Baud(uint code)
        {
            switch (code)
            {
                case 7: return 300;
                case 8: return 600;
                case 9: return 1200;
                case 11: return 2400;
                case 12: return 4800;
                case 13: return 9600;
                case 14: return 19200;
                case 15: return 38400;
                case 0x1001: return 57600;
                case 0x1002: return 115200;
                case 0x1003: return 230400;
                default: return 0;
            }
        }

        public void Dispose()
        {
            if (fd >= 0)
                Native.close(fd);
            fd = -1;
        }
    }

    static class Native
    {
        [DllImport("libc", SetLastError = true)]
        public static extern int open(string path, int flags);
        [DllImport("libc")]
        public static extern int close(int fd);
        [DllImport("libc", SetLastError = true)]
        public static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        public static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")]
        public static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);
        [DllImport("libc")]
        public static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")]
        public static extern uint cfgetospeed(byte[] termios);
        [DllImport("libc")]
        public static extern IntPtr ttyname(int fd);
        [DllImport("libc")]
        public static extern IntPtr signal(int signum, IntPtr handler);

        public const int SIGTTIN = 21;

        public const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        public struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }
    }
}
