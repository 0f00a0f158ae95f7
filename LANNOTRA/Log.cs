/*
 * Manages one text file whose path is fixed when the object is built, and offers appending,
 * whole-file rewriting, line lookup, key/value storage in "key,value" lines, and numeric sorting
 * of delimited lines. Writing goes through paired calls: OpenAppend or OpenOverwrite creates a
 * writer and sets its flag, Append or Overwrite writes through that writer, and CloseAppend or
 * CloseOverwrite closes it and clears the flag. Each read method opens its own reader, scans the
 * file, and closes the reader before returning, so reads never leave the file open. WriteKey
 * combines these pieces: it reads every line with ReadAll, edits the key's line, and rewrites the
 * file with OpenOverwrite and Overwrite. Text is read and written with Encoding.Default
 * throughout, and most IOExceptions are reported on the console rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace LANNOTRA
{
    public class Log
    {
        /// <summary>
        /// Writer for append mode; it exists only between a successful OpenAppend and the next
        /// CloseAppend.
        /// </summary>
        StreamWriter ALog;
        /// <summary>
        /// Writer for overwrite mode; OpenOverwrite creates it, and CloseOverwrite flushes and
        /// closes it.
        /// </summary>
        StreamWriter OLog;
        /// <summary>
        /// Reader shared by the read methods; each method creates a new one and closes it before
        /// returning.
        /// </summary>
        StreamReader RLog;
        /// <summary>
        /// These flags make a second Open call fail while a writer of the same kind is open; the
        /// Close methods reset them.
        /// </summary>
        bool ALogOpened = false;
        bool OLogOpened = false;
        bool RLogOpened = false;
        /// <summary>
        /// Holds the last list returned by ReadAll or ReadSaveAsOrder; both methods replace it on
        /// every call.
        /// </summary>
        List<string> ReadList = new List<string>();
        /// <summary>
        /// Full file path built by the constructor; it stays empty if construction hit an
        /// IOException.
        /// </summary>
        string filePathWithName = string.Empty;

        /// <summary>
        /// The path must not be empty, because the separator check reads its last character at
        /// index Length - 1. A backslash is added only when missing: "data" with "a.txt" gives
        /// "data\a.txt", and "data\" with "a.txt" gives the same result.
        /// </summary>
        public Log(string path, string fileName)
        {
            try
            {
                // FileUtil.MKDir runs before the path is joined, so an IOException here also
                // leaves filePathWithName unset.
                FileUtil.MKDir(path);
                if (path.Substring(path.Length - 1, 1) == @"\")
                    filePathWithName = path + fileName;
                else
                    filePathWithName = path + @"\" + fileName;
            }
            catch (IOException eError)
            {
                Console.WriteLine("Contruct Log failed ==>" + eError.Message);
            }
        }

        /// <summary>
        /// Returns true only when this call created the file. It returns false when the file
        /// already existed, when the append writer is already open, or when opening fails.
        /// </summary>
        public bool OpenAppend(string fileHead)
        {
            bool isNew = false;
            bool bExist = false;
            if (ALogOpened)
                return false;

            try
            {
                // Existence is checked before the writer is created, because creating the writer
                // makes the file.
                bExist = FileUtil.IsFileExist(filePathWithName);
                ALog = new StreamWriter(filePathWithName, true, Encoding.Default);
                if (!bExist)
                {
                    isNew = true;
                    // The header goes only into a file that this call creates, so appending to an
                    // existing file never repeats it.
                    if (fileHead != string.Empty)
                        ALog.WriteLine(fileHead);
                }
                ALogOpened = true;
                return isNew;
            }
            catch (IOException eError)
            {
                if (ALog != null)
                    ALog.Close();
                Console.WriteLine("OpenAppend " + filePathWithName + " Failed " + eError.Message);
                return isNew;
            }
        }

        /// <summary>
        /// OpenAppend must have succeeded first, since ALog is used directly. Pass continuous =
        /// true to keep the writer open for more lines; false closes it after this line.
        /// </summary>
        public bool Append(string data, bool continuous)
        {
            try
            {
                ALog.WriteLine(data);
                if (!continuous)
                    CloseAppend();
                return true;
            }
            catch (IOException eError)
            {
                Console.WriteLine("Append " + data + " Failed " + eError.Message);
                // After a failed write the writer is closed, so OpenAppend must run again before
                // the next append.
                CloseAppend();
                return false;
            }
        }
        /// <summary>
        /// Flushes after every line so earlier lines reach the file even if a later one fails. The
        /// writer is always closed afterward, so each batch needs its own OpenAppend.
        /// </summary>
        public bool Append(List<string> dataList)
        {
            try
            {
                foreach (string data in dataList)
                {
                    ALog.WriteLine(data);
                    ALog.Flush();
                }
                CloseAppend();
                return true;
            }
            catch (IOException eError)
            {
                Console.WriteLine("Append dataList Failed " + eError.Message);
                CloseAppend();
                return false;
            }
        }
        public void CloseAppend()
        {
            ALog.Close();
            ALogOpened = false;
        }

        /// <summary>
        /// Always starts from an empty file: any existing file is deleted first. Returns true when
        /// the writer opens, whether or not a header is written.
        /// </summary>
        public bool OpenOverwrite(string fileHead)
        {
            bool b = false;
            if (OLogOpened)
                return false;

            try
            {
                b = FileUtil.IsFileExist(filePathWithName);
                if (b)
                    FileUtil.DeleteFile(filePathWithName);
                // Existence is checked again after the delete, and the header is written only if
                // the file is really gone.
                b = FileUtil.IsFileExist(filePathWithName);
                OLog = new StreamWriter(filePathWithName, false, Encoding.Default);
                if (!b)
                {
                    if (fileHead != string.Empty)
                        OLog.WriteLine(fileHead);
                }
                OLogOpened = true;
                return true;
            }
            catch (IOException eError)
            {
                if (OLog != null)
                    OLog.Close();
                Console.WriteLine("OpenOverwrite " + filePathWithName + " Failed " + eError.Message);
                return false;
            }
        }

        /// <summary>
        /// Same contract as Append: OpenOverwrite must have succeeded, and continuous = false
        /// closes the writer after this line.
        /// </summary>
        public bool Overwrite(string data, bool continuous)
        {
            try
            {
                OLog.WriteLine(data);
                if (!continuous)
                    CloseOverwrite();
                return true;
            }
            catch (IOException eError)
            {
                Console.WriteLine("Overwrite " + data + " Failed " + eError.Message);
                CloseOverwrite();
                return false;
            }
        }
        /// <summary>
        /// Lines are not flushed one by one; the flush in CloseOverwrite writes them all out. The
        /// writer is always closed at the end.
        /// </summary>
        public bool Overwrite(List<string> dataList)
        {
            try
            {
                foreach (string data in dataList)
                {
                    OLog.WriteLine(data);
                }
                CloseOverwrite();
                return true;
            }
            catch (IOException eError)
            {
                Console.WriteLine("Overwrite dataList Failed " + eError.Message);
                CloseOverwrite();
                return false;
            }
        }
        public void CloseOverwrite()
        {
            OLog.Flush();
            OLog.Close();
            OLogOpened = false;
        }

        /// <summary>
        /// A negative sortDirection keeps file order, 0 sorts ascending, and any positive value
        /// sorts descending, all by the numeric field at sortIndex. With hasFileHead the first line
        /// is kept out of the sort and put back at index 0. A missing file gives an empty list.
        /// </summary>
        public List<string> ReadAll(int sortDirection, char delmilter, int sortIndex, bool hasFileHead)
        {
            bool bExist = false;
            int ii = 0;
            string tmpHeadStr = string.Empty;
            ReadList = new List<string>();
            if (RLogOpened)
                return ReadList;

            try
            {
                bExist = FileUtil.IsFileExist(filePathWithName);
                if (!bExist)
                {
                    return ReadList;
                }
                RLog = new StreamReader(filePathWithName, Encoding.Default);
                while (!RLog.EndOfStream)
                {
                    // The first line is taken as the header and is kept even if it is blank; every
                    // later line is trimmed, and blank ones are dropped.
                    if ((hasFileHead) && (ii == 0))
                    {
                        if (ii == 0)
                            tmpHeadStr = RLog.ReadLine().Trim();
                    }
                    else
                    {
                        string strtmp = RLog.ReadLine().Trim();
                        if (strtmp.Length != 0)
                            ReadList.Add(strtmp);
                    }
                    ii++;
                }
                RLog.Close();

                if (sortDirection >= 0)
                    SortData(sortDirection, delmilter, sortIndex, ReadList);
                // The header is inserted even when the file was empty, so the list then holds a
                // single empty string.
                if (hasFileHead)
                    ReadList.Insert(0, tmpHeadStr);
                return ReadList;
            }
            catch (IOException eError)
            {
                Console.WriteLine("OpenReader " + filePathWithName + " Failed " + eError.Message);
                return ReadList;
            }
        }

        /// <summary>
        /// Sorts Source in place by insertion sort, comparing the field at index after splitting on
        /// type and converting it with Convert.ToSingle and Var.provider. Every line needs a
        /// numeric field at that index, or the conversion or indexing throws. Direction 0 is
        /// ascending and any other value is descending.
        /// </summary>
        public void SortData(int direction, char type, int index, List<string> Source)
        {
            int ii = 0;
            int jj = 0;
            string temp;
            string[] tempStringArray;
            string tempStringA;
            string[] tempStringArrayA;

            if (direction == 0)
            {
                for (ii = 1; ii < Source.Count; ii++)
                {
                    temp = Source[ii];
                    tempStringArray = temp.Split(type);
                    // Walks left, shifting larger keys right until it meets a smaller key. With
                    // ';' and index 1, the lines "x;5", "y;2", "z;9" come out as "y;2", "x;5",
                    // "z;9".
                    for (jj = ii; jj > 0; jj--)
                    {
                        tempStringA = Source[jj - 1];
                        tempStringArrayA = tempStringA.Split(type);
                        // The comparison is strict, so an equal key does not stop the walk and the
                        // current line moves ahead of it. Lines with equal keys therefore end up
                        // in reverse order: "a;1", "b;1" becomes "b;1", "a;1".
                        if ((Convert.ToSingle(tempStringArray[index], Var.provider)) > (Convert.ToSingle(tempStringArrayA[index], Var.provider)))
                        {
                            break;
                        }
                        Source[jj] = Source[jj - 1];
                    }
                    Source[jj] = temp;
                }
            }
            else
            {
                for (ii = 1; ii < Source.Count; ii++)
                {
                    temp = Source[ii];
                    tempStringArray = temp.Split(type);
                    for (jj = ii; jj > 0; jj--)
                    {
                        tempStringA = Source[jj - 1];
                        tempStringArrayA = tempStringA.Split(type);
                        // Descending mirror of the ascending branch: the walk stops at the first
                        // earlier line whose key is larger.
                        if ((Convert.ToSingle(tempStringArray[index], Var.provider)) < (Convert.ToSingle(tempStringArrayA[index], Var.provider)))
                        {
                            break;
                        }
                        Source[jj] = Source[jj - 1];
                    }
                    Source[jj] = temp;
                }
            }
        }
        /// <summary>
        /// Returns the zero-based index of the first line whose field at searchIndex equals
        /// searchString, and sets data to that whole trimmed line. For lines "a,1" and "b,2",
        /// searching index 0 for "b" returns 1 with data "b,2". With no match, data is left
        /// unchanged and the return value is the line count.
        /// </summary>
        public int Read(char delmilter, int searchIndex, string searchString, ref string data)
        {
            bool bExist = false;
            bool found = false;
            int ii = 0;
            string tmpStr = string.Empty;
            if (RLogOpened)
                return ii;

            try
            {
                bExist = FileUtil.IsFileExist(filePathWithName);
                if (!bExist)
                {
                    return ii;
                }
                RLog = new StreamReader(filePathWithName, Encoding.Default);
                while (!RLog.EndOfStream)
                {
                    tmpStr = RLog.ReadLine().Trim();
                    string[] strArrayTmp = tmpStr.Split(delmilter);
                    // The bounds check means lines with too few fields are skipped instead of
                    // throwing.
                    if (searchIndex < strArrayTmp.Length && strArrayTmp[searchIndex] == searchString)
                    {
                        found = true;
                        break;
                    }
                    ii++;
                }
                RLog.Close();

                if (found)
                    data = tmpStr;
                return ii;
            }
            catch (IOException eError)
            {
                if (RLog != null)
                    RLog.Close();
                Console.WriteLine("OpenReader " + filePathWithName + " Failed " + eError.Message);
                return ii;
            }
        }

        /// <summary>
        /// Looks up lines in "key,value" form by their first field. It returns the matching line's
        /// zero-based index, or the line count when no line matches, in which case value is "0".
        /// </summary>
        public int ReadKey(string key, ref string value)
        {
            bool bExist = false;
            int ii = 0;
            bool keyFind = false;
            string tmpStr = string.Empty;

            if (RLogOpened)
                return ii;

            try
            {
                bExist = FileUtil.IsFileExist(filePathWithName);
                if (!bExist)
                {
                    return ii;
                }
                string[] strArrayTmp = new string[2];
                RLog = new StreamReader(filePathWithName, Encoding.Default);
                while (!RLog.EndOfStream)
                {
                    tmpStr = RLog.ReadLine().Trim();
                    strArrayTmp = tmpStr.Split(',');
                    // A line without exactly two fields reports value "0": "speed" resizes to two
                    // slots holding "0", and "a,b,c" has its second field replaced with "0".
                    if (strArrayTmp.Length != 2)
                    {
                        if (strArrayTmp.Length < 2)
                            Array.Resize(ref strArrayTmp, 2);
                        strArrayTmp[1] = "0";
                    }
                    if (strArrayTmp[0] == key)
                    {
                        keyFind = true;
                        break;
                    }
                    ii++;
                }
                RLog.Close();

                if (keyFind)
                    value = strArrayTmp[1];
                else
                    value = "0";
                return ii;
            }
            catch (IOException eError)
            {
                if (RLog != null)
                    RLog.Close();
                Console.WriteLine("ReadKey " + filePathWithName + " Failed " + eError.Message);
                return ii;
            }
        }
        /// <summary>
        /// Loads a comma-separated file into a new DataSet holding one table named dataSetName,
        /// with the first line as the column names. Every cell is stored as a trimmed string. An
        /// empty file gives a table with no columns, and a missing file throws, since FileMode.Open
        /// does not create it.
        /// </summary>
        public static System.Data.DataSet GetData(string dataSetName, string filePath)
        {
            string strData;
            string[] strArray;
            char[] charArry = { ',' };
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable = dataSet.Tables.Add(dataSetName);
            System.IO.FileStream fileFS = new System.IO.FileStream(filePath, System.IO.FileMode.Open);
            System.IO.StreamReader fileReader = new System.IO.StreamReader(fileFS, Encoding.Default);
            strData = fileReader.ReadLine();
            if (strData == null)
            {
                fileReader.Close();
                return dataSet;
            }

            strArray = strData.Split(charArry);
            for (int ii = 0; ii <= strArray.GetUpperBound(0); ii++)
            {
                dataTable.Columns.Add(strArray[ii].Trim());
            }

            strData = fileReader.ReadLine();
            while (strData != null)
            {
                strArray = strData.Split(charArry);
                System.Data.DataRow dataRow = dataTable.NewRow();
                // Fields beyond the column count are dropped, and columns a short row does not
                // reach keep their default value.
                for (int jj = 0; jj <= strArray.GetUpperBound(0) && jj < dataTable.Columns.Count; jj++)
                {
                    dataRow[jj] = strArray[jj].Trim();
                }
                dataTable.Rows.Add(dataRow);
                strData = fileReader.ReadLine();
            }
            fileReader.Close();
            return dataSet;
        }
        /// <summary>
        /// Updates every line whose first field equals key by replacing its second field and
        /// keeping any later fields, or adds "key,value" at the end when no line matches. The whole
        /// file is then rewritten, in its original order, through OpenOverwrite and Overwrite.
        /// </summary>
        public void WriteKey(string key, string value)
        {
            bool bExist = false;
            bool found = false;
            List<string> dataList = new List<string>();
            List<string> saveList = new List<string>();
            string saveStr = string.Empty;

            if (RLogOpened)
            {
                value = "-";
            }
            else
            {
                try
                {
                    bExist = FileUtil.IsFileExist(filePathWithName);
                    // When the file does not exist yet, it is created holding only this pair;
                    // Overwrite(List) closes the writer.
                    if (!bExist)
                    {
                        saveStr = key + "," + value;
                        saveList.Add(saveStr);
                        OpenOverwrite("");
                        Overwrite(saveList);
                        return;
                    }

                    // Reads with sorting off and no header, so the file's line order, minus blank
                    // lines, is what gets written back.
                    dataList = ReadAll(-1, ',', 0, false);
                    string[] strArray;

                    foreach (string oneData in dataList)
                    {
                        strArray = oneData.Split(',');
                        if (strArray[0] == key)
                        {
                            strArray[1] = value;
                            saveStr = string.Join(",", strArray);
                            saveList.Add(saveStr);
                            found = true;
                        }
                        else
                        {
                            saveList.Add(oneData);
                        }
                    }
                    if (!found)
                    {
                        saveStr = key + "," + value;
                        saveList.Add(saveStr);
                    }

                    RLog.Close();
                    OpenOverwrite("");
                    // Writes only if OpenOverwrite succeeded. By then the old file has already
                    // been deleted, so a failed open leaves no file.
                    if (OLogOpened)
                        Overwrite(saveList);
                }
                catch (IOException eError)
                {
                    RLog.Close();
                    OLog.Close();
                    Console.WriteLine("WriteKey " + filePathWithName + " Failed " + eError.Message);
                }
            }
        }
        /// <summary>
        /// startLineNum is zero-based. When the line exists, data receives it trimmed and the
        /// return value is startLineNum + 1; for a three-line file, 1 returns 2. When it is past
        /// the end or negative, data is unchanged and the return value is the line count + 1: 4 for
        /// that file and 1 for an empty file.
        /// </summary>
        public int ReadLine(int startLineNum, ref string data)
        {
            bool bExist = false;
            bool found = false;
            int ii = 0;
            string tmpStr = string.Empty;
            if (RLogOpened)
                return ii;

            try
            {
                bExist = FileUtil.IsFileExist(filePathWithName);
                if (!bExist)
                {
                    return ii;
                }
                RLog = new StreamReader(filePathWithName, Encoding.Default);
                while (!RLog.EndOfStream)
                {
                    tmpStr = RLog.ReadLine().Trim();
                    if (startLineNum == ii)
                    {
                        found = true;
                        break;
                    }
                    ii++;
                }
                RLog.Close();

                if (found)
                    data = tmpStr;
                return ii + 1;
            }
            catch (IOException eError)
            {
                if (RLog != null)
                    RLog.Close();
                Console.WriteLine("OpenReader " + filePathWithName + " Failed " + eError.Message);
                // The catch path returns the plain counter, without the + 1 used on success.
                return ii;
            }
        }

        /// <summary>
        /// Like ReadAll, except that blank lines are kept and the sorted result is also written
        /// back to the file. Sorting always runs, so a negative sortDirection sorts descending here
        /// rather than skipping the sort.
        /// </summary>
        public List<string> ReadSaveAsOrder(int sortDirection, char delmilter, int sortIndex, bool hasFileHead)
        {
            bool bExist = false;
            string tmpHeadStr = string.Empty;
            int ii = 0;
            ReadList = new List<string>();
            if (RLogOpened)
                return ReadList;

            try
            {
                bExist = FileUtil.IsFileExist(filePathWithName);
                if (!bExist)
                {
                    return ReadList;
                }
                RLog = new StreamReader(filePathWithName, Encoding.Default);
                while (!RLog.EndOfStream)
                {
                    if ((hasFileHead) && (ii == 0))
                    {
                        if (ii == 0)
                            tmpHeadStr = RLog.ReadLine().Trim();
                    }
                    else
                        ReadList.Add(RLog.ReadLine().Trim());
                    ii++;
                }
                RLog.Close();

                SortData(sortDirection, delmilter, sortIndex, ReadList);
                // The file is deleted before the new writer opens, so if the rewrite fails the
                // sorted lines exist only in the returned list.
                FileUtil.DeleteFile(filePathWithName);
                if (hasFileHead)
                    ReadList.Insert(0, tmpHeadStr);

                // The header is inserted before this loop, so it is written back as the first
                // line, above the sorted data.
                OLog = new StreamWriter(filePathWithName, false, Encoding.Default);
                foreach (string data in ReadList)
                {
                    OLog.WriteLine(data);
                }
                OLog.Close();

                return ReadList;
            }
            catch (IOException eError)
            {
                if (RLog != null)
                    RLog.Close();
                Console.WriteLine("OpenReader " + filePathWithName + " Failed " + eError.Message);
                return ReadList;
            }
        }
    }
}
