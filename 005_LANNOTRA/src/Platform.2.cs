/*
 * Wraps Win32 timing calls. HiPerfTimer measures intervals with the performance counter, and
 * winPlatform exposes the tick count and window display call. OSType lists the values GetPlatForm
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
				// If the query fails, freq stays 0, and GetTicks and Duration then divide by zero,
				// giving infinity or NaN rather than throwing.
				if (QueryPerformanceFrequency(out freq) == false)
				{
					// high-performance counter not supported
				}
			}
			catch (System.Exception)
			{
			}

		}
		public void Start()
		{
			// lets do the waiting threads there work
			System.Threading.Thread.Sleep(0);

			QueryPerformanceCounter(out startTime);
		}

		public double GetTicks()
		{
			long currentTicks = 0;
			QueryPerformanceCounter(out currentTicks);

			// Raw counter converted to milliseconds, not time elapsed since Start.
			return (double)(currentTicks * 1000) / freq;

		}

		public void Stop()
		{
			QueryPerformanceCounter(out stopTime);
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
			SYSTEMTIME sysTime = new SYSTEMTIME();
			GetLocalTime(ref sysTime);
			// Fields are not zero-padded, so 09:05:03.007 prints as 9:5:3:7.
			return String.Format("{0}:{1}:{2}:{3}",
		sysTime.wHour, sysTime.wMinute,
		sysTime.wSecond, sysTime.wMilliseconds);
		}
	}

	public static class winPlatform
	{
		[DllImport("Kernel32.dll")]
		public static extern UInt32 GetTickCount();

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
