/*
 * Builds the launcher window: three read-only grids on tabs, and a button that checks the
 * installed files of the version selected in the first grid. The check alternates between
 * FileCheck.getFiles and a Downloader dialog. getFiles fills the shared DownloadList and returns a
 * stage number, and the dialog fetches that list. This repeats until stage 4 comes back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Minecraft_Launcher
{
    /// <summary>
    /// The launcher's window: the version, modpack and mod lists, and the check of the selected
    /// version's game files. Its statics hold what FileCheck, JsonLoader and ModPacks share.
    /// </summary>
    class Main : Form
    {
        public static string exePath = Application.StartupPath;
        public static Dictionary<string, List<string>> versionData = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a position key to { url, local path under exePath }. It is emptied before each
        /// check, so the dialog sees only the entries from one pass.
        /// </summary>
        public static Dictionary<int, string[]> DownloadList = new Dictionary<int, string[]>();
        public static Dictionary<string, string[]> assetsList = new Dictionary<string, string[]>();
        public static List<string> JavaPortableFound = new List<string>();
        DataGridView versions;

        public Main()
        {
            Text = "Minecraft Launcher";
            Width = 900;
            Height = 500;
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            versions = AddList(tabs, "Versions", McVersions.CreateSource());
            AddList(tabs, "Modpacks", ModPacks.CreateSource());
            AddList(tabs, "Mods", Modlistings.CreateSource());
            Button check = new Button { Text = "Check files", Dock = DockStyle.Bottom };
            check.Click += CheckFiles_Click;
            Controls.Add(tabs);
            Controls.Add(check);
        }

        public static string Truncate(string value, int maxLength)
        {
            // For example Truncate("abcdef", 3) gives "abc"; a value no longer than maxLength
            // comes back unchanged.
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        static DataGridView AddList(TabControl tabs, string name, DataTable source)
        {
            // Without the new-row line, the grid's row count equals the table's.
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = source };
            TabPage page = new TabPage(name);
            page.Controls.Add(grid);
            tabs.TabPages.Add(page);
            return grid;
        }

        void CheckFiles_Click(object sender, EventArgs e)
        {
            if (versions.CurrentRow == null)
                return;
            string id = versions.CurrentRow.Cells["Name"].Value.ToString();
            string file = exePath + @"\versions\" + id + @"\" + id + ".json";
            if (!File.Exists(file))
            {
                MessageBox.Show("Version " + id + " is not installed.");
                return;
            }
            int stage;
            do
            {
                DownloadList.Clear();
                stage = new FileCheck().getFiles(file);
            }
            // Each pass queues only one stage's files, so the check runs again after a successful
            // download. The loop also stops when a pass before stage 4 queues nothing or a
            // download fails; both cases are reported as incomplete.
            while (stage != 4 && DownloadList.Count > 0
                && new Downloader(DownloadList, exePath, "", "", stage, false, false).ShowDialog() == DialogResult.OK);
            MessageBox.Show(stage == 4 ? "The files of " + id + " are complete." : "The files of " + id + " are not complete.");
        }
    }
}
