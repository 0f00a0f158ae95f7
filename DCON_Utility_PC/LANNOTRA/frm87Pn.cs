/*
 * Builds an offline setup for an expansion unit from four combo boxes and hands it to the unit's
 * module library. The constructor loads tool settings into gIO before any control exists. On load,
 * the form fills and defaults the combos, then GetUIText records every caption into gIO. Those
 * captions are saved as English once, and LoadUIText then rewrites captions from the loaded text
 * tables. OK builds a separate CIO from the selections, reads its module INI and loads the library
 * DLL named in it, then closes.
 */
using System;
using System.Windows.Forms;

namespace LANNOTRA
{
  public partial class frm87Pn : Form
  {
    /// <summary>
    /// Holds the UI text tables (uiName, uiValue) and the LangSaved flag shared by the load,
    /// capture and save steps; it is never used for the device settings built in btnOK_Click.
    /// </summary>
    private CIO gIO = new CIO();

    public frm87Pn()
    {
      gIO.module.ID = "87PN";
      // Runs before InitializeComponent, so no controls exist yet; gIO is passed by ref, so the
      // call may replace the instance.
      Document.LoadToolINI(ref gIO);
      InitializeComponent();
    }
    
    private void frm87Pn_Load(object sender, EventArgs e)
    {
      // Index 2 of the designer's model list is "RU-87P4", the default model.
      cboID.SelectedIndex = 2;

      // Adds "1" through "255", so list index n stands for address n + 1, the mapping btnOK_Click
      // relies on.
      for (int i = 1; i < 256; i++)
        cboAddress.Items.Add(i.ToString());

      cboAddress.SelectedIndex = 0;
      cboChecksum.SelectedIndex = 0;
      cboBaudrate.SelectedIndex = 0;
      // Must run before LoadUIText, while every control still shows its designer text, so the
      // captured pairs are the English originals.
      GetUIText();

      // Writes the English table only on the first run; later runs skip the save.
      if (gIO.LangSaved == false)
      {
        gIO.LangSaved = true;
        Document.SaveUILanguage(gIO, "English", gIO.uiName, gIO.uiValue, false);
      }

      LoadUIText();     
    }
    
    /// <summary>
    /// Walks top-level controls, their tab pages and one nested level of tab controls. Each
    /// caption's trimmed text is looked up in uiName, and on the first match it is replaced with
    /// uiValue at the same index. uiName and uiValue must therefore stay parallel, and controls
    /// nested deeper are never visited.
    /// </summary>
    private void LoadUIText()
    {   
      // Counts the position reached in uiName so uiValue[j] is the paired entry; it is reset to 0
      // before every search.
      int j = 0;
      Document.LoadUIText(ref gIO);

      try
      {   
        foreach (Control ctl in this.Controls)
        {
          // Input controls are skipped so their contents and selections are not treated as
          // captions.
          if (ctl is ComboBox)
            continue;

          if (ctl is TextBox)
            continue;

          if (ctl is RichTextBox)
            continue;

          if (ctl is TabControl)
          {
            TabControl tabControl = (TabControl)ctl;
            for (int i = 0; i < tabControl.TabPages.Count; i++)
            {
              //update  TabControl Text
              j = 0;
              foreach (string name in gIO.uiName)
              {
                string strName = name;
                if (tabControl.TabPages[i].Text.Trim() == strName)
                {
                  tabControl.TabPages[i].Text = gIO.uiValue[j];
                  break;
                }
                j++;
              }

              foreach (Control ctlItem in tabControl.TabPages[i].Controls)
              {
                if (ctlItem is ComboBox)
                  continue;

                if (ctlItem is TextBox)
                  continue;

                if (ctlItem is NumericUpDown)
                  continue;

                if (ctlItem is ListBox)
                  continue;

                if (ctlItem is TabControl)
                {
                  TabControl tctl = (TabControl)ctlItem;
                  for (int k = 0; k < tctl.TabPages.Count; k++)
                  {
                    //update  TabControl Text
                    j = 0;
                    foreach (string name in gIO.uiName)
                    {
                      string strName = name;
                      if (tctl.TabPages[k].Text.Trim() == strName)
                      {
                        tctl.TabPages[k].Text = gIO.uiValue[j];
                        break;
                      }
                      j++;
                    }

                    foreach (Control tc in tctl.TabPages[k].Controls)
                    {
                      if (tc is ComboBox)
                        continue;

                      if (tc is TextBox)
                        continue;

                      if (tc is NumericUpDown)
                        continue;

                      if (tc is ListBox)
                        continue;

                      //update  Control Text
                      j = 0;
                      foreach (string name in gIO.uiName)
                      {
                        string strName = name;
                        if (tc.Text.Trim() == strName)
                        {
                          tc.Text = gIO.uiValue[j];
                          break;
                        }
                        j++;
                      }
                    }
                  }
                }
                else
                {
                  //update  Control Text
                  j = 0;
                  foreach (string name in gIO.uiName)
                  {
                    string strName = name;
                    if (ctlItem.Text.Trim() == strName)
                    {
                      ctlItem.Text = gIO.uiValue[j];
                      break;
                    }
                    j++;
                  }
                }
              }
            }
          }
          else
          {
            // ListBox is checked here only for top-level controls; inside tab pages it was already
            // skipped above.
            if (ctl is ListBox)
              continue;

            //update  Control Text
            j = 0;
            foreach (string name in gIO.uiName)
            {
              string strName = name;
              if (ctl.Text.Trim() == strName)
              {
                ctl.Text = gIO.uiValue[j];
                break;
              }
              j++;
            }
          }

        }
      }
      catch (Exception exp)
      {
        // Any exception ends the whole walk, so controls not yet reached keep their current text.
        EventCenter.Raise(exp.Message, "Exception at LoadUILanguage");
      }
    }

