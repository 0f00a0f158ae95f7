/*
 * Drives the WinForms windows through reflection to check language handling. Traditional Chinese
 * is chosen in the dialog opened from frmMain's toolbar, and the toolbar tips and the COM option
 * dialog are checked in that language. The choice must survive SaveSearchOption and a
 * Document.Init restart. A caption missing from the chosen language falls back to English. The
 * What's New window must save its English table only on its first load and keep its don't-show
 * flag. Document keeps the language as static state, so the tests that change it switch back to
 * English in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    // The language switch, the caption tables and What's New.
    public class LanguageTests
    {
        const string Chinese = "Traditional Chinese";
        /// <summary>
        /// Flags for reaching the forms' private fields and event handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Reads a private instance field by name. A wrong name gives a null FieldInfo and so a
        /// NullReferenceException instead of a plain assertion failure.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        /// <summary>
        /// Finds a toolbar button by its Tag, or returns null when no button has that tag.
        /// </summary>
        static ToolBarButton Button(DCON_Utility_PC.frmMain main, string tag)
        {
            foreach (ToolBarButton b in Field<ToolBar>(main, "searchBar").Buttons)
                if ((string)b.Tag == tag) return b;
            return null;
        }

        // Clicks the toolbar's language button; inside the modal dialog a timer picks the language
        // and runs the dialog's OK handler.
        static void ChooseLanguage(DCON_Utility_PC.frmMain main, string language)
        {
            // This Windows Forms timer ticks on this thread's message loop. That loop keeps
            // running while the modal language dialog is shown, so the Tick can reach the dialog
            // that the Invoke below is waiting on.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is DCON_Utility_PC.frmLanguage && f.Visible)
                    {
                        // Stopped before acting, so a later tick can't touch the dialog again
                        // while it closes.
                        timer.Stop();
                        Field<ComboBox>(f, "cboLanguage").SelectedItem = language;
                        f.GetType().GetMethod("btnSaveAs_Click", Private).Invoke(f, new object[] { null, EventArgs.Empty });
                        return;
                    }
            };
            timer.Start();
            main.GetType().GetMethod("searchBar_ButtonClick", Private)
                .Invoke(main, new object[] { null, new ToolBarButtonClickEventArgs(Button(main, "language")) });
            // By the time Invoke returns, the modal dialog has closed.
            timer.Dispose();
        }

        /// <summary>
        /// Opens a new COM option dialog and returns its Cancel button caption and first tab
        /// caption joined by "|". This shows which language a newly opened dialog picks up, e.g.
        /// "Cancel|Baud Rate" in English.
        /// </summary>
        static string CancelCaption()
        {
            DCON_Utility_PC.frmComportOption option = new DCON_Utility_PC.frmComportOption();
            option.Show();
            // DoEvents lets the shown form work through its pending messages before its captions
            // are read.
            Application.DoEvents();
            string text = Field<Button>(option, "btnCancel").Text + "|" + Field<TabControl>(option, "tabOption").TabPages[0].Text;
            option.Close();
            return text;
        }

        static void CloseAll()
        {
            // Copies OpenForms into a list first, because closing a form changes the collection
            // while it is being enumerated.
            foreach (Form f in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms))) FormDriver.Close(f);
        }

        [Fact]
        public void ChoosingTraditionalChineseTranslatesTheToolbarTipsAndTheDialogsAndEnglishComesBack()
        {
            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            main.Show();
            Application.DoEvents();
            try
            {
                ChooseLanguage(main, Chinese);
                Assert.Equal("開始搜尋", Button(main, "startsearch").ToolTipText);
                Assert.Equal("語言", Button(main, "language").ToolTipText);
                Assert.Equal("取消|鮑率", CancelCaption());

                ChooseLanguage(main, "English");
                Assert.Equal("Start Search", Button(main, "startsearch").ToolTipText);
                Assert.Equal("Language", Button(main, "language").ToolTipText);
                Assert.Equal("Cancel|Baud Rate", CancelCaption());
            }
            finally
            {
                CloseAll();
                // Puts the static language back so later tests start in English.
                Document.ChangeLanguage("English");
            }
        }

        [Fact]
        public void TheChosenLanguageSurvivesASearchAndARestart()
        {
            Document.ChangeLanguage(Chinese);
            Document.SaveSearchOption();                 // what every search and COM-dialog OK does
            // Reset in memory so only what Init reads back can make the main window Chinese.
            Document.usingLang = "English";
            Document.Init();                             // a restart

            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            main.Show();
            Application.DoEvents();
            try
            {
                Assert.Equal("停止搜尋", Button(main, "stopsearch").ToolTipText);
            }
            finally
            {
                CloseAll();
                Document.ChangeLanguage("English");
            }
        }

        [Fact]
        public void ACaptionMissingFromTheChosenLanguageFallsBackToEnglish()
        {
            CIO io = new CIO();
            io.module.ID = "FallbackTest";
            // Builds an English table for FallbackTest with two captions; the test expects only
            // btnCancel to have a Chinese translation. After the Chinese load, uiName keeps the
            // English names. uiValue holds the translation where one exists and the English text
            // where none does.
            Document.LoadToolINI(ref io);
            Document.SaveUILanguage(io, "English", new List<string> { "btnCancel", "lbNotTranslated" },
                new List<string> { "Cancel", "Not translated" }, true);

            Document.ChangeLanguage(Chinese);
            Document.LoadUIText(ref io);
            Document.ChangeLanguage("English");

            Assert.Equal(new[] { "Cancel", "Not translated" }, io.uiName.ToArray());
            Assert.Equal(new[] { "取消", "Not translated" }, io.uiValue.ToArray());
        }

        [Fact]
        public void TheEnglishTableIsSavedOnlyByTheFirstLoadOfAForm()
        {
            // Deleted so the first form below is the first load of WhatNew.
            File.Delete(Document.modulePath + "WhatNew.ini");
            string[] captions = { "First caption", "Second caption" };
            foreach (string caption in captions)
            {
                DCON_Utility_PC.frmWhatsNew news = new DCON_Utility_PC.frmWhatsNew("NEW", "");
                // Each pass sets a different caption before Show, so the saved table shows which
                // load wrote it.
                Field<CheckBox>(news, "ckWhatsnew").Text = caption;
                news.Show();
                Application.DoEvents();
                news.Close();
            }

            CIO io = new CIO();
            io.module.ID = "WhatNew";
            Document.LoadToolINI(ref io);
            Assert.True(io.LangSaved);
            Document.LoadUIText(ref io);
            Assert.Contains("First caption", io.uiName);
            Assert.DoesNotContain("Second caption", io.uiName);
            File.Delete(Document.modulePath + "WhatNew.ini");     // the next form saves its real captions
        }

        [Fact]
        public void TickingDontShowThisNextTimeKeepsWhatsNewHiddenAfterARestart()
        {
            DCON_Utility_PC.frmWhatsNew news = new DCON_Utility_PC.frmWhatsNew("NEW", "");
            news.Show();
            Application.DoEvents();
            // Ticked while the window is shown, then the window is closed.
            Field<CheckBox>(news, "ckWhatsnew").Checked = true;
            news.Close();

            // WhatsNew is forced to true and saved before the restart. Init must still read false,
            // so the tick has to outlast SaveSearchOption.
            Utility.WhatsNew = true;
            Document.SaveSearchOption();
            Document.Init();                             // a restart reads config.ini again
            Assert.False(Utility.WhatsNew);

            // Writing whatsnew=True straight into the SYSTEM section of config.ini and reloading
            // shows LoadSearchOption reads the flag from there. It also leaves What's New enabled
            // again.
            new INI(Platform.GetAppPath() + "\\system\\config.ini", true).WriteINI("SYSTEM", "whatsnew", "True");
            Document.LoadSearchOption();
            Assert.True(Utility.WhatsNew);
        }
    }
}
