/*
 * Appends one text line per call to a log file under the user's application data folder, creating
 * the folder when needed. Each level method passes its level name, event enum, message and
 * optional data or exception to Write. Write formats the local time, the level, the event's member
 * name, the message and the data, and puts the exception's text on the following lines. A lock
 * serialises appends within the process. Input/output and access failures while writing are
 * dropped, so a full disk or locked file doesn't reach the caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace Tallerel
{
    /// <summary>
    /// Plain text log, one line per entry (time, level, event, message, data, exception), in
    /// %APPDATA%\Tallerel\Tallerel.log.dat (the folder the about dialog sends to support).
    /// </summary>
    public static class Log
    {
        private static readonly object SyncRoot = new object();

        public static string FilePath
        {
            // Recomputed on every call, so it follows the application data folder of the current
            // user.
            get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tallerel"), "Tallerel.log.dat"); }
        }

        public static void Info(Enum eventType, string message) { Write("INFO", eventType, message, null, null); }
        public static void Info(Enum eventType, string message, object data) { Write("INFO", eventType, message, data, null); }
        public static void Warn(Enum eventType, string message) { Write("WARN", eventType, message, null, null); }
        public static void Warn(Enum eventType, string message, object data) { Write("WARN", eventType, message, data, null); }
        public static void Warn(Enum eventType, string message, Exception exception) { Write("WARN", eventType, message, null, exception); }
        public static void Error(Enum eventType, string message) { Write("ERROR", eventType, message, null, null); }
        public static void Error(Enum eventType, string message, Exception exception) { Write("ERROR", eventType, message, null, exception); }
        public static void Error(Enum eventType, string message, object data) { Write("ERROR", eventType, message, data, null); }
        public static void Error(Enum eventType, string message, object data, Exception exception) { Write("ERROR", eventType, message, data, exception); }

        private static void Write(string level, Enum eventType, string message, object data, Exception exception)
        {
            // The exception is written through its ToString, which includes its stack trace, so
            // one entry can span several lines.
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}{4}{5}", DateTime.Now, level, eventType, message,
                                     data == null ? "" : " " + Describe(data), exception == null ? "" : Environment.NewLine + exception);
            try
            {
                lock (SyncRoot)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.AppendAllText(FilePath, line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // logging must never break the add-in
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>An anonymous data object as "{ Name = value, ... }", with collections listed by their items.</summary>
        private static string Describe(object data)
        {
            // Anonymous types are recognised by their type name; any other object goes through
            // Convert.ToString. For example, new { Detail = "x", Ids = new[] { 1, 2 } } is written
            // as "{ Detail = x, Ids = [1, 2] }".
            if (!data.GetType().Name.Contains("AnonymousType"))
                return Convert.ToString(data);
            return "{ " + string.Join(", ", data.GetType().GetProperties().Select(p => p.Name + " = " + ValueOf(p.GetValue(data, null)))) + " }";
        }

        private static string ValueOf(object value)
        {
            var items = value as IEnumerable;
            // Strings are enumerable as characters, so they are excluded here and written whole. A
            // null value is written as an empty string.
            return items == null || value is string ? Convert.ToString(value) : "[" + string.Join(", ", items.Cast<object>()) + "]";
        }

    }
}
