/*
 * Timing calls. HiPerfTimer measures intervals with the Stopwatch counter (the Win32 performance
 * counter calls it once made do not exist under Mono), and winPlatform exposes the tick count and
 * window display call. OSType lists the values GetPlatForm
 * stores in OSID, and SYSTEMTIME follows the field order GetLocalTime fills.
 */
using System;
using System.Runtime.InteropServices;
namespace LANNOTRA
{
	public class HiPerfTimer
	{
		private long startTime, stopTime;
		private long freq;

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(
		  out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(
	  out long lpFrequency);

		[DllImport("Kernel32.dll")]
		public static extern void GetLocalTime(ref SYSTEMTIME st);


		// Constructor
		public HiPerfTimer()
		{
			startTime = 0;
			stopTime = 0;

			try
			{
				freq = System.Diagnostics.Stopwatch.Frequency;
			}
			catch (System.Exception)
			{
			}

		}
		public void Start()
		{
			// lets do the waiting threads there work
			System.Threading.Thread.Sleep(0);

			startTime = System.Diagnostics.Stopwatch.GetTimestamp();
		}

		public double GetTicks()
		{
			long currentTicks = System.Diagnostics.Stopwatch.GetTimestamp();

			// Raw counter converted to milliseconds, not time elapsed since Start.
			return (double)(currentTicks * 1000) / freq;

		}

		public void Stop()
		{
			stopTime = System.Diagnostics.Stopwatch.GetTimestamp();
		}

		public double Duration
		{
			get
			{
				// Seconds between the latest Start and Stop calls.
				return (double)(stopTime - startTime) / (double)freq;
			}
		}


		public string TimeStamp()
		{
			DateTime now = DateTime.Now;
			// Fields are not zero-padded, so 09:05:03.007 prints as 9:5:3:7.
			return String.Format("{0}:{1}:{2}:{3}",
		now.Hour, now.Minute,
		now.Second, now.Millisecond);
		}
	}

	public static class winPlatform
	{
		public static UInt32 GetTickCount()
		{
			return (UInt32)Environment.TickCount;
		}

		[DllImport("user32.dll")]
		public extern static int ShowWindow(int hwnd, int nCmdShow);

		public static int GetLastError()
		{
			return Marshal.GetLastWin32Error();
		}
	}
	public enum OSType
	{
		PC = 0,
		CE5 = 1,
		CE6 = 2,
		XPE = 3,
		CE7_X86 = 4,
		CE7_ARM = 5
	}
	public struct SYSTEMTIME
	{
		public ushort wYear;
		public ushort wMonth;
		public ushort wDayOfWeek;
		public ushort wDay;
		public ushort wHour;
		public ushort wMinute;
		public ushort wSecond;
		public ushort wMilliseconds;

	}


}
