using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace LANNOTRA
{
    //////////////////////////////////////////////////////////////
    public class Pair
    {
        // Properties.
        public string key;
        public string val;
    }

    //////////////////////////////////////////////////////////////

    public class Property : System.Collections.CollectionBase
    {
		public short  Add(Pair pI)
		{
		  List.Add(pI);
		  return (short)this.List.Count;
		}

		public short  RemoveAt(short index)
		{
		  if (index >= this.List.Count) 
			 return -1;
		  else
		  {
			List.RemoveAt(index);
			return (short)this.List.Count;
		  }
		}

		public Pair this[short index]
		{
		  get { return (Pair) List[index]; }
		  set { List[index] = value; }
		}
    }

    //////////////////////////////////////////////////////////////
    public class SectionGroup
    {
        public SectionGroup(string id)
        {
            sectionID = id;
            pairList = new Property();
        }

        private string sectionID;
		public Property pairList;
        

        public void Clear()
        {
            sectionID = string.Empty;
            pairList.Clear();

        }

        public string Section()
        {
            return sectionID;
        }

		public short PairCount()
		{
			return (short)this.pairList.Count;
		}
    }

    public class INI : System.Collections.CollectionBase
    {
        // Properties.
        private string iniFile = string.Empty;
        private bool m_bExist = false;
        private bool updateAtOnce = true;

        // Constructor.
        public INI(string strFile, bool updateRightAway) 
        {
            updateAtOnce = updateRightAway;

            iniFile = strFile;

            System.IO.FileInfo info = new System.IO.FileInfo(iniFile);
            if (!info.Exists)
            {
                m_bExist = false;
            }
            else
            {
                m_bExist = true;
                try {
                    LoadINI(iniFile);
                }
                catch(Exception ex){
                    Console.WriteLine("Exception at LoadINI ini file " + ex.Message + "   " + iniFile);
                    EventCenter.Raise("Exception at LoadINI ini file " + ex.Message, iniFile);
                }
            }
        }

        // From an ini file read in all lines and check the text which are in the  
        // correct form. In other words, for all sections we have to find,  
        // "[section] , for all keys we have to find "xxxx=xx.xx"
        private bool LoadINI(string file)
        {
            String iniLine = string.Empty;
            String secID = string.Empty;
            string keyStr = string.Empty;
            string valStr = string.Empty;
            bool GetIni = false;
            char[] separator = { '=' };

            if (!m_bExist)
                return false;

            if (iniFile.Length == 0)
                return false;

            valStr = string.Empty;

            StreamReader iniReader_internal = new StreamReader(iniFile, Encoding.Default);
            try
            {

            while (!iniReader_internal.EndOfStream)
            {
                iniLine = iniReader_internal.ReadLine().Trim();

                //change all spaces or tabs at begining and end of line to null
                iniLine = System.Text.RegularExpressions.Regex.Replace(iniLine, "^[ \t]+|[ \t]+$", "");

                //To comment is not supported in .net2.0 ini config, to Start comment with "/" instead.
                if ((iniLine.Length > 0)
                    && (iniLine.Substring(0, 1) != "/")
                    && iniLine.Substring(0, 1) != ";"
                    && iniLine.Substring(0, 1) != "*")
                {
                    //If we have a section....
                    if (System.Text.RegularExpressions.Regex.IsMatch(iniLine, @"\[[^\]]*\]") && (iniLine.IndexOf("=") < 0))
                    {
                        //strip any square brackets from the currect line - Group 0
                        secID = System.Text.RegularExpressions.Regex.Replace(iniLine, @"\[|\]| |\t", "");

                        SectionGroup section = new SectionGroup(secID);
                        Add(section);
                    }
                    else
                    {
                        //If we have a Key....
                        if (iniLine.IndexOf("=") >= 0)
                        {
                            String[] arrPair;


                            //Split by "="
                            arrPair = iniLine.Split(separator, 2);

                            //containers
                            keyStr = System.Text.RegularExpressions.Regex.Replace(arrPair[0], "^[ \t]+|[ \t]+$", "");
                            valStr = System.Text.RegularExpressions.Regex.Replace(arrPair[1], "^[ \t]+|[ \t]+$", "");

                            //an empty value continues on the following lines up to a blank line
                            if (valStr == "")
                            {
                                while (!iniReader_internal.EndOfStream)
                                {
                                    iniLine = iniReader_internal.ReadLine().Trim();
                                    if (iniLine.Length > 0)
                                        valStr += iniLine;
                                    else
                                        break;
                                }
                            }


                            Pair pair = new Pair();

                            pair.key = keyStr;
                            pair.val = valStr;

                            if (this.Count == 0)
                                Add(new SectionGroup(string.Empty));
                            Property pairList = this[(short)(this.Count - 1)].pairList;
                            pairList.Add(pair);
                        }
                    }
                }
            }
            }
            finally
            {
                iniReader_internal.Close();
            }

            return GetIni;
        }

        public bool ReadINI(string secStr, string keyStr, string defaultStr,
            ref string valStr)
        {
            bool HaveValue = false;

            for (short i = 0; i < this.Count; i++)
            {
                // Retrieve the current section
                SectionGroup sec = this[i];

                // If we found the section we wanted ....
                if (sec.Section() == secStr)
                {
                    Property pairList = sec.pairList;

                    // For every key in this section ....
                    for (short j = 0; j < pairList.Count; j++)
                    {
                        // Is this the key we want ?
                        if (pairList[j].key == keyStr)
                        {
                            // if yes, retrive the current pair
                            valStr = pairList[j].val;

                            //if the key we need to read exists in the INI file ....
                            HaveValue = true;
                        }
                    }
                }
            }
            // If we didn't find it, set the value to it's default \
            if (!HaveValue)
                valStr = defaultStr;

            return HaveValue;
        }
        public bool WriteINI(string secStr, string keyStr, string valStr)
        {
            bool HaveKey = false;
            bool HaveSec = false;
            short nSection = -1;

            for (short i = 0; i < this.Count; i++)
            {
                // Retrieve the current section
                SectionGroup sec = this[i];

                // If we found the section we wanted ....
                if (sec.Section() == secStr)
                {
                    //if the section we need to write exists in the INI file ....
                    HaveSec = true;
                    nSection = i;

                    Property pairList = sec.pairList;

                    // For every key in this section ....
                    for (short j = 0; j < pairList.Count; j++)
                    {
                        // Is this the key we want ?
                        if (pairList[j].key == keyStr)
                        {
                            // if yes, put the current pair
                            Pair prop0 = new Pair();
                            prop0.key = keyStr;
                            prop0.val = valStr;
                            this[i].pairList[j] = prop0;

                            //if the key we need to read exists in the INI file ....
                            HaveKey = true;
                        }
                    }
                }
            }

            if (!HaveSec)
            {
                // else create new key
                SectionGroup section = new SectionGroup(secStr);
                Pair prop0 = new Pair();
                prop0.key = keyStr;
                prop0.val = valStr;
                section.pairList.Add(prop0);
                Add((SectionGroup)section);
            }
            else if (!HaveKey)
            {
                Pair prop0 = new Pair();
                prop0.key = keyStr;
                prop0.val = valStr;

                this[nSection].pairList.Add(prop0);
            }

            if(updateAtOnce)
                Save(iniFile);

            return HaveKey & HaveSec;
        }

        /// <summary>
        /// 删除ini中指定的section
        /// </summary>
        /// <param name="secStr">由[]包含的section名</param>
        public bool RemoveSection(string secStr)
        {
            bool SecDel = false;

            for (short i = 0; i < this.Count; i++)
            {
                // Retrieve the current section
                SectionGroup sec = this[i];

                // If we found the section we wanted ....
                if (sec.Section() == secStr)
                {
                    RemoveAt(i);
                    i--;
                    SecDel = true;
                }
            }
            return SecDel;
        }

        public short Add(SectionGroup pI)
        {
            List.Add(pI);
            return (short)this.List.Count;
        }

        public short RemoveAt(short index)
        {
            if (index >= this.List.Count)
                return -1;
            else
            {
                List.RemoveAt(index);
                return (short)this.List.Count;
            }
        }

        public SectionGroup this[short index]
        {
            get { return (SectionGroup)List[index]; }
            set { List[index] = value; }
        }

        // Saves the ini file
        public bool Save(string file)
        {
            if (string.IsNullOrEmpty(file))
                file = iniFile;

            StreamWriter writer = new StreamWriter(file, false, Encoding.Default);
            try
            {

            for (short i = 0; i < this.Count; i++)
            {
                SectionGroup pSecGroup = (SectionGroup)this[i];

                if (pSecGroup.Section().Length > 0)
                    writer.WriteLine("[" + pSecGroup.Section() + "]");

                for (short j = 0; j < pSecGroup.pairList.Count; j++)
                {
                    Pair prop = (Pair)pSecGroup.pairList[j];
                    writer.WriteLine(prop.key + "=" + prop.val);
                }
            }

            }
            finally
            {
                writer.Close();
            }
            return true;
        }
    }
}
