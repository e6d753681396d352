/*
 * Opens an export dialog from a command line shaped "path|value", using a fixed platform and
 * option set.
 */
using System;
using System.Windows.Forms;
using AndoridSyncGuide;

namespace ExportAgent
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                if (args == null || args.Length == 0)
                {
                    return;
                }
                // Rejoining with spaces restores a path the shell split at spaces: "C:\My"
                // "A.bak|x" becomes "C:\My A.bak|x".
                String commandLine = String.Join(" ", args);
                string[] parts = commandLine.Split('|');
                // Input with no '|' or several is ignored.
                if (parts.Length == 2)
                {
                    string backupfilepath = parts[0];
                    ExportOption option = ExportOption.PIM | ExportOption.ALL;
                    AndroidExportForm.ShowDialog(ref backupfilepath, parts[1], PlatForm.WM, option);
                }
            }
            catch (Exception ex)
            {
                // Failures appear only as a message box.
                MessageBox.Show(ex.Message);
            }

        }
    }
}
