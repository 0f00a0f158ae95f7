/*
 * A borderless, full-size picture form that blocks its thread for two seconds during Load and then
 * closes; losing activation also closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace DCON_Utility_PC
{
  public partial class frmBMP : Form
  {
    Image theImage;

    PictureBox pBox;

    public frmBMP()
    {
      InitializeComponent();
    }

    private void frmBMP_Load(object sender, EventArgs e)
    {
      Thread.Sleep(2000);
      this.Close();
    }

    private void Startup_Deactivate(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
