/*
 * Drives the offline path that loads a module plug-in for an expansion unit, and the duplicate
 * check in Utility.LoadIO. Both paths add to the shared static Utility.objList and open a window
 * whose caption starts with the unit ID. Each test therefore ends by shutting down and clearing
 * that list in Close. The plug-in tests attach a do-nothing handler to
 * EventCenter.FormActivatedEvent while they run and detach it in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The module plug-in loaded offline for an 87PN unit from frm87Pn, and the check in
    /// Utility.LoadIO that keeps one plug-in per module.
    /// </summary>
    public class OfflineUnitPlugInTests
    {
        /// <summary>
        /// Calls Shutdown on every loaded plug-in before clearing Utility.objList. The next test
        /// relies on the list starting empty, as its Assert.Empty and Assert.Single checks show.
        /// </summary>
        static void Close()
        {
            foreach (IPlugin plugin in Utility.objList)
                plugin.Shutdown();
            Utility.objList.Clear();
        }

        static void OnActivated(string id, IntPtr handle) { }

        /// <summary>
        /// Counts open forms whose caption is the ID followed by a space. For "USB-87P8", a caption
        /// "USB-87P8 x" counts but "USB-87P80" does not.
        /// </summary>
        static int Windows(string id)
        {
            return Application.OpenForms.Cast<Form>().Count(f => f.Text.StartsWith(id + " "));
        }

        [Fact]
        public void OKOnThe87PNFormLoadsTheChosenUnitsPlugInOfflineWithoutOpeningAPort()
        {
            // Interface count before the click. It is compared again at the end to show the
            // offline load opened no port.
            int ports = IOAPI.InterfaceContainer.Count;
            EventCenter.FormActivatedEvent += OnActivated;
            frm87Pn frm = new frm87Pn();
            try
            {
                frm.Show();
                ComboBox cboID = (ComboBox)frm.Controls["cboID"];
                cboID.SelectedItem = "USB-87P8";
                // btnOK_Click is private, so it is reached by reflection with a null sender.
                typeof(frm87Pn).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { null, EventArgs.Empty });

                IPlugin plugin = Assert.Single(Utility.objList);
                CIO io = plugin.GetIO();
                Assert.Equal("USB-87P8", io.module.ID);
                Assert.True(io.isOffline);
                Assert.Equal("UI_Module", io.module.moduleDLL);
                Assert.Equal(8, io.module.slotCount);
                Assert.Equal(1, Windows("USB-87P8"));
                // An Update on the offline plug-in must not count a failed exchange.
                plugin.Update();
                Assert.Equal(0, io.failedCnt);
                Assert.Equal(ports, IOAPI.InterfaceContainer.Count);
            }
            finally
            {
                EventCenter.FormActivatedEvent -= OnActivated;
                Close();
                frm.Dispose();
            }
        }

        [Fact]
        public void OKWithTheModelTextClearedLoadsNothingAndLeavesTheFormOpen()
        {
            frm87Pn frm = new frm87Pn();
            try
            {
                frm.Show();
                ((ComboBox)frm.Controls["cboID"]).Text = "";
                // With the model text empty, the click loads nothing and the form stays visible
                // instead of closing.
                typeof(frm87Pn).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { null, EventArgs.Empty });

                Assert.Empty(Utility.objList);
                Assert.True(frm.Visible);
            }
            finally
            {
                Close();
                frm.Dispose();
            }
        }

        /// <summary>
        /// Builds a new CIO for an RU-87P4 at the given address with Var.USE_BAUDRATE_115200, 8
        /// data bits and 1 stop bit, then LoadModuleINI fills its module by ID. Each call returns a
        /// separate object, so two calls with one address are equal in content but not the same
        /// instance.
        /// </summary>
        static CIO Unit(short address)
        {
            CIO io = new CIO();
            io.module.ID = "RU-87P4";
            io.module.moduleType = -1;
            io.netAddress = address;
            io.useBaudrate = Var.USE_BAUDRATE_115200;
            io.useDataBit = 8;
            io.useStopBit = 1;
            Document.LoadModuleINI(io.module.ID, ref io);
            return io;
        }

        [Fact]
        public void ASecondLoadIOOfAnEqualModuleAddsNoPlugInAndAnotherAddressAddsOne()
        {
            string path = Platform.GetAppPath() + @"\system\ioLib\UI_Module.dll";
            EventCenter.FormActivatedEvent += OnActivated;
            try
            {
                Assert.True(Utility.LoadIO(path, Unit(1), true));
                // A second, separate CIO at address 1 still returns true but adds neither a
                // plug-in nor a second window.
                Assert.True(Utility.LoadIO(path, Unit(1), true));
                Assert.Single(Utility.objList);
                Assert.Equal(1, Windows("RU-87P4"));

                // Address 2 counts as another module and adds a second plug-in.
                Assert.True(Utility.LoadIO(path, Unit(2), true));
                Assert.Equal(2, Utility.objList.Count);
            }
            finally
            {
                EventCenter.FormActivatedEvent -= OnActivated;
                Close();
            }
        }
    }
}
