/*
 * Builds a table of Minecraft versions from versions.json in the executable's folder. CreateSource
 * checks for that file and offers to fetch it through a Downloader dialog when it is absent.
 * Either way, it then hands off to version(). version() parses the JSON dynamically and adds one
 * row per entry of its versions array. A row is marked installed when a folder with the same name
 * exists under the versions directory.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Minecraft_Launcher
{
    class McVersions
    {
        /// <summary>
        /// Application.StartupPath is the folder of the running executable; every path here is
        /// built by appending a backslash-prefixed name to it.
        /// </summary>
        public static string exePath = Application.StartupPath;
        public static DataTable CreateSource()
        {

            if (File.Exists(exePath + @"\versions.json"))
            {
                return version();
            }
            else
            {
                // Whatever the answer, version() is called afterwards; if the file still doesn't
                // exist, its read throws, and the catch shows the exception and returns a table
                // with only the columns.
                DialogResult res = MessageBox.Show("Try download new version list update", "File not found: versions.json!", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                    {
                        // The Downloader receives a single entry keyed 0 that holds the remote URL
                        // and the file name relative to exePath.
                        System.Collections.Generic.Dictionary<int, string[]> downloadfile = new System.Collections.Generic.Dictionary<int, string[]>();
                        downloadfile.Add(0, new string[] { @"http://s3.amazonaws.com/Minecraft.Download/versions/versions.json", @"\versions.json" });
                        Downloader downloader = new Downloader(downloadfile, exePath, "", "", 0, false, false);
                        downloader.ShowDialog();
                    }
                return version();
            }
        }

        public static DataTable version()
        {
            DataTable table = new DataTable();
            var checkinstall = string.Empty;
            table.Columns.Add("Installed", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Type", typeof(string));
            table.Columns.Add("Time", typeof(DateTime));
            table.Columns.Add("ReleaseTime", typeof(DateTime));
            try
            {
                var json = File.ReadAllText(exePath + @"\versions.json");
                dynamic jsonv = JsonConvert.DeserializeObject(json);
                // Creating the folder first keeps Directory.GetDirectories from throwing on a
                // fresh install.
                if (!Directory.Exists(exePath + @"\versions")) { Directory.CreateDirectory(exePath + @"\versions"); }
                                
                foreach (var ver in jsonv.versions)
                {
                    DataRow row = table.NewRow();

                    if (Directory.GetDirectories(exePath + @"\versions").Length > 0)
                    {
                        var directories = Directory.GetDirectories(exePath + @"\versions");
                        // Each folder overwrites the mark until a name equals the version id, and
                        // then the loop stops; e.g. folders 1.8 and 1.7.10 give id 1.7.10 a ✓ on
                        // the second pass, while id 1.9 ends at X.
                        foreach (var directory in directories)
                        {
                            checkinstall = Path.GetFileName(directory);

                            if (checkinstall.Equals(ver.id.ToString()))
                            {
                                row["Installed"] = "✓";
                                break;
                            }
                            else
                            {
                                row["Installed"] = " X";
                            }
                        }                   

                    row["Name"] = ver.id;
                    row["Type"] = ver.type;
                    row["Time"] = ver.time;
                    row["ReleaseTime"] = ver.releaseTime;
                    table.Rows.Add(row);
                    }else
                    {
                        row["Installed"] = " X";
                        row["Name"] = ver.id;
                        row["Type"] = ver.type;
                        row["Time"] = ver.time;
                        row["ReleaseTime"] = ver.releaseTime;
                        table.Rows.Add(row);
                    }
                }
                return table;
            
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return table; 
            }

        }
    }
}
