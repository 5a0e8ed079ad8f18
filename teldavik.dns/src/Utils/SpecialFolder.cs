/*
 * Where the library keeps its files: the per-user application-data folder.
 */
using System;
using System.IO;

namespace teldavik.dns.Utils
{
    public static class SpecialFolder
    {
        /// <summary>
        /// The user's application-data folder + company + app, created if missing, ending in a
        /// path separator.
        /// </summary>
        public static string appDataFolder(string app, string company)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company, app);
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }
    }
}
