/*
 * Collects named parameters on one event, and Send writes them to the log as a single line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Analytics
{
    /// <summary>
    /// One analytics event with its parameters; sending it writes it to the log.
    /// </summary>
    public class AnalyticsEvent
    {
        private readonly string name;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public AnalyticsEvent(string name)
        {
            this.name = name;
        }

        public AnalyticsEvent Add(string key, object value)
        {
            // A key given twice keeps its last value; Add returns the event so calls can be
            // chained.
            parameters[key] = value;
            return this;
        }

        public void Send()
        {
            // An event "win" with stars=3 logs "Analytics: win stars=3"; with no parameters, only
            // the name follows the prefix.
            Debug.Log("Analytics: " + name + (parameters.Count == 0 ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray())));
        }
    }
}
