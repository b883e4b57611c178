using System;
using System.IO;

namespace BradetoErrorLogs
{
    public static class Application_Log
    {
        /// <summary>
        /// Appends one entry to ErrorLog.txt in the program's own folder. Writing the log never
        /// throws into the caller, which is already handling an error.
        /// </summary>
        public static void Write_To_LogFile(string Message, string Title, string StackTrace, string Code, string Extra)
        {
            string entry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + Title + " | " + Code + Environment.NewLine
                + Message + Environment.NewLine
                + StackTrace + Environment.NewLine
                + Extra + Environment.NewLine
                + new string('-', 40) + Environment.NewLine;
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt"), entry);
            }
            catch { }
        }
    }
}
