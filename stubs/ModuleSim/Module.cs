/*
 * STAND-IN for real I/O modules (see Simulator.cs): what every simulated module has.
 */
using System.Collections.Generic;
using System.IO.Ports;

namespace ModuleSim
{
    /// <summary>
    /// One module on the line: its ID, firmware, address and line settings, and how it answers a
    /// frame. A new kind of module is a subclass that answers its own commands.
    /// </summary>
    public abstract class Module
    {
        public string Name;                 // the module ID it reports
        public string Firmware = "A100";
        public int Address;
        public LineSettings Line = new LineSettings(9600, 8, Parity.None, 1);

        protected Module(string name, int address)
        {
            Name = name;
            Address = address;
        }

        /// <summary>
        /// Whether a frame sent with the port's settings reaches this module intact. Baud rate,
        /// data bits and parity must match. A module set to one stop bit takes a second stop bit
        /// as idle line; a module set to two stop bits sees the next start bit where it waits for
        /// the second stop bit, so it hears only frames sent with two.
        /// </summary>
        public virtual bool Hears(LineSettings port)
        {
            return port.Baud == Line.Baud && port.DataBits == Line.DataBits && port.Parity == Line.Parity
                && (port.StopBits == Line.StopBits || Line.StopBits == 1);
        }

        /// <summary>The reply to one frame from the line, or null to stay silent.</summary>
        public abstract byte[] Answer(byte[] frame);

        /// <summary>Modules that sit on the line through this one (the slot modules of a unit).</summary>
        public virtual IEnumerable<Module> Members
        {
            get { yield break; }
        }

        public override string ToString()
        {
            return string.Format("{0} at {1} ({2})", Name, Address, Line);
        }
    }
}
