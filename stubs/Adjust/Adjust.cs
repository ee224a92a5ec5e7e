// Stand-in for the Adjust SDK (com.adjust.sdk): start and tracked events are printed.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel;
        internal Action<string> logDelegate;
        public AdjustConfig(string appToken, AdjustEnvironment environment) { this.appToken = appToken; this.environment = environment; }
        public void setLogLevel(AdjustLogLevel level) { logLevel = level; }
        public void setLogDelegate(Action<string> logDelegate) { this.logDelegate = logDelegate; }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double revenue;
        internal string currency;
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public class Adjust : MonoBehaviour
    {
        public bool startManually;
        /// <summary>
        /// This stub only prints the token and environment and ignores the log level and delegate;
        /// the Adjust SDK starts tracking, sends data and uses both.
        /// </summary>
        public static void start(AdjustConfig config)
        {
            EngineHost.Print("Adjust: start " + config.appToken + " " + config.environment);
        }
        public static void trackEvent(AdjustEvent e)
        {
            EngineHost.Print("Adjust event: " + e.eventToken + (e.currency != null ? " revenue " + e.revenue + " " + e.currency : ""));
        }
    }
}
