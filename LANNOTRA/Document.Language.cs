using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace LANNOTRA
{
    /// <summary>
    /// The forms' captions and the interface language, on the language files LoadLanguage,
    /// LoadLanguageList and SaveUILanguage use: language\List.ini (L000…), language\&lt;ID&gt;.ini
    /// (the caption keys U000…), language\UI_&lt;language&gt;.ini (key=text), the tool's own
    /// system\module\&lt;ID&gt;.ini (LANGUAGE=SAVED once its English table is saved), and the
    /// language in use in config.ini [OS] language.
    /// </summary>
    public static partial class Document
    {
        public static ArrayList langList = new ArrayList();
        public static string usingLang = "English";

        // Reads the tool's INI (creating it as not yet saved when missing) and sets io.LangSaved.
        public static bool LoadToolINI(ref CIO io)
        {
            string file = modulePath + io.module.ID + ".ini";
            string str = string.Empty;
            if (!File.Exists(file))
                new INI(file, true).WriteINI(io.module.ID, "LANGUAGE", "NOTSAVED");
            new INI(file, false).ReadINI(io.module.ID, "LANGUAGE", "NOTSAVED", ref str);
            io.LangSaved = (str == "SAVED");
            return true;
        }

        // Records one caption: its key (a control name, or the caption itself) and its English text.
        public static void AddUITextToIO(string name, string value, CIO io)
        {
            if (io.uiName.Contains(name))
                return;
            io.uiName.Add(name);
            io.uiValue.Add(value);
        }

        public static bool SaveUILanguage(CIO io, string language, List<string> key, List<string> val, bool needSave)
        {
            return SaveUILanguage(io.module.ID, language, new ArrayList(key), new ArrayList(val), needSave);
        }

        // Fills io.uiName with the tool's English captions and io.uiValue with the same captions
        // in the language in use (the English text where a translation is missing).
        public static bool LoadUIText(ref CIO io)
        {
            ArrayList keys = new ArrayList(), en = new ArrayList();
            ArrayList keys2 = new ArrayList(), tr = new ArrayList();
            io.uiName.Clear();
            io.uiValue.Clear();
            if (!LoadLanguage(io.module.ID, "English", ref keys, ref en))
                return false;
            LoadUsingLang();
            LoadLanguage(io.module.ID, usingLang, ref keys2, ref tr);
            for (int i = 0; i < en.Count; i++)
            {
                string text = (string)en[i];
                string translated = i < tr.Count ? (string)tr[i] : "0";
                io.uiName.Add(text);
                io.uiValue.Add(translated == "0" ? text : translated);
            }
            return true;
        }

        public static void LoadLangList()
        {
            int index = 0;
            langList = new ArrayList();
            LoadLanguageList(ref langList, ref index);
            LoadUsingLang();
        }

        static void LoadUsingLang()
        {
            string lang = string.Empty;
            new INI(configPath, false).ReadINI("OS", "language", "0", ref lang);
            usingLang = (lang == "0" || lang == "") ? "English" : lang;
        }

        public static void ChangeLanguage(string lang)
        {
            new INI(configPath, true).WriteINI("OS", "language", lang);
            usingLang = lang;
            Utility.Language = lang;
        }

        // Rewrites language\List.ini with the language in use first and the others sorted.
        public static void SortUingLang()
        {
            LoadLangList();
            List<string> sorted = new List<string>();
            foreach (string l in langList)
                if (l != usingLang) sorted.Add(l);
            sorted.Sort();
            if (langList.Contains(usingLang)) sorted.Insert(0, usingLang);
            INI ini = new INI(languagePath + "List.ini", false);
            for (int i = 0; i < sorted.Count; i++)
                ini.WriteINI("LANGUAGE", "L" + string.Format("{0:000}", i), sorted[i]);
            ini.Save("");
        }

        public static void DisableWhatsNew()
        {
            new INI(configPath, true).WriteINI("SYSTEM", "whatsnew", "False");
            Utility.WhatsNew = false;
        }
    }
}
