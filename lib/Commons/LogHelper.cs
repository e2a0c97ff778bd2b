/*
 * Writes timestamped lines to a per-user log file and falls back to standard error when the file
 * can't be written. Every public entry point, including errors, unhandled exceptions and logins,
 * ends up in Log, which adds a local-time stamp and appends under one shared lock.
 */
using System;
using System.IO;

namespace IPoint.Commons.Utils
{
    /// <summary>Appends lines to BeldeVik/log.txt under the user's application data folder.</summary>
    public static partial class LogHelper
    {
        /// <summary>
        /// Serializes folder creation and appends across threads of this process only, so other
        /// processes writing the same file are not held back.
        /// </summary>
        static readonly object _lock = new object();

        public static string LogFile
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BeldeVik", "log.txt");

        public static void Log(string message)
        {
            // The stamp is taken before the lock, so it records when Log was called, not when the
            // line was written.
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message;
            // Only IO and access errors fall back to standard error; any other exception from the
            // write reaches the caller.
            try
            {
                lock (_lock)
                {
                    // CreateDirectory does nothing if the folder already exists, so the first
                    // write creates it and later writes pass through.
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
            }
            catch (IOException) { Console.Error.WriteLine(line); }
            catch (UnauthorizedAccessException) { Console.Error.WriteLine(line); }
        }

        public static void LogError(Exception ex) => Log("ERROR " + ex);
        public static void LogMessage(string message) => Log(message);
        /// <summary>Logs the exception; returns its message and the logged text (to send to support).</summary>
        public static Tuple<string, string> LogUnhandledException(Exception ex, object source = null)
        {
            // The exception's ToString includes its type, message and stack trace, so with a
            // source the text reads like "MainForm System.Exception: ...".
            string text = (source != null ? source.GetType().Name + " " : "") + ex;
            Log("UNHANDLED " + text);
            return Tuple.Create(ex.Message, text);
        }
        public static void LogLogin(long idUsuario, string nombreUsuario) => Log($"LOGIN {idUsuario} {nombreUsuario}");
        public static void LogLogout(long idUsuario, string nombreUsuario) => Log($"LOGOUT {idUsuario} {nombreUsuario}");
    }
}
