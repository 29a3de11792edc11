using System;
using Eco.Welbeto.Timed.Timers;
using System.Threading;

namespace Eco.Welbeto.Timed
{
    /// <summary>
    /// Starts the watchdog thread. It is a background thread, so it does not keep the process alive
    /// at shutdown.
    /// </summary>
    internal class Relays
    {
        /// <summary>
        /// Main Unified Timers Control & Auto-regenerator
        /// </summary>
        public static void FeaturesMonitor()
        {
            // Make sure feature is enabled and it runs as backgorund thread
            Thread monitorThread = new(FeaturesEnabler.Main);
            monitorThread.Name = "FeaturesEnabler";
            monitorThread.IsBackground = true;

            try
            {
                // A failure to start is logged and not rethrown, so plugin startup continues
                // without timed messages.
                monitorThread.Start();
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleStartingThread("FeaturesEnabler", ex);
            }
        }
    }
} 
