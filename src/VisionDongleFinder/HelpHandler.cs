/*
 * Keeps the tool's log file: Settings.Logfile in the folder Settings.LogFolder under the user's
 * local application data folder. Each line starts with the date and time; the first line of a run
 * begins the file anew.
 */
using System;
using System.IO;

namespace VisionDongleFinder
{
    public static class HelpHandler
    {
        private static string LogfileFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Properties.Settings.Default.LogFolder); }
        }

        public static void CheckLogfileFolder()
        {
            Directory.CreateDirectory(LogfileFolder);
        }

        public static void WriteToLogfile(string strMessage)
        {
            WriteToLogfile(strMessage, false);
        }

        public static void WriteToLogfile(string strMessage, bool bNewFile)
        {
            string strLine = DateTime.Now.ToString() + " " + strMessage + Environment.NewLine;
            string strFile = Path.Combine(LogfileFolder, Properties.Settings.Default.Logfile);
            if (bNewFile)
                File.WriteAllText(strFile, strLine);
            else
                File.AppendAllText(strFile, strLine);
        }
    }
}
