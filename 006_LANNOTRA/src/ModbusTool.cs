using System;
using System.Collections.Generic;

namespace LANNOTRA
{
    public static class ModbusTool
    {
        public static List<String> ModbusCmdList = new List<string>();
    }
}
