/*
 * Loads the mod list from a JSON file, named by modversion, in the executable's folder and turns
 * it into a table. CreateSource offers to download the file from the mod list API when it is
 * missing, and then always calls modlist(). modlist() parses the JSON twice: once into the static
 * Modlisting list and once into an array that fills one row per mod. Each row's ID is the mod's
 * zero-based position, so it indexes the same mod in Modlisting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Minecraft_Launcher
{
    public class Modlist
    {
        public Mods[] mods { get; set; }
    }

    /// <summary>
    /// One entry of the mod list JSON; of its fields, only source, name, desc, dependencies and
    /// versions feed the table.
    /// </summary>
    public class Mods
    {
        public string name { get; set; }
        public string link { get; set; }
        public string desc { get; set; }
        public string[] author { get; set; }
        public string[] type { get; set; }
        public string[] dependencies { get; set; }
        public string[] versions { get; set; }
        public string source { get; set; }
        public string modid { get; set; }
        public string other { get; set; }
    }
    class Modlistings
    {
        public static List<Mods> Modlisting { get; set; }
        /// <summary>
        /// Serves both as the local file name and as the last segment of the download URL, so
        /// changing it switches the list that CreateSource reads or fetches.
        /// </summary>
        public static string modversion = "1.7.10.json";
        public static string exePath = Application.StartupPath;
        public static DataTable CreateSource()
        {
            if (File.Exists(exePath + @"\" + modversion))
            {
                return modlist();
            }
            else
            {
                DialogResult res = MessageBox.Show("Try download new mod list update", "File not found: "+modversion+"!", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    System.Collections.Generic.Dictionary<int, string[]> downloadfile = new System.Collections.Generic.Dictionary<int, string[]>();
                    downloadfile.Add(0, new string[] { "http://modlist.mcf.li/api/v3/" + modversion, @"\" + modversion});
                    Downloader downloader = new Downloader(downloadfile, exePath, "", "", 4, false, false);
                    downloader.ShowDialog();
                }
                return modlist();
            }
        }
        public static DataTable modlist()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Source", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Dependencies", typeof(string));
            table.Columns.Add("Versions", typeof(string));
            table.Columns.Add("ID", typeof(int));
            try
            {
                // A read or parse failure, including a file still missing after a declined
                // download, lands in the catch, which returns the table with its columns and no
                // rows; Modlisting then keeps whatever it held before.
                var json = File.ReadAllText(exePath + @"\" + modversion);
                Modlisting = JsonConvert.DeserializeObject<List<Mods>>(json);
                Mods[] mods = JsonConvert.DeserializeObject<Mods[]>(json);
                int id = 0;
                foreach (var mod in mods)
                {
                    DataRow row = table.NewRow();

                    // Source is only marked as present or absent; its value itself doesn't appear
                    // in the table.
                    if (mod.source!=null) 
                    {
                        row["Source"] = "✓";
                    }else{
                        row["Source"] = " X";
                    }
                     
                    row["Name"] = mod.name;
                    row["Description"] = mod.desc;
                    var Dependencie = "";
                    // A mod without a dependencies or versions array gets an empty cell.
                    foreach (var link in mod.dependencies ?? new string[0])
                    {
                        // Items are joined with a trailing separator, e.g. dependencies ["A", "B"]
                        // become "A, B, ".
                        Dependencie = Dependencie + link + ", ";
                    }
                    row["Dependencies"] = Dependencie;

                    var Version = "";
                    foreach (var ver in mod.versions ?? new string[0])
                    {
                        Version = Version + ver + ", ";
                    }

                    row["Versions"] = Version;
                    row["ID"] = id;
                    id++;
                    table.Rows.Add(row);
                }
                return table;

            }

            catch (Exception e)
            {
                MessageBox.Show("Error 2640: " + e.ToString());
                return table;
            }

        }

    }
}
