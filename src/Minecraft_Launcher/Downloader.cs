/*
 * Shows a small modal window whose download loop starts once the window appears, so the caller's
 * ShowDialog returns only after every queued file is fetched or one fails. A single WebClient
 * fetches the files one at a time, and the bar moves one step per finished file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Minecraft_Launcher
{
    /// <summary>
    /// Fetches each queued { url, local path } in key order into exePath + local path, then closes
    /// with OK, or with Abort after showing the first error. The setting LAUNCHER_MIRROR, when set,
    /// fetches scheme://host/path from LAUNCHER_MIRROR + host/path instead.
    /// </summary>
    class Downloader : Form
    {
        Dictionary<int, string[]> files;
        string exePath;
        ProgressBar progress = new ProgressBar { Dock = DockStyle.Top };
        Label current = new Label { Dock = DockStyle.Top };

        public Downloader(Dictionary<int, string[]> files, string exePath, string text1, string text2, int stage, bool flag1, bool flag2)
        {
            this.files = files;
            this.exePath = exePath;
            Text = "Downloading";
            Width = 500;
            Height = 100;
            progress.Maximum = files.Count;
            Controls.Add(progress);
            Controls.Add(current);
            // Starting in Shown rather than here lets the modal loop run first; the handler later
            // closes the dialog by setting DialogResult.
            Shown += Download;
        }

        async void Download(object sender, EventArgs e)
        {
            string mirror = Environment.GetEnvironmentVariable("LAUNCHER_MIRROR");
            try
            {
                using (WebClient client = new WebClient())
                    foreach (int key in files.Keys.OrderBy(k => k))
                    {
                        string url = files[key][0], local = exePath + files[key][1];
                        // Only the leading scheme and its :// are replaced by the mirror text, so
                        // the host and path follow the mirror unchanged.
                        if (!string.IsNullOrEmpty(mirror))
                            url = Regex.Replace(url, "^[^:/]+://", mirror);
                        current.Text = files[key][1];
                        // Makes the parent folder: exePath + \a\b\c.txt gives exePath\a\b; a path
                        // with no backslash makes Substring throw, which ends in Abort.
                        Directory.CreateDirectory(local.Substring(0, local.LastIndexOf('\\')));
                        await client.DownloadFileTaskAsync(url, local);
                        progress.Value++;
                    }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Download failed");
                DialogResult = DialogResult.Abort;
            }
        }
    }
}
