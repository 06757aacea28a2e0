/*
 * Builds a DataTable of modpacks for display, read from modpacks.json beside the launcher
 * executable. CreateSource is the entry point: when the file is missing it asks the user and can
 * run a Downloader dialog to fetch it, then hands off to modpack in every case. modpack defines
 * the nine columns and parses the JSON dynamically. It marks an entry as installed when its id
 * matches a folder under versions or an entry in Main.JavaPortableFound. Every path is built from
 * the shared exePath field.
 */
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
        /// <summary>
        /// Every file and folder path here is built by appending to this value, so changing it
        /// redirects both the JSON lookup and the versions scan.
        /// </summary>
        public static string exePath = Application.StartupPath;

        public static DataTable CreateSource()
        {
            if (File.Exists(exePath + "\\modpacks.json"))
            {
                return modpack();
            }
            else
            {
                DialogResult dialogResult = MessageBox.Show("Try download new modpack list update", "File not found: modpacks.json!", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dialogResult == DialogResult.Yes)
                {
                    // Download list keyed by index; each value pairs a source with a target path
                    // relative to exePath, here the same modpacks.json name checked above.
                    Dictionary<int, string[]> dictionary = new Dictionary<int, string[]>();
                    dictionary.Add(0, new string[] { "http://modpacks.example/launcher/modpacks.json", "\\modpacks.json" });
                    Downloader downloader = new Downloader(dictionary, exePath, "", "", 4, false, false);
                    // ShowDialog blocks until the download window closes, so a fetched file exists
                    // before the read that follows.
                    downloader.ShowDialog();
                }
                // Also reached when the user answers No or the download fails; the read inside
                // modpack then throws, and the caught error yields a table with columns but no
                // rows.
                return modpack();
            }
        }

        public static DataTable modpack()
        {
            // Every column holds strings except ReleaseTime, so each releaseTime value must
            // convert to DateTime or the assignment throws and the catch returns only the rows
            // added so far.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Installed", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("BaseType", typeof(string));
            dataTable.Columns.Add("Description", typeof(string));
            dataTable.Columns.Add("Modlist", typeof(string));
            dataTable.Columns.Add("Type", typeof(string));
            dataTable.Columns.Add("Size", typeof(string));
            dataTable.Columns.Add("Url", typeof(string));
            dataTable.Columns.Add("ReleaseTime", typeof(DateTime));
            try
            {
                string json = File.ReadAllText(exePath + "\\modpacks.json");
                // The result is dynamic, so a missing member such as modpacks135 fails only at run
                // time with a binder exception, which the catch below also handles.
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
                // Creating versions first lets GetDirectories run without throwing on a first
                // launch.
                if (!Directory.Exists(exePath + "\\versions"))
                {
                    Directory.CreateDirectory(exePath + "\\versions");
                }
                string[] directories = Directory.GetDirectories(exePath + "\\versions");
                foreach (var modpack in obj.modpacks135)
                {
                    DataRow dataRow = dataTable.NewRow();
                    if (Directory.GetDirectories(exePath + "\\versions").Length > 0)
                    {
                        foreach (string directory in directories)
                        {
                            string folderName = Path.GetFileName(directory);
                            // A folder named exactly as the modpack id, compared case-sensitively,
                            // marks it installed and ends the folder scan.
                            if (folderName.Equals(modpack.id.ToString()))
                            {
                                dataRow["Installed"] = "✓";
                                break;
                            }
                            // A match here writes the tick but leaves only this inner loop, and a
                            // mismatch writes X, so the cell keeps whatever the last comparison
                            // over the remaining folders wrote; with an empty list and no folder
                            // match, Installed stays DBNull.
                            foreach (string foundId in Main.JavaPortableFound)
                            {
                                if (foundId.Equals(modpack.id.ToString()))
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
                        // With no version folders, each entry is shown as not installed without
                        // consulting Main.JavaPortableFound.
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
                return dataTable;
            }
            catch (Exception ex)
            {
                // Any failure is reported, and the partly filled table is still returned, so
                // callers never receive null.
                MessageBox.Show("Error 2640: " + ex.ToString());
                return dataTable;
            }
        }
    }
}
