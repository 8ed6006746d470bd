// Stand-in for the Unity engine: the Debug log, printed to the console and kept for a run to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public class Entry
        {
            public LogType type;
            public string message;

            public Entry(LogType type, string message)
            {
                this.type = type;
                this.message = message;
            }

            public override string ToString()
            {
                return Prefix(type) + message;
            }
        }

        private static readonly object gate = new object();

        /// <summary>
        /// When set, nothing is printed; entries are still kept.
        /// </summary>
        public static bool Quiet;

        /// <summary>
        /// Every entry logged since the start or the last ClearEntries, oldest first. Lock on it to
        /// read it while another thread may log.
        /// </summary>
        public static readonly List<Entry> Entries = new List<Entry>();

        public static void ClearEntries()
        {
            lock (Entries)
            {
                Entries.Clear();
            }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, Text(message));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception == null ? "Null" : exception.ToString());
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static string Prefix(LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                    return "[Error] ";
                case LogType.Assert:
                    return "[Assert] ";
                case LogType.Warning:
                    return "[Warning] ";
                case LogType.Exception:
                    return "[Exception] ";
                default:
                    return "[Log] ";
            }
        }

        private static void Write(LogType type, string message)
        {
            Entry entry = new Entry(type, message);
            lock (Entries)
            {
                Entries.Add(entry);
            }
            if (!Quiet)
            {
                lock (gate)
                {
                    Console.Out.WriteLine(entry.ToString());
                }
            }
        }
    }
}
