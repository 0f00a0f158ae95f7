/*
 * Entry point: enables visual styles and runs frmMain as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace DCON_Utility_PC
{
  static class Program
  {

    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new frmMain());
    }
  }
}
