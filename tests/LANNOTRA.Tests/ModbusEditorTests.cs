/*
 * Opens the Modbus table editor for a simulated M-7018 found over Modbus RTU with Utility.Editor
 * on. After an Update, pressing Save must write six files: the register pool to the table INI and
 * text, the code file, the service-command CSV and snippet, and the support table. The window's
 * list must report each saved path. The finally block shuts the plug-in down and deletes every
 * written file. It also restores Editor and removes the FormActivatedEvent handler, both static.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class ModbusEditorTests : IClassFixture<SimulatedLine>
    {
        const int B9600 = 6;
        readonly SimulatedLine line;

        public ModbusEditorTests(SimulatedLine line)
        {
            this.line = line;
        }

        static string App { get { return Platform.GetAppPath(); } }

        [Fact]
        public void WithTheEditorOnAFoundModbusModuleOpensModEditorWhoseSaveWritesThePoolItsUpdateRead()
        {
            line.Hold(new ModbusAnalogInputModule("M-7018", 1, 8) { TypeCode = 0x0F });
            SearchComportOption o = line.Option(1, 1, B9600);
            // Searches with Modbus RTU only, not DCON.
            o.useDCON = false;
            o.useRTU = true;
            bool editor = Utility.Editor;
            // With Editor on, the test expects LoadIO to bring up LANNOTRA.ModEditor for the found
            // module.
            Utility.Editor = true;
            List<string> activated = new List<string>();
            EventCenter.FormActivatedHandler onActivated = (id, handle) => activated.Add(id);
            EventCenter.FormActivatedEvent += onActivated;
            string[] written = { App + "/modbus/M-7018_ModbusTable.ini", App + "/modbus/M-7018_ModbusTable.txt",
                App + "/modbus/M-7018_ModbusCode.txt", App + "/log_report/M-7018.csv", App + "/log_report/M-7018.cs",
                App + "/log_report/modbus_support_table.csv" };
            CIO io = null;
            IPlugin plugin = null;
            try
            {
                io = Assert.Single(line.Search(Utility.SearchNormal));
                Assert.True(Utility.LoadIO(App + @"\system\ioLib\" + io.module.moduleDLL + ".dll", io, false));
                // LoadIO adds its plug-in to objList, so the last entry is the one just opened.
                plugin = (IPlugin)Utility.objList[Utility.objList.Count - 1];
                Assert.Equal("LANNOTRA.ModEditor", plugin.GetType().FullName);
                Assert.Equal(new[] { "M-7018" }, activated);
                Form window = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Modbus Table Editor - M-7018");

                // Update reads the module into the pool before Save writes it out.
                plugin.Update();
                window.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();

                ListView pool = window.Controls.OfType<ListView>().Single(v => v.Name == "pool");
                Assert.Contains("READ_CH3_AI 0x04 3", pool.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text));
                INI table = new INI(written[0], false);
                string value = string.Empty;
                Assert.True(table.ReadINI("AI_Registers", "READ_CH3_AI", "", ref value));
                // READ_CH3_AI is function 0x04 at offset 3, so it is saved in AI_Registers as
                // 30003. 0x46 entries are saved as None.
                Assert.Equal("30003", value);
                Assert.True(table.ReadINI("0x46_Registers", "GET_GetModuleName", "", ref value));
                Assert.Equal("None", value);
                // The CSV row holds the name, the type -1, the request and reply frames with their
                // CRC, function code 04 and address 4, one above offset 3.
                Assert.Contains("READ_CH3_AI,-1,01 04 00 03 00 01 C1 CA,01 04 02 00 00 B9 30,04,4", File.ReadAllLines(written[3]));
                Assert.Contains("M-7018, Supported ," + File.GetLastWriteTime(written[4]).ToShortDateString(), File.ReadAllLines(written[5]));
                string shown = string.Join("\n", window.Controls.OfType<ListBox>().Single().Items.Cast<string>());
                foreach (string file in written)
                    Assert.Contains("Saved " + App + file.Substring(App.Length).Replace('/', '\\'), shown);
            }
            finally
            {
                if (plugin != null)
                {
                    plugin.Shutdown();
                    Utility.RemovePlugIn(io);
                }
                foreach (string file in written)
                    File.Delete(file);
                Utility.Editor = editor;
                EventCenter.FormActivatedEvent -= onActivated;
            }
        }
    }
}
