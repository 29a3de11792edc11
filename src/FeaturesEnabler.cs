/*
 * Runs a supervisor loop that, once a second, keeps three background worker threads alive: one for
 * initialization, one for triggering and one for ticking. Each worker writes its own Thread object
 * into the matching static field at the top of every pass. The supervisor starts a fresh worker
 * for a role whenever that field is null or holds a thread that has ended. Workers quit on their
 * own when TimersEnabledEligigle turns false, and the supervisor restarts them once it turns true
 * again.
 */
using System;
using System.Threading;
using Eco.Welbeto.Timed.Timers;

namespace Eco.Welbeto.Timed
{
    internal class FeaturesEnabler
    {
        // Threads runner
        public static volatile System.Threading.Thread initilizerLastThread;
        /// <summary>
        /// These fields are volatile so the supervisor thread reads the latest value the worker
        /// threads wrote.
        /// </summary>
        public static volatile System.Threading.Thread triggererLastThread;        
        public static volatile System.Threading.Thread tickerLastThread;


        public static void Main()
        {

            // Monitor main loop
            while (true)
            {
                // While this check fails no thread is started, so workers that exited stay down
                // until messages exist and a module is enabled.
                if (TimersEnabledEligigle())
                {

                    // Initializer thread
                    if (ThreadFreeOrNull(initilizerLastThread))
                    {
                        try
                        {
                            Thread initilizerThread = new(Handlers.Initializers);
                            initilizerThread.Name = "TimersInitilizationHandler";
                            // Background threads do not keep the process running at shutdown.
                            initilizerThread.IsBackground = true;
                            initilizerThread.Start();
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorConsoleStartingThread("Features Timers Initializer", ex);
                        }
                    }


                    // Triggerer thread
                    if (ThreadFreeOrNull(triggererLastThread))
                    {
                        try
                        {
                            Thread triggererThread = new(Handlers.Triggerers);
                            triggererThread.Name = "TimersTriggererHandler";
                            triggererThread.IsBackground = true;
                            triggererThread.Start();
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorConsoleStartingThread("Features Timers Triggerer", ex);
                        }
                    }


                    // Ticker thread
                    if (ThreadFreeOrNull(tickerLastThread))
                    {
                        try
                        {
                            Thread tickerThread = new(Handlers.Tickers);
                            tickerThread.Name = "TimersTickerHandler";
                            tickerThread.IsBackground = true;
                            tickerThread.Start();
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorConsoleStartingThread("Features Timers Ticker", ex);
                        }
                    }
                }
                // The one-second pause sets how quickly a dead worker is noticed and replaced.
                Thread.Sleep(1000);
            }
        }


        // Thread manager
        private static bool ThreadFreeOrNull(Thread thread) => thread == null || !thread.IsAlive;

        
        // Safety measure and eligigle criteria
        // Thread will lock out if module messages lists are not present or module is disabled via boolean properties
        // At least one message need to be inside various module public lists
        public static bool TimersEnabledEligigle()
        {
            // The lists are checked together and the switches together, not in pairs. For example,
            // with Scheduled enabled but its list empty, Timer disabled and one timer message, the
            // result is still true.
            bool schedListCheck = TimedMessagesDirector.Config.ScheduledMessages != null
                   && TimedMessagesDirector.Config.ScheduledMessages.Count > 0;

            bool timerListCheck = TimedMessagesDirector.Config.TimerMessages != null
                 && TimedMessagesDirector.Config.TimerMessages.Count > 0;

            bool conditionMsgs = schedListCheck | timerListCheck;

            return ((TimedMessagesDirector.Config.ScheduledMessagesEnabled 
                || TimedMessagesDirector.Config.TimerMessagesEnabled) 
                & conditionMsgs);
        }
    }
}
