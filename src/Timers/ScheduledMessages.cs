using Eco.Welbeto.Helpers;
using Eco.Welbeto.Timed.Entities;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eco.Welbeto.Timed.Timers
{
    /// <summary>
    /// Runs scheduled (time-of-day) messages from the shared config list: Initializer arms new
    /// active entries, Triggerer announces due ones, Ticker counts TimeLeft down by one second per
    /// call.
    /// </summary>
    internal class ScheduledMessages
    {
        // Each pass reads a copy taken under the list lock, so a command that adds or deletes a
        // message does not change the list while the pass reads it.
        private static List<ScheduledMessage> messagesList = new List<ScheduledMessage>();

        public static void Initializer()
        {
            //check if no null and any scheduled messages are set
            lock (TimedMessagesDirector.schedListLocker)
            {
                messagesList = TimedMessagesDirector.Config.ScheduledMessages?.ToList();
            }
            // Only entries that are active and not yet initiated get armed, so repeated calls
            // leave running countdowns untouched.
            if (messagesList != null && messagesList.Count > 0 && messagesList.Any(m => m.Initiated == false && m.Active == true))
            {
                foreach (var messageScheduled in messagesList.FindAll(tmu => tmu.Initiated == false && tmu.Active == true))
                {

                    // TriggerTime and TimeLeft are written under schedListLocker, the same lock
                    // Ticker takes to decrement TimeLeft.
                    lock (TimedMessagesDirector.schedListLocker)
                    {
                        messageScheduled.TriggerTime = Helpers.FormatTriggerTime(messageScheduled, true);
                        messageScheduled.TimeLeft = Helpers.GetTimeLeft(DateTime.Now.ToString("HH:mm:ss"), messageScheduled.TriggerTime);
                        // Marking Initiated last keeps Triggerer and Ticker from using an entry
                        // before its trigger time and countdown are set.
                        messageScheduled.Initiated = true;
                    }

                    Textual.WriteLine(Textual.LocalizeFormat("Initialized Scheduled Message: {0}", messageScheduled.Title), true, Log.LogType.Console);
                }
            }
        }

        public static void Triggerer()
        {
            //check if no null and any scheduled messages are initiated and their time to run is right now
            lock (TimedMessagesDirector.schedListLocker)
            {
                messagesList = TimedMessagesDirector.Config.ScheduledMessages?.ToList();
            }
            // Due entries are picked by Helpers.CheckScheduledTrigger, not by a TimeLeft check
            // here.
            if (messagesList != null && messagesList.Count > 0 && messagesList.Any(m => m.Initiated == true && m.Active == true && Helpers.CheckScheduledTrigger(m)))
            {
                foreach (ScheduledMessage sMessage in messagesList.FindAll(m => m.Initiated == true && m.Active == true && Helpers.CheckScheduledTrigger(m)))
                {
                    //reset interval for next triggering
                    lock (TimedMessagesDirector.schedListLocker)
                    {
                        // Measuring from one second ahead means the next countdown is taken from
                        // just past the trigger moment.
                        sMessage.TimeLeft = Helpers.GetTimeLeft(DateTime.Now.AddSeconds(1).ToString("HH:mm:ss"), sMessage.TriggerTime);
                    }
                    // The console text is built after the reset, so it names the next countdown.
                    string consoleOutput = Textual.LocalizeFormat("Scheduled message: {0} has been announced. Next announcement in {1}", sMessage.Title, Helpers.FormatTimeLeftShortTimers(sMessage, true));
                    //CHAT
                    //send the message
                    Chat.SendAll("<size=24><color=yellow>SERVER: </color><color=white>" + sMessage.Message);

                    //CONSOLE
                    Textual.WriteLine(consoleOutput, true, Log.LogType.Console);

                    //MESSAGE BOX

                    if (sMessage.ShowAsPopUp == true)
                    {
                        // Each user is tried on its own, so a failing user does not stop the
                        // panel for the users after it.
                        UserManager.OnlineUsers.ForEach(p =>
                        {
                            try
                            {
                                p.Player.OpenInfoPanel(
                                Textual.LocalizeStr("Server Announcement"),
                                sMessage.Message,
                                p.Name + "announcement");
                            }
                            catch (Exception exc)
                            {
                                Errors.ErrorConsoleUIUserOffline(exc);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Expected to run once per second, since every call takes exactly one second off TimeLeft.
        /// </summary>
        public static void Ticker()
        {
            lock (TimedMessagesDirector.schedListLocker)
            {
                messagesList = TimedMessagesDirector.Config.ScheduledMessages?.ToList();
            }
            bool listIsGood = messagesList != null && messagesList.Count > 0;
            // Computed before the disable step below, but the decrement re-filters on Initiated,
            // so entries disabled this call are not counted down.
            bool anyAreInitiated = listIsGood && messagesList.Any(m => m.Initiated == true);

            //cancel initiation
            if (listIsGood && messagesList.Any(d => d.Active == false && d.Initiated == true))
            {
                // Setting Initiated to false lets Initializer re-arm the entry with a fresh
                // trigger time once it is active again.
                var toUnInitiate = messagesList.Where(d => d.Initiated == true && d.Active == false).ToList();
                toUnInitiate.ForEach(e => e.Initiated = false);
                toUnInitiate.ForEach(e => Textual.WriteLine(Textual.LocalizeFormat("Disabled Scheduled Message: {0}", e.Title), true, Log.LogType.Console));
            }

            if (anyAreInitiated)
            {
                lock (TimedMessagesDirector.schedListLocker)
                {
                    messagesList.Where(m => m.Initiated == true).ToList().ForEach(m => m.TimeLeft -= TimeSpan.FromSeconds(1));
                }
            }
        }
    }
}
