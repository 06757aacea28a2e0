/*
 * xUnit tests that run the launcher's lists, its downloader, the staged file check and the version
 * parsing against files in a temp folder. List sources are copied from a local stubs tree laid out
 * as host/path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Minecraft_Launcher.Tests
{
    /// <summary>
    /// Each test works in a new temp folder set as the launcher's exePath; run with MONO_IOMAP=all
    /// so that the code's backslash paths resolve there.
    /// </summary>
    public class LauncherTests
    {
        /// <summary>
        /// Five levels up from the test output folder; its host/path layout matches the addresses
        /// Downloader builds when LAUNCHER_MIRROR is set.
        /// </summary>
        static readonly string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/www"));
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public LauncherTests()
        {
            // These are statics, so every list builder and the file check read the folder of the
            // test now running.
            McVersions.exePath = ModPacks.exePath = Modlistings.exePath = Main.exePath = dir;
        }

        void CopyLists()
        {
            File.Copy(Path.Combine(stubs, "s3.amazonaws.com/Minecraft.Download/versions/versions.json"), Path.Combine(dir, "versions.json"));
            File.Copy(Path.Combine(stubs, "modpacks.example/launcher/modpacks.json"), Path.Combine(dir, "modpacks.json"));
            File.Copy(Path.Combine(stubs, "modlist.mcf.li/api/v3/1.7.10.json"), Path.Combine(dir, "1.7.10.json"));
        }

        void Put(string path, string text)
        {
            // Creates the parent folders first, as WriteAllText does not.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, path)));
            File.WriteAllText(Path.Combine(dir, path), text);
        }

        static string[] Column(DataTable table, string column)
        {
            // Reads one column from every row as text, keeping row order.
            return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        [Fact]
        public void MainWindowShowsTheThreeLists()
        {
            CopyLists();
            using (Main form = new Main())
            {
                // Showing the form creates the grids, so their bound rows exist to count.
                form.Show();
                TabControl tabs = form.Controls.OfType<TabControl>().Single();
                Assert.Equal(new[] { "Versions", "Modpacks", "Mods" }, tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
                // Row counts follow the stub lists: three versions, two modpacks, three mods.
                Assert.Equal(new[] { 3, 2, 3 }, tabs.TabPages.Cast<TabPage>().Select(page => ((DataGridView)page.Controls[0]).Rows.Count));
            }
        }

        [Fact]
        public void VersionListTicksTheInstalledFolder()
        {
            CopyLists();
            // Before any version folder exists, every row shows the cross mark.
            Assert.Equal(new[] { " X", " X", " X" }, Column(McVersions.version(), "Installed"));
            Directory.CreateDirectory(Path.Combine(dir, "versions/1.7.10"));
            DataTable table = McVersions.version();
            Assert.Equal(new[] { "14w34d", "1.7.10", "1.6.4" }, Column(table, "Name"));
            // Only the version whose folder now exists gets the tick.
            Assert.Equal(new[] { " X", "✓", " X" }, Column(table, "Installed"));
            Assert.Equal(new[] { "snapshot", "release", "release" }, Column(table, "Type"));
        }

        [Fact]
        public void ModpackListTicksTheInstalledFolder()
        {
            CopyLists();
            Assert.Equal(new[] { " X", " X" }, Column(ModPacks.modpack(), "Installed"));
            Directory.CreateDirectory(Path.Combine(dir, "versions/TechPack"));
            DataTable table = ModPacks.modpack();
            Assert.Equal(new[] { "TechPack", "MagicPack" }, Column(table, "Name"));
            Assert.Equal("✓", table.Rows[0]["Installed"]);
            // The tick follows the folder name, so MagicPack stays unticked.
            Assert.NotEqual("✓", table.Rows[1]["Installed"]);
        }

        [Fact]
        public void ModListFillsModlistingAndNumbersTheRows()
        {
            CopyLists();
            DataTable table = Modlistings.modlist();
            Assert.Equal(new[] { "Forge Multipart", "Iron Chests", "Big Reactors" }, Modlistings.Modlisting.Select(mod => mod.name));
            Assert.Equal(new[] { "0", "1", "2" }, Column(table, "ID"));
            Assert.Equal(new[] { "✓", " X", "✓" }, Column(table, "Source"));
            // Dependency and version lists are joined with a trailing ", " after each entry.
            Assert.Equal(new[] { "", "", "CoFHCore, " }, Column(table, "Dependencies"));
            Assert.Equal("1.6.4, 1.7.10, ", table.Rows[1]["Versions"]);
        }

        [Fact]
        public void DownloaderFetchesEachFileIntoItsFolder()
        {
            Put("source.txt", "library bytes");
            // A file URI lets WebClient copy from disk with no network. The local path starts with
            // a backslash because it is appended to exePath.
            Dictionary<int, string[]> files = new Dictionary<int, string[]> { { 0, new[] { new Uri(Path.Combine(dir, "source.txt")).AbsoluteUri, @"\a\b\c.txt" } } };
            // ShowDialog blocks until the Shown handler sets DialogResult after the last file.
            using (Downloader downloader = new Downloader(files, dir, "", "", 0, false, false))
                Assert.Equal(DialogResult.OK, downloader.ShowDialog());
            Assert.Equal("library bytes", File.ReadAllText(Path.Combine(dir, "a/b/c.txt")));
        }

        [Fact]
        public void GetFilesQueuesEachStageUntilTheFilesAreComplete()
        {
            Put("versions/1.7.10/1.7.10.json", @"{ ""assets"": ""1.7.10"", ""libraries"": [
                { ""name"": ""net.minecraftforge:forge:10.13"", ""url"": ""http://files.minecraftforge.net/maven/"" },
                { ""name"": ""com.mojang:realms:1.3.5"" },
                { ""name"": ""org.lwjgl:lwjgl-platform:2.9.1"", ""natives"": { ""windows"": ""natives-windows"" } } ] }");
            // Forge's jar is already present, so it is not queued. Realms has no url, so it is
            // fetched from the default library host together with a .sha1 companion saved as .sha.
            Put("libraries/net/minecraftforge/forge/10.13/forge-10.13.jar", "");
            string version = dir + @"\versions\1.7.10\1.7.10.json";
            // Clears the shared list first, as Main does before each pass.
            Func<int> check = () => { Main.DownloadList.Clear(); return new FileCheck().getFiles(version); };

            // Stage 0 queues missing libraries, 3 the natives, 1 the asset index and 2 the asset
            // objects, while 4 means nothing is left. An empty file counts as present.
            Assert.Equal(0, check());
            Assert.Equal(new[] { "https://libraries.minecraft.net/com/mojang/realms/1.3.5/realms-1.3.5.jar", @"\libraries\com\mojang\realms\1.3.5\realms-1.3.5.jar" }, Main.DownloadList[0]);
            Assert.Equal(new[] { "https://libraries.minecraft.net/com/mojang/realms/1.3.5/realms-1.3.5.jar.sha1", @"\libraries\com\mojang\realms\1.3.5\realms-1.3.5.jar.sha" }, Main.DownloadList[1]);
            Assert.Equal(2, Main.DownloadList.Count);
            Put("libraries/com/mojang/realms/1.3.5/realms-1.3.5.jar", "");

            Assert.Equal(3, check());
            Assert.Equal(@"\libraries\org\lwjgl\lwjgl-platform\2.9.1\lwjgl-platform-2.9.1-natives-windows.jar", Main.DownloadList[0][1]);
            Assert.Equal(2, Main.DownloadList.Count);
            Put("libraries/org/lwjgl/lwjgl-platform/2.9.1/lwjgl-platform-2.9.1-natives-windows.jar", "");

            Assert.Equal(1, check());
            Assert.Equal(new[] { "https://s3.amazonaws.com/Minecraft.Download/indexes/1.7.10.json", @"\assets\indexes\1.7.10.json" }, Main.DownloadList.Values.Single());
            Put("assets/indexes/1.7.10.json", @"{ ""objects"": { ""icons/icon_16x16.png"": { ""hash"": ""bdf48ef6b5d0d23bbb02e17d04865216179f510a"", ""size"": 3665 } } }");

            Assert.Equal(2, check());
            // Objects are stored and fetched under a folder named by the first two characters of
            // their hash.
            Assert.Equal(new[] { "http://resources.download.minecraft.net/bd/bdf48ef6b5d0d23bbb02e17d04865216179f510a", @"\assets\objects\bd\bdf48ef6b5d0d23bbb02e17d04865216179f510a" }, Main.DownloadList.Values.Single());
            Put("assets/objects/bd/bdf48ef6b5d0d23bbb02e17d04865216179f510a", "");

            Assert.Equal(4, check());
            Assert.Empty(Main.DownloadList);
        }

        [Fact]
        public void GetVersionDataKeepsTheLibrariesThatWindowsRuns()
        {
            // osx-only is allowed only for osx, so it drops out. not-windows ends on a windows
            // disallow, so it drops out. not-osx ends on an osx rule, which windows ignores, so
            // the earlier allow keeps it.
            Put("v.json", @"{ ""libraries"": [
                { ""name"": ""com.mojang:realms:1.3.5"", ""url"": ""http://files.minecraftforge.net/maven/"" },
                { ""name"": ""org.lwjgl.lwjgl:lwjgl-platform:2.9.1"", ""natives"": { ""windows"": ""natives-windows-${arch}"" } },
                { ""name"": ""a:osx-only:1"", ""rules"": [ { ""action"": ""allow"", ""os"": { ""name"": ""osx"" } } ] },
                { ""name"": ""a:not-windows:1"", ""rules"": [ { ""action"": ""allow"" }, { ""action"": ""disallow"", ""os"": { ""name"": ""windows"" } } ] },
                { ""name"": ""a:not-osx:1"", ""rules"": [ { ""action"": ""allow"" }, { ""action"": ""disallow"", ""os"": { ""name"": ""osx"" } } ] } ] }");
            Dictionary<string, List<string>> data = JsonLoader.getVersionData(Path.Combine(dir, "v.json"));
            // With no assets key, the index name falls back to legacy.
            Assert.Equal(new[] { "legacy" }, data["assets"]);
            Assert.Equal(new[] { @"com\mojang\realms\1.3.5\realms-1.3.5.jar", @"a\not-osx\1\not-osx-1.jar" }, data["libraries"]);
            string arch = Environment.Is64BitOperatingSystem ? "64" : "32";
            // ${arch} becomes 64 or 32 by the OS, and each dot of the group becomes a folder.
            Assert.Equal(new[] { @"org\lwjgl\lwjgl\lwjgl-platform\2.9.1\lwjgl-platform-2.9.1-natives-windows-" + arch + ".jar" }, data["natives"]);
            // Urls list the libraries first, then the natives, with "" where a library gives none.
            Assert.Equal(new[] { "http://files.minecraftforge.net/maven/", "", "" }, data["urlLibraries"]);
        }
    }
}
