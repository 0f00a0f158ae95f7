/*
 * Builds a CSV support table for modules. Module names come from the module folder, and each one
 * is looked up among the ".cs" files in the log folder: a match gives "Supported" with that file's
 * last-write date, and no match gives "Not Supported".
 */
namespace LANNOTRA {
	using System;
	using System.IO;
	using System.Collections.Generic;

	public partial class ModTable {

		/// <summary>
		/// 取得 Utility 支援模組列表, 
		/// </summary>
		private static List<string> GetUtilitySupportedModuleList() {
			string path = @Document.modulePath;
			List<string> modSort = new List<string>();
			List<FileInfo> files = FileUtil.FileList(path);

			foreach (FileInfo file in files) {
				string[] stage = file.Name.Split('.');
				// Names without a dot are skipped. stage[0] is the text before the first dot, so
				// "X.Y.dll" and "X.cs" both yield "X", and several files sharing a prefix add
				// duplicate entries.
				if (stage.Length > 1 && file.Name.Substring(0, 1) != "8") {
					modSort.Add(stage[0]);
				}
			}

			return modSort;
		}

		/// <summary>
		/// 透過 Log 資料夾下 Modbus範例程式 來更新 Modbus 縮圖範例程式支援情況
		/// </summary>
		public static void UpdateModbusRegisterSupportModuleList() {
			string path = @Document.logPath;
			List<string> modSortList = new List<string>();
			List<string> tempModSort = new List<string>();

			/// 從 "Utility\Module" 資料夾找出所有的模組名稱
			List<string> modulelist = GetUtilitySupportedModuleList();



			List<FileInfo> files = FileUtil.FileList(path);

			bool flagMatch = false;
			foreach (string modname in modulelist) {
				flagMatch = false;
				foreach (FileInfo file in files) {
					string[] stage = file.Name.Split('.');

					// The second segment must be exactly "cs", so "X.Y.cs" never matches.
					// flagMatch keeps only the first matching file's date per module.
					if (stage.Length > 1 && stage[1] == "cs" && !flagMatch) {
						if (stage[0] == modname) {
							modSortList.Add(modname + ", Supported ," + file.LastWriteTime.ToShortDateString());
							flagMatch = true;

						}
					}
				}
				if (!flagMatch)
					modSortList.Add(modname + ", Not Supported ,");
			}
			Log log = new Log(path, "modbus_support_table.csv");
			log.OpenOverwrite("模組名稱,支援狀態, 支援日期");
			// Rows follow the module list's order.
			log.Overwrite(modSortList);

		}
	}
}
