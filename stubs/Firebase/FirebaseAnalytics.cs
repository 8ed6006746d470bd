// Analytics stand-in for Firebase Analytics (Firebase.Analytics): events are kept in a list and
// logged through Debug.Log; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>
    /// One logged event: its name and, for the one-parameter overload, the parameter.
    /// </summary>
    public class LoggedEvent
    {
        public string name;
        public string parameterName;
        public int? parameterValue;

        public override string ToString()
        {
            return parameterName == null ? name : name + " " + parameterName + "=" + parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Every event logged, in order.
        /// </summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static void LogEvent(string name)
        {
            Keep(new LoggedEvent { name = name });
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Keep(new LoggedEvent { name = name, parameterName = parameterName, parameterValue = parameterValue });
        }

        private static void Keep(LoggedEvent loggedEvent)
        {
            LoggedEvents.Add(loggedEvent);
            Debug.Log("[Firebase Analytics stand-in] " + loggedEvent);
        }
    }
}