    /// <summary>
    /// Mirrors LoadUIText's traversal and skips, passing each control's trimmed Name and Text to
    /// AddUITextToIO. Tab page text is passed even when empty; other controls are passed only when
    /// their text is non-empty.
    /// </summary>
    private void GetUIText()
    {
      string Name = string.Empty;
      string Text = string.Empty;
      string TopName = string.Empty;

      try
      {
        foreach (Control ctl in this.Controls)
        {
          if (ctl is ComboBox)
            continue;

          if (ctl is TextBox)
            continue;

          if (ctl is RichTextBox)
            continue;

          if (ctl is TabControl)
          {
            TabControl tabControl = (TabControl)ctl;
            for (int i = 0; i < tabControl.TabPages.Count; i++)
            {
              Name = tabControl.TabPages[i].Name.Trim();
              Text = tabControl.TabPages[i].Text.Trim();
              Document.AddUITextToIO(Name, Text, gIO);

              foreach (Control ctlItem in tabControl.TabPages[i].Controls)
              {
                if (ctlItem is ComboBox)
                  continue;

                if (ctlItem is TextBox)
                  continue;

                if (ctlItem is NumericUpDown)
                  continue;

                if (ctlItem is ListBox)
                  continue;

                if (ctlItem is TabControl)
                {
                  TabControl tctl = (TabControl)ctlItem;
                  for (int j = 0; j < tctl.TabPages.Count; j++)
                  {
                    Name = tctl.TabPages[j].Name.Trim();
                    Text = tctl.TabPages[j].Text.Trim();
                    Document.AddUITextToIO(Name, Text, gIO);

                    foreach (Control tc in tctl.TabPages[j].Controls)
                    {
                      if (tc is ComboBox)
                        continue;

                      if (tc is TextBox)
                        continue;

                      if (tc is NumericUpDown)
                        continue;

                      if (tc is ListBox)
                        continue;

                      Name = tc.Name.Trim();
                      Text = tc.Text.Trim();
                      // Trim has already run, so this effectively drops controls whose caption is
                      // blank.
                      if ((Text != "") && (Text != null))
                        Document.AddUITextToIO(Name, Text, gIO);
                    }
                  }
                }
                else
                {
                  Name = ctlItem.Name.Trim();
                  Text = ctlItem.Text.Trim();
                  if ((Text != "") && (Text != null))
                    Document.AddUITextToIO(Name, Text, gIO);
                }
              }
            }
          }
          else
          {
            if (ctl is ListBox)
              continue;

            Name = ctl.Name.Trim();
            Text = ctl.Text.Trim();
            if ((Text != "") && (Text != null))
              Document.AddUITextToIO(Name, Text, gIO);
          }
        }
      }
      catch (Exception exp)
      {
        EventCenter.Raise(exp.Message, "Exception at SaveUILanguage");
      }
    }
    #region Control Reaction
    private void btnOK_Click(object sender, EventArgs e)
    {
      // A fresh CIO is built here, so nothing from gIO's text tables carries into the device
      // setup.
      CIO pIO = new CIO();
      pIO.isOffline = true;
      pIO.module.ID = cboID.Text;
      pIO.module.Firmware = "A0.00";
      // Index 0 gives address 1; the last index, 254, gives 255.
      pIO.netAddress = (short)(cboAddress.SelectedIndex + 1);
      // Index 0 ("Disable") gives 0 and index 1 ("Enable") gives 1.
      pIO.useChecksum = (short)cboChecksum.SelectedIndex;
      // Reverses the list order: "115200" at index 0 gives 10, "9600" at index 4 gives 6, and
      // "1200" at index 7 gives 3.
      pIO.useBaudrate = (short)(10 - cboBaudrate.SelectedIndex);
      pIO.module.moduleType = -1;
      pIO.module.ru87K = true;
      pIO.module.autoConfig = true;

      string str = pIO.module.ID;
      // Takes the fourth character after the hyphen as the slot count: "RU-87P4" splits to "87P4",
      // and Substring(3, 1) gives "4". A typed ID with no hyphen, a shorter part or a non-digit
      // there is not accepted, and the form stays open.
      string[] str_arry = str.Split('-');
      Int16 slotCount;
      if (str_arry.Length < 2 || str_arry[1].Length < 4 || !Int16.TryParse(str_arry[1].Substring(3, 1), out slotCount))
        return;
      pIO.module.slotCount = slotCount;
      pIO.useDataBit = 8;
      pIO.useParity = 0;
      pIO.useStopBit = 1;

      // Runs before the DLL path is built, so moduleDLL is read only after the INI load has had
      // its chance to fill pIO.
      Document.LoadModuleINI(pIO.module.ID, ref pIO);
      // The library path is the application path plus \system\ioLib\, then moduleDLL and ".dll".
      Utility.LoadIO(Platform.GetAppPath() + @"\system\ioLib\" + pIO.module.moduleDLL + ".dll", pIO, true);
      Close();
    }
    #endregion
  }
}
