using System;
using System.IO;
namespace ZafariMobile
{
    /// <summary>
    /// The setup log: one line a message, with the date and time in front, appended to LogFilePath.
    /// </summary>
    class BugsHandler
    {
        public static bool DebugTrace;
        public static bool EncryptLogs;
        public static bool LogEnabled;
        public static string LogFilePath;
        static BugsHandler handler;

        public static BugsHandler getHandler()
        {
            if (handler == null) handler = new BugsHandler();
            return handler;
        }

        public void Log(string message)
        {
            if (LogEnabled)
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }

        /// <summary>With DebugTrace on, the whole exception with its stack trace; else its message.</summary>
        public void Log(Exception e, bool display)
        {
            Log(DebugTrace ? e.ToString() : e.Message);
        }
    }
}
