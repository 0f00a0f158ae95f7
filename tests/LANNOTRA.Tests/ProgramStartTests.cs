/*
 * Starts the main window, the picture form and the saved search option the way the program does,
 * and checks what each shows. The main-window tests read private controls by reflection and close
 * the forms at the end. The device-change test needs the socat tool to make a pseudo-terminal
 * appear under /dev/ttyUSB<n> while it runs.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    public class ProgramStartTests
    {
        /// <summary>
        /// Reads a private instance field by name through reflection and casts it to T. A name with
        /// no such field ends in an exception, because GetField then gives null.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void MainWindowShowsItsToolbarTheEmptyModuleListAndThePort()
        {
            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            main.Show();
            Application.DoEvents();

            ListView lstV = Field<ListView>(main, "lstV");
            Assert.Equal(new[] { "ID", "Address", "Baud Rate", "Checksum", "Format", "Status", "Description" },
                System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<ColumnHeader>(lstV.Columns), c => c.Text)));
            Assert.Empty(lstV.Items);
            // Checks for at least ten toolbar buttons, not an exact count.
            Assert.True(Field<ToolBar>(main, "searchBar").Buttons.Count >= 10);
            Assert.Equal("COM:" + Utility.sOption.portNumber, Field<StatusBar>(main, "statusBar").Text);

            FormDriver.Close(main);
            // OpenForms is copied first because closing a form removes it from the collection
            // being walked.
            foreach (Form f in new System.Collections.ArrayList(Application.OpenForms)) f.Close();
        }

        [Fact]
        public void ADeviceChangeMessageReloadsThePortList()
        {
            // Port number in the range 100 to 999, taken from the process id. For example, id 1000
            // gives 100 + 1450 % 900 = 650, so runs with different ids usually use different
            // device names.
            short port = (short)(100 + (System.Diagnostics.Process.GetCurrentProcess().Id + 450) % 900);
            File.Delete("/dev/ttyUSB" + port);
            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            System.Diagnostics.Process socat = System.Diagnostics.Process.Start("socat",
                string.Format("pty,link=/dev/ttyUSB{0},rawer pty,link=/tmp/devchange-{0},rawer", port));
            // Waits at most 50 × 20 ms = 1 s for socat to create the link.
            for (int i = 0; i < 50 && !File.Exists("/dev/ttyUSB" + port); i++)
                System.Threading.Thread.Sleep(20);
            try
            {
                // The port list was loaded before the device existed, so the port is not known
                // yet.
                Assert.Null(IOAPI.GetPacCOM(port));
                // The message is built on the form's handle with zero parameters and passed
                // straight to the protected WndProc.
                Message m = Message.Create(main.Handle, 537, System.IntPtr.Zero, System.IntPtr.Zero);
                typeof(DCON_Utility_PC.frmMain).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(main, new object[] { m });
                Assert.Equal("/dev/ttyUSB" + port, IOAPI.GetPacCOM(port).comPath);
            }
            finally
            {
                // Stops socat and removes both links even when an assertion failed.
                socat.Kill();
                File.Delete("/dev/ttyUSB" + port);
                File.Delete("/tmp/devchange-" + port);
                FormDriver.Close(main);
            }
        }

        [Fact]
        public void ASavedPortThatIsNotListedFallsBackToTheFirstListedPort()
        {
            // Two listed ports, COM7 and COM9; the saved port 3 is not among them.
            IOAPI.pacPortList.Clear();
            IOAPI.pacPortList.Add(new pacCOM { portName = "COM7", portNum = 7, comPath = "/dev/ttyUSB7" });
            IOAPI.pacPortList.Add(new pacCOM { portName = "COM9", portNum = 9, comPath = "/dev/ttyUSB9" });
            Directory.CreateDirectory(Path.Combine(Platform.GetAppPath(), "system"));
            Utility.sOption.portNumber = 3;
            Document.SaveSearchOption();

            Document.LoadSearchOption();
            // An unlisted saved port falls back to the first listed one, 7.
            Assert.Equal(7, Utility.sOption.portNumber);

            Utility.sOption.portNumber = 9;
            Document.SaveSearchOption();
            Document.LoadSearchOption();
            // A port that is listed is kept as saved.
            Assert.Equal(9, Utility.sOption.portNumber);
            IOAPI.pacPortList.Clear();
        }

        [Fact]
        public void ThePictureFormIsShownAndClosesAfterTwoSeconds()
        {
            DCON_Utility_PC.frmBMP picture = new DCON_Utility_PC.frmBMP();
            picture.Show();
            Application.DoEvents();

            Assert.True(picture.Visible);
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // Pumps messages so the form's own timing can close it, giving up after 5 s.
            while (!picture.IsDisposed && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            Assert.True(picture.IsDisposed);
            // The close must come near two seconds, between 1.5 s and 2.5 s.
            Assert.InRange(watch.ElapsedMilliseconds, 1500, 2500);
        }
    }
}
