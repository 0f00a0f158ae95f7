/*
 * Shows a picker of the installed interface languages, preselecting the one in use, and translates
 * its own captions. On load it reads every caption the designer resources gave its labels and
 * buttons, walking the top-level controls and up to two levels of tab pages, and adds each one to
 * gIO as a name mapped to itself. The first time, it writes that table as English. It then reloads
 * gIO's tables and replaces each caption that matches a name with the value at the same position,
 * remembering the shown text in preUIText. Confirming a choice switches the tool's language,
 * translates the captions again through preUIText and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.Security;
using LANNOTRA;
namespace DCON_Utility_PC
{
    public class frmLanguage : Form
    {
        private Label lbLanguage;
        private ComboBox cboLanguage;
        private Button btnAdd;
        private RichTextBox rhLanguage;
        private Button btnSaveAs;
        private Label label1;
        private TextBox txtSaveAsLanguage;
        private IContainer components = null;

        /// <summary>
        /// Holds the parallel lists uiName and uiValue; every lookup below relies on uiName[i] and
        /// uiValue[i] being one pair, so the two lists must stay the same length and order.
        /// </summary>
        CIO gIO = new CIO();
        /// <summary>
        /// Cleared while the language list is refilled and set again afterwards and on Activated.
        /// </summary>
        bool activated = false;
        /// <summary>
        /// Position of Document.usingLang in the combo; if the language is not in the list it keeps
        /// its earlier value, which starts at 0.
        /// </summary>
        int usingIndex=0;
        /// <summary>
        /// Captions as they are shown after translation, one entry per matched control, appended in
        /// the order the controls are visited. RefreshUIText searches these because the controls no
        /// longer show the English names.
        /// </summary>
        List<string> preUIText = new List<string>();
        /// <summary>
        /// Position in uiName of the match behind each preUIText entry, kept in the same order.
        /// </summary>
        List<int> preUIIndex = new List<int>();
        public frmLanguage()
        {
            // Assigned before LoadToolINI so the ID is already set when gIO is passed in.
            gIO.module.ID = "Language";
            Document.LoadToolINI(ref gIO);

            // Controls are created only after gIO is loaded; their captions are not read until the
            // Load event.
            InitializeComponent();
           
        }

        // 物件初始化
        private void Form1_Load(object sender, EventArgs e)
        {
            LoadLangage();
            // Must run before LoadUIText, which overwrites the captions; in the other order
            // already translated text would be collected as the English names.
            GetUIText();
            // The flag is set before the save, so the English table is written only when gIO
            // reports it has not been written yet.
            if (!gIO.LangSaved) 
            {
                gIO.LangSaved = true;
                Document.SaveUILanguage(gIO, "English", gIO.uiName, gIO.uiValue, false);
            }
            LoadUIText();
            
        }

        /// <summary>
        /// Linear search per control: the first uiName equal to the trimmed caption gives index i,
        /// and uiValue[i] becomes the new caption. A control with no match keeps its text and adds
        /// nothing to preUIText.
        /// </summary>
        private void LoadUIText()        // 讀取語系
        {
            int i=0;
            // Reloads gIO's name and value tables, so the matching uses them and not the pairs
            // GetUIText just added.
            Document.LoadUIText(ref gIO);            
            try
            {                
                // Visits controls in Controls order, which is the order InitializeComponent adds
                // them.
                foreach (Control c in this.Controls)
                {
                    // Combo boxes, text boxes, rich text boxes and list boxes hold data rather
                    // than captions, so their text is never translated.
                    if (c is ComboBox) continue;
                    else if (c is TextBox) continue;
                    else if (c is RichTextBox) continue;
                    else if (c is TabControl)
                    {
                        TabControl tab = (TabControl)c;

                        // Each tab page's own caption is matched first, then the controls on that
                        // page.
                        for (int k = 0; k < tab.TabPages.Count; k++)
                        {
                            // i is reset for every search because it is the position in uiName,
                            // not a running count.
                            i = 0;
                            foreach (string s in gIO.uiName)
                            {
                                string name = s;                                
                                if (tab.TabPages[k].Text.Trim() == name)
                                {
                                    tab.TabPages[k].Text = gIO.uiValue[i];
                                    preUIText.Add(gIO.uiValue[i]);
                                    preUIIndex.Add(i);
                                    break;
                                }
                                ++i;
                            }

                            foreach (Control c_1 in tab.TabPages[k].Controls)
                            {
                                if (c_1 is ComboBox) continue;
                                else if (c_1 is TextBox) continue;
                                else if (c_1 is NumericUpDown) continue;
                                else if (c_1 is ListBox) continue;
                                else if (c_1 is TabControl)
                                {
                                    // Second and last level of tab pages; a TabControl found on
                                    // these pages is handled like a plain control, so only its own
                                    // Text is matched.
                                    TabControl tab_1 = (TabControl)c_1;

                                    for (int l = 0; l < tab_1.TabPages.Count; l++)
                                    {
                                        i = 0;
                                        foreach (string s in gIO.uiName)
                                        {
                                            string name = s;
                                            if (tab_1.TabPages[l].Text.Trim() == name)
                                            {
                                                tab_1.TabPages[l].Text = gIO.uiValue[i];
                                                preUIText.Add(gIO.uiValue[i]);
                                                preUIIndex.Add(i);
                                                break;
                                            }
                                            ++i;
                                        }

                                        foreach (Control c_2 in tab_1.TabPages[l].Controls)
                                        {
                                            // At the nested levels NumericUpDown is skipped
                                            // instead of RichTextBox.
                                            if (c_2 is ComboBox) continue;
                                            else if (c_2 is TextBox) continue;
                                            else if (c_2 is NumericUpDown) continue;
                                            else if (c_2 is ListBox) continue;
                                            else
                                            {
                                                i = 0;
                                                foreach (string s in gIO.uiName)
                                                {
                                                    string name = s;
                                                    if (c_2.Text.Trim() == name)
                                                    {
                                                        c_2.Text = gIO.uiValue[i];
                                                        preUIText.Add(gIO.uiValue[i]);
                                                        preUIIndex.Add(i);
                                                        break;
                                                    }
                                                    ++i;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    i = 0;
                                    foreach (string s in gIO.uiName)
                                    {
                                        string name = s;
                                        if (c_1.Text.Trim() == name)
                                        {
                                            c_1.Text = gIO.uiValue[i];
                                            preUIText.Add(gIO.uiValue[i]);
                                            preUIIndex.Add(i);
                                            break;
                                        }
                                        ++i;
                                    }
                                }
                            }
                        }
                    }  // is TabControl
                    else if (c is ListBox) continue;
                    else
                    {
                        // Example: uiName {"Language","Save"}, uiValue {"Sprache","Speichern"}; a
                        // button reading " Save " trims to "Save", matches at i = 1, becomes
                        // "Speichern", and "Speichern" is appended to preUIText.
                        i = 0;
                        foreach (string s in gIO.uiName)
                        {
                            string name = s;                            
                            if (c.Text.Trim() == name)
                            {
                                c.Text = gIO.uiValue[i];
                                preUIText.Add(gIO.uiValue[i]);
                                preUIIndex.Add(i);
                                break;
                            }
                            ++i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole walk. Controls already visited keep their new text,
                // and the message goes to EventCenter.Raise.
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Builds the base table from the captions now shown: for each control the trimmed text is
        /// passed as both name and value, so each English caption maps to itself. It uses the same
        /// traversal and skip rules as LoadUIText.
        /// </summary>
        private void GetUIText()        // 存語系
        {
            string uiName = string.Empty;
            string uiValue = string.Empty;
            string uiTabValue = string.Empty;
            try
            {
                foreach (Control c in this.Controls)
                {
                    if (c is ComboBox) continue;
                    else if (c is TextBox) continue;
                    else if (c is RichTextBox) continue;
                    else if (c is TabControl)
                    {
                        TabControl tab = (TabControl)c;
                        for (int k = 0; k < tab.TabPages.Count; k++)
                        {                            
                            // Tab page captions are added even when empty, unlike control
                            // captions.
                            uiName = tab.TabPages[k].Text.Trim();
                            uiValue = tab.TabPages[k].Text.Trim();
                            Document.AddUITextToIO(uiName, uiValue, gIO);

                            foreach (Control c_1 in tab.TabPages[k].Controls)
                            {
                                if (c_1 is ComboBox) continue;
                                else if (c_1 is TextBox) continue;
                                else if (c_1 is NumericUpDown) continue;
                                else if (c_1 is ListBox) continue;
                                else if (c_1 is TabControl)
                                {
                                    TabControl tab_1 = (TabControl)c_1;
                                    for (int l = 0; l < tab_1.TabPages.Count; l++)
                                    {
                                        uiName = tab_1.TabPages[l].Text.Trim();
                                        uiValue = tab_1.TabPages[l].Text.Trim();
                                        Document.AddUITextToIO(uiName, uiValue, gIO);

                                        foreach (Control c_2 in tab_1.TabPages[l].Controls)
                                        {
                                            if (c_2 is ComboBox) continue;
                                            else if (c_2 is TextBox) continue;
                                            else if (c_2 is NumericUpDown) continue;
                                            else if (c_2 is ListBox) continue;

                                            // Reached only when none of the continue checks above
                                            // fired.
                                            uiName = c_2.Text.Trim();
                                            uiValue = c_2.Text.Trim();
                                            // Empty captions are not added, so controls without
                                            // text create no entry.
                                            if (uiValue != "" && uiValue != null)
                                            {
                                                Document.AddUITextToIO(uiName, uiValue, gIO);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    uiName = c_1.Text.Trim();
                                    uiValue = c_1.Text.Trim();
                                    if (uiValue != "" && uiValue != null) Document.AddUITextToIO(uiName, uiValue, gIO);
                                }
                            }
                        }
                    }  // is TabControl
                    else if (c is ListBox) continue;
                    else
                    {
                        uiName = c.Text.Trim();
                        uiValue = c.Text.Trim();
                        if (uiValue != "" && uiValue != null) 
                            Document.AddUITextToIO(uiName, uiValue, gIO);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the collection at that point; only the entries added before
                // it stay in gIO.
                EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }


        // 語系提示
        private void LoadLangage()
        {
            // Cleared while the combo is cleared and refilled, and set again once the preselection
            // is made.
            activated = false;
            cboLanguage.Items.Clear();
            rhLanguage.Text = "";           
            // Fills Document.langList, which is read right after.
            Document.LoadLangList();            
            int index = 0;            
            foreach (string l in Document.langList)
            {
                // If usingLang occurs more than once, the last match wins. Example:
                // {"English","Deutsch","English"} with usingLang "English" gives usingIndex 2.
                if (l==Document.usingLang) usingIndex = index;
                cboLanguage.Items.Add(l);
                index++;
            }
            // Preselects the language in use. Setting SelectedIndex raises SelectedIndexChanged,
            // whose handler does nothing.
            cboLanguage.SelectedIndex = usingIndex;
            activated = true;

        }

        // 按鈕功能  
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Only calls Document.SortUingLang; nothing on this form is updated afterwards.
            Document.SortUingLang();                
        }
    
        private void btnSaveAs_Click(object sender, EventArgs e)
        {            
            // The language changes only if an entry is selected. The combo's Text is passed rather
            // than SelectedItem.
            if (cboLanguage.SelectedIndex >= 0)
            {
                string result = cboLanguage.Text;
                Document.ChangeLanguage(result);                
            }
            
            // Runs even when no entry was selected, in which case the reloaded tables are those of
            // the unchanged language.
            RefreshUIText();          
            // Closes the dialog right after the captions are refreshed.
            Close();
        }

        

        /// <summary>
        /// Like LoadUIText, but the search keys are the captions from preUIText instead of uiName,
        /// since the controls already show translated text. A caption found at position i takes
        /// uiValue[preUIIndex[i]] from the reloaded tables.
        /// </summary>
        private void RefreshUIText()        // 讀取語系
        {
            int i = 0;
            // Reloads the tables, which after ChangeLanguage belong to the newly chosen language.
            Document.LoadUIText(ref gIO);
            try
            {
                foreach (Control c in this.Controls)
                {
                    if (c is ComboBox) continue;
                    else if (c is TextBox) continue;
                    else if (c is RichTextBox) continue;
                    else if (c is TabControl)
                    {
                        TabControl tab = (TabControl)c;

                        for (int k = 0; k < tab.TabPages.Count; k++)
                        {
                            i = 0;
                            foreach (string s in preUIText)
                            {
                                string name = s;
                                if (tab.TabPages[k].Text.Trim() == name)
                                {
                                    tab.TabPages[k].Text = gIO.uiValue[preUIIndex[i]];
                                    // preUIText[i] is updated in place, so a later refresh matches
                                    // the caption now on screen.
                                    preUIText[i] = gIO.uiValue[preUIIndex[i]];
                                    break;
                                }
                                ++i;
                            }

                            foreach (Control c_1 in tab.TabPages[k].Controls)
                            {
                                if (c_1 is ComboBox) continue;
                                else if (c_1 is TextBox) continue;
                                else if (c_1 is NumericUpDown) continue;
                                else if (c_1 is ListBox) continue;
                                else if (c_1 is TabControl)
                                {
                                    TabControl tab_1 = (TabControl)c_1;

                                    for (int l = 0; l < tab_1.TabPages.Count; l++)
                                    {
                                        i = 0;
                                        foreach (string s in preUIText)
                                        {
                                            string name = s;
                                            if (tab_1.TabPages[l].Text.Trim() == name)
                                            {
                                                tab_1.TabPages[l].Text = gIO.uiValue[preUIIndex[i]];
                                                preUIText[i] = gIO.uiValue[preUIIndex[i]];
                                                break;
                                            }
                                            ++i;
                                        }

                                        foreach (Control c_2 in tab_1.TabPages[l].Controls)
                                        {
                                            if (c_2 is ComboBox) continue;
                                            else if (c_2 is TextBox) continue;
                                            else if (c_2 is NumericUpDown) continue;
                                            else if (c_2 is ListBox) continue;
                                            else
                                            {
                                                i = 0;
                                                foreach (string s in preUIText)
                                                {
                                                    string name = s;
                                                    if (c_2.Text.Trim() == name)
                                                    {
                                                        c_2.Text = gIO.uiValue[preUIIndex[i]];
                                                        preUIText[i] = gIO.uiValue[preUIIndex[i]];
                                                        break;
                                                    }
                                                    ++i;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    i = 0;
                                    foreach (string s in preUIText)
                                    {
                                        string name = s;
                                        if (c_1.Text.Trim() == name)
                                        {
                                            c_1.Text = gIO.uiValue[preUIIndex[i]];
                                            preUIText[i] = gIO.uiValue[preUIIndex[i]];
                                            break;
                                        }
                                        ++i;
                                    }
                                }
                            }
                        }
                    }  // is TabControl
                    else if (c is ListBox) continue;
                    else
                    {
                        // Same lookup for top-level controls: the first equal entry in preUIText
                        // decides i, and controls with no equal entry keep their text.
                        i = 0;
                        foreach (string s in preUIText)
                        {
                            string name = s;
                            if (c.Text.Trim() == name)
                            {
                                c.Text = gIO.uiValue[preUIIndex[i]];
                                preUIText[i] = gIO.uiValue[preUIIndex[i]];
                                break;
                            }
                            ++i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Same handling as in LoadUIText: the walk stops and only the message is passed to
                // EventCenter.Raise.
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Picking an entry does nothing by itself; the choice takes effect only through btnSaveAs.
        /// </summary>
        private void cboLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets activated again each time the dialog gains focus.
        /// </summary>
        private void frmLanguage_Activated(object sender, EventArgs e)
        {
            if (!activated) activated = true;
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets Form release the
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
        /// Captions, positions and sizes come from the form's resources through ApplyResources;
        /// those captions become the English names GetUIText collects. The order of the
        /// Controls.Add calls fixes the order in which the caption walks visit the controls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmLanguage));
            this.lbLanguage = new Label();
            this.cboLanguage = new ComboBox();
            this.btnAdd = new Button();
            this.rhLanguage = new RichTextBox();
            this.btnSaveAs = new Button();
            this.label1 = new Label();
            this.txtSaveAsLanguage = new TextBox();
            this.SuspendLayout();
            // 
            // lbLanguage
            // 
            resources.ApplyResources(this.lbLanguage, "lbLanguage");
            this.lbLanguage.Name = "lbLanguage";
            // 
            // cboLanguage
            // 
            this.cboLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.cboLanguage, "cboLanguage");
            this.cboLanguage.Name = "cboLanguage";
            this.cboLanguage.SelectedIndexChanged += new EventHandler(this.cboLanguage_SelectedIndexChanged);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // rhLanguage
            // 
            resources.ApplyResources(this.rhLanguage, "rhLanguage");
            this.rhLanguage.Name = "rhLanguage";
            // 
            // btnSaveAs
            // 
            resources.ApplyResources(this.btnSaveAs, "btnSaveAs");
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new EventHandler(this.btnSaveAs_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtSaveAsLanguage
            // 
            resources.ApplyResources(this.txtSaveAsLanguage, "txtSaveAsLanguage");
            this.txtSaveAsLanguage.Name = "txtSaveAsLanguage";
            // 
            // frmLanguage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.txtSaveAsLanguage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.rhLanguage);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.cboLanguage);
            this.Controls.Add(this.lbLanguage);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "frmLanguage";
            this.Load += new EventHandler(this.Form1_Load);
            this.Activated += new EventHandler(this.frmLanguage_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
