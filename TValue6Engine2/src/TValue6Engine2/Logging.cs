/*
 * Appends timestamped lines to a log file next to the assembly, but only when the instance was
 * created with logging enabled. One static lock is shared by every instance, so writes from
 * different threads and instances in the process do not interleave. CreateLogFile and Log respect
 * the flag, while DeleteLogFile deletes the file whatever the flag says.
 */
using System;
using System.IO;

namespace TValue6Engine2
{
    /// <summary>
    /// Logging - writes timestamped lines to a log file beside this assembly when enabled.
    /// </summary>
    internal class Logging
    {
        internal const string LOG_FILE_NAME = "TValueEngine.log";
        /// <summary>
        /// Static, so all Logging instances take the same lock for the same file.
        /// </summary>
        private static readonly object _LogLock = new object();

        internal bool _IsLoggingEnabled;

        public Logging(bool isLoggingEnabled)
        {
            _IsLoggingEnabled = isLoggingEnabled;
        }

        internal static string LogFilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Logging).Assembly.Location), LOG_FILE_NAME); }
        }

        public void CreateLogFile()
        {
            // Creates an empty file only when none exists, so an existing log keeps its earlier
            // lines.
            if (_IsLoggingEnabled && !File.Exists(LogFilePath))
            {
                lock (_LogLock)
                {
                    File.WriteAllText(LogFilePath, "");
                }
            }
        }

        public void DeleteLogFile()
        {
            lock (_LogLock)
            {
                File.Delete(LogFilePath);
            }
        }

        public void Log(string message)
        {
            if (_IsLoggingEnabled)
            {
                lock (_LogLock)
                {
                    // Each call opens, appends to and closes the file. The line is local time with
                    // milliseconds, a space, the message and a newline.
                    File.AppendAllText(LogFilePath, String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
                }
            }
        }

        public void LogException(Exception exception, string message)
        {
            // Only the exception's Message is written, after the caller's text. The stack trace
            // and inner exceptions are not logged.
            Log(String.Format("{0} {1}", message, exception.Message));
        }
    }
}
