/*
 * Looks up a key within a section of INI-style lines held in a list and returns the text after its
 * first '=', or defaultStr when the section or key is not found.
 */
using System;
using System.Collections.Generic;

namespace LANNOTRA
{
    public static class TextUtil
    {
        public static string GetINI(List<string> dataList, string section, string key, string defaultStr)
        {
            bool sectionFind = false;

            sectionFind = false;
            foreach (string data in dataList)
            {
                if (sectionFind)
                {
                    if (data.IndexOf("[") >= 0)
                        break;
                    string[] tmpArray = data.Split(new char[] { '=' }, 2);
                    if (tmpArray[0] == key && tmpArray.Length > 1)
                        return tmpArray[1];
                }
                else
                {
                    // The section must equal the whole line, brackets included. Afterwards, the
                    // first line containing '[' ends the search, and "Name=a=b" yields "a=b".
                    if (data == section)
                        sectionFind = true;
                }
            }
            return defaultStr;
        }
    }
}
