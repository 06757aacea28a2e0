/*
 * Runs the launcher window on a single-threaded apartment UI thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace Minecraft_Launcher
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Main());
        }
    }
}
