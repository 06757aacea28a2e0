using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Minecraft_Launcher
{
    /// <summary>
    /// Reads a version file (versions\id\id.json) and an asset index into the forms FileCheck uses.
    /// </summary>
    class JsonLoader
    {
        /// <summary>
        /// Keys: assets (the index name), libraries and natives (paths under libraries\, of the
        /// libraries whose rules allow windows), and urlLibraries (each one's url or "", the
        /// libraries' first, then the natives').
        /// </summary>
        public static Dictionary<string, List<string>> getVersionData(string path)
        {
            JObject json = JObject.Parse(File.ReadAllText(path));
            List<string> libraries = new List<string>(), natives = new List<string>();
            List<string> libraryUrls = new List<string>(), nativeUrls = new List<string>();
            foreach (JToken library in json["libraries"])
            {
                if (!allowsWindows(library["rules"]))
                    continue;
                string[] name = ((string)library["name"]).Split(':');
                string file = name[0].Replace('.', '\\') + "\\" + name[1] + "\\" + name[2] + "\\" + name[1] + "-" + name[2];
                string url = (string)library["url"] ?? "";
                if (library["natives"] == null)
                {
                    libraries.Add(file + ".jar");
                    libraryUrls.Add(url);
                }
                else
                {
                    string arch = Environment.Is64BitOperatingSystem ? "64" : "32";
                    natives.Add(file + "-" + ((string)library["natives"]["windows"]).Replace("${arch}", arch) + ".jar");
                    nativeUrls.Add(url);
                }
            }
            libraryUrls.AddRange(nativeUrls);
            return new Dictionary<string, List<string>>
            {
                { "assets", new List<string> { (string)json["assets"] ?? "legacy" } },
                { "libraries", libraries },
                { "natives", natives },
                { "urlLibraries", libraryUrls }
            };
        }

        /// <summary>The last rule for any OS or for windows decides; no rules allow.</summary>
        static bool allowsWindows(JToken rules)
        {
            bool allowed = rules == null;
            foreach (JToken rule in rules ?? new JArray())
                if (rule["os"] == null || (string)rule["os"]["name"] == "windows")
                    allowed = (string)rule["action"] == "allow";
            return allowed;
        }

        /// <summary>Asset name to { hash, size }.</summary>
        public static Dictionary<string, string[]> getAssetsList(string path)
        {
            Dictionary<string, string[]> assets = new Dictionary<string, string[]>();
            foreach (JProperty asset in JObject.Parse(File.ReadAllText(path))["objects"])
                assets.Add(asset.Name, new string[] { (string)asset.Value["hash"], (string)asset.Value["size"] });
            return assets;
        }
    }
}
