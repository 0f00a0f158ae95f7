/*
 * Opens the module plug-in for a 7050 DigitalIOModule found on the simulated line, then polls it
 * through IPlugin.Update and through frmMain's timer. Found sets the module to 19200 N81 with
 * checksum, opens the port and searches with matching options, so each test starts from the CIO
 * the search returns. The tests check the DI and DO values shown, and switching an output from the
 * window. They check that ten failed exchanges stop updates so timer1_Tick removes the plug-in,
 * and that the same CIO can be opened again. They also check that raised events appear in the
 * plug-in's window. Utility.objList is static, so Close shuts down and clears every plug-in in
 * finally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The module plug-in (system\ioLib\UI_Module.dll) opened for a found module the way frmMain's
    /// row handlers open it, polled and closed.
    /// </summary>
    public class ModulePlugInTests : IClassFixture<SimulatedLine>
    {
        const int B19200 = 7;
        readonly SimulatedLine line;
        /// <summary>
        /// Id reported by the last FormActivatedEvent; OnActivated sets it.
        /// </summary>
        string activated;

        public ModulePlugInTests(SimulatedLine line)
        {
            this.line = line;
        }

        void OnActivated(string id, IntPtr handle)
        {
            activated = id;
        }

        // The 7050 at address 2, 19200 N81 with checksum, as the search reports it; the port open
        // as a row handler leaves it.
        CIO Found(DigitalIOModule dio)
        {
            dio.Line = LineSettings.Parse(19200, "N81");
            dio.Checksum = true;
            line.Hold(dio);
            IOAPI.uart_Open(line.Port);
            SearchComportOption o = line.Option(2, 2, B19200);
            // Searches with checksum only, to match the module's Checksum = true.
            o.noChecksum = false;
            o.needChecksum = true;
            return Assert.Single(line.Search(Utility.SearchNormal));
        }

        static string PlugInPath(CIO io)
        {
            return Platform.GetAppPath() + @"\system\ioLib\" + io.module.moduleDLL + ".dll";
        }

        static Form Window(string id)
        {
            // Plug-in windows are titled with the module ID and then a space. The space keeps
            // "7050" from matching a title such as "70501 ...".
            return Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith(id + " "));
        }

        // The channels of one kind as the window shows them, "1" for ON and "0" for OFF, channel 0 first.
        static string Shown(Form window, string kind)
        {
            ListView values = window.Controls.OfType<ListView>().Single();
            // Takes the items whose text starts with the kind, in list order. With Inputs = 0x05
            // the DI string is "10100000", bit 0 first.
            return string.Concat(values.Items.Cast<ListViewItem>().Where(i => i.Text.StartsWith(kind))
                .Select(i => i.SubItems[1].Text == "ON" ? "1" : "0"));
        }

        static void Close()
        {
            // Shuts every open plug-in down and empties the static list, so later tests start with
            // none.
            foreach (IPlugin plugin in Utility.objList)
                plugin.Shutdown();
            Utility.objList.Clear();
        }

        [Fact]
        public void AFoundModulesPlugInShowsItsInputsAndOutputsSwitchesAnOutputAndIsRemovedOnceItsWindowIsClosed()
        {
            // Inputs 0x05 set DI bits 0 and 2, and Outputs 0x02 sets DO bit 1. The window is
            // expected to show 8 DI and 7 DO channels.
            DigitalIOModule dio = new DigitalIOModule("7050", 2, 7) { Inputs = 0x05, Outputs = 0x02 };
            CIO io = Found(dio);
            EventCenter.FormActivatedEvent += OnActivated;
            try
            {
                Assert.True(Utility.LoadIO(PlugInPath(io), io, false));
                IPlugin plugin = Assert.Single(Utility.objList);
                Assert.Same(io, plugin.GetIO());
                Assert.Equal("7050", activated);
                Form window = Window("7050");

                Assert.True(plugin.CanUpdate());
                plugin.Update();
                Assert.Equal("10100000", Shown(window, "DI"));
                Assert.Equal("0100000", Shown(window, "DO"));
                Assert.Equal(0, io.failedCnt);
                Assert.True(io.oneLoopTime > 0);

                dio.Inputs = 0x81;
                plugin.Update();
                // 0x81 sets bits 0 and 7, the first and last of the eight inputs.
                Assert.Equal("10000001", Shown(window, "DI"));

                CheckBox do4 = window.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<CheckBox>().Single(c => c.Text == "DO4");
                // OnClick is protected on Control, so it is invoked through reflection to raise
                // the same click a user's would.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(do4, new object[] { EventArgs.Empty });
                plugin.Update();
                // DO4 switched on: 0x02 | 0x10 = 0x12, shown after the next Update.
                Assert.Equal(0x12, dio.Outputs);
                Assert.Equal("0100100", Shown(window, "DO"));

                // CanShutDown is false while the window is open and true once it has closed.
                Assert.False(plugin.CanShutDown());
                window.Close();
                Assert.True(plugin.CanShutDown());
                plugin.Shutdown();
                Assert.True(Utility.RemovePlugIn(io));
                Assert.Empty(Utility.objList);
            }
            finally
            {
                EventCenter.FormActivatedEvent -= OnActivated;
                Close();
            }
        }

        [Fact]
        public void TenFailedExchangesStopTheUpdatesTheMainWindowsTimerShutsThePlugInDownAndTheRowOpensAgain()
        {
            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            main.Show();
            // maxLooptime is static and is put back in finally, as the ticks below may change it.
            double maxLooptime = Var.maxLooptime;
            try
            {
                DigitalIOModule dio = new DigitalIOModule("7050", 2, 7);
                CIO io = Found(dio);
                Assert.True(Utility.LoadIO(PlugInPath(io), io, false));
                IPlugin plugin = Assert.Single(Utility.objList);
                // Holds no modules, so nothing answers and every exchange fails from here on.
                line.Hold();

                MethodInfo tick = main.GetType().GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                int ticks = 0;
                // Ticks until the timer removes the plug-in, capped at 20 so a failing case can't
                // loop forever.
                while (Utility.objList.Count > 0 && ticks < 20)
                {
                    tick.Invoke(main, new object[] { null, EventArgs.Empty });
                    ticks++;
                }

                // each update reads DI and DO: 2 failures a tick, 10 after five ticks; the sixth stops
                Assert.Equal(6, ticks);
                Assert.Equal(10, io.failedCnt);
                Assert.True(io.stopUpdate);
                Assert.Empty(Utility.objList);
                Assert.True(plugin.CanShutDown());
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Text.StartsWith("7050 "));

                // the module answers again and its row is opened again: the same CIO is polled afresh
                line.Hold(dio);
                // The port is reopened before LoadIO, as Found does.
                IOAPI.uart_Open(line.Port);
                Assert.True(Utility.LoadIO(PlugInPath(io), io, false));
                tick.Invoke(main, new object[] { null, EventArgs.Empty });
                // A new plug-in object is polled, and the CIO's failure count and stop flag start
                // afresh.
                Assert.NotSame(plugin, Assert.Single(Utility.objList));
                Assert.Equal(0, io.failedCnt);
                Assert.False(io.stopUpdate);
            }
            finally
            {
                Close();
                Var.maxLooptime = maxLooptime;
                FormDriver.Close(main);
                // Copied into an ArrayList first, because closing a form changes OpenForms.
                foreach (Form f in new System.Collections.ArrayList(Application.OpenForms)) f.Close();
            }
        }

        [Fact]
        public void AnExceptionRaisedWhileAPlugInIsOpenIsShownInItsWindow()
        {
            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            main.Show();
            try
            {
                CIO io = Found(new DigitalIOModule("7050", 2, 7));
                Assert.True(Utility.LoadIO(PlugInPath(io), io, false));

                // Raised through EventCenter with a text and a caption; the open plug-in window
                // must list it as "caption: text".
                EventCenter.Raise("the text", "the caption");

                ListBox events = Window("7050").Controls.OfType<ListBox>().Single();
                Assert.Contains("the caption: the text", events.Items.Cast<string>());
            }
            finally
            {
                Close();
                FormDriver.Close(main);
                foreach (Form f in new System.Collections.ArrayList(Application.OpenForms)) f.Close();
            }
        }
    }
}
