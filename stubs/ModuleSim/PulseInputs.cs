/*
 * STAND-IN for real I/O modules (see Simulator.cs): the counter inputs of a counter/frequency
 * module.
 */
using System;

namespace ModuleSim
{
    /// <summary>
    /// One 32-bit counter per input, counting the pulses the input sees: those Pulse gives, and
    /// with Rate set, that many pulses a second at every input, counted when a module looks.
    /// </summary>
    public class PulseInputs
    {
        public readonly uint[] Counts;
        public double Rate;                 // pulses a second at every input
        DateTime last = DateTime.UtcNow;
        double due;

        public PulseInputs(int channels)
        {
            Counts = new uint[channels];
        }

        /// <summary>Counts the pulses the inputs saw since the last look.</summary>
        public void Advance()
        {
            DateTime now = DateTime.UtcNow;
            due += (now - last).TotalSeconds * Rate;
            last = now;
            uint n = (uint)due;
            due -= n;
            for (int ch = 0; ch < Counts.Length; ch++)
                Counts[ch] += n;
        }

        public void Pulse(int ch, uint n)
        {
            Advance();
            Counts[ch] += n;
        }

        public void Clear(int ch)
        {
            Advance();
            Counts[ch] = 0;
        }
    }
}
