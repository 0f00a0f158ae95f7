/*
 * Provides static helpers for backslash-separated path strings and for querying the file system.
 * AbolutePath and RelativePath convert between relative and absolute forms only by splitting on
 * '\' and comparing segments, so they never touch the disk. The listing helpers each call
 * DirectoryExists first and return an empty list for a missing directory instead of throwing. The
 * recursive FileList builds on the single-level overload. GetDateList chains FileNameList, a parse
 * of the date-like pieces of each name, and the private SortDate to produce date strings ordered
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace LANNOTRA
{
    /// <summary>
    /// Every member is static and no fields are shared, so the methods can be called in any order
    /// and hold no state between calls.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// Resolves a relative path against a base directory by counting its leading ".." segments,
        /// dropping that many trailing segments of absoluteTo, and appending the remaining relative
        /// segments. For example, "..\b\c.txt" against "C:\x\y" keeps "C:\x" and yields
        /// "C:\x\b\c.txt".
        /// </summary>
        public static string AbolutePath(string relativePath, string absoluteTo)
        {
            string path = relativePath;
            string[] pathList1 = path.Split('\\');
            path = absoluteTo;
            string[] pathList = path.Split('\\');

            string mergedPath = "";
            for (int i = 0; i < pathList1.Length; i++)
            {
                // The first segment that is not ".." ends the run of parent steps, and i then
                // equals the number of leading ".." segments. If every segment is "..", this
                // branch never runs and the empty string is returned.
                if (pathList1[i].CompareTo("..") != 0)
                {
                    // Each leading ".." removes one trailing base segment. When there are more
                    // ".." segments than base segments, dirIndex is zero or negative and no base
                    // segment is kept. A base ending in a backslash splits with an empty last
                    // segment, and the first ".." removes that empty segment.
                    int dirIndex = pathList.Length - i;
                    for (int j = 0; j < dirIndex; j++)
                    {
                        mergedPath = mergedPath + pathList[j] + "\\";
                    }
                    // Reuses i to copy the rest of the relative segments. The break that follows
                    // ends the outer loop, because i has already reached the end.
                    while (i < pathList1.Length)
                    {
                        mergedPath = mergedPath + pathList1[i] + "\\";
                        i++;
                    }
                    // Removes the backslash appended after the last segment.
                    mergedPath = mergedPath.Substring(0, mergedPath.Length - 1);
                    break;
                }
            }
            return mergedPath;
        }
        /// <summary>
        /// Builds a path from absolutePath to relativeTo. It finds the longest run of equal leading
        /// segments, adds one "..\" for each remaining non-empty segment of absolutePath, then
        /// appends the rest of relativeTo. For example, "C:\a\b" to "C:\a\c\d.txt" gives
        /// "..\c\d.txt". An empty trailing segment, from a path ending in a backslash, adds no
        /// "..".
        /// </summary>
        public static string RelativePath(string absolutePath, string relativeTo)
        {
            // Segments are compared with case-sensitive string equality, so "C:" and "c:" count as
            // different roots and cause the ArgumentException below.
            string[] absoluteDirectories = absolutePath.Split('\\');
            string[] relativeDirectories = relativeTo.Split('\\');

            //Get the shortest of the two paths
            int length = absoluteDirectories.Length < relativeDirectories.Length ? absoluteDirectories.Length : relativeDirectories.Length;

            //Use to determine where in the loop we exited
            int lastCommonRoot = -1;
            int index;

            //Find common root
            for (index = 0; index < length; index++)
                if (absoluteDirectories[index] == relativeDirectories[index])
                    lastCommonRoot = index;
                else
                    break;

            //If we didn't find a common prefix then throw
            if (lastCommonRoot == -1)
                throw new ArgumentException("Paths do not have a common base");

            //Build up the relative path
            StringBuilder relativePath = new StringBuilder();

            //Add on the ..
            for (index = lastCommonRoot + 1; index < absoluteDirectories.Length; index++)
                if (absoluteDirectories[index].Length > 0)
                    relativePath.Append("..\\");

            //Add on the folders
            for (index = lastCommonRoot + 1; index < relativeDirectories.Length - 1; index++)
                relativePath.Append(relativeDirectories[index] + "\\");
            // The last segment of relativeTo is appended in every case, even when it lies inside
            // the common root, so two equal paths give that last segment.
            relativePath.Append(relativeDirectories[relativeDirectories.Length - 1]);

            return relativePath.ToString();
        }
        /// <summary>
        /// 獲取磁碟機
        /// </summary>
        /// <returns> C </returns>
        public static string GetRootDir()
        {
            // Takes the first character of the current working directory, which is the drive
            // letter for a path such as "C:\...".
            return Directory.GetCurrentDirectory().Substring(0, 1);
        }
        public static string GetAppPath()
        {
            // Appends a backslash so that callers can concatenate a file name directly.
            return Platform.GetAppPath()+"\\";
        }
        public static bool IsFileExist(string filePathWithName)
        {
            FileInfo fi = new FileInfo(filePathWithName);
            // Exists is false for a missing file and also for a path that names a directory.
            return fi.Exists;
        }
        public static bool DirectoryExists(string DirectoryPath)
        {
            try
            {
                // Directory.Exists returns false rather than throwing for null, empty or invalid
                // paths.
                return Directory.Exists(DirectoryPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
        public static void MKDir(string DirectoryPath)
        {
            // CreateDirectory also creates any missing parent directories.
            if(!DirectoryExists(DirectoryPath))
                Directory.CreateDirectory(DirectoryPath);
        }        
        /// <summary>
        /// With Recursive set, gathers files depth first: the files of a directory come before the
        /// files of its subdirectories, in the order GetDirectories returns them. With Recursive
        /// false, the call goes to the single-level overload.
        /// </summary>
        public static List<FileInfo> FileList(string DirectoryPath, bool Recursive)
        {
            try
            {
                if (!Recursive)
                {
                    return FileList(DirectoryPath);
                }
                List<FileInfo> fl = new List<FileInfo>();
                if (DirectoryExists(DirectoryPath))
                {
                    DirectoryInfo dir1 = new DirectoryInfo(DirectoryPath);
                    FileInfo[] Temp1 = dir1.GetFiles();
                    foreach (FileInfo item in Temp1)
                    {
                        fl.Add(item);
                    }
                    DirectoryInfo[] Temp2 = dir1.GetDirectories();
                    List<FileInfo> fl1;
                    foreach (DirectoryInfo item in Temp2)
                    {
                        // Each subdirectory is walked by the same method, so the depth of the walk
                        // follows the directory tree.
                        fl1 = FileList(item.FullName, Recursive);
                        foreach (FileInfo item1 in fl1)
                        {
                            fl.Add(item1);
                        }
                    }
                }
                return fl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
        /// <summary>
        /// Returns only the names of immediate subdirectories, without their paths.
        /// </summary>
        public static List<string> GetDirectoryList(string DirectoryPath)
        {
            try
            {
                List<string> fl = new List<string>();
                if (DirectoryExists(DirectoryPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(DirectoryPath);
                    DirectoryInfo[] DirList = dir.GetDirectories();
                    foreach (DirectoryInfo file in DirList)
                    {
                        fl.Add(file.Name);
                    }
                }
                return fl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
        /// <summary>
        /// Lists files in the given directory only; subdirectories are not searched.
        /// </summary>
        public static List<FileInfo> FileList(string DirectoryPath)
        {
            try
            {
                List<FileInfo> fl = new List<FileInfo>();
                if (DirectoryExists(DirectoryPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(DirectoryPath);
                    FileInfo[] fileList = dir.GetFiles();
                    foreach (FileInfo file in fileList)
                    {
                        fl.Add(file);
                    }
                }
                return fl;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
        /// <summary>
        /// Returns bare file names including extensions, without directory paths.
        /// </summary>
        public static List<string> FileNameList(string DirectoryPath)
        {
            try
            {
                List<string> fl = new List<string>();
                if (DirectoryExists(DirectoryPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(DirectoryPath);
                    FileInfo[] fileList = dir.GetFiles();
                    foreach (FileInfo file in fileList)
                    {
                        fl.Add(file.Name);
                    }
                }
                return fl;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public static void DeleteFile(string file)
        {
            // Deleting a file that does not exist is a no-op, because the Exists check comes
            // first.
            FileInfo _file = new FileInfo(file);
            if (_file.Exists)
            {
                _file.Delete();
            }
        }
        /// <summary>
        /// Gnome sort into descending order, newest first. The index i advances while the previous
        /// item is greater than or equal to the current one; otherwise the two are swapped and i
        /// steps back. For example, [1,3,2] becomes [3,1,2], then [3,2,1]. Equal dates are kept.
        /// </summary>
        private static void SortDate(List<DateTime> Arr)
        {
            int i = 0;
            int j = Arr.Count;
            while (i < j)
            {
                if ( i == 0 || Arr[i - 1] >= Arr[i])
                    i++;
                else
                {
                    DateTime temp = Arr[i];
                    Arr[i] = Arr[i - 1];
                    Arr[--i] = temp;
                }
            }
        }
        /// <summary>
        /// Returns the dates found in the names of the files directly in DirectoryPath as strings,
        /// newest first. A missing directory gives an empty list.
        /// </summary>
        public static List<string> GetDateList(string DirectoryPath)
        {
            try
            {
                List<DateTime> dl = new List<DateTime>();
                if (DirectoryExists(DirectoryPath))
                {
                    List<string> fl = FileNameList(DirectoryPath);
                    foreach (string file in fl)
                    {
                        // A name is split on '_'. Only a piece with a '-' after its first
                        // character is a date candidate, so one file can add several dates.
                        string[] fileName = file.Split('_');
                        for (int i = 0; i < fileName.Length; i++)
                            if (fileName[i].IndexOf('-') > 0)
                            {
                                DateTime parsed;
                                // A '.' after the first character is treated as an extension
                                // start, and only the text before the first '.' is parsed, so
                                // "b-c.txt" is tried as "b-c". Pieces that TryParse rejects under
                                // the current culture are skipped.
                                if (fileName[i].IndexOf('.') > 0)
                                {
                                    if (DateTime.TryParse((fileName[i]).Substring(0, fileName[i].IndexOf('.')), out parsed))
                                        dl.Add(parsed);
                                }
                                else if (DateTime.TryParse((fileName[i]), out parsed))
                                    dl.Add(parsed);
                            }
                    }
                }
                // Duplicates are not removed, so several files from the same day give repeated
                // strings.
                SortDate(dl);
                List<string> sl = new List<string>();
                foreach (DateTime d in dl)
                {
                    // Month and day are written without leading zeros, so single-digit values take
                    // one digit.
                    sl.Add(string.Format("{0}-{1}-{2}", d.Year, d.Month, d.Day));
                }
                return sl;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
