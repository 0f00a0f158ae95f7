/*
 * Holds settings for a serial-port search as public, mutable fields, with defaults set in the
 * constructor: port 1, addresses 0 to 0xff, DCON protocol, N81 framing and no checksum.
 */
namespace LANNOTRA
{
    using System.Collections;

    public class SearchComportOption
    {
        /// <summary>
        /// Untyped list that the constructor seeds with 10 and then 6, so any values a caller adds
        /// come after these two.
        /// </summary>
        public ArrayList baudrate = new ArrayList();
        public short endAddress;
        public short portNumber;
        public bool needChecksum;
        public bool needRTSToggle;
        public bool needSetRTS;
        public bool noChecksum;
        public short startAddress;
        public bool useASCII;
        public short useTimeout;
        public bool useDCON;
        public bool useEven;
        public bool useN81;
        public bool useN82;
        public bool useOdd;
        public bool useRTU;

        public SearchComportOption()
        {
            this.portNumber = 1;
            this.startAddress = 0;
            this.endAddress = 0xff;
            this.useTimeout = 300;
            // noChecksum and needChecksum start as opposites, but no code here keeps them
            // consistent after later changes.
            this.noChecksum = true;
            this.needChecksum = false;
            this.useDCON = true;
            this.useRTU = false;
            this.useASCII = false;
            this.useN81 = true;
            this.useN82 = false;
            this.useEven = false;
            this.useOdd = false;
            this.needRTSToggle = false;
            this.needSetRTS = false;
            this.baudrate.Add(10);
            this.baudrate.Add(6);
        }
    }
}
