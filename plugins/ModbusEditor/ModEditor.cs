/*
 * The Modbus register table editor plug-in (system\ioLib\ModbusEditor.dll, class
 * LANNOTRA.ModEditor). With config.ini [SYSTEM] editor=True, Document.LoadModuleINI gives every
 * Modbus RTU module this plug-in instead of its own form, and the program loads it through
 * Utility.LoadIO when the module's row is opened; then its timer calls Update, one plug-in per
 * tick. Update runs the module's reads (the channel counts in its INI) through the library's
 * protocol calls, and IOAPI.doModbusCmd records each command in io.modPool; the window lists that
 * pool (command, function code, address). Save writes the pool as modbus\<ID>_ModbusTable.ini,
 * _ModbusTable.txt and _ModbusCode.txt (CIO.SaveModbusPool), the answered commands as
 * log_report\<ID>.csv and <ID>.cs (CIO.SaveServiceCmd), refreshes
 * log_report\modbus_support_table.csv (ModTable), and lists the files written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LANNOTRA
{
    // The module plug-in's window and reads (ModuleForm.cs of plugins/UI_Module, built in here
    // too), with the register pool listed under them and a Save button.
    public class ModEditor : ModuleForm
    {
        ListView pool;

        public override void Execute(CIO io, bool ifOffline)
        {
            base.Execute(io, ifOffline);
            window.Text = "Modbus Table Editor - " + io.module.ID + (ifOffline ? " (offline)" : "");
            window.Size = new Size(560, 640);
            pool = new ListView();
            pool.Name = "pool";
            pool.View = View.Details;
            pool.Dock = DockStyle.Bottom;
            pool.Height = 200;
            pool.Columns.Add("Command", 220);
            pool.Columns.Add("Function Code", 110);
            pool.Columns.Add("Address", 110);
            Button save = new Button();
            save.Text = "Save";
            save.Dock = DockStyle.Bottom;
            save.Click += delegate { Save(); };
            events.HorizontalScrollbar = true;
            window.Controls.Add(pool);
            window.Controls.Add(save);
            ShowPool();
        }

        // One row per command in the pool; 0x46 commands have a sub-function instead of an address.
        void ShowPool()
        {
            pool.BeginUpdate();
            pool.Items.Clear();
            foreach (ModbusReg reg in io.modPool)
                pool.Items.Add(new ListViewItem(new string[] { reg.cmdName, "0x" + reg.funCode.ToString("X2"),
                    reg.funCode == 0x46 ? "sub 0x" + reg.subCode.ToString("X2") : reg.refAddr.ToString() }));
            pool.EndUpdate();
        }

        // An answered command is also kept for SaveServiceCmd.
        protected override bool Check(short ret, CmdDebug p)
        {
            if (!base.Check(ret, p))
                return false;
            io.AddServiceCmd(p);
            return true;
        }

        public override void Update()
        {
            base.Update();
            ShowPool();
        }

        // Writes the table files and lists those there are.
        void Save()
        {
            string app = Platform.GetAppPath();
            string id = io.module.ID;
            try
            {
                io.SaveModbusPool(true);
                io.SaveServiceCmd(Document.logPath, id + ".csv", id);
                ModTable.UpdateModbusRegisterSupportModuleList();
            }
            catch (Exception e)
            {
                Log("Save: " + e.Message);
            }
            foreach (string file in new string[] { app + @"\modbus\" + id + "_ModbusTable.ini", app + @"\modbus\" + id + "_ModbusTable.txt",
                app + @"\modbus\" + id + "_ModbusCode.txt", Document.logPath + id + ".csv", Document.logPath + id + ".cs",
                Document.logPath + "modbus_support_table.csv" })
                if (File.Exists(file))
                    Log("Saved " + file + " " + File.GetLastWriteTime(file).ToLongTimeString());
        }
    }
}
