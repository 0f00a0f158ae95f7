/*
 * Checks Document's configuration handling and the INI class against files in the folder from
 * Platform.GetAppPath. One test deletes system/config.ini so that Document.Init must write it
 * again. It then blanks Utility.sOption and reloads it through LoadSearchOption to see the search
 * defaults come back. The other tests write small INI files and check how keys are read, defaulted
 * and rewritten.
 */
using System.IO;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    public class DocumentTests
    {
        static string App { get { return Platform.GetAppPath(); } }

        [Fact]
        public void InitOnAFreshFolderWritesTheSearchDefaultsAndReadsThemBack()
        {
            Directory.CreateDirectory(Path.Combine(App, "system"));
            string config = Path.Combine(App, "system", "config.ini");
            // File.Delete does nothing when the file is missing, so the test runs the same on a
            // fresh folder.
            File.Delete(config);

            Document.Init();

            Assert.True(File.Exists(config));
            // sOption is replaced, its baudrate list emptied and useTimeout zeroed, so every value
            // checked below must come from the file LoadSearchOption read.
            Utility.sOption = new SearchComportOption();
            Utility.sOption.baudrate.Clear();
            Utility.sOption.useTimeout = 0;
            Document.LoadSearchOption();
            Assert.Equal(0, Utility.sOption.startAddress);
            Assert.Equal(255, Utility.sOption.endAddress);
            Assert.Equal(300, Utility.sOption.useTimeout);
            // baudrate holds boxed bytes, so the expected array is object[] with two byte entries,
            // 10 then 6.
            Assert.Equal(new object[] { (byte)10, (byte)6 }, Utility.sOption.baudrate.ToArray());
            Assert.True(Utility.sOption.useDCON);
            Assert.False(Utility.sOption.useRTU);
            Assert.True(Utility.sOption.noChecksum);
            Assert.False(Utility.sOption.needChecksum);
            Assert.True(Utility.sOption.useN81);
            Assert.False(Utility.sOption.useN82);
        }

        [Fact]
        public void IniSkipsCommentsAndReadsShortLinesAndGivesTheDefaultForAMissingKey()
        {
            string file = Path.Combine(App, "rule_test.ini");
            // The lines starting with ';', '/' and '*' must be skipped, so "key" reads "one".
            // "k=5" checks a one-letter key. "other" sits under SEC, so asking for it under B must
            // fail.
            File.WriteAllLines(file, new[] {
                "[SEC]", "key=one", ";key=two", "/key=three", "*key=four", "k=5", "other=x" });
            INI ini = new INI(file, false);
            string val = string.Empty;

            Assert.True(ini.ReadINI("SEC", "key", "none", ref val));
            Assert.Equal("one", val);
            Assert.True(ini.ReadINI("SEC", "k", "none", ref val));
            Assert.Equal("5", val);
            // A lookup that misses returns false and still writes the default into val.
            Assert.False(ini.ReadINI("B", "other", "dflt", ref val));
            Assert.Equal("dflt", val);
        }

        [Fact]
        public void IniKeepsAKeyBeforeAnySectionAndAValueWithAnEqualsSignAndSavesThemAsTheyWere()
        {
            string file = Path.Combine(App, "value_test.ini");
            File.WriteAllLines(file, new[] { "top=1", "[SEC]", "cmd=a=b", "after=2" });
            INI ini = new INI(file, true);
            string val = string.Empty;

            Assert.True(ini.ReadINI("SEC", "cmd", "none", ref val));
            // Only the first '=' splits key from value, so "cmd=a=b" reads back as "a=b".
            Assert.Equal("a=b", val);
            Assert.True(ini.ReadINI("SEC", "after", "none", ref val));
            Assert.Equal("2", val);
            ini.WriteINI("SEC", "after", "3");
            // Saving must keep "top=1" above the first section, leave "cmd=a=b" intact and change
            // only the "after" line.
            Assert.Equal(new[] { "top=1", "[SEC]", "cmd=a=b", "after=3" }, File.ReadAllLines(file));
        }
    }
}
