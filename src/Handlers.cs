/*
 * Holds the three worker loops that the supervisor in FeaturesEnabler starts on their own threads.
 * Each loop records its thread for the supervisor and checks eligibility. It then calls the
 * matching step of ScheduledMessages and TimerMessages for each enabled module and sleeps one
 * second. When eligibility fails the loop ends and its thread exits.
 */
using System.Threading;
using Eco.Welbeto.Timed.Timers;

namespace Eco.Welbeto.Timed
{
    internal class Handlers
    {
        // Initialization
        public static void Initializers()
        {
            // Main inner loop
            while (true)
            {
                // The supervisor starts another initializer only while this field is null or holds
                // a dead thread, so this write keeps it from starting a duplicate.
                FeaturesEnabler.initilizerLastThread = Thread.CurrentThread;
                if (FeaturesEnabler.TimersEnabledEligigle())
                {
                    // Initialize modules
                    if (TimedMessagesDirector.Config.ScheduledMessagesEnabled)
                    {
                        ScheduledMessages.Initializer();
                    }
                    // Each module is checked on its own, so disabling one leaves the other running
                    // on this thread.
                    if (TimedMessagesDirector.Config.TimerMessagesEnabled)
                    {
                        TimerMessages.Initializer();
                    }
                }
                else
                {
                    // If any of these critera are not met, break out of loop, Features Monitor Main will eventually start new thread through re-initialization of these files.
                    break;
                }
                Thread.Sleep(1000);
            }
        }


        // Trigger messages
        public static void Triggerers()
        {
            while (true)
            {
                FeaturesEnabler.triggererLastThread = Thread.CurrentThread;
                if (FeaturesEnabler.TimersEnabledEligigle())
                {                   
                    // Trigger Scheduled Messages
                    if (TimedMessagesDirector.Config.ScheduledMessagesEnabled)
                    {
                        ScheduledMessages.Triggerer();
                    }
                    // Trigger Timer Messages
                    if (TimedMessagesDirector.Config.TimerMessagesEnabled)
                    {
                        // Both modules run in sequence on one thread, so a slow scheduled step
                        // delays the timer step of the same pass.
                        TimerMessages.Triggerer();
                    }
                }
                else
                {
                    break;
                }
                Thread.Sleep(1000);
            }
        }


        // Internal Timer countdown
        public static void Tickers()
        {
            while (true)
            {
                FeaturesEnabler.tickerLastThread = Thread.CurrentThread;
                if (FeaturesEnabler.TimersEnabledEligigle())
                {
                    // Scheduled Messages
                    if (TimedMessagesDirector.Config.ScheduledMessagesEnabled)
                    {
                        ScheduledMessages.Ticker();
                    }
                    // Timer Messages
                    if (TimedMessagesDirector.Config.TimerMessagesEnabled)
                    {
                        TimerMessages.Ticker();
                    }
                }
                else
                {
                    // Exiting leaves tickerLastThread pointing at a finished thread, which the
                    // supervisor treats as free.
                    break;
                }
                Thread.Sleep(1000);
            }
        }
    }
}
