namespace LANNOTRA
{
  partial class frm87Pn
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm87Pn));
      this.lbOption = new System.Windows.Forms.Label();
      this.lbModel = new System.Windows.Forms.Label();
      this.lbAddress = new System.Windows.Forms.Label();
      this.lbChecksum = new System.Windows.Forms.Label();
      this.lbBaudrate = new System.Windows.Forms.Label();
      this.cboID = new System.Windows.Forms.ComboBox();
      this.cboAddress = new System.Windows.Forms.ComboBox();
      this.cboChecksum = new System.Windows.Forms.ComboBox();
      this.cboBaudrate = new System.Windows.Forms.ComboBox();
      this.btnOK = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lbOption
      // 
      this.lbOption.AutoSize = true;
      this.lbOption.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.lbOption.Location = new System.Drawing.Point(12, 9);
      this.lbOption.Name = "lbOption";
      this.lbOption.Size = new System.Drawing.Size(132, 16);
      this.lbOption.TabIndex = 0;
      this.lbOption.Text = "Select 87PN Model ";
      // 
      // lbModel
      // 
      this.lbModel.AutoSize = true;
      this.lbModel.Font = new System.Drawing.Font("PMingLiU", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.lbModel.Location = new System.Drawing.Point(12, 45);
      this.lbModel.Name = "lbModel";
      this.lbModel.Size = new System.Drawing.Size(62, 13);
      this.lbModel.TabIndex = 1;
      this.lbModel.Text = "Model ID";
      // 
      // lbAddress
      // 
      this.lbAddress.AutoSize = true;
      this.lbAddress.Font = new System.Drawing.Font("PMingLiU", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.lbAddress.Location = new System.Drawing.Point(12, 74);
      this.lbAddress.Name = "lbAddress";
      this.lbAddress.Size = new System.Drawing.Size(54, 13);
      this.lbAddress.TabIndex = 2;
      this.lbAddress.Text = "Address";
      // 
      // lbChecksum
      // 
      this.lbChecksum.AutoSize = true;
      this.lbChecksum.Font = new System.Drawing.Font("PMingLiU", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.lbChecksum.Location = new System.Drawing.Point(12, 102);
      this.lbChecksum.Name = "lbChecksum";
      this.lbChecksum.Size = new System.Drawing.Size(66, 13);
      this.lbChecksum.TabIndex = 3;
      this.lbChecksum.Text = "Checksum";
      // 
      // lbBaudrate
      // 
      this.lbBaudrate.AutoSize = true;
      this.lbBaudrate.Font = new System.Drawing.Font("PMingLiU", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.lbBaudrate.Location = new System.Drawing.Point(12, 134);
      this.lbBaudrate.Name = "lbBaudrate";
      this.lbBaudrate.Size = new System.Drawing.Size(65, 13);
      this.lbBaudrate.TabIndex = 4;
      this.lbBaudrate.Text = "Baud Rate";
      // 
      // cboID
      // 
      this.cboID.FormattingEnabled = true;
      this.cboID.Items.AddRange(new object[] {
            "RU-87P1",
            "RU-87P2",
            "RU-87P4",
            "RU-87P8",
            "USB-87P1",
            "USB-87P2",
            "USB-87P4",
            "USB-87P8",
            "ET-87P4",
            "ET-87P8"});
      this.cboID.Location = new System.Drawing.Point(104, 42);
      this.cboID.Name = "cboID";
      this.cboID.Size = new System.Drawing.Size(131, 20);
      this.cboID.TabIndex = 5;
      // 
      // cboAddress
      // 
      this.cboAddress.FormattingEnabled = true;
      this.cboAddress.Location = new System.Drawing.Point(104, 71);
      this.cboAddress.Name = "cboAddress";
      this.cboAddress.Size = new System.Drawing.Size(131, 20);
      this.cboAddress.TabIndex = 6;
      // 
      // cboChecksum
      // 
      this.cboChecksum.FormattingEnabled = true;
      this.cboChecksum.Items.AddRange(new object[] {
            "Disable",
            "Enable"});
      this.cboChecksum.Location = new System.Drawing.Point(104, 100);
      this.cboChecksum.Name = "cboChecksum";
      this.cboChecksum.Size = new System.Drawing.Size(131, 20);
      this.cboChecksum.TabIndex = 7;
      // 
      // cboBaudrate
      // 
      this.cboBaudrate.FormattingEnabled = true;
      this.cboBaudrate.Items.AddRange(new object[] {
            "115200",
            "57600",
            "38400",
            "19200",
            "9600",
            "4800",
            "2400",
            "1200"});
      this.cboBaudrate.Location = new System.Drawing.Point(104, 131);
      this.cboBaudrate.Name = "cboBaudrate";
      this.cboBaudrate.Size = new System.Drawing.Size(131, 20);
      this.cboBaudrate.TabIndex = 8;
      // 
      // btnOK
      // 
      this.btnOK.Font = new System.Drawing.Font("PMingLiU", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.btnOK.Location = new System.Drawing.Point(261, 118);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(69, 33);
      this.btnOK.TabIndex = 9;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // frm87Pn
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(342, 170);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.cboBaudrate);
      this.Controls.Add(this.cboChecksum);
      this.Controls.Add(this.cboAddress);
      this.Controls.Add(this.cboID);
      this.Controls.Add(this.lbBaudrate);
      this.Controls.Add(this.lbChecksum);
      this.Controls.Add(this.lbAddress);
      this.Controls.Add(this.lbModel);
      this.Controls.Add(this.lbOption);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frm87Pn";
      this.Text = "87PN Series Off-Line Configure";
      this.Load += new System.EventHandler(this.frm87Pn_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label lbOption;
    private System.Windows.Forms.Label lbModel;
    private System.Windows.Forms.Label lbAddress;
    private System.Windows.Forms.Label lbChecksum;
    private System.Windows.Forms.Label lbBaudrate;
    private System.Windows.Forms.ComboBox cboID;
    private System.Windows.Forms.ComboBox cboAddress;
    private System.Windows.Forms.ComboBox cboChecksum;
    private System.Windows.Forms.ComboBox cboBaudrate;
    private System.Windows.Forms.Button btnOK;
  }
}
