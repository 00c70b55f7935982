using DataTypes;
using System;
using System.IO;

namespace Helpers
{
    /// <summary>
    /// Appends errors to Log.txt in the program's data folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// The exception with an optional note; with withStackTrace the stack trace is written too.
        /// </summary>
        public static void LogError(Exception exception, string message = "", bool withStackTrace = false)
        {
            string text = DateTime.Now.ToString("s") + " " + exception.GetType().Name + ": " + exception.Message;
            if (!string.IsNullOrEmpty(message))
                text += " (" + message + ")";
            if (withStackTrace)
                text += Environment.NewLine + exception.StackTrace;
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Constants.PathToPatAnalyze);
                    File.AppendAllText(Path.Combine(Constants.PathToPatAnalyze, "Log.txt"), text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
