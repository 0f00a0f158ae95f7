/*
 * A borderless, full-size picture form that shows for two seconds after Load and then closes;
 * losing activation also closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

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
      Timer timer = new Timer { Interval = 2000 };
      timer.Tick += delegate { timer.Dispose(); this.Close(); };
      timer.Start();
    }

    private void Startup_Deactivate(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
