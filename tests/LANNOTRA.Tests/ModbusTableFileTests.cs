/*
 * Checks the files written by CIO.SaveModbusPool, CIO.SaveServiceCmd and
 * ModTable.UpdateModbusRegisterSupportModuleList, using pools of ModbusReg entries under the ID
 * TABLE-TEST. SaveModbusPool(true) writes _ModbusTable.ini, _ModbusTable.txt and _ModbusCode.txt
 * under modbus/, and DeleteTable removes them after each test; with false nothing is written. The
 * cases fix which section each function code goes to, the five-digit address form and the sort
 * order of the text table. They also fix the one-based addresses in the service command file and
 * the rows of the support table.
 */
using System.IO;
using System.Linq;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    public class ModbusTableFileTests
    {
        const string Id = "TABLE-TEST";

        static string App { get { return Platform.GetAppPath(); } }

        static string TableIni { get { return App + "/modbus/" + Id + "_ModbusTable.ini"; } }

        static string TableText { get { return App + "/modbus/" + Id + "_ModbusTable.txt"; } }

        static string Code { get { return App + "/modbus/" + Id + "_ModbusCode.txt"; } }

        /// <summary>
        /// Builds a CIO with the test ID and the given registers in order; with no arguments the
        /// pool is empty.
        /// </summary>
        static CIO Pool(params ModbusReg[] regs)
        {
            CIO io = new CIO();
            io.module.ID = Id;
            foreach (ModbusReg reg in regs)
                io.modPool.Add(reg);
            return io;
        }

        static ModbusReg Reg(string name, ushort funCode, ushort refAddr)
        {
            return new ModbusReg { cmdName = name, funCode = funCode, refAddr = refAddr };
        }

        static void DeleteTable()
        {
            File.Delete(TableIni);
            File.Delete(TableText);
            File.Delete(Code);
        }

        /// <summary>
        /// Each saved address is a leading digit and the zero-padded offset. The leading digit is 0
        /// for 0x01, 1 for 0x02, 4 for 0x03 and 3 for 0x04, so 0x04 at offset 12 gives 30012. 0x46
        /// has no address and is saved as None.
        /// </summary>
        [Theory]
        [InlineData(0x01, 5, "DO_Registers", "00005")]
        [InlineData(0x02, 12, "DI_Registers", "10012")]
        [InlineData(0x03, 5, "AO_Registers", "40005")]
        [InlineData(0x04, 12, "AI_Registers", "30012")]
        [InlineData(0x46, 0xFFFF, "0x46_Registers", "None")]
        public void EachFunctionCodeIsSavedInItsSectionWithItsOffset(ushort funCode, ushort refAddr, string section, string saved)
        {
            try
            {
                Pool(Reg("CMD", funCode, refAddr)).SaveModbusPool(true);

                Assert.Equal(new[] { "[" + section + "]", "CMD=" + saved }, File.ReadAllLines(TableIni));
                // The code file writes the function code in hex without padding, so 0x04 gives
                // "functionCode = 0x4;".
                Assert.Contains("functionCode = 0x" + funCode.ToString("X") + ";", File.ReadAllLines(Code));
            }
            finally
            {
                DeleteTable();
            }
        }

        [Fact]
        public void AFunctionCodeWithoutASectionGetsOnlyItsCodeCase()
        {
            try
            {
                // 0x08 has no section, so DIAG shows up only as a case in the code file; AI0 still
                // gets its AI section.
                Pool(Reg("DIAG", 0x08, 1), Reg("AI0", 0x04, 0)).SaveModbusPool(true);

                Assert.DoesNotContain(File.ReadAllLines(TableIni), l => l.Contains("DIAG"));
                Assert.Contains("case \"DIAG\":", File.ReadAllLines(Code));
            }
            finally
            {
                DeleteTable();
            }
        }

        [Fact]
        public void TheTextTableListsEachSectionSortedByAddressAndCode0x46AsXXXXX()
        {
            try
            {
                Pool(Reg("AI7", 0x04, 7), Reg("NAME", 0x46, 0xFFFF), Reg("AI2", 0x04, 2), Reg("DO9", 0x05, 9),
                    Reg("AI10", 0x04, 10), Reg("DO1", 0x01, 1), Reg("AO3", 0x06, 3)).SaveModbusPool(true);

                // Sections come in the order 0x46, DO, AO, AI, and addresses rise within each, as
                // 2, 7, 10 do. Codes 0x05 and 0x06 are listed with DO and AO. Blank lines and
                // surrounding asterisks are dropped before comparing.
                Assert.Equal(new[] { "[0x46_Registers]", "XXXXX = NAME", "[DO_Registers]", "00001 = DO1", "00009 = DO9",
                    "[AO_Registers]", "40003 = AO3", "[AI_Registers]", "30002 = AI2", "30007 = AI7", "30010 = AI10" },
                    File.ReadAllLines(TableText).Where(l => l != "").Select(l => l.Trim('*')));
            }
            finally
            {
                DeleteTable();
            }
        }

        [Fact]
        public void WithoutNeedUpdateNothingIsWritten()
        {
            // No try block is needed, because nothing is written and so nothing needs deleting.
            Pool(Reg("AI0", 0x04, 0)).SaveModbusPool(false);

            Assert.False(File.Exists(TableIni));
            Assert.False(File.Exists(Code));
            Assert.False(File.Exists(TableText));
        }

        [Fact]
        public void TheServiceCommandFileGivesTheOneBasedAddressAndCode46ItsRawSubFunction()
        {
            // A per-process folder under temp, ending in "/" so that dir plus a file name forms a
            // path, as the reads below use it.
            string dir = Path.Combine(Path.GetTempPath(), "servicecmd-" + System.Diagnostics.Process.GetCurrentProcess().Id) + "/";
            Directory.CreateDirectory(dir);
            try
            {
                CIO io = Pool();
                io.useProtocol = Protocol.Modbus;
                io.AddServiceCmd(new CmdDebug("") { logName = "READ_AI", cmdType = (short)CmdType.READ, cmd = "01 03 00 0A 00 01 A4 08", rec = "01 03 02 00 07 F9 86" });
                io.AddServiceCmd(new CmdDebug("") { logName = "GET_NAME", cmdType = (short)CmdType.GET, cmd = "01 46 00 32 40", rec = "01 46 00 41 A0" });

                io.SaveServiceCmd(dir, Id + ".csv", Id);

                // The request 01 03 00 0A asks for address 0x000A = 10 and is listed as 11,
                // one-based. For 0x46 the byte after the code, 00, is listed as it is.
                Assert.Equal(new[] { "Command Name,Command Type,Command,Response,Function Code, Referent Address",
                    "READ_AI,-1,01 03 00 0A 00 01 A4 08,01 03 02 00 07 F9 86,03,11",
                    "GET_NAME,10,01 46 00 32 40,01 46 00 41 A0,46,00" }, File.ReadAllLines(dir + Id + ".csv"));
                string code = File.ReadAllText(dir + Id + ".cs");
                // rawCmd is the request without its two CRC bytes: 01 03 00 0A 00 01.
                Assert.Contains("refAddr = 11;\nrawCmd = \"01 03 00 0A 00 01\";", code);
                Assert.Contains("functionCode = 0x46;\nrefAddr = 0x00;\nrawCmd = \"01 46 00\";", code);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TheSupportTableMarksAModuleWithACodeSnippetSupportedAndLeavesOut8KModules()
        {
            // An empty 7017.cs in the log folder is enough to mark 7017 as supported, dated by the
            // file's last write time.
            string snippet = Document.logPath + "7017.cs";
            string table = Document.logPath + "modbus_support_table.csv";
            File.WriteAllText(snippet, "");
            try
            {
                ModTable.UpdateModbusRegisterSupportModuleList();

                string[] rows = File.ReadAllLines(table);
                Assert.Contains("7017, Supported ," + File.GetLastWriteTime(snippet).ToShortDateString(), rows);
                Assert.Contains("7018, Not Supported ,", rows);
                // No row may start with 87017.
                Assert.DoesNotContain(rows, r => r.StartsWith("87017"));
            }
            finally
            {
                File.Delete(snippet);
                File.Delete(table);
            }
        }
    }
}
