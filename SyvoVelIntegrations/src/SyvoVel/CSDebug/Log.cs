/*
 * Appends timestamped lines to a single log file under the user's local application data, in a
 * folder named after the current directory, with a POS subfolder below it.
 */
using System;
using System.IO;

namespace SyvoVel.CSDebug
{
    public static class Log
    {
        public const string FILE_NAME = "log.txt";
        private static readonly string logPath = GetPath();
        private static readonly object logLock = new object();

        /// <summary>
        /// Runs once, from the static field initializer, and creates the folder if it is missing.
        /// </summary>
        private static string GetPath()
        {
            var appName = Path.GetFileName(Environment.CurrentDirectory);
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName, "POS");

            if (!Directory.Exists(folderPath))
                new DirectoryInfo(folderPath).Create();

            return Path.Combine(folderPath, FILE_NAME);
        }
        public static void WriteLine(LogType logType, string value)
        {
            string line = string.Format("{0} [{1}] {2}", DateTime.Now, Enum.GetName(typeof(LogType), logType), value);
            // The lock keeps lines written from several threads of this process from interleaving.
            lock (logLock)
                File.AppendAllText(logPath, line + Environment.NewLine);
        }

        public static void ClearLogs()
        {
            File.Delete(logPath);
        }
    }
}
