/*
 * Edits the shared serial search options held in Utility.sOption. On load it reads the saved
 * options, fills the port list from IOAPI.pacPortList and maps each stored baud code onto a check
 * box, then collects the form's English screen texts and applies any translated ones. On OK it
 * writes every control back into Utility.sOption, tries to open the chosen port, saves the options
 * only when that open returns 0, reloads them and closes. The form's CIO instance gIO carries the
 * module ID, the tool settings and the name/value text lists that the two text helpers fill and
 * read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LANNOTRA;

namespace DCON_Utility_PC
{
	/// <summary>
	/// Serial port search options dialog.
	/// </summary>
	public class frmComportOption : System.Windows.Forms.Form
	{
        private System.Windows.Forms.TabControl tabOption;
        private System.Windows.Forms.TabPage tbBaud;
        /// <summary>
        /// Each baudN box stands for baud code N, the value kept in Utility.sOption.baudrate; Load
        /// and OK both index an array by that code, so codes 3 to 10 map to 1200 up to 115200 as
        /// the box texts show.
        /// </summary>
        private System.Windows.Forms.CheckBox baud3;
        private System.Windows.Forms.CheckBox baud4;
        private System.Windows.Forms.CheckBox baud5;
        private System.Windows.Forms.CheckBox baud6;
        private System.Windows.Forms.CheckBox baud7;
        private System.Windows.Forms.CheckBox baud8;
        private System.Windows.Forms.CheckBox baud9;
        private System.Windows.Forms.CheckBox baud10;
        private System.Windows.Forms.TabPage tbProtocol;
        /// <summary>
        /// The protocol boxes, like the checksum and format boxes below, are independent check
        /// boxes, so any combination, including none, can be chosen, and each is stored in its own
        /// flag.
        /// </summary>
        private System.Windows.Forms.CheckBox ascii;
        private System.Windows.Forms.CheckBox rtu;
        private System.Windows.Forms.CheckBox dcon;
        private System.Windows.Forms.TabPage tbChecksum;
        private System.Windows.Forms.CheckBox check1;
        private System.Windows.Forms.CheckBox check0;
        private System.Windows.Forms.TabPage tbParity;
        private System.Windows.Forms.TabPage tbRTS;
        /// <summary>
        /// rts0 sits on the RTS tab, which Load removes from the tab control; the box still exists,
        /// gets its value from the loaded options and is written back on OK.
        /// </summary>
        private System.Windows.Forms.CheckBox rts0;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboComport;
        private System.Windows.Forms.TextBox txtTimeout;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox ckVisionBox;
        private System.Windows.Forms.CheckBox n81;
        private System.Windows.Forms.CheckBox n82;
        private System.Windows.Forms.CheckBox e81;
        private System.Windows.Forms.CheckBox o81;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Per-form CIO object whose ID, tool settings and uiName/uiValue lists are filled by the
        /// Document helpers and read by the text walk.
        /// </summary>
        LANNOTRA.CIO gIO = new LANNOTRA.CIO();

        /// <summary>
        /// The module ID is set before Document.LoadToolINI receives gIO by reference, so that call
        /// already sees it; the controls are built afterwards.
        /// </summary>
        public frmComportOption()
        {
            gIO.module.ID = "ComportOption";

            Document.LoadToolINI(ref gIO);

            InitializeComponent();
        }
		/// <summary>
		/// Dispose of the form
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the controls go with the form through
			// the base call.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Defaults set here (115200 and 9600, DCON, checksum disabled, all four formats, 200 ms)
        /// are only what shows before Load overwrites them from the saved options.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmComportOption));
            this.tabOption = new System.Windows.Forms.TabControl();
            this.tbBaud = new System.Windows.Forms.TabPage();
            this.baud3 = new System.Windows.Forms.CheckBox();
            this.baud4 = new System.Windows.Forms.CheckBox();
            this.baud5 = new System.Windows.Forms.CheckBox();
            this.baud6 = new System.Windows.Forms.CheckBox();
            this.baud7 = new System.Windows.Forms.CheckBox();
            this.baud8 = new System.Windows.Forms.CheckBox();
            this.baud9 = new System.Windows.Forms.CheckBox();
            this.baud10 = new System.Windows.Forms.CheckBox();
            this.tbProtocol = new System.Windows.Forms.TabPage();
            this.ascii = new System.Windows.Forms.CheckBox();
            this.rtu = new System.Windows.Forms.CheckBox();
            this.dcon = new System.Windows.Forms.CheckBox();
            this.tbChecksum = new System.Windows.Forms.TabPage();
            this.check1 = new System.Windows.Forms.CheckBox();
            this.check0 = new System.Windows.Forms.CheckBox();
            this.tbParity = new System.Windows.Forms.TabPage();
            this.o81 = new System.Windows.Forms.CheckBox();
            this.e81 = new System.Windows.Forms.CheckBox();
            this.n82 = new System.Windows.Forms.CheckBox();
            this.n81 = new System.Windows.Forms.CheckBox();
            this.tbRTS = new System.Windows.Forms.TabPage();
            this.ckVisionBox = new System.Windows.Forms.CheckBox();
            this.rts0 = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cboComport = new System.Windows.Forms.ComboBox();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tabOption.SuspendLayout();
            this.tbBaud.SuspendLayout();
            this.tbProtocol.SuspendLayout();
            this.tbChecksum.SuspendLayout();
            this.tbParity.SuspendLayout();
            this.tbRTS.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabOption
            // 
            this.tabOption.Controls.Add(this.tbBaud);
            this.tabOption.Controls.Add(this.tbProtocol);
            this.tabOption.Controls.Add(this.tbChecksum);
            this.tabOption.Controls.Add(this.tbParity);
            this.tabOption.Controls.Add(this.tbRTS);
            this.tabOption.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.tabOption.Location = new System.Drawing.Point(9, 73);
            this.tabOption.Name = "tabOption";
            this.tabOption.SelectedIndex = 0;
            this.tabOption.Size = new System.Drawing.Size(495, 142);
            this.tabOption.TabIndex = 20;
            // 
            // tbBaud
            // 
            this.tbBaud.Controls.Add(this.baud3);
            this.tbBaud.Controls.Add(this.baud4);
            this.tbBaud.Controls.Add(this.baud5);
            this.tbBaud.Controls.Add(this.baud6);
            this.tbBaud.Controls.Add(this.baud7);
            this.tbBaud.Controls.Add(this.baud8);
            this.tbBaud.Controls.Add(this.baud9);
            this.tbBaud.Controls.Add(this.baud10);
            this.tbBaud.Location = new System.Drawing.Point(4, 28);
            this.tbBaud.Name = "tbBaud";
            this.tbBaud.Size = new System.Drawing.Size(487, 110);
            this.tbBaud.TabIndex = 0;
            this.tbBaud.Text = "Baud Rate";
            // 
            // baud3
            // 
            this.baud3.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud3.Location = new System.Drawing.Point(310, 65);
            this.baud3.Name = "baud3";
            this.baud3.Size = new System.Drawing.Size(80, 28);
            this.baud3.TabIndex = 34;
            this.baud3.Text = "1200";
            // 
            // baud4
            // 
            this.baud4.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud4.Location = new System.Drawing.Point(217, 65);
            this.baud4.Name = "baud4";
            this.baud4.Size = new System.Drawing.Size(80, 28);
            this.baud4.TabIndex = 33;
            this.baud4.Text = "2400";
            // 
            // baud5
            // 
            this.baud5.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud5.Location = new System.Drawing.Point(120, 65);
            this.baud5.Name = "baud5";
            this.baud5.Size = new System.Drawing.Size(80, 28);
            this.baud5.TabIndex = 32;
            this.baud5.Text = "4800";
            // 
            // baud6
            // 
            this.baud6.Checked = true;
            this.baud6.CheckState = System.Windows.Forms.CheckState.Checked;
            this.baud6.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud6.Location = new System.Drawing.Point(25, 65);
            this.baud6.Name = "baud6";
            this.baud6.Size = new System.Drawing.Size(89, 28);
            this.baud6.TabIndex = 31;
            this.baud6.Text = "9600";
            // 
            // baud7
            // 
            this.baud7.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud7.Location = new System.Drawing.Point(310, 16);
            this.baud7.Name = "baud7";
            this.baud7.Size = new System.Drawing.Size(80, 28);
            this.baud7.TabIndex = 30;
            this.baud7.Text = "19200";
            // 
            // baud8
            // 
            this.baud8.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud8.Location = new System.Drawing.Point(217, 16);
            this.baud8.Name = "baud8";
            this.baud8.Size = new System.Drawing.Size(80, 28);
            this.baud8.TabIndex = 29;
            this.baud8.Text = "38400";
            // 
            // baud9
            // 
            this.baud9.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud9.Location = new System.Drawing.Point(120, 16);
            this.baud9.Name = "baud9";
            this.baud9.Size = new System.Drawing.Size(80, 28);
            this.baud9.TabIndex = 28;
            this.baud9.Text = "57600";
            // 
            // baud10
            // 
            this.baud10.Checked = true;
            this.baud10.CheckState = System.Windows.Forms.CheckState.Checked;
            this.baud10.Font = new System.Drawing.Font("Tahoma", 12F);
            this.baud10.Location = new System.Drawing.Point(25, 16);
            this.baud10.Name = "baud10";
            this.baud10.Size = new System.Drawing.Size(89, 28);
            this.baud10.TabIndex = 27;
            this.baud10.Text = "115200";
            // 
            // tbProtocol
            // 
            this.tbProtocol.Controls.Add(this.ascii);
            this.tbProtocol.Controls.Add(this.rtu);
            this.tbProtocol.Controls.Add(this.dcon);
            this.tbProtocol.Location = new System.Drawing.Point(4, 28);
            this.tbProtocol.Name = "tbProtocol";
            this.tbProtocol.Size = new System.Drawing.Size(487, 110);
            this.tbProtocol.TabIndex = 1;
            this.tbProtocol.Text = "Protocol";
            // 
            // ascii
            // 
            this.ascii.Font = new System.Drawing.Font("Tahoma", 12F);
            this.ascii.Location = new System.Drawing.Point(319, 28);
            this.ascii.Name = "ascii";
            this.ascii.Size = new System.Drawing.Size(148, 28);
            this.ascii.TabIndex = 9;
            this.ascii.Text = "Modbus ASCII";
            // 
            // rtu
            // 
            this.rtu.Font = new System.Drawing.Font("Tahoma", 12F);
            this.rtu.Location = new System.Drawing.Point(164, 28);
            this.rtu.Name = "rtu";
            this.rtu.Size = new System.Drawing.Size(120, 28);
            this.rtu.TabIndex = 8;
            this.rtu.Text = "Modbus RTU";
            // 
            // dcon
            // 
            this.dcon.Checked = true;
            this.dcon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dcon.Font = new System.Drawing.Font("Tahoma", 12F);
            this.dcon.Location = new System.Drawing.Point(41, 28);
            this.dcon.Name = "dcon";
            this.dcon.Size = new System.Drawing.Size(120, 28);
            this.dcon.TabIndex = 7;
            this.dcon.Text = "DCON";
            // 
            // tbChecksum
            // 
            this.tbChecksum.Controls.Add(this.check1);
            this.tbChecksum.Controls.Add(this.check0);
            this.tbChecksum.Location = new System.Drawing.Point(4, 28);
            this.tbChecksum.Name = "tbChecksum";
            this.tbChecksum.Size = new System.Drawing.Size(487, 110);
            this.tbChecksum.TabIndex = 2;
            this.tbChecksum.Text = "Checksum";
            // 
            // check1
            // 
            this.check1.Font = new System.Drawing.Font("Tahoma", 12F);
            this.check1.Location = new System.Drawing.Point(266, 33);
            this.check1.Name = "check1";
            this.check1.Size = new System.Drawing.Size(180, 28);
            this.check1.TabIndex = 6;
            this.check1.Text = "Checksum Enabled";
            // 
            // check0
            // 
            this.check0.Checked = true;
            this.check0.CheckState = System.Windows.Forms.CheckState.Checked;
            this.check0.Font = new System.Drawing.Font("Tahoma", 12F);
            this.check0.Location = new System.Drawing.Point(39, 33);
            this.check0.Name = "check0";
            this.check0.Size = new System.Drawing.Size(180, 28);
            this.check0.TabIndex = 5;
            this.check0.Text = "Checksum Disabled";
            // 
            // tbParity
            // 
            this.tbParity.Controls.Add(this.o81);
            this.tbParity.Controls.Add(this.e81);
            this.tbParity.Controls.Add(this.n82);
            this.tbParity.Controls.Add(this.n81);
            this.tbParity.Location = new System.Drawing.Point(4, 28);
            this.tbParity.Name = "tbParity";
            this.tbParity.Size = new System.Drawing.Size(487, 110);
            this.tbParity.TabIndex = 3;
            this.tbParity.Text = "Format";
            // 
            // o81
            // 
            this.o81.AutoSize = true;
            this.o81.Checked = true;
            this.o81.CheckState = System.Windows.Forms.CheckState.Checked;
            this.o81.Location = new System.Drawing.Point(348, 39);
            this.o81.Name = "o81";
            this.o81.Size = new System.Drawing.Size(70, 23);
            this.o81.TabIndex = 24;
            this.o81.Text = "O,8,1";
            this.o81.UseVisualStyleBackColor = true;
            // 
            // e81
            // 
            this.e81.AutoSize = true;
            this.e81.Checked = true;
            this.e81.CheckState = System.Windows.Forms.CheckState.Checked;
            this.e81.Location = new System.Drawing.Point(249, 39);
            this.e81.Name = "e81";
            this.e81.Size = new System.Drawing.Size(68, 23);
            this.e81.TabIndex = 23;
            this.e81.Text = "E,8,1";
            this.e81.UseVisualStyleBackColor = true;
            // 
            // n82
            // 
            this.n82.AutoSize = true;
            this.n82.Checked = true;
            this.n82.CheckState = System.Windows.Forms.CheckState.Checked;
            this.n82.Location = new System.Drawing.Point(151, 39);
            this.n82.Name = "n82";
            this.n82.Size = new System.Drawing.Size(70, 23);
            this.n82.TabIndex = 22;
            this.n82.Text = "N,8,2";
            this.n82.UseVisualStyleBackColor = true;
            // 
            // n81
            // 
            this.n81.AutoSize = true;
            this.n81.Checked = true;
            this.n81.CheckState = System.Windows.Forms.CheckState.Checked;
            this.n81.Location = new System.Drawing.Point(33, 39);
            this.n81.Name = "n81";
            this.n81.Size = new System.Drawing.Size(70, 23);
            this.n81.TabIndex = 21;
            this.n81.Text = "N,8,1";
            this.n81.UseVisualStyleBackColor = true;
            // 
            // tbRTS
            // 
            this.tbRTS.Controls.Add(this.ckVisionBox);
            this.tbRTS.Controls.Add(this.rts0);
            this.tbRTS.Location = new System.Drawing.Point(4, 28);
            this.tbRTS.Name = "tbRTS";
            this.tbRTS.Size = new System.Drawing.Size(487, 110);
            this.tbRTS.TabIndex = 4;
            this.tbRTS.Text = "RTS for RS-485 ";
            // 
            // ckVisionBox
            // 
            this.ckVisionBox.Font = new System.Drawing.Font("Tahoma", 12F);
            this.ckVisionBox.Location = new System.Drawing.Point(243, 34);
            this.ckVisionBox.Name = "ckVisionBox";
            this.ckVisionBox.Size = new System.Drawing.Size(188, 28);
            this.ckVisionBox.TabIndex = 6;
            this.ckVisionBox.Text = "Set RTS (Vision Box)";
            // 
            // rts0
            // 
            this.rts0.Font = new System.Drawing.Font("Tahoma", 12F);
            this.rts0.Location = new System.Drawing.Point(19, 34);
            this.rts0.Name = "rts0";
            this.rts0.Size = new System.Drawing.Size(188, 28);
            this.rts0.TabIndex = 5;
            this.rts0.Text = "RTS_Control_Toggle";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 12F);
            this.label3.Location = new System.Drawing.Point(252, 7);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 21);
            this.label3.TabIndex = 21;
            this.label3.Text = " Timeout";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F);
            this.label2.Location = new System.Drawing.Point(28, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(154, 21);
            this.label2.TabIndex = 22;
            this.label2.Text = "COM Port";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cboComport
            // 
            this.cboComport.Font = new System.Drawing.Font("Tahoma", 12F);
            this.cboComport.Location = new System.Drawing.Point(9, 31);
            this.cboComport.Name = "cboComport";
            this.cboComport.Size = new System.Drawing.Size(200, 27);
            this.cboComport.TabIndex = 26;
            // 
            // txtTimeout
            // 
            this.txtTimeout.Font = new System.Drawing.Font("Tahoma", 12F);
            this.txtTimeout.Location = new System.Drawing.Point(252, 31);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(79, 27);
            this.txtTimeout.TabIndex = 25;
            this.txtTimeout.Text = "200";
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.btnCancel.Location = new System.Drawing.Point(138, 221);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(73, 33);
            this.btnCancel.TabIndex = 24;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.btnOK.Location = new System.Drawing.Point(28, 221);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(73, 33);
            this.btnOK.TabIndex = 23;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F);
            this.label1.Location = new System.Drawing.Point(337, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 19);
            this.label1.TabIndex = 27;
            this.label1.Text = "ms";
            // 
            // frmComportOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 273);
            this.Controls.Add(this.tabOption);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cboComport);
            this.Controls.Add(this.txtTimeout);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmComportOption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Comport Option";
            this.Load += new System.EventHandler(this.frmComportOption_Load);
            this.tabOption.ResumeLayout(false);
            this.tbBaud.ResumeLayout(false);
            this.tbProtocol.ResumeLayout(false);
            this.tbChecksum.ResumeLayout(false);
            this.tbParity.ResumeLayout(false);
            this.tbParity.PerformLayout();
            this.tbRTS.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The order matters: options are loaded before the controls are set from them, the RTS tab
        /// is removed before texts are collected, and the English texts are collected before
        /// translated ones replace them.
        /// </summary>
        private void frmComportOption_Load(object sender, System.EventArgs e)
        {
            Document.LoadSearchOption();
            // Slots 0 to 2 are null so that an array index equals the stored baud code; for
            // example a stored code 6 checks baud6 (9600).
            CheckBox[] baudrateCheck = new CheckBox[11] {
                null, null, null,
                baud3,
                baud4,
                baud5,
                baud6,
                baud7,
                baud8,
                baud9,
                baud10
            };
            int iCom = 0;
            // The saved port number is turned into a name such as "COM3" to find the matching list
            // entry.
            string name = string.Empty, currentName = "COM" + Utility.sOption.portNumber.ToString();
            if (IOAPI.pacPortList.Count > 0)
            {
                foreach (pacCOM pc in IOAPI.pacPortList)
                {
                    if (pc.isBackplaneCOM)
                        cboComport.Items.Add(pc.portName + "[Backplane]");
                    else
                        cboComport.Items.Add(pc.portName);

                    // The comparison uses the bare port name, so a backplane entry is matched even
                    // though its list text has "[Backplane]" appended; iCom tracks the list
                    // position of each added entry.
                    if (pc.portName == currentName)
                        cboComport.SelectedIndex = iCom;

                    iCom++;
                }

                // With no match the first port is selected; if the port list is empty nothing is
                // added and the selection stays at -1.
                if (cboComport.SelectedIndex == -1)
                    cboComport.SelectedIndex = 0;
            }
            txtTimeout.Text = Utility.sOption.useTimeout.ToString();
            // All boxes are cleared first, so only codes present in the saved list end up checked,
            // overriding the designer defaults.
            for (int i = 3; i <= 10; i++)
                baudrateCheck[i].Checked = false;
            for (iCom = 0; iCom < Utility.sOption.baudrate.Count; iCom++)
            {
                // Codes below 3 have no box (the array holds null there) and are skipped.
                int bra = Convert.ToInt32(Utility.sOption.baudrate[iCom]); if (bra < 3) continue;
                baudrateCheck[bra].Checked = true;
            }
            check0.Checked = Utility.sOption.noChecksum;
            check1.Checked = Utility.sOption.needChecksum;
            dcon.Checked = Utility.sOption.useDCON;
            rtu.Checked = Utility.sOption.useRTU;
            ascii.Checked = Utility.sOption.useASCII;
            n81.Checked = Utility.sOption.useN81;
            n82.Checked = Utility.sOption.useN82;
            e81.Checked = Utility.sOption.useEven;
            o81.Checked = Utility.sOption.useOdd;
            rts0.Checked = Utility.sOption.needRTSToggle;
            // Index 4 is tbRTS, the fifth page added, so its options are hidden, and because this
            // runs before GetUIText its texts are not collected either.
            tabOption.TabPages.RemoveAt(4);
            GetUIText();
			// The flag is set before Document.SaveUILanguage is called, and saving only happens
			// while gIO.LangSaved is false.
			if(!gIO.LangSaved){
				gIO.LangSaved = true;
				Document.SaveUILanguage(gIO, "English",gIO.uiName, gIO.uiValue,false);
			}
			LoadUIText();
        }
        /// <summary>
        /// Translates visible texts: a control whose trimmed text equals an entry in gIO.uiName
        /// gets the uiValue at the same position, so both lists must be parallel and equally long.
        /// </summary>
        private void LoadUIText()
        {
            // flag is the running index into gIO.uiName and is reset to 0 before each control's
            // search; for example, a match on the third entry sets the text to gIO.uiValue[2].
            int flag = 0;

            Document.LoadUIText(ref gIO);
            try
            {
                // An empty name list leaves every text as designed.
                if (gIO.uiName.Count == 0)
                    return;
                foreach (System.Windows.Forms.Control ctrlForm in this.Controls)
                {
                    if (ctrlForm is System.Windows.Forms.ComboBox)
                        continue;

                    if (ctrlForm is System.Windows.Forms.TextBox)
                        continue;

                    if (ctrlForm is System.Windows.Forms.RichTextBox)
                        continue;

                    // Tab pages are matched by their caption, then their child controls are
                    // walked, with one further level for a tab control nested inside a page.
                    if (ctrlForm is TabControl)
                    {
                        TabControl ctrlTab = (TabControl)ctrlForm;
                        for (int i = 0; i < ctrlTab.TabPages.Count; i++)
                        {
                            flag = 0;
                            foreach (string str in gIO.uiName)
                            {
                                string strName = str;
                                if (ctrlTab.TabPages[i].Text.Trim() == strName)
                                {
                                    ctrlTab.TabPages[i].Text = gIO.uiValue[flag];
                                    // Only the first matching entry is used; later duplicates of
                                    // the same text are ignored.
                                    break;
                                }
                                flag++;
                            }
                            foreach (System.Windows.Forms.Control ctrlChild1 in ctrlTab.TabPages[i].Controls)
                            {
                                if (ctrlChild1 is System.Windows.Forms.ComboBox)
                                    continue;

                                if (ctrlChild1 is System.Windows.Forms.TextBox)
                                    continue;

                                if (ctrlChild1 is System.Windows.Forms.NumericUpDown)
                                    continue;

                                if (ctrlChild1 is System.Windows.Forms.ListBox)
                                    continue;

                                if (ctrlChild1 is TabControl)
                                {
                                    TabControl ctrlChildTab = (TabControl)ctrlChild1;
                                    for (int j = 0; j < ctrlChildTab.TabPages.Count; j++)
                                    {
                                        flag = 0;
                                        foreach (string str in gIO.uiName)
                                        {
                                            string strName = str;
                                            if (ctrlChildTab.TabPages[j].Text.Trim() == strName)
                                            {
                                                ctrlChildTab.TabPages[j].Text = gIO.uiValue[flag];
                                                break;
                                            }
                                            flag++;
                                        }
                                        foreach (System.Windows.Forms.Control ctrlChild2 in ctrlChildTab.TabPages[j].Controls)
                                        {
                                            if (ctrlChild2 is System.Windows.Forms.ComboBox)
                                                continue;

                                            if (ctrlChild2 is System.Windows.Forms.TextBox)
                                                continue;

                                            if (ctrlChild2 is System.Windows.Forms.NumericUpDown)
                                                continue;

                                            if (ctrlChild2 is System.Windows.Forms.ListBox)
                                                continue;

                                            flag = 0;
                                            foreach (string str in gIO.uiName)
                                            {
                                                string strName = str;
                                                if (ctrlChild2.Text.Trim() == strName)
                                                {
                                                    ctrlChild2.Text = gIO.uiValue[flag];
                                                    break;
                                                }
                                                flag++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    flag = 0;
                                    foreach (string str in gIO.uiName)
                                    {
                                        string strName = str;
                                        if (ctrlChild1.Text.Trim() == strName)
                                        {
                                            ctrlChild1.Text = gIO.uiValue[flag];
                                            break;
                                        }
                                        flag++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other top-level controls such as labels and buttons are matched
                        // directly; input controls are skipped so their values are never replaced.
                        if (ctrlForm is System.Windows.Forms.ListBox)
                            continue;

                        flag = 0;
                        foreach (string str in gIO.uiName)
                        {
                            string strName = str;
                            if (ctrlForm.Text.Trim() == strName)
                            {
                                ctrlForm.Text = gIO.uiValue[flag];
                                break;
                            }
                            flag++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception stops the walk and is only reported through EventCenter; texts
                // already replaced stay replaced.
                EventCenter.Raise(e.Message, "Exception at LoadUILanguage");
            }
        }
        /// <summary>
        /// Collects the current English texts as name/text pairs into gIO through
        /// Document.AddUITextToIO, walking the same control levels and skipping the same input
        /// controls as LoadUIText.
        /// </summary>
        private void GetUIText()
        {
            string UIName = string.Empty;
            string UIText = string.Empty;
            string UIOldText = string.Empty;
            try
            {
                foreach (System.Windows.Forms.Control ctrlForm in this.Controls)
                {
                    if (ctrlForm is System.Windows.Forms.ComboBox)
                        continue;

                    if (ctrlForm is System.Windows.Forms.TextBox)
                        continue;

                    if (ctrlForm is System.Windows.Forms.RichTextBox)
                        continue;

                    if (ctrlForm is TabControl)//Tab控制項
                    {
                        TabControl ctrlTab = (TabControl)ctrlForm;
                        for (int i = 0; i < ctrlTab.TabPages.Count; i++)
                        {
                            // Tab page captions are added without the empty-text check used for
                            // other controls.
                            UIName = ctrlTab.TabPages[i].Name.Trim();
                            UIText = ctrlTab.TabPages[i].Text.Trim();

                            Document.AddUITextToIO(UIName, UIText, gIO);
                            foreach (System.Windows.Forms.Control ctrlChild1 in ctrlTab.TabPages[i].Controls)
                            {
                                if (ctrlChild1 is System.Windows.Forms.ComboBox)
                                    continue;

                                if (ctrlChild1 is System.Windows.Forms.TextBox)
                                    continue;

                                if (ctrlChild1 is System.Windows.Forms.NumericUpDown)
                                    continue;

                                if (ctrlChild1 is System.Windows.Forms.ListBox)
                                    continue;

                                if (ctrlChild1 is TabControl)
                                {
                                    TabControl ctrlChildTab = (TabControl)ctrlChild1;
                                    for (int j = 0; j < ctrlChildTab.TabPages.Count; j++)
                                    {
                                        UIName = ctrlChildTab.TabPages[j].Name.Trim();
                                        UIText = ctrlChildTab.TabPages[j].Text.Trim();

                                        Document.AddUITextToIO(UIName, UIText, gIO);                                        

                                        foreach (System.Windows.Forms.Control ctrlChild2 in ctrlChildTab.TabPages[j].Controls)
                                        {
                                            if (ctrlChild2 is System.Windows.Forms.ComboBox)
                                                continue;

                                            if (ctrlChild2 is System.Windows.Forms.TextBox)
                                                continue;

                                            if (ctrlChild2 is System.Windows.Forms.NumericUpDown)
                                                continue;

                                            if (ctrlChild2 is System.Windows.Forms.ListBox)
                                                continue;

                                            UIName = ctrlChild2.Name.Trim();
                                            UIText = ctrlChild2.Text.Trim();

                                            // Controls with empty text, such as unlabelled boxes,
                                            // are not recorded.
                                            if (!(UIText == "" || UIText == null))
                                            {
                                                Document.AddUITextToIO(UIName, UIText, gIO);                                                
                                            }                                           

                                        }
                                        
                                    }
                                }
                                else
                                {
                                    UIName = ctrlChild1.Name.Trim();
                                    UIText = ctrlChild1.Text.Trim();

                                    if (!(UIText == "" || UIText == null))
                                    {
                                        Document.AddUITextToIO(UIName, UIText, gIO);                                        
                                    }                                    
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ctrlForm is System.Windows.Forms.ListBox)
                            continue;

                        UIName = ctrlForm.Name.Trim();
                        UIText = ctrlForm.Text.Trim();

                        if (!(UIText == "" || UIText == null))
                        {
                            Document.AddUITextToIO(UIName, UIText, gIO);                            
                        }                        
                    }
                }                
            }
            catch (Exception e)
            {
                // Errors end the collection early and are reported through EventCenter, leaving
                // gIO with whatever pairs were added so far.
                EventCenter.Raise(e.Message, "Exception at SaveUILanguage");
            }
        }

        /// <summary>
        /// The same index-equals-code array as in Load, so a checked box writes back its own code.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            CheckBox[] baudrateCheck = new CheckBox[11] {
                null, null, null,
                baud3,
                baud4,
                baud5,
                baud6,
                baud7,
                baud8,
                baud9,
                baud10
            };
            short timeout;
            if (!short.TryParse(txtTimeout.Text, out timeout))
            {
                txtTimeout.Focus();
                txtTimeout.SelectAll();
                return;
            }
            if (cboComport.Items.Count > 0)
            {
                // The port number is cut from the list text after the three-letter prefix: "COM12"
                // gives 12, while a backplane entry such as "COM1[Backplane]" takes the single
                // character after the prefix, giving 1.
                string sPort = (string)cboComport.Items[cboComport.SelectedIndex];
                short num = -1;
                if (sPort.IndexOf("[Backplane]") >= 0)
                    num = System.Convert.ToInt16(sPort.Substring(3, 1));
                else
                    num = System.Convert.ToInt16(sPort.Substring(3));
                Utility.sOption.portNumber = num;
            }
            else
                Utility.sOption.portNumber = 1;
            Utility.sOption.baudrate.Clear();
            // Codes are added from 10 down to 3, so the list runs from highest to lowest rate;
            // checking 115200 and 9600 stores [10, 6].
            for (int i = 10; i >= 3; i--)
                if (baudrateCheck[i].Checked)
                    Utility.sOption.baudrate.Add((short)i);
            Utility.sOption.noChecksum = check0.Checked;
            Utility.sOption.needChecksum = check1.Checked;
            Utility.sOption.useDCON = dcon.Checked;
            Utility.sOption.useRTU = rtu.Checked;
            Utility.sOption.useASCII = ascii.Checked;
            Utility.sOption.useN81 = n81.Checked;
            Utility.sOption.useN82 = n82.Checked;
            Utility.sOption.useEven = e81.Checked;
            Utility.sOption.useOdd = o81.Checked;
            Utility.sOption.needRTSToggle = rts0.Checked;
            // The timeout was parsed before any option field was written; text that is not a
            // number or is outside the short range keeps the dialog open with the box selected.
            Utility.sOption.useTimeout = timeout;
            // A return of 0 from uart_Open is taken as success and is the only case in which the
            // options are saved; otherwise a message shows the port and the last Windows error
            // code.
            if (IOAPI.uart_Open(Utility.sOption.portNumber) == 0)
            {
                Document.SaveSearchOption();
            }
            else
            {
                string temp = string.Format("Can not open COM{0} , ErrorCode = ErrorCode{1}", Utility.sOption.portNumber, winPlatform.GetLastError());
                System.Windows.Forms.MessageBox.Show(temp);
            }
            // Runs in both branches, so the options are read back before the dialog closes.
            Document.LoadSearchOption();
            this.Close();
        }
        /// <summary>
        /// Closes without touching Utility.sOption, so the options stay as they were when the
        /// dialog opened.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
