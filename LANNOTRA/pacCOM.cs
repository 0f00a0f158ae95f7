/*
 * Bare field holder with no behavior: path, port name, short port number, and backplane flag,
 * which defaults to false.
 */
namespace LANNOTRA{
	public class pacCOM{
		public string comPath;
		public string portName;
		public short  portNum;
		public bool isBackplaneCOM = false;
	}
}
