/*
 * A borderless, full-size picture form that shows for two seconds after Load and then closes;
 * losing activation also closes it.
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
      System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 2000 };
      timer.Tick += delegate { timer.Dispose(); this.Close(); };
      timer.Start();
    }

    private void Startup_Deactivate(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
