/*
 * Tests backplane discovery, the auto-config backup and restore, offline config and the
 * registry-kept backup folder, using the shared SimulatedBackplane fixture, which holds a parallel
 * card and serial slot modules. In the Hold calls shown, the modules after the card line fill
 * slots from 0 in order, with null leaving a slot without a serial module. Tests check the rows
 * Search finds, the per-slot results the library raises through EventCenter.AutoConfigEvent, the
 * files it writes and reads, and the simulated modules' type codes after commands have been sent.
 * One test drives the WinForms auto-config tool from a timer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Microsoft.Win32;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class BackplaneTests : IClassFixture<SimulatedBackplane>
    {
        const string Card8055 = "card 1 16";        // ID register 16h: an 8055
        readonly SimulatedBackplane backplane;

        public BackplaneTests(SimulatedBackplane backplane)
        {
            this.backplane = backplane;
        }

        /// <summary>
        /// One line per found module: its ID, slot, module type and COM port, so whole results can
        /// be compared as strings.
        /// </summary>
        static string Row(CIO io)
        {
            return string.Format("{0} Slot{1} {2} COM{3}", io.module.ID, io.slotLocate, io.module.moduleType, io.usePort);
        }

        [Fact]
        public void SearchBackPlaneReportsTheParallelCardAndTheSerialSlotModulesEachWithItsSlot()
        {
            backplane.Hold(3, Card8055, null, null, new AnalogInputModule("87017", 0, 8), new DigitalIOModule("87055", 0, 8));

            List<CIO> found = backplane.Search();

            Assert.Equal((short)Var.Platform.DcomWin32, Utility.OSPlatform);
            Assert.True(IOAPI.GetPacCOM(SimulatedBackplane.Port).isBackplaneCOM);
            // The parallel card shows module type 0 and the serial modules -1, and all three share
            // COM1, the backplane port.
            Assert.Equal(new[] { "8055 Slot1 0 COM1", "87017 Slot2 -1 COM1", "87055 Slot3 -1 COM1" }, found.Select(Row));
        }

        [Fact]
        public void AnEmptySlotGivesNoRowEvenRightAfterAnOccupiedOne()
        {
            // An empty card line with slot 0 null and slot 1 a module: slot 0 must give no row.
            backplane.Hold(2, "", null, new DigitalIOModule("87055", 0, 8));

            Assert.Equal(new[] { "87055 Slot1 -1 COM1" }, backplane.Search().Select(Row));
        }

        [Fact]
        public void ACE7ControllerWhoseCPUIsNotAM33SeesItsCards()
        {
            backplane.Hold(3, Card8055);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"LANNOTRA\OS"))
                k.SetValue("OSType", "CE7");
            // With OSID zeroed, GetPlatForm is expected to find CE7_X86 from the registry value
            // set above.
            Platform.OSID = 0;
            try
            {
                Assert.Equal((int)OSType.CE7_X86, Platform.GetPlatForm());
                Assert.True(Platform.IsSlot(1));
            }
            finally
            {
                // Removes the key and runs detection again, so later tests see the platform
                // without the CE7 value.
                Registry.LocalMachine.DeleteSubKeyTree("LANNOTRA");
                Platform.GetPlatForm();
            }
        }

        [Fact]
        public void BackUpThenRestoreInTheToolResendsTheSavedCommandsAndShowsEachSlotsResult()
        {
            AnalogInputModule ai = new AnalogInputModule("87017", 0, 8);
            backplane.Hold(4, Card8055, null, null, ai, new DigitalIOModule("87055", 0, 8));
            List<string> reported = new List<string>();
            // Records each slot's status and its command results as one string, for comparing in
            // order after the tool closes.
            EventCenter.AutoConfigEventHandler onSlot = (slot, s) => reported.Add(string.Format("Slot{0} {1} {2}",
                slot, s.SlotStatus, string.Join(",", s.CmdExecuteStatus)));
            EventCenter.AutoConfigEvent += onSlot;
            string[] rows = null;
            string status = null;
            Timer drive = new Timer();
            drive.Interval = 100;
            int ticks = 0;
            // The tool opens from LoadDLL below, so the test is driven from this timer. It waits
            // until the form exists and two more ticks have passed, then backs up, changes the
            // module, restores and closes the form.
            drive.Tick += delegate
            {
                Form tool = Application.OpenForms["Auto_Config_W32"];
                if (tool == null || ++ticks < 3)
                    return;
                drive.Stop();
                ListView slots = (ListView)tool.Controls.Find("slots", true)[0];
                tool.Controls.Find("file", true)[0].Text = "backup.ini";
                ((Button)tool.Controls.Find("backup", true)[0]).PerformClick();
                // Changes the type code between backup and restore, so the restore has something
                // to put back.
                ai.TypeCode = 0x07;         // the user changes the module's input range
                ((Button)tool.Controls.Find("restore", true)[0]).PerformClick();
                status = tool.Controls.Find("status", true)[0].Text;
                rows = slots.Items.Cast<ListViewItem>().Select(i => string.Join(" | ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                tool.Close();
            };
            drive.Start();
            try
            {
                // The asserts after this call expect it to return once the tick handler has closed
                // the tool.
                Assert.True(Utility.LoadDLL(Platform.GetAppPath() + @"\system\ioLib\WES_AutoConfig.dll", "LANNOTRA", "Auto_Config_W32"));
            }
            finally
            {
                drive.Dispose();
                EventCenter.AutoConfigEvent -= onSlot;
            }

            string saved = File.ReadAllText(backplane.Folder + "/auto_config/backup.ini");
            Assert.Contains("[Slot2]\nID=87017\nTOTAL=01\nC00=2500080A0021F\n", saved);
            Assert.Contains("[Slot3]\nID=87055\nTOTAL=01\nC00=2500400A0021F\n", saved);
            // The restore sent the saved command to the module, and the module answered it.
            Assert.Contains("%0000080A00\\r -> !00\\r", backplane.Traffic.ToString());
            // The restore put the type code 08h back, undoing the change made after the backup.
            Assert.Equal(0x08, ai.TypeCode);
            // One event per slot, 0 to 3. The empty slot and the parallel card carry no command
            // results; each serial module has one.
            Assert.Equal(new[] { "Slot0 0 ", "Slot1 0 ", "Slot2 0 0", "Slot3 0 0" }, reported);
            Assert.Equal("Restored backup.ini", status);
            Assert.Equal(new[] {
                "Slot0 | (empty) | - | OK (nothing to restore)",
                "Slot1 | 8055 | parallel card: no configuration to save | OK (nothing to restore)",
                "Slot2 | 87017 | 87017: 1 command(s) saved | OK: 1 of 1 command(s)",
                "Slot3 | 87055 | 87055: 1 command(s) saved | OK: 1 of 1 command(s)" }, rows);
        }

        [Fact]
        public void ARestoreFileWithABadCommandLineReportsAFormatErrorAndSendsNothingToThatSlot()
        {
            AnalogInputModule ai = new AnalogInputModule("87017", 0, 8);
            backplane.Hold(3, "", null, null, ai);
            File.WriteAllText(backplane.Folder + "/auto_config/bad.ini",
                "[Slot2]\nID=87017\nTOTAL=02\nC00=2500070A0021F\nC01=5800080A0021F\n");       // 58h is 'X', no command
            List<AutoConfigStruct> reported = new List<AutoConfigStruct>();
            EventCenter.AutoConfigEventHandler onSlot = (slot, s) => reported.Add(s);
            EventCenter.AutoConfigEvent += onSlot;
            int sent = backplane.Traffic.ToString().Length;
            try
            {
                Document.configArr = null;
                Document.LoadAutoConfigCmd("bad.ini");
            }
            finally
            {
                EventCenter.AutoConfigEvent -= onSlot;
            }

            // reported[2] is slot 2's event, since events arrive one per slot from slot 0.
            Assert.Equal(AutoConfig.SLOTCMDFORMATERR, reported[2].SlotStatus);
            Assert.Equal(new[] { AutoConfig.CMDNOEXECUTE, AutoConfig.CMDDIDNOTRUN }, reported[2].CmdExecuteStatus);
            // Nothing is sent to slot 2, not even the well-formed C00, so the module keeps its
            // type code 08h.
            Assert.DoesNotContain("%", backplane.Traffic.ToString().Substring(sent));
            Assert.Equal(0x08, ai.TypeCode);
        }

        [Fact]
        public void ALineThatIsNotHexIsAFormatErrorOfItsSlotAndTheSlotsAfterItAreStillRestored()
        {
            DigitalIOModule dio = new DigitalIOModule("87055", 0, 8);
            backplane.Hold(4, "", null, null, new AnalogInputModule("87017", 0, 8), dio);
            File.WriteAllText(backplane.Folder + "/auto_config/hello.ini",
                "[Slot2]\nID=87017\nTOTAL=02\nC00=hello\nC01=2\n[Slot3]\nID=87055\nTOTAL=01\nC00=2500410A0021F\n");
            List<AutoConfigStruct> reported = new List<AutoConfigStruct>();
            EventCenter.AutoConfigEventHandler onSlot = (slot, s) => reported.Add(s);
            EventCenter.AutoConfigEvent += onSlot;
            bool restored;
            try
            {
                Document.configArr = null;
                restored = Document.LoadAutoConfigCmd("hello.ini");
            }
            finally
            {
                EventCenter.AutoConfigEvent -= onSlot;
            }

            // The non-hex line spoils only slot 2. Slot 3's command is still sent, its type code
            // becomes 41h, and the load as a whole still returns true.
            Assert.Equal(4, reported.Count);
            Assert.Equal(AutoConfig.SLOTCMDFORMATERR, reported[2].SlotStatus);
            Assert.Equal(AutoConfig.SLOTOK, reported[3].SlotStatus);
            Assert.Equal(new[] { AutoConfig.CMDOK }, reported[3].CmdExecuteStatus);
            Assert.Equal(0x41, dio.TypeCode);
            Assert.True(restored);
        }

        [Fact]
        public void OffLineConfigSendsTheSlotsCommandsAndGivesEachOnesResult()
        {
            AnalogInputModule ai = new AnalogInputModule("87017", 0, 8);
            backplane.Hold(3, "", null, null, ai);
            File.WriteAllText(backplane.Folder + "/slot.ini", "[Slot2]\nID=87017\nTOTAL=01\nC00=2500070A0021F\n");
            short cnt = 0;
            short[] status = null;

            // Sends the slot 2 section of slot.ini to the 87017. The single command succeeds, and
            // the module's type code changes to 07h.
            Assert.Equal(OffLineIO.SLOTOK, OffLineIO.Config(SimulatedBackplane.Port, "87017", backplane.Folder, "slot.ini", 2, ref cnt, ref status));

            Assert.Equal(new[] { OffLineIO.CMDOK }, status);
            Assert.Equal(0x07, ai.TypeCode);
        }

        [Fact]
        public void BackupsAreKeptInTheSameFolderOnTheNextStart()
        {
            string kept = Document.autoConfigPath;
            // Deleting the key makes the next Init behave as a first start.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Apps\Dcon_Utility", false);
            try
            {
                Document.Init();            // the first start notes the folder in the registry
                string first = Document.autoConfigPath;
                Document.Init();            // a later start reads it from there

                Assert.Equal(first, Document.autoConfigPath);
            }
            finally
            {
                // Init changed the static path, so it is set back for the other tests.
                Document.autoConfigPath = kept;
            }
        }

        [Fact]
        public void AStartWithTheRegistryKeyButNoPathValueKeepsTheBackupsInTheAppFolder()
        {
            string kept = Document.autoConfigPath;
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Apps\Dcon_Utility", false);
            // The key exists but has only a Remote value, no Path.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Apps\Dcon_Utility"))
                k.SetValue("Remote", Document.remoteConfigPath);
            try
            {
                Document.Init();

                string app = Platform.GetAppPath() + "\\auto_config\\";
                // Init falls back to the app folder and also writes it into the registry as Path.
                Assert.Equal(app, Document.autoConfigPath);
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Apps\Dcon_Utility"))
                    Assert.Equal(app, k.GetValue("Path"));
            }
            finally
            {
                Document.autoConfigPath = kept;
            }
        }

        [Fact]
        public void ASlotWithTenCommandsIsReadBackWhole()
        {
            string file = "ten.ini";
            // TOTAL is hex, so 0A asks for ten commands, keyed C00 to C09 by the {0:X2} format
            // below.
            string text = "[Slot2]\nID=87017\nTOTAL=0A\n";
            for (int i = 0; i < 10; i++)
                text += string.Format("C{0:X2}=245FF21F\n", i);
            File.WriteAllText(Document.autoConfigPath + file, text);
            string id = string.Empty;
            string[] cmds = new string[10];

            // All ten come back, the last one included.
            Assert.Equal(10, Document.GetSlotAutoConfigCmd(file, 2, ref id, cmds));
            Assert.Equal("87017", id);
            Assert.Equal("245FF21F", cmds[9]);
        }
    }
}
