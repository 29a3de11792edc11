/*
 * Shared utilities for the timed-message module, grouped around three jobs. Startup guards check
 * the loaded core assembly's version and that the settings were read, and end the process at once
 * through Environment.FailFast when either check fails. Formatting helpers turn a scheduled
 * message's hour and minute, or a timer message's remaining milliseconds, into hh/mm/ss text, with
 * rich-text color tags for players or plain for the console. Lookup helpers search the lists on
 * TimedMessagesDirector.Config by trimmed title, preferring a case-insensitive exact match and
 * falling back to the first case-insensitive substring match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using NLog;
using System.Globalization;
using Eco.Welbeto.Timed.Entities;
using Textual = Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.Timed
{
    internal class Helpers
    {
        private static readonly Logger logger = LogManager.GetLogger("WelbetoToolbox - TimedMessages");


        // Make sure to each welbeto-module core version to this:
        public static void CoreCorrectVersion(Version requiredVersion)
        {
            // Picks the first loaded assembly whose full name starts with welbeto-core; if none is
            // loaded, the check does nothing and startup continues.
            Assembly welbetoCoreAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName.StartsWith("welbeto-core"));

            if (welbetoCoreAssembly != null)
            {
                Version coreLibVersion = welbetoCoreAssembly.GetName().Version;
                if (coreLibVersion < requiredVersion)
                {
                    // Throw error on server log
                    logger.Error($"This module requires welbeto-core version: {requiredVersion.ToString()}. " +
                        $"Update welbeto-core module and restart your server.");

                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine();
                    Console.WriteLine($"[WelbetoToolbox]: FATAL ERROR! Module requires welbeto-core version: {requiredVersion.ToString()}! Update WelbetoToolbox core module to required version and restart your server.");
                    // The pause leaves the red message on screen before the process is torn down.
                    Thread.Sleep(3000);
                    Console.ResetColor();

                    // Crash server
                    Environment.FailFast(null);
                }
            }
        }
        // Make sure config is loaded and there when server starts
        public static void ConfigsCouldNotLoad(Config config)
        {
            // A null config is the only case handled here. FailFast ends the process without
            // running finally blocks or normal shutdown.
            if (config == null) // Checks if any config is loaded
            {
                string msg = Config.moduleName + " configuration files could not be loaded. " +
                    "See log for details, server will now close.";
                // Error to the console log
                logger.Error(msg);

                // Error to the server output
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine();
                Console.WriteLine(msg);
                Thread.Sleep(3000);
                Console.ResetColor();

                // Crash server due config load fail
                Environment.FailFast(null);
            }
        }

        public static string FormatTriggerTime(ScheduledMessage message, bool full = true)
        {
            // D2 pads to two digits, so Hour 5 and Minutes 30 give 05:30:00, the HH:mm:ss form
            // that GetTimeLeft parses, or 05:30 without seconds.
            if (full)
                return message.Hour.ToString("D2") + ":" + message.Minutes.ToString("D2") + ":00";
            return message.Hour.ToString("D2") + ":" + message.Minutes.ToString("D2");
        }

        public static TimeSpan GetTimeLeft(string nowTime, string triggerTime)
        {
            // NoCurrentDateDefault gives both parsed values the same default date, so only the
            // time of day is compared.
            DateTime now = DateTime.ParseExact(nowTime, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault);
            DateTime triggerTimeD = DateTime.ParseExact(triggerTime, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault);
            if (triggerTimeD >= now)
                return triggerTimeD - now;
            // A trigger earlier than now is taken as tomorrow: now 23:50:00 and trigger 05:30:00
            // give -18:20:00 plus 24 hours, which is 05:40:00. Equal times give zero.
            return (triggerTimeD - now + TimeSpan.FromHours(24));
        }

        public static string FormatTimeLeftShortTimers(ScheduledMessage scheduledMessage, bool console = false)
        {
            TimeSpan timeLeft = scheduledMessage.TimeLeft;

            if (!console)
            {
                // The hh format shows only the hours component (0 to 23), unlike the timer
                // overload, which uses total hours. Values from GetTimeLeft always stay below 24
                // hours.
                return "<color=yellow>" + timeLeft.ToString(@"hh") + "</color>"
                    + "<color=white><size=14>" + "h" + "</size></color>"
                    + "<color=yellow>" + timeLeft.ToString(@"mm") + "</color>"
                    + "<color=white><size=14>" + "m" + "</size></color>"
                    + "<color=yellow>" + timeLeft.ToString(@"ss") + "</color>"
                    + "<color=white><size=14>" + "s" + "</size></color>";
            }
            else
            {
                return timeLeft.ToString(@"hh") + "h" + timeLeft.ToString(@"mm") + "m" + timeLeft.ToString("ss") + "s";
            }
        }


        public static string FormatTimeLeftShortTimers(TimerMessage timerMessage, bool console = false)
        {
            // TimeLeft on timer messages is in milliseconds. For example, 5,400,000 becomes
            // 01h30m00s. Hours are the total, so 90,000,000 becomes 25h00m00s.
            TimeSpan timeLeft = TimeSpan.FromMilliseconds(timerMessage.TimeLeft);

            if (!console)
            {
                return "<color=yellow>" + ((int)timeLeft.TotalHours).ToString("D2") + "</color>"
                    + "<color=white><size=14>" + "h" + "</size></color>"
                    + "<color=yellow>" + timeLeft.ToString(@"mm") + "</color>"
                    + "<color=white><size=14>" + "m" + "</size></color>"
                    + "<color=yellow>" + timeLeft.ToString(@"ss") + "</color>"
                    + "<color=white><size=14>" + "s" + "</size></color>";
            }
            else
            {
                return ((int)timeLeft.TotalHours).ToString("D2") + "h" + timeLeft.ToString(@"mm") + "m" + timeLeft.ToString("ss") + "s";
            }
        }

        public static bool CheckScheduledTrigger(ScheduledMessage msg)
        {
            // This is true only during second 0 of the configured minute on the server's local
            // clock, so a caller must check at least once within that second for the message to
            // fire.
            if (DateTime.Now.Hour == msg.Hour)
                if (DateTime.Now.Minute == msg.Minutes)
                    return (DateTime.Now.Second == 0);
            return false;
        }

        public static bool ModuleMsgListEmpty(Config.Type type)
        {

            // Null and zero-length lists both count as empty.
            if (type == Config.Type.Scheduled
                && (TimedMessagesDirector.Config.ScheduledMessages == null || !(TimedMessagesDirector.Config.ScheduledMessages.Count > 0)))
            {
                return true;
            }

            if (type == Config.Type.Timer
                && (TimedMessagesDirector.Config.TimerMessages == null || !(TimedMessagesDirector.Config.TimerMessages.Count > 0)))
            {
                return true;
            }
            return false;
        }

        public static string SanitizeTitle(string title)
        {
            // Could be extended to more sanitations is required
            return title.Trim();
        }


        public static string FormatTimeTimers(ScheduledMessage msg)
        {
            var timeSpan = msg.TimeLeft;
            // The color tags are passed as format arguments so the localized template holds only
            // placeholders. The result gives the title, the trigger time as HH:mm and the time
            // left.
            return Textual.LocalizeFormat("{0}{1}{2} will trigger at {3}{4}{5} server time, in about {6}.",
                "<color=green>",
                msg.Title,
                $"</color>",
                $"<color=yellow>",
                Helpers.FormatTriggerTime(msg, false),
                $"</color>",
                $"<color=yellow>" + timeSpan.ToString(@"hh") + "</color>" +
                $"<color=white>" + "<size=14>" + "h" + $"</size>" +
                $"<color=yellow>" + timeSpan.ToString(@"mm") + "</color>" +
                $"<color=white>" + "<size=14>" + "m" + $"</size>" +
                $"<color=yellow>" + timeSpan.ToString(@"ss") + "</color>" +
                $"<color=white>" + "<size=14>" + "s" + $"</size>");
        }
        public static string FormatTimeTimers(TimerMessage msg)
        {
            var timeSpan = TimeSpan.FromMilliseconds(msg.TimeLeft);
            return Textual.LocalizeFormat("{0}{1}{2} will trigger in about {3}.",
                "<color=green>",
                msg.Title,
                $"</color>",
                $"<color=yellow>" + ((int)timeSpan.TotalHours).ToString("D2") + "</color>"
                + $"<color=white>" + "<size=14>" + "h" + $"</size>" 
                + $"<color=yellow>" + timeSpan.ToString(@"mm") + "</color>" 
                + $"<color=white>" + "<size=14>" + "m" + $"</size>" 
                + $"<color=yellow>" + timeSpan.ToString(@"ss") + "</color>" 
                + $"<color=white>" + "<size=14>" + "s" + $"</size>");
        }

        public static string FormatMsgDisabled(string msgTitle)
        {
            return Textual.LocalizeFormat("{0}{1}{2} is currently {3}disabled{4}.",
                "<color=green>",
                msgTitle,
                "</color>",
                "<color=red>",
                "</color>");
        }

        public static bool TimedMessageExistsContains(string msg, Config.Type type)
        {
            string titleSanitized = SanitizeTitle(msg);

            if (type == Config.Type.Scheduled)
            {
                // This is a case-insensitive substring test. An all-whitespace title trims to
                // empty, which every title contains, so the result is true whenever the list has
                // entries.
                return TimedMessagesDirector.Config.ScheduledMessages.Any(m =>
                m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase));
            }
            // Any type other than Scheduled falls through to the timer list.
            return TimedMessagesDirector.Config.TimerMessages.Any(m =>
                m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase));
        }

        public static bool TimedMessageExistsExact(string msg, Config.Type type)
        {
            string titleSanitized = SanitizeTitle(msg);

            if (type == Config.Type.Scheduled)
            {
                // The comparison ignores case, so reminder and REMINDER count as the same title.
                return TimedMessagesDirector.Config.ScheduledMessages.Any(m =>
                m.Title.Equals(titleSanitized, StringComparison.OrdinalIgnoreCase));
            }
            return TimedMessagesDirector.Config.TimerMessages.Any(m =>
                m.Title.Equals(titleSanitized, StringComparison.OrdinalIgnoreCase));
        }


        // Timer Exact Match
        public static TimerMessage GetMatchTimerMessage(TimerMessage msg)
        {
            // string.Equals without a comparison argument is ordinal and case-sensitive, unlike
            // the title-string overload below. Returns null when no title matches.
            TimerMessage msgReturn = TimedMessagesDirector.Config.TimerMessages.FirstOrDefault(m => m.Title.Equals(msg.Title));
            return msgReturn;
        }

        // Timer Dual Match - Exact or Contains
        public static TimerMessage GetMatchTimerMessage(string title)
        {
            string titleSanitized = SanitizeTitle(title);
            // An exact match wins even when other titles contain the text: with titles Rules and
            // Rules Reminder, a search for rules returns Rules. Otherwise the first containing
            // title in list order is returned, or null if none contains it.
            if (TimedMessageExistsExact(titleSanitized, Config.Type.Timer))
            {
                TimerMessage msg = TimedMessagesDirector.Config.TimerMessages.FirstOrDefault(m => m.Title.Equals(titleSanitized, StringComparison.OrdinalIgnoreCase));
                return msg;
            }
            else if (TimedMessagesDirector.Config.TimerMessages.Any(m => m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase)))
            {
                TimerMessage msg = TimedMessagesDirector.Config.TimerMessages.FirstOrDefault(m => m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase));
                return msg;
            }
            return null;
        }


        //Scheduled Exact Match
        public static ScheduledMessage GetMatchScheduledMessage(ScheduledMessage msg)
        {
            // Matches the given message's title ordinally and case-sensitively; returns null if
            // none matches.
            ScheduledMessage msgReturn = TimedMessagesDirector.Config.ScheduledMessages.FirstOrDefault(m => m.Title.Equals(msg.Title));
            return msgReturn;
        }

        //Scheduled Dual Match - Exact or Contains
        public static ScheduledMessage GetMatchScheduledMessage(string title)
        {
            string titleSanitized = SanitizeTitle(title);

            // Same order as the timer overload: a case-insensitive exact match first, then the
            // first substring match, otherwise null.
            if (TimedMessageExistsExact(titleSanitized, Config.Type.Scheduled))
            {
                ScheduledMessage msg = TimedMessagesDirector.Config.ScheduledMessages.FirstOrDefault(m => m.Title.Equals(titleSanitized, StringComparison.OrdinalIgnoreCase));
                return msg;
            }
            else if (TimedMessagesDirector.Config.ScheduledMessages.Any(m => m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase)))
            {
                ScheduledMessage msg = TimedMessagesDirector.Config.ScheduledMessages.FirstOrDefault(m => m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase));
                return msg;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when no title equals the text and more than one title contains it.
        /// </summary>
        public static bool IsMultipleMsg(string title, Config.Type type)
        {
            List<ScheduledMessage> schedMsgs = null;
            List<TimerMessage> timerMsgs = null;
            string titleSanitized = SanitizeTitle(title);

            if (type == Config.Type.Scheduled)
            {
                // An exact match makes the text unambiguous, however many other titles contain it.
                if (TimedMessageExistsExact(titleSanitized, Config.Type.Scheduled))
                {
                    return false;
                }
                schedMsgs = TimedMessagesDirector.Config.ScheduledMessages.FindAll(m => m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase));
                if (schedMsgs != null && schedMsgs.Count > 1)
                {
                    return true;
                }
            }
            else if (type == Config.Type.Timer)
            {
                if (TimedMessageExistsExact(titleSanitized, Config.Type.Timer))
                {
                    return false;
                }
                // With the default timer list, reminder matches three titles and returns true,
                // while hydrated matches one and returns false.
                timerMsgs = TimedMessagesDirector.Config.TimerMessages.FindAll(m => m.Title.Contains(titleSanitized, StringComparison.OrdinalIgnoreCase));
                if (timerMsgs != null && timerMsgs.Count > 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
