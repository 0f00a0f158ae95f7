/*
 * Shows either release notes or a list of FAQ files on two language tabs, depending on the option
 * string given to the constructor, which the Load handler acts on. In FAQ mode each list is filled
 * with file names from a language subfolder of the given path, keeping only names whose last
 * underscore segment carries the language tag. Picking a name opens that file from the FAQ folder
 * under the application path. In NEW mode two text files are loaded into the rich text boxes. On
 * every load, GetUIText records the designer captions into gIO, saves them once as English, and
 * LoadUIText then swaps captions for values from gIO; closing with the check box ticked calls
 * DisableWhatsNew.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;

namespace DCON_Utility_PC
{
    public class frmWhatsNew : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox ckWhatsnew;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.ListBox lstItem_en;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ListBox lstItem_tc;
        private System.Windows.Forms.RichTextBox rhEn;
        private System.Windows.Forms.RichTextBox rhTc;

        /// <summary>
        /// Stores the mode and the FAQ root before InitializeComponent runs. Load, which reads
        /// both, fires only once the form is shown, so both are always set by then.
        /// </summary>
        public frmWhatsNew(string option, string path)
        {
            // The module ID is assigned first so LoadToolINI, which takes gIO by reference,
            // receives it already set.
            gIO.module.ID = "WhatNew";
            LANNOTRA.Document.LoadToolINI(ref gIO);
            loadFunction = option;
            folderPath = path;
            InitializeComponent();
        }


        private void frmWhatsNew_Load(object sender, System.EventArgs e)
        {
            List<string> lstFileName;
            string strFileName;
            string[] values;

            // Only "FAQ" and "NEW" change the controls. Any other option keeps the designer
            // layout, with the rich text boxes visible and both lists still holding their four
            // preset entries.
            switch(loadFunction)
            {
                case "FAQ":
                    // Hiding the rich text boxes exposes the list boxes that share each tab page.
                    // The check box is hidden because its only effect is on closing, through
                    // DisableWhatsNew.
                    rhEn.Visible = false;
                    rhTc.Visible = false;
                    // The form's own caption is not in this.Controls, so neither caption pass
                    // touches this title.
                    this.Text = "FAQ List, select the item to open the file";
                    ckWhatsnew.Visible = false;   

                    // folderPath is joined directly to the subfolder name, so it needs a trailing
                    // separator; "FAQ\\" gives "FAQ\\english\\". OpenFAQ later joins the picked
                    // name to the FAQ folder under the application path, so both must point at the
                    // same files for a pick to open what was listed.
                    lstFileName = LANNOTRA.FileUtil.FileNameList(folderPath + "english\\");
                    // Clearing drops the four entries the designer put in the list.
                    lstItem_en.Items.Clear();
                    if(lstFileName.Count > 0)
                    {
                        foreach(string item in lstFileName)
                        {
                            strFileName = item;
                             // A name is kept only if splitting on underscores gives at least two
                             // parts and the last part contains "en" anywhere. "network_en" splits
                             // into ["network","en"] and is kept. "readme" has one part and is
                             // skipped. "foo_open" is kept too, because "open" contains "en".
                             values = strFileName.Split('_');
                             if(values.Length > 1)
                             {
                                 if(values[values.Length-1].IndexOf("en") >=0)
                                     lstItem_en.Items.Add(strFileName); 
                             }
                        }
                    }
                    
                    // Same filter for the Chinese subfolder with the tag "tc": "network_tc" is
                    // kept and "network_en" is not.
                    lstFileName = LANNOTRA.FileUtil.FileNameList(folderPath + "tranditional_chinese\\");
                    lstItem_tc.Items.Clear();
                    if(lstFileName.Count > 0)
                    {
                        foreach(string item in lstFileName)
                        {
                            strFileName = item;
                             values = strFileName.Split('_');
                             if(values.Length > 1)
                             {
                                 if(values[values.Length-1].IndexOf("tc") >=0)
                                     lstItem_tc.Items.Add(strFileName); 
                             }
                        }
                    }
                    break;

                case "NEW":
                    lstItem_en.Visible = false;
                    lstItem_tc.Visible = false;

                    // Both files are read whole from the system folder under the application path.
                    // ReadAllText throws if either is missing, and nothing here catches it, so
                    // Load then stops before the caption passes.
                    rhEn.Text = System.IO.File.ReadAllText(LANNOTRA.Platform.GetAppPath()+"\\system\\WhatsNew_en.TXT");
                    rhTc.Text = System.IO.File.ReadAllText(LANNOTRA.Platform.GetAppPath()+"\\system\\WhatsNew_tc.TXT");
                    break;
            }

             
            // GetUIText runs before LoadUIText so the captions it records are still the designer
            // text, not translated values.
            GetUIText();

            // When LangSaved is false, the flag is set to true first and then the recorded names
            // and values are saved under "English" together with it.
            if (!gIO.LangSaved)
            {
                gIO.LangSaved = true;
                LANNOTRA.Document.SaveUILanguage(gIO, "English", gIO.uiName, gIO.uiValue, false);
            }

            LoadUIText();
        }


        /// <summary>
        /// Calls LoadUIText on gIO, then walks the top-level controls, each tab page and its
        /// controls, and one further level of nested tab controls. Any caption whose trimmed text
        /// equals an entry of gIO.uiName is replaced with the uiValue at the same index, so the two
        /// lists must be parallel. For example, uiName ["English","Chinese"] with uiValue ["A","B"]
        /// turns the "Chinese" tab into "B". Only the first match counts, and unmatched captions
        /// stay as they are.
        /// </summary>
        private void LoadUIText()
        {
            int i = 0;

            //UI text
            LANNOTRA.Document.LoadUIText(ref gIO);

            try
            {  
                //set form control text
                foreach (Control ctrl in this.Controls)
                {
                   // Combo, text, rich text and list boxes are skipped so their contents are never
                   // treated as captions. At this top level NumericUpDown is not skipped, unlike
                   // at the nested levels.
                   if((ctrl is System.Windows.Forms.ComboBox) || (ctrl is System.Windows.Forms.TextBox) || (ctrl is System.Windows.Forms.RichTextBox))
                        continue;
                    else if (ctrl is System.Windows.Forms.TabControl)
                    {
                        System.Windows.Forms.TabControl tabctrl = (System.Windows.Forms.TabControl)ctrl;
                        for (int k = 0; k < tabctrl.TabPages.Count; k++)
                        {
                            // i is reset before each search because it tracks the uiName position
                            // whose uiValue gets applied.
                            i = 0;
                            foreach (string item in gIO.uiName)
                            {
                                string sName = item;
                                if (tabctrl.TabPages[k].Text.Trim() == sName)
                                {
                                    tabctrl.TabPages[k].Text = gIO.uiValue[i];
                                    break;
                                }
                                i++; 
                            }

                            //tabpage control
                            foreach (Control ctrl1 in tabctrl.TabPages[k].Controls)
                            {
                                if ((ctrl1 is System.Windows.Forms.ComboBox) || (ctrl1 is System.Windows.Forms.TextBox) ||
                                    (ctrl1 is System.Windows.Forms.NumericUpDown) || (ctrl1 is System.Windows.Forms.ListBox) || (ctrl1 is System.Windows.Forms.RichTextBox))
                                    continue;
                                else if (ctrl1 is System.Windows.Forms.TabControl)
                                {
                                    // Nesting is followed only one level. A tab control found
                                    // inside these pages has just its own Text checked, not its
                                    // pages.
                                    System.Windows.Forms.TabControl tabctrl1 = (System.Windows.Forms.TabControl)ctrl1;
                                    for (int k1 = 0; k1 < tabctrl1.TabPages.Count; k1++)
                                    {
 
                                        i = 0;
                                        foreach (string item in gIO.uiName)
                                        {
                                            string sName = item;
                                            if (tabctrl1.TabPages[k1].Text.Trim() == sName)
                                            {
                                                tabctrl1.TabPages[k1].Text = gIO.uiValue[i];
                                                break;
                                            }
                                            i++;
                                        }

                                        foreach (Control ctrl2 in tabctrl1.TabPages[k1].Controls)
                                        {
                                            if ((ctrl2 is System.Windows.Forms.ComboBox) || (ctrl2 is System.Windows.Forms.TextBox) ||
                                                (ctrl2 is System.Windows.Forms.NumericUpDown) || (ctrl2 is System.Windows.Forms.ListBox) || (ctrl2 is System.Windows.Forms.RichTextBox))
                                                continue;

                                            i = 0;
                                            foreach (string item in gIO.uiName)
                                            {
                                                string sName = item;
                                                if (ctrl2.Text.Trim() == sName)
                                                {
                                                    ctrl2.Text = gIO.uiValue[i];
                                                    break;
                                                }
                                                i++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    i = 0;
                                    foreach (string item in gIO.uiName)
                                    {
                                        string sName = item;
                                        if (ctrl1.Text.Trim() == sName)
                                        {
                                            ctrl1.Text = gIO.uiValue[i];
                                            break;
                                        }
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                    else if (ctrl is System.Windows.Forms.ListBox)
                        continue;
                    else
                    {
                        i = 0;
                        foreach (string item in gIO.uiName)
                        {
                            string sName = item;
                            if (ctrl.Text.Trim() == sName)
                            {
                                ctrl.Text = gIO.uiValue[i];
                                break;
                            }
                            i++; 
                        }
                    }
                }

             }
            catch (Exception ex)
            {
                // Any exception ends the whole pass, for example uiValue being shorter than
                // uiName. Captions already changed stay changed, and the message is passed to
                // EventCenter.Raise.
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Walks the same control tree with the same skip rules as LoadUIText, passing each
        /// control's trimmed Name and Text with gIO to AddUITextToIO. Tab pages are recorded even
        /// when their text is empty. Other controls are recorded only when their text is non-empty,
        /// so a blank label adds nothing.
        /// </summary>
        private void GetUIText()
        {

            string controlName = string.Empty;
            string controlText = string.Empty;
            string controlTitle = string.Empty;
  
            try
            {

                foreach (Control ctrl in this.Controls)
                {
                    if ((ctrl is System.Windows.Forms.ComboBox) || (ctrl is System.Windows.Forms.TextBox))
                        continue;
                    else if ((ctrl is System.Windows.Forms.RichTextBox))
                        continue;
                    else if (ctrl is System.Windows.Forms.TabControl)
                    {
                        System.Windows.Forms.TabControl tabctrl = (System.Windows.Forms.TabControl)ctrl;
                        for (int k = 0; k < tabctrl.TabPages.Count; k++)
                        {
                            controlName = tabctrl.TabPages[k].Name.Trim();
                            controlText = tabctrl.TabPages[k].Text.Trim();
                            LANNOTRA.Document.AddUITextToIO(controlName, controlText, gIO);

                            //tabpage control
                            foreach (Control ctrl1 in tabctrl.TabPages[k].Controls)
                            {
                                if ((ctrl1 is System.Windows.Forms.ComboBox) || (ctrl1 is System.Windows.Forms.TextBox) ||
                                    (ctrl1 is System.Windows.Forms.NumericUpDown) || (ctrl1 is System.Windows.Forms.ListBox) || (ctrl1 is System.Windows.Forms.RichTextBox))
                                    continue;
                                else if (ctrl1 is System.Windows.Forms.TabControl)
                                {
                                    System.Windows.Forms.TabControl tabctrl1 = (System.Windows.Forms.TabControl)ctrl1;
                                    for (int k1 = 0; k1 < tabctrl1.TabPages.Count; k1++)
                                    {
                                         
                                            controlName = tabctrl1.TabPages[k1].Name.Trim();
                                            controlText = tabctrl1.TabPages[k1].Text.Trim();
                                            LANNOTRA.Document.AddUITextToIO(controlName, controlText, gIO);

                                        foreach (Control ctrl2 in tabctrl1.TabPages[k1].Controls)
                                        {
                                            if ((ctrl2 is System.Windows.Forms.ComboBox) || (ctrl2 is System.Windows.Forms.TextBox) ||
                                                (ctrl2 is System.Windows.Forms.NumericUpDown) || (ctrl2 is System.Windows.Forms.ListBox) || (ctrl2 is System.Windows.Forms.RichTextBox))
                                                continue;

 
                                            controlName = ctrl2.Name.Trim();
                                            controlText = ctrl2.Text.Trim();
                                            if ((controlText != "") && (controlText != null))
                                                LANNOTRA.Document.AddUITextToIO(controlName, controlText, gIO);
                                        }
                                    }
                                }
                                else
                                {
                                  
                                        controlName = ctrl1.Name.Trim();
                                        controlText = ctrl1.Text.Trim();
                                        if ((controlText != "") && (controlText != null))
                                            LANNOTRA.Document.AddUITextToIO(controlName, controlText, gIO);
                                }
                            }
                        }
                    }
                    else if (ctrl is System.Windows.Forms.ListBox)
                        continue;
                    else
                    {
                        controlName = ctrl.Name.Trim();
                        controlText = ctrl.Text.Trim();
                        if((controlText != "") && (controlText != null))
                            LANNOTRA.Document.AddUITextToIO(controlName, controlText, gIO);
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure ends recording early. Entries already added stay in gIO, and the
                // message goes to EventCenter.Raise.
                LANNOTRA.EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }

        /// <summary>
        /// Runs on every close, including in FAQ mode where the check box is hidden and stays
        /// unticked. DisableWhatsNew is called only when the box is ticked.
        /// </summary>
        private void frmWhatsNew_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (ckWhatsnew.Checked)
                LANNOTRA.Document.DisableWhatsNew();
        }

        /// <summary>
        /// Reads a file from the system folder under the application path, line by line, using the
        /// system's default ANSI code page. Each line is appended after any existing items: to the
        /// English list when type is 0, and to the Chinese list for every other value.
        /// </summary>
        private void OpenNews(string filePath, int type)
        {
            string FileName;
            string str;

            FileName = LANNOTRA.Platform.GetAppPath() + "\\system\\" + filePath;

            // 建立StreamReader物件
            using (StreamReader sr = new StreamReader(FileName, Encoding.Default))
            {

            // 檢查是否已達檔尾
            while (!sr.EndOfStream)
            {
                if (type == 0)
                {
                    str = sr.ReadLine();
                    lstItem_en.Items.Add(str);
                }
                else
                {
                    str = sr.ReadLine();
                    lstItem_tc.Items.Add(str);
                }                
            }
            }

        }

        /// <summary>
        /// Joins the relative path to the FAQ folder under the application path and starts it as a
        /// process. Because .NET Framework uses the shell by default, a document opens in the
        /// program associated with its extension. Errors from Start are not caught here.
        /// </summary>
        private void OpenFAQ(string filePath)
        {
            string fileName;

            fileName = LANNOTRA.Platform.GetAppPath() + "\\FAQ\\" + filePath;
 
            System.Diagnostics.Process browser = new System.Diagnostics.Process();
            browser.StartInfo.FileName = fileName;
            if (Environment.OSVersion.Platform == PlatformID.Unix) browser.StartInfo = new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + fileName.Replace('\\', '/') + "\"");   // Mono would run the document itself
            browser.Start();
        }

        /// <summary>
        /// Acts only in FAQ mode; in NEW mode a selection does nothing. The Count check avoids
        /// indexing into an empty list. The item text is the file name, so "network_tc" opens
        /// tranditional_chinese\network_tc under the FAQ folder.
        /// </summary>
        private void lstItem_tc_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lstItem_tc.Items.Count > 0)
            {
                string strItem = (string)lstItem_tc.Items[lstItem_tc.SelectedIndex];
                switch(loadFunction)
                {
                    case "FAQ":
                            OpenFAQ("tranditional_chinese\\"+strItem);
                        break;
                    case "NEW":
                        break;
                }
            }
         
        }

        /// <summary>
        /// Mirror of the Chinese handler, opening the picked name from the english subfolder.
        /// </summary>
        private void lstItem_en_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lstItem_en.Items.Count > 0)
            {
                string strItem = (string)lstItem_en.Items[lstItem_en.SelectedIndex];
                switch (loadFunction)
                {
                    case "FAQ":
                            OpenFAQ("english\\"+strItem);
                        break;
                    case "NEW":
                        break;
                }
            }
        }

        /// <summary>
        /// Disposes the designer container that owns the tool tip. The base Form disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
 
        /// <summary>
        /// Each tab stacks a rich text box and a list box over the same area, so what shows depends
        /// on which one the Load handler hides. The preset list entries here are cleared in FAQ
        /// mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ckWhatsnew = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.rhEn = new System.Windows.Forms.RichTextBox();
            this.lstItem_en = new System.Windows.Forms.ListBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.rhTc = new System.Windows.Forms.RichTextBox();
            this.lstItem_tc = new System.Windows.Forms.ListBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ckWhatsnew
            // 
            this.ckWhatsnew.AutoSize = true;
            this.ckWhatsnew.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ckWhatsnew.Location = new System.Drawing.Point(3, 521);
            this.ckWhatsnew.Name = "ckWhatsnew";
            this.ckWhatsnew.Size = new System.Drawing.Size(171, 20);
            this.ckWhatsnew.TabIndex = 1;
            this.ckWhatsnew.Text = "Don\'t show this next time";
            this.ckWhatsnew.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Font = new System.Drawing.Font("PMingLiU", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.tabControl1.Location = new System.Drawing.Point(3, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(760, 508);
            this.tabControl1.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.rhEn);
            this.tabPage1.Controls.Add(this.lstItem_en);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(752, 479);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "English";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // rhEn
            // 
            this.rhEn.Location = new System.Drawing.Point(0, 1);
            this.rhEn.Name = "rhEn";
            this.rhEn.Size = new System.Drawing.Size(756, 482);
            this.rhEn.TabIndex = 4;
            this.rhEn.Text = "";
            // 
            // lstItem_en
            // 
            this.lstItem_en.Font = new System.Drawing.Font("PMingLiU", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lstItem_en.FormattingEnabled = true;
            this.lstItem_en.HorizontalScrollbar = true;
            this.lstItem_en.ItemHeight = 15;
            this.lstItem_en.Items.AddRange(new object[] {
            "communication_problem_on_rs-485_network_en",
            "communication_problem_on_rs-485_network_tc",
            "the_offset_issue_when_mapping_gps_data_on_google_maps_en",
            "the_offset_issue_when_mapping_gps_data_on_google_maps_tc"});
            this.lstItem_en.Location = new System.Drawing.Point(0, 0);
            this.lstItem_en.Name = "lstItem_en";
            this.lstItem_en.ScrollAlwaysVisible = true;
            this.lstItem_en.Size = new System.Drawing.Size(756, 469);
            this.lstItem_en.TabIndex = 3;
            this.lstItem_en.SelectedIndexChanged += new System.EventHandler(this.lstItem_en_SelectedIndexChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.rhTc);
            this.tabPage2.Controls.Add(this.lstItem_tc);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(752, 479);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Chinese";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // rhTc
            // 
            this.rhTc.Location = new System.Drawing.Point(0, 0);
            this.rhTc.Name = "rhTc";
            this.rhTc.Size = new System.Drawing.Size(752, 482);
            this.rhTc.TabIndex = 5;
            this.rhTc.Text = "";
            // 
            // lstItem_tc
            // 
            this.lstItem_tc.Font = new System.Drawing.Font("PMingLiU", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lstItem_tc.FormattingEnabled = true;
            this.lstItem_tc.HorizontalScrollbar = true;
            this.lstItem_tc.ItemHeight = 15;
            this.lstItem_tc.Items.AddRange(new object[] {
            "communication_problem_on_rs-485_network_en",
            "communication_problem_on_rs-485_network_tc",
            "the_offset_issue_when_mapping_gps_data_on_google_maps_en",
            "the_offset_issue_when_mapping_gps_data_on_google_maps_tc"});
            this.lstItem_tc.Location = new System.Drawing.Point(-2, 5);
            this.lstItem_tc.Name = "lstItem_tc";
            this.lstItem_tc.ScrollAlwaysVisible = true;
            this.lstItem_tc.Size = new System.Drawing.Size(756, 469);
            this.lstItem_tc.TabIndex = 4;
            this.lstItem_tc.SelectedIndexChanged += new System.EventHandler(this.lstItem_tc_SelectedIndexChanged);
            // 
            // frmWhatsNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(766, 544);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.ckWhatsnew);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmWhatsNew";
            this.Text = "What\'s New";
            this.Load += new System.EventHandler(this.frmWhatsNew_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmWhatsNew_FormClosing);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
         
        /// <summary>
        /// Holds the module ID, the recorded captions and the translated values, shared by the
        /// constructor, Load and both caption passes.
        /// </summary>
        private LANNOTRA.CIO gIO = new LANNOTRA.CIO();
        /// <summary>
        /// Root of the FAQ language subfolders. It must end with a separator because subfolder
        /// names are appended directly.
        /// </summary>
        private String folderPath = String.Empty;
        /// <summary>
        /// Mode string set by the constructor and read on load and on every list selection; only
        /// "FAQ" and "NEW" have branches.
        /// </summary>
        private String loadFunction = String.Empty;
        private System.ComponentModel.IContainer components = null;
    }
       
 
}
