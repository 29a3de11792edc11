/*
 * Admin chat subcommands for managing timer messages. Most handlers follow the same steps: clean
 * the given title, refuse a title that matches more than one message, look the message up,
 * validate the input, change the shared TimedMessagesDirector.Config under timerListLocker, save
 * under configSaveLocker, and reply to the calling user in chat. The list command only reads a
 * sorted snapshot, the reload command replaces the configuration, and the show command builds a
 * text panel. Changing the running timer edits TimeLeft in memory and does not save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Timed.Entities;
using Eco.Shared.Utils;
using static Eco.Welbeto.Helpers.Textual;
using static Eco.Welbeto.Timed.Errors;
using static Eco.Welbeto.Helpers.Display;

namespace Eco.Welbeto.Timed.Commands
{
    /// <summary>
    /// Holds no state of its own. Every command reads and writes the static configuration and locks
    /// on TimedMessagesDirector. The empty Timer method only carries the "timer" command attribute,
    /// which the other subcommands name as their parent.
    /// </summary>
    internal class TimerCommands : IChatCommandHandler
    {
        // Module Timed Messages ////////////////////////////////////////////////////
        // Timed > Timer
        [ChatCommand("timer", "WelbetoToolbox: Timer messages related commands.", ChatAuthorizationLevel.User)]
        public static void Timer()
        {

        }

        // Timed > Timer > Timed On/Off
        [ChatSubCommand("timed", "Enables or disables timer messages.", "timer-Enable", ChatAuthorizationLevel.Admin)]
        public static void TimerEnable(User user, bool enabledDisabled)
        {
            // Passed to each error helper so that errors can say which command produced them.
            var fnName = "timerEnable";

            // With no messages configured, the module flag cannot be switched either on or off.
            if (TimedMessagesDirector.Config.TimerMessages == null ||
                TimedMessagesDirector.Config.TimerMessages.Count == 0)
            {
                ErrorModuleListEmpty(user, fnName, LocalizeStr("Timer Messages"));
                return;
            }

            // The flag is written under the same lock used for list edits, so it changes together
            // with other timer-list changes.
            lock(TimedMessagesDirector.timerListLocker)
            {
                TimedMessagesDirector.Config.TimerMessagesEnabled = enabledDisabled;
            }

            // The save uses a separate lock from the list edit, so the list lock is already
            // released while the file is written.
            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            // The confirmation echoes the requested state, so it is sent even when the flag
            // already had that value.
            Eco.Welbeto.Helpers.Chat.SendPlayerConfModuleStatus(user, "Timer Messages", enabledDisabled);
                        
            return;
        }

        // Timed > Timer > Timed > List
        [ChatSubCommand("timer", "Lists all timer messages.", "timer-List", ChatAuthorizationLevel.Admin)]
        public static void TimedTimerList(User user)
        {
            // Shown only while the module is enabled. After that comes a check that the timer list
            // has messages to show.
            var fnName = "timed-TimerList";

            if (TimedMessagesDirector.Config.TimerMessagesEnabled == false)
            {
                Eco.Welbeto.Errors.Error(user, fnName, LocalizeStr("This module is disabled."));
                return;
            }

            if (Helpers.ModuleMsgListEmpty(Config.Type.Timer))
            {
              ErrorNoMsgsToShow(user, fnName);
              return;
            }

            // Copied under the lock and then used outside it, so the chat sends below do not hold
            // timerListLocker.
            List<TimerMessage> timerMsgs;
            lock (TimedMessagesDirector.timerListLocker)
            {
                // Sorted by TimeLeft in ascending order, so the message that fires soonest is
                // listed first among the active ones.
                timerMsgs = TimedMessagesDirector.Config.TimerMessages.OrderBy(m => m.TimeLeft).ToList();
            }

            // Header with the server's local time as a 24-hour clock, for example "14:05", so
            // players can relate the time-left values to it.
            string timeMsg = LocalizeFormat("{0}It is now {1}{2}{3} server time.{4}",
                "<size=26>", "<color=yellow>", DateTime.Now.ToString("HH:mm"), "</color>", "</size>");

            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, timeMsg);

            // Active messages are sent first, each formatted with its timer details. Inactive ones
            // follow as plain "disabled" lines carrying only their title.
            if (timerMsgs.Any(x => x.Active))
                timerMsgs.Where(me => me.Active).ForEach(me =>
                    {
                        Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, Helpers.FormatTimeTimers(me));
                        return;
                    });

            if (timerMsgs.Any(m => m.Active == false))
                timerMsgs.Where(me => me.Active == false).ForEach(me => {
                    Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, Helpers.FormatMsgDisabled(me.Title));
                    return;
                });
            return;
        }

        // Timed & Scheduled > Timer > Add
        [ChatSubCommand("timer", "Adds new timer message.", "timer-Add", ChatAuthorizationLevel.Admin)]
        public static void TimerAdd(User user, string title, string msgText, float timer, bool showAsPopUp)
        {
            var fnName = "timerAdd";

            // Both the title and the message text go through the title sanitizer before they are
            // stored.
            var msgTitle = Helpers.SanitizeTitle(title);
            var msg = Helpers.SanitizeTitle(msgText);

            // The duplicate check runs before the range check. A reused title with a bad timer
            // therefore reports the duplicate error.
            if (Helpers.TimedMessageExistsExact(msgTitle, Config.Type.Timer))
            {
                ErrorMsgAlreadyExists(user, fnName);
                return;
            }

            // The allowed range is 0.2 to 2000 minutes, inclusive. Entering 0.2 works because the
            // float 0.2f widens to about 0.2000000030 as a double, which is not below the double
            // 0.2.
            if(timer < 0.2 || timer > 2000f)
            {
                ErrorTimerWrongValue(user, fnName, timer, 0.2f, 2000f);
                return;
            }

            // Add new message

            var tmMsg = new TimerMessage()
            {
                Title = msgTitle,
                Message = msg,
                ShowAsPopup = showAsPopUp,
                TimerMinutes = timer
            };

            // The new message only joins the shared list under the lock. Its other fields are
            // filled in by the initializer before that.
            lock (TimedMessagesDirector.timerListLocker)
            {
                TimedMessagesDirector.Config.TimerMessages.Add(tmMsg);
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            // The reply takes its values from the stored object, so the title shown is the
            // sanitized one.
            var answerTxt = LocalizeFormat("Added new timer message: {0}{1}{2}, with timer every {3}{4}{5} minutes, show as PopUp: {6}{7}{8}",
                "<color=green>", tmMsg.Title, "</color>", "<color=yellow>", tmMsg.TimerMinutes.ToString(), "</color>",
                "<color=yellow>", showAsPopUp.ToString(), "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;
        }

        // Timed & Scheduled > Timer > Delete
        [ChatSubCommand("timer", "Deletes timer Message.", "timer-Del", ChatAuthorizationLevel.Admin)]
        public static void TimedTimerDel(User user, string title)
        {
            // Removal reports an error rather than guessing when a title matches several messages.
            var fnName = "timed-TimerDel";

            var msgTitle = Helpers.SanitizeTitle(title);

            // This ambiguity check runs before the lookup. GetMatchTimerMessage then returns a
            // single message or null.
            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            lock (TimedMessagesDirector.timerListLocker)
            {
                // Removes by object reference, using the instance that the lookup returned.
                TimedMessagesDirector.Config.TimerMessages.Remove(timerMsg);
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }


            // timerMsg is still usable after removal, so its title is read for the confirmation.
            string answerTxt = LocalizeFormat("Deleted message: {0}{1}{2}", 
                "<color=green>", timerMsg.Title, "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);
            
            return;
        }

        // Timed & Scheduled > Timer > Minutes
        [ChatSubCommand("timer", "Changes the default timer of the message.", "timer-Minutes", ChatAuthorizationLevel.Admin)]
        public static void TimerMinutes(User user, string title, float timer)
        {
            // Changes the stored repeat interval. TimeLeft is not touched here, so a countdown
            // already in progress keeps its current value.
            var fnName = "timerMinutes";

            var msgTitle = Helpers.SanitizeTitle(title);

            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            // This check also runs after the lookup, so an unknown title is reported before a bad
            // timer value.
            if (timer < 0.2 || timer > 2000f)
            {
                ErrorTimerWrongValue(user, fnName, timer, 0.2f, 2000f);
                return;
            }
            
            // The new value is set on the looked-up instance. The list entry that matches it is
            // then fetched and given the same value under the same lock.
            lock (TimedMessagesDirector.timerListLocker)
            {
                timerMsg.TimerMinutes = timer;

                var msg = Helpers.GetMatchTimerMessage(timerMsg);
                msg.TimerMinutes = timerMsg.TimerMinutes;
            }

            // Saving persists the new interval, so it survives a reload.
            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            var answerTxt = LocalizeFormat("Set new timer of {0}{1}{2} minutes for message: {3}{4}{5}",
                "<color=yellow>", timer.ToString(), "</color>", "<color=green>", timerMsg.Title, "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;
        }

        // Timed & Scheduled > Timer > PopUp
        [ChatSubCommand("timer", "Changes the show as PopUp window attribute of the message.", "timer-PopUp", ChatAuthorizationLevel.Admin)]
        public static void TimedTimerPopUp(User user, string title, bool trueFalse)
        {
            // Same steps as the minutes command, but only the ShowAsPopup flag changes.
            var fnName = "timerPopUp";

            var msgTitle = Helpers.SanitizeTitle(title);

            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            // The flag is written to the looked-up message and to its matched list entry in a
            // single lock section.
            lock (TimedMessagesDirector.timerListLocker)
            {
                timerMsg.ShowAsPopup = trueFalse;

                var msg = Helpers.GetMatchTimerMessage(timerMsg);
                msg.ShowAsPopup = timerMsg.ShowAsPopup;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            // The reply echoes the requested boolean, for example "True".
            string answerTxt = LocalizeFormat("Set ShowAsPopup attribute to {0}{1}{2} for message: {3}{4}{5}",
                "<color=yellow>", trueFalse.ToString(), "</color>", "<color=green>", timerMsg.Title, "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;
        }

        // Timed & Scheduled > Timer > Rename
        [ChatSubCommand("timer", "Changes the title of the message.", "timer-Rename", ChatAuthorizationLevel.Admin)]
        public static void TimerRename(User user, string title, string newTitle)
        {
            var fnName = "timerRename";

            // oldTitle finds the message. msgTitle is the cleaned new title.
            var oldTitle = Helpers.SanitizeTitle(title);
            var msgTitle = Helpers.SanitizeTitle(newTitle);

            // The duplicate check and the lookup use the old title. The new title is then compared
            // against the matched message's own title, and refused if another message has it.
            if (Helpers.IsMultipleMsg(oldTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, oldTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(oldTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            // The comparison ignores case, so renaming "News" to "news" is refused as the same
            // name rather than treated as a change.
            if (msgTitle.Equals(timerMsg.Title, StringComparison.OrdinalIgnoreCase))
            {
                ErrorSameName(user, fnName);
                return;
            }

            // The new title is checked against existing timer titles before anything is changed,
            // so a refused rename leaves the message as it was.
            if (Helpers.TimedMessageExistsExact(msgTitle, Config.Type.Timer))
            {
                ErrorMsgAlreadyExists(user, fnName);
                return;
            }

            // The title is changed only under the lock. The matched list entry receives the same
            // title.
            lock (TimedMessagesDirector.timerListLocker)
            {
                timerMsg.Title = msgTitle;

                var msg = Helpers.GetMatchTimerMessage(timerMsg);
                msg.Title = timerMsg.Title;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            string answerTxt = LocalizeFormat("New title of {0}{1}{2} has been set.",
                "<color=yellow>", msgTitle, "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;
        }
            
        // Timed > Timer > Text
        [ChatSubCommand("timer", "Changes the text of the message.", "timer-Text", ChatAuthorizationLevel.Admin)]
        public static void TimerText(User user, string title, string newText)
        {
            // Only the message body changes. Title, timer and flags stay as they are.
            var fnName = "timerText";

            var msgTitle = Helpers.SanitizeTitle(title);
            // The new text is cleaned with the same sanitizer used for titles.
            var msgText = Helpers.SanitizeTitle(newText);

            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            // The body is written to the looked-up message and copied to its matched list entry
            // under one lock.
            lock (TimedMessagesDirector.timerListLocker)
            {
                timerMsg.Message = msgText;

                var msg = Helpers.GetMatchTimerMessage(timerMsg);
                msg.Message = timerMsg.Message;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            // The cleaned text is inserted without a color tag, unlike the title next to it.
            string answerTxt = LocalizeFormat("New text: '{0}' has been set for message: {1}{2}{3}",
                msgText, "<color=green>", timerMsg.Title, "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;
        }

        // Timed & Scheduled > Timer > Running
        [ChatSubCommand("timer", "Changes the running timer of the timer message.", "timer-running", ChatAuthorizationLevel.Admin)]
        public static void TimerRunning(User user, string title, float newTimer)
        {
            // Changes only the current countdown of one message. The default interval stays as it
            // is and the configuration is not saved, so a reload or restart ignores this change.
            var fnName = "timerRunning";

            var msgTitle = Helpers.SanitizeTitle(title);

            // Changing a running timer needs the module to be enabled. timer-Active checks the
            // same flag.
            if (TimedMessagesDirector.Config.TimerMessagesEnabled == false)
            {
                ErrorModuleDisabled(user, fnName);
                return;
            }

            // Uses the same 0.2 to 2000 minute range as the stored timer, checked before the title
            // lookup.
            if (newTimer < 0.2 || newTimer > 2000f)
            {
                ErrorTimerWrongValue(user, fnName, newTimer, 0.2f, 2000f);
                return;
            }

            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }
            
            // An inactive message has no countdown to change, so the command stops here with a
            // single error text.
            if (timerMsg.Active == false)
            {
                var optTxt = LocalizeStr("This message is decativated.");
                Eco.Welbeto.Errors.Error(user, fnName, null, null, optTxt);
                return;
            }

            lock (TimedMessagesDirector.timerListLocker)
            {
                // The value is in minutes times 60000. For example, 1.5 minutes becomes 90000.
                timerMsg.TimeLeft = newTimer * 60000f;

                // The matched list entry receives the same TimeLeft, inside the same lock.
                var msg = Helpers.GetMatchTimerMessage(timerMsg);
                msg.TimeLeft = timerMsg.TimeLeft;
            }
            
            // The reply shows the value entered in minutes, not the scaled TimeLeft.
            string answerTxt = LocalizeFormat("Set time left of {0}{1}{2} minutes for message: {3}{4}{5}",
                "<color=yellow>", newTimer.ToString(), "</color>", "<color=green>", timerMsg.Title, "</color>");
            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;
        }

        // Timed & Scheduled > Timer > Active
        [ChatSubCommand("timer", "Activates or Deactivates the chosen timer message.", "timer-Active", ChatAuthorizationLevel.Admin)]
        public static void TimerActive(User user, string title, bool active)
        {
            // Switches one message on or off. This needs the module as a whole to be enabled.
            var fnName = "timerActive";

            var msgTitle = Helpers.SanitizeTitle(title);

            if (TimedMessagesDirector.Config.TimerMessagesEnabled == false)
            {
                ErrorModuleDisabled(user, fnName);
                return;
            }

            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            // Active is set on the lookup result and copied to its matched list entry under the
            // list lock.
            lock (TimedMessagesDirector.timerListLocker)
            {
                timerMsg.Active = active;

                var msg = Helpers.GetMatchTimerMessage(timerMsg);
                msg.Active = timerMsg.Active;
            }

            // Saved so the active state is kept in the configuration file.
            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }
            
            string answerTxt = LocalizeFormat("Set active status to: {0}{1}{2} for message: {3}{4}{5}",
                "<color=yellow>", active.ToString(), "</color>", "<color=green>", timerMsg.Title, "</color>");

            Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, answerTxt);

            return;

        }

        // Timed > Timer > Reload
        [ChatSubCommand("timer", "Reloads plugin settings from its config file.", "timer-reload", ChatAuthorizationLevel.Admin)]
        public static void TimerReload(User user)
        {
            // Rereads the configuration file. A failed load leaves the running configuration as it
            // was.
            var fnName = "timer-reload";

            // A null result means the load failed. The error reply then names the config file and
            // points to the log.
            var loadedConfig = TimedMessagesDirector.LoadConfig();
            if (loadedConfig == null)
            {
                var errorMsg = LocalizeFormat("While loading your config file {0} there was an error. Consult the log.", ("<color=yellow>" + Config.configFullName + "</color>"));
                var optMsg = LocalizeFormat("{0}Configuration was NOT changed.{1}", "<color=white>", "</color>");
                Eco.Welbeto.Errors.Error(user, fnName, null, null, errorMsg, optMsg);
                return;
            }

            // The reload runs under the save lock, so it cannot overlap with a save made by
            // another command.
            lock (TimedMessagesDirector.configSaveLocker)
            {
                WriteLine(LocalizeStr("Configuration has been reloaded. Reinitializing messages..."), true, Log.LogType.Info);
                // The reply tells the user that the timers have been reset as part of
                // reinitializing the messages.
                TimedMessagesDirector.ReloadConfig();

                var sndMsg = LocalizeStr("Configuration has been reloaded. Timers on timer messages have been reset.");
                Eco.Welbeto.Helpers.Chat.SendPlayerConf(user, sndMsg);
            }
            
            return;
        }

        // Timed & Scheduled > Timer > ShowMsg 
        [ChatSubCommand("timer", "Displays message configuration in a seperate window.", "timer-ShowMsg", ChatAuthorizationLevel.Admin)]
        public static void TimerShowMsg(User user, string title)
        {
            // Shows one message's settings in an info panel rather than in chat.
            var fnName = "timer-ShowMsg";

            var msgTitle = Helpers.SanitizeTitle(title);

            if (Helpers.IsMultipleMsg(msgTitle, Config.Type.Timer))
            {
                ErrorMultipleMsgs(user, fnName, msgTitle);
                return;
            }

            var timerMsg = Helpers.GetMatchTimerMessage(msgTitle);
            if (timerMsg == null)
            {
                ErrorMsgUnableFind(user, fnName);
                return;
            }

            // prepare strings for display
            string titleTxt = LocalizeStr("Message title");
            string activeTxt = LocalizeStr("Active");
            string popUpTxt = LocalizeStr("Show As PopUp");
            string defTimerTxt = LocalizeStr("Default Timer");
            // These stay empty for an inactive message. The next-trigger row is skipped for such
            // messages.
            var nextTrigTxt = string.Empty;
            var nextTrigVal = string.Empty;

            // build message body
            var msgTxt = LocalizeFormat("{0}Message Text{1}", "<u>", "</u>");

            // build window body:
            StringBuilder windowTxt = new StringBuilder();
            // The first row shows the title. Every row opens its own size tag and color tags
            // around its label and value.
            windowTxt.AppendLine(TextDisplayColumn("<size=26><color=white>" + titleTxt + ": </color>", 2,
                "<color=yellow>" + timerMsg.Title + "</color></size>", 1));

            // The next-trigger text is only computed for active messages. For inactive ones it
            // stays empty and its row is skipped below.
            if (timerMsg.Active)
            {
                // Computed only for active messages, from the message's remaining time in a short
                // format.
                nextTrigTxt = Textual.LocalizeStr("Next trigger in");
                nextTrigVal = Helpers.FormatTimeLeftShortTimers(timerMsg, false);

                // Active messages show True in yellow. Inactive ones show the word "disabled" in
                // red instead.
                windowTxt.AppendLine(TextDisplayColumn("<size=26><color=white>" + activeTxt + ": </color>", 3,
                    "<color=yellow>" + timerMsg.Active.ToString() + "</color>", 1));
                                
            } else
                windowTxt.AppendLine(TextDisplayColumn("<size=26><color=white>" + activeTxt + ": </color>", 3,
                    "<color=red>" + Textual.LocalizeStr("disabled") + "</color>", 1));

            // Blank lines separate the status block from the popup and timer rows.
            windowTxt.AppendLine(""); // Spacer
            // Each row opens its own size 26 tag, so no row relies on the tag of another.
            windowTxt.AppendLine(TextDisplayColumn("<size=26><color=white>" + popUpTxt + ": </color>", 1,
                "<color=yellow>" + timerMsg.ShowAsPopup.ToString() + "</color>", 1));
            // This row closes the size tag that the row itself opened, after the "every N minutes"
            // value.
            windowTxt.AppendLine(TextDisplayColumn("<size=26><color=white>" + defTimerTxt + ": </color>", 2,
                "every <color=yellow>" + timerMsg.TimerMinutes.ToString() + "</color> minutes</size>", 1));

            windowTxt.AppendLine(""); // Spacer

            // The same Active check as above decides whether the next-trigger row is written.
            if (timerMsg.Active)
            {
                windowTxt.AppendLine(TextDisplayColumn("<size=26><color=white>" + nextTrigTxt + ": </color>", 2,
                    "<color=yellow>" + nextTrigVal + "</color>", 1));
            }
                
            windowTxt.AppendLine("");
            // A heading in underline, built from the localized "Message Text" label, comes before
            // the body.
            windowTxt.AppendLine("<size=26><color=white>" + msgTxt + ": </color>" + "</size>");
            windowTxt.AppendLine(""); // Spacer

            // The body is appended as stored, after the heading and a spacer line.
            windowTxt.AppendLine(timerMsg.Message);

            // The panel is opened only for an online user. Otherwise the text is built and then
            // dropped without any reply.
            if (Eco.Welbeto.Helpers.Player.IsOnline(user))
            {
                var initTxt = LocalizeStr("Timed Message Configuration");
                // The panel id adds the user's name to a fixed prefix, so each user gets a
                // separate panel id.
                user.Player.OpenInfoPanel(initTxt, windowTxt.ToString(), "nidtoolbox-msgConfig" + user.Name);
            }
            return;

        }
    }
}
