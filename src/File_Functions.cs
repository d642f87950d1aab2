/*
 * Finds a file by name anywhere under a folder, and asks the user to pick a folder in a dialog.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace File_Functions
{
    public static class File_Handler
    {
        public static string FindFile(string folder, string fileName)
        {
            // Returns the first match in enumeration order, or null when there is none. The name
            // may contain wildcards.
            return Directory.EnumerateFiles(folder, fileName, SearchOption.AllDirectories).FirstOrDefault();
        }

        public static bool try_select_a_directory(out string dir_selected)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                var ok = dialog.ShowDialog() == DialogResult.OK;
                // A cancelled dialog leaves dir_selected null and returns false.
                dir_selected = ok ? dialog.SelectedPath : null;
                return ok;
            }
        }
    }
}
