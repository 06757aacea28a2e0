/*
 * Checks which game files are missing under the launcher folder and queues downloads for them in
 * Main.DownloadList, one stage per call. getFiles first refreshes Main.versionData from the given
 * JSON, then checks libraries, natives, the asset index and asset objects in that order. It
 * returns as soon as a stage finds a missing or stale file. Each queued entry maps a counter key
 * to a pair of remote URL and local path relative to Main.exePath, and the keys restart at 0 on
 * every call.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using Ionic.Zip;

namespace Minecraft_Launcher
{
    class FileCheck
    {

        /// <summary>
        /// Returns the next download stage: 0 for libraries, 3 for natives, 1 for the asset index,
        /// 2 for asset objects, 4 when nothing was queued and -1 when an error stopped the check.
        /// </summary>
        public int getFiles(String versionJson)
        {
            // Any failure loading the version JSON is swallowed, and whatever Main.versionData
            // already held is used instead.
            try
            {
                if (File.Exists(versionJson))
                    Main.versionData = JsonLoader.getVersionData(versionJson);
            }
            catch (Exception) { }
            // badFiles records whether the current stage found a missing file, which decides the
            // early returns below.
            Boolean badFiles = false;
            // The first element of the "assets" entry names the index file that every later asset
            // step reads.
            var assetsFilePath = Main.exePath + "\\assets\\indexes\\" + Main.versionData["assets"][0] + ".json";
            int downloadID = 0;
            try
            {
                int numFiles = 0;
                // i indexes urlLibraries in step with libraries and keeps counting through
                // natives, so with 3 libraries the first native reads urlLibraries[3].
                int i = 0;
                foreach (string file in Main.versionData["libraries"])
                {
                    var localFile = Main.exePath + "\\libraries\\" + file;
                    if (!File.Exists(localFile))
                    {
                        badFiles = true;
                        // A download is queued only when the URL entry is empty; a missing file
                        // that has a URL still sets badFiles. Each queued file adds two entries:
                        // the file itself and its .sha1 checksum, saved with a .sha extension.
                        if (Main.versionData["urlLibraries"][i] == "")
                        {
                            Main.DownloadList.Add(downloadID, new string[] { "https://libraries.minecraft.net/" + file.Replace("\\", "/"), "\\libraries\\" + file }); downloadID++; numFiles++;
                            Main.DownloadList.Add(downloadID, new string[] { "https://libraries.minecraft.net/" + file.Replace("\\", "/") + ".sha1", "\\libraries\\" + file + ".sha" }); downloadID++; numFiles++;
                        }
                    }
                    i++;
                }
                if (badFiles)
                {
                    // Returning here defers natives and assets to a later call that finds every
                    // library present.
                    return 0;
                }
                foreach (string file in Main.versionData["natives"])
                {
                    var localFile = Main.exePath + "\\libraries\\" + file;
                    if (!File.Exists(localFile))
                    {
                        badFiles = true;
                        if (Main.versionData["urlLibraries"][i] == "")
                        {
                            Main.DownloadList.Add(downloadID, new string[] { "https://libraries.minecraft.net/" + file.Replace("\\", "/"), "\\libraries\\" + file }); downloadID++; numFiles++;
                            Main.DownloadList.Add(downloadID, new string[] { "https://libraries.minecraft.net/" + file.Replace("\\", "/") + ".sha1", "\\libraries\\" + file + ".sha" }); downloadID++; numFiles++;
                        }
                    }
                    i++;
                }
                if (badFiles)
                {
                    return 3;
                }
                // GetLastWriteTime gives a very old time for a file that does not exist, so an
                // absent index is also older than 8 hours and gets queued.
                if ((DateTime.Now - File.GetLastWriteTime(assetsFilePath)).TotalHours > 8)
                {
                    try
                    {
                        Main.DownloadList.Add(downloadID, new string[] { "https://s3.amazonaws.com/Minecraft.Download/indexes/" + Main.versionData["assets"][0] + ".json", "\\assets\\indexes\\" + Main.versionData["assets"][0] + ".json" });
                        downloadID++;
                        return 1;
                    }
                    catch (Exception) { }
                }
                try
                {
                    if (File.Exists(assetsFilePath))
                    {
                        Main.assetsList = JsonLoader.getAssetsList(assetsFilePath);
                        foreach (KeyValuePair<string, string[]> asset in Main.assetsList)
                        {
                            // The object's local path and its download URL share the layout of a
                            // Truncate(hash, 2) folder holding a file named by the full hash in
                            // Value[0].
                            if (!File.Exists(Main.exePath + "\\assets\\objects\\" + Main.Truncate(asset.Value[0], 2) + "\\" + asset.Value[0]))
                            {
                                badFiles = true;
                                Main.DownloadList.Add(downloadID, new string[] { "http://resources.download.minecraft.net/" + Main.Truncate(asset.Value[0], 2) + "/" + asset.Value[0], "\\assets\\objects\\" + Main.Truncate(asset.Value[0], 2) + "\\" + asset.Value[0] }); downloadID++; numFiles++;
                            }
                        }
                        if (badFiles)
                            return 2;
                    }
                    else
                    {
                        // With no index on disk, no object is checked and the method falls through
                        // to return 4.
                        MessageBox.Show("Assets index missing.");
                    }
                }
                catch { return -1; }
            }
            catch (Exception)
            { return -1; }
            // Reached when no stage found anything missing.
            return 4;
        }
    }
}
