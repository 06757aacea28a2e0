using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Minecraft_Launcher
{
    internal class ModPacks
    {
        public static string exePath = Application.StartupPath;

        public static System.Data.DataTable CreateSource()
        {
            bool flag = File.Exists(exePath + "\\modpacks.json");
            System.Data.DataTable result;
            if (flag)
            {
                result = ModPacks.modpack();
            }
            else
            {
                DialogResult dialogResult = MessageBox.Show("Try download new modpack list update", "File not found: modpacks.json!", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                bool flag2 = dialogResult == DialogResult.Yes;
                if (flag2)
                {
                    Dictionary<int, string[]> dictionary = new Dictionary<int, string[]>();
                    dictionary.Add(0, new string[] { "http://modpacks.example/launcher/modpacks.json", "\\modpacks.json" });
                    Downloader downloader = new Downloader(dictionary, exePath, "", "", 4, false, false);
                    downloader.ShowDialog();
                }
                result = ModPacks.modpack();
            }
            return result;
        }

        public static System.Data.DataTable modpack()
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            dataTable.Columns.Add("Installed", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("BaseType", typeof(string));
            dataTable.Columns.Add("Description", typeof(string));
            dataTable.Columns.Add("Modlist", typeof(string));
            dataTable.Columns.Add("Type", typeof(string));
            dataTable.Columns.Add("Size", typeof(string));
            dataTable.Columns.Add("Url", typeof(string));
            dataTable.Columns.Add("ReleaseTime", typeof(DateTime));
            System.Data.DataTable result;
            try
            {
                string json = File.ReadAllText(exePath + "\\modpacks.json");
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
                bool flag = !Directory.Exists(exePath + "\\versions");
                if (flag)
                {
                    Directory.CreateDirectory(exePath + "\\versions");
                }
                string[] directories = Directory.GetDirectories(exePath + "\\versions");
                foreach (var modpack in obj.modpacks135)
                {
                    DataRow dataRow = dataTable.NewRow();
                    bool flag2 = Directory.GetDirectories(exePath + "\\versions").Length > 0;
                    if (flag2)
                    {
                        foreach (string path2 in directories)
                        {
                            string b = Path.GetFileName(path2);
                            bool flag3 = b.Equals(modpack.id.ToString());
                            if (flag3)
                            {
                                dataRow["Installed"] = "✓";
                                break;
                            }
                            foreach (string str in Main.JavaPortableFound)
                            {
                                bool flag4 = str.Equals(modpack.id.ToString());
                                if (flag4)
                                {
                                    dataRow["Installed"] = "✓";
                                    break;
                                }
                                dataRow["Installed"] = " X";
                            }
                        }
                        dataRow["Name"] = modpack.id;
                        dataRow["BaseType"] = modpack.baseversion;
                        dataRow["Description"] = modpack.description;
                        dataRow["Modlist"] = modpack.modlist;
                        dataRow["Type"] = modpack.type;
                        dataRow["ReleaseTime"] = modpack.releaseTime;
                        dataRow["Size"] = modpack.size;
                        dataRow["Url"] = modpack.url;
                        dataTable.Rows.Add(dataRow);
                    }
                    else
                    {
                        dataRow["Installed"] = " X";
                        dataRow["Name"] = modpack.id;
                        dataRow["BaseType"] = modpack.baseversion;
                        dataRow["Description"] = modpack.description;
                        dataRow["Modlist"] = modpack.modlist;
                        dataRow["Type"] = modpack.type;
                        dataRow["ReleaseTime"] = modpack.releaseTime;
                        dataRow["Size"] = modpack.size;
                        dataRow["Url"] = modpack.url;
                        dataTable.Rows.Add(dataRow);
                    }
                }
                result = dataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error 2640: " + ex.ToString());
                result = dataTable;
            }
            return result;
        }
    }
}
