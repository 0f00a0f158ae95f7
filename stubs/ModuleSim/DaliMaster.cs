/*
 * STAND-IN for real I/O modules (see Simulator.cs): a DCON DALI bus master with control gear
 * (lamps) on its bus.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ModuleSim
{
    /// <summary>
    /// "@AADCiaacc" puts the DALI frame (address byte aa, command cc) in command slot i and
    /// answers "!AA"; "@AADSi" answers "!AA" and, for slots 0 to i, the gear's answer byte and
    /// the slot's status as two hex digits each. A status poll takes a new command up (status 1,
    /// to be executed, becomes 2, executing); the next poll runs it on the bus: status 3 (done,
    /// no answer expected), 4 (a query that got no answer) or 5 (answer got data). Gear answers
    /// short-address commands (address byte 0AAAAAA1): the power controls 0-8 and the query of
    /// its actual level (0xA0); a direct arc power frame (address byte 0AAAAAA0) sets its level
    /// to the data byte.
    /// </summary>
    public class DaliMaster : DconModule
    {
        public class Gear
        {
            public int Level, MaxLevel = 254, MinLevel = 1;

            // The answer byte to command cc, or -1 for none.
            public int Execute(int cc)
            {
                switch (cc)
                {
                    case 0: Level = 0; break;                                                           // OFF
                    case 1: case 3: if (Level > 0) Level = Math.Min(Level + 1, MaxLevel); break;        // UP, STEP UP
                    case 2: case 4: if (Level > 0) Level = Math.Max(Level - 1, MinLevel); break;        // DOWN, STEP DOWN
                    case 5: Level = MaxLevel; break;                                                    // RECALL MAX LEVEL
                    case 6: Level = MinLevel; break;                                                    // RECALL MIN LEVEL
                    case 7: Level = Level <= MinLevel ? 0 : Level - 1; break;                           // STEP DOWN AND OFF
                    case 8: Level = Level == 0 ? MinLevel : Math.Min(Level + 1, MaxLevel); break;       // ON AND STEP UP
                    case 0xA0: return Level;                                                            // QUERY ACTUAL LEVEL
                }
                return -1;
            }
        }

        public readonly Dictionary<int, Gear> Bus = new Dictionary<int, Gear>();   // by short address
        readonly int[] frame = new int[4], answer = new int[4], status = new int[4];

        /// <param name="gear">gear at short addresses 0 to gear - 1</param>
        public DaliMaster(string name, int address, int gear) : base(name, address)
        {
            for (int i = 0; i < gear; i++)
                Bus[i] = new Gear();
        }

        protected override string Command(char lead, string body)
        {
            int i = body.Length > 2 ? body[2] - '0' : -1, aa, cc;
            if (lead == '@' && body.Length == 7 && body.StartsWith("DC") && i >= 0 && i < frame.Length
                && Hex(body.Substring(3, 2), out aa) && Hex(body.Substring(5, 2), out cc))
            {
                frame[i] = aa << 8 | cc;
                answer[i] = 0;
                status[i] = 1;
                return "!" + AA;
            }
            if (lead == '@' && body.Length == 3 && body.StartsWith("DS") && i >= 0 && i < frame.Length)
            {
                StringBuilder sb = new StringBuilder("!" + AA);
                for (int n = 0; n <= i; n++)
                {
                    if (status[n] == 2)
                        Run(n);
                    else if (status[n] == 1)
                        status[n] = 2;
                    sb.AppendFormat("{0:X2}{1:X2}", answer[n], status[n]);
                }
                return sb.ToString();
            }
            return base.Command(lead, body);
        }

        // Sends slot n's frame on the bus.
        void Run(int n)
        {
            int aa = frame[n] >> 8, cc = frame[n] & 0xFF;
            bool shortAddress = (aa & 0x81) == 0x01;
            Gear g;
            if ((aa & 0x81) == 0x00 && Bus.TryGetValue(aa >> 1, out g))
                g.Level = cc;                                                                   // direct arc power
            int reply = shortAddress && Bus.TryGetValue(aa >> 1, out g) ? g.Execute(cc) : -1;
            answer[n] = Math.Max(reply, 0);
            status[n] = reply >= 0 ? 5 : shortAddress && cc >= 0x90 ? 4 : 3;
        }
    }
}
