/*
 * Implements the admin chat subcommands under the sched parent command, which list, add, delete
 * and edit the scheduled messages stored in TimedMessagesDirector.Config.ScheduledMessages. Most
 * edit commands follow the same path: sanitize the title, check the module flag where required,
 * reject titles that IsMultipleMsg reports as matching several messages, look the message up with
 * GetMatchScheduledMessage, change it inside a lock on schedListLocker, and then persist with
 * SaveConfig inside a separate lock on configSaveLocker. The two locks are taken one after the
 * other, never nested, so the list lock is already released when the save starts. Results and
 * failures go back to the calling user through Chat and Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eco.Core.Plugins.Interfaces;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Timed.Entities;
using Eco.Shared.Utils;

namespace Eco.Welbeto.Timed.Commands
{
    /// <summary>
    /// Holds only static command methods and keeps no state of its own. Every command reads and
    /// writes the shared configuration that TimedMessagesDirector owns.
    /// </summary>
    internal class ScheduledCommands : IChatCommandHandler
    {
        /// <summary>
        /// Parent command for the sched-* subcommands. Its body is empty, and all work happens in
        /// the subcommands below.
        /// </summary>
        [ChatCommand("sched", "WelbetoToolbox: Scheduled messages related commands.", ChatAuthorizationLevel.User)]
        public static void Sched()
        {
        }


        /// <summary>
        /// Changes ScheduledMessagesEnabled only when at least one scheduled message exists. With a
        /// null or empty list it reports an error and leaves the flag as it was. Unlike most
        /// subcommands here, it does not check the current flag first, since changing that flag is
        /// its whole job.
        /// </summary>
        [ChatSubCommand("sched", "Enables or disables scheduled messages.", "sched-Enable",
            ChatAuthorizationLevel.Admin)]
        public static void SchedEnable(User user, bool enabledDisabled)
        {
            // Name passed to the Errors helpers so each error message identifies the subcommand
            // that failed.
            var thisCmd = "sched-Enable";

            var config = TimedMessagesDirector.Config;
            if (config.ScheduledMessages == null || config.ScheduledMessages.Count == 0)
            {
                Errors.ErrorModuleListEmpty(user, thisCmd, Textual.LocalizeStr("Scheduled Messages"));
            }
            else
            {
                // The flag is written under the same lock that the list edits use, and the save
                // follows only after that lock is released.
                lock (TimedMessagesDirector.schedListLocker)
                {
                    TimedMessagesDirector.Config.ScheduledMessagesEnabled = enabledDisabled;
                }

                lock (TimedMessagesDirector.configSaveLocker)
                {
                    TimedMessagesDirector.SaveConfig();
                }

                // Confirmation is sent only after the save call returns, so it reports a setting
                // that has already been persisted.
                Chat.SendPlayerConfModuleStatus(user, "Scheduled Messages", enabledDisabled);
            }
        }

        /// <summary>
        /// Works only while the module is enabled and ModuleMsgListEmpty reports messages.
        /// Otherwise it sends one of two errors and lists nothing. The output is a header with the
        /// current time, then each active message ordered by ascending TimeLeft, then each inactive
        /// message showing only its title.
        /// </summary>
        [ChatSubCommand("sched", "Lists all scheduled messages.", "sched-List", ChatAuthorizationLevel.Admin)]
        public static void SchedList(User user)
        {
            var thisCmd = "sched-List";

            if (TimedMessagesDirector.Config.ScheduledMessagesEnabled)
            {
                if (!Helpers.ModuleMsgListEmpty(Config.Type.Scheduled))
                {
                    // ToList takes a snapshot, so the two passes below see the same ordering even
                    // if the shared list changes while this runs. The snapshot is taken under the
                    // list lock.
                    List<ScheduledMessage> msgList;
                    lock (TimedMessagesDirector.schedListLocker)
                    {
                        msgList = TimedMessagesDirector.Config.ScheduledMessages.OrderBy(m => m.TimeLeft).ToList();
                    }

                    // DateTime.Now is the server's local clock, formatted as 24-hour HH:mm, for
                    // example 14:05 rather than 2:05 PM.
                    var currTimeStr = Textual.LocalizeFormat("{0}It is now {1}{2}{3} server time.{4}", "<size=26>", "<color=yellow>", DateTime.Now.ToString("HH:mm"), "</color>", "</size>");
                    Chat.SendPlayerConf(user, currTimeStr);

                    // Active messages are sent before inactive ones, and both passes keep the
                    // TimeLeft order of the snapshot taken above.
                    if (msgList.Any(x => x.Active))
                        msgList.Where(me => me.Active).ForEach(me => { Chat.SendPlayerConf(user, Helpers.FormatTimeTimers(me)); });
                    
                    if (msgList.Any(x => !x.Active))
                    {
                        msgList.Where(me => !me.Active).ForEach(me => { Chat.SendPlayerConf(user, Helpers.FormatMsgDisabled(me.Title)); });
                    }
                }
                else
                    Errors.ErrorNoMsgsToShow(user, thisCmd);
            }
            else
                Errors.ErrorModuleDisabled(user, thisCmd);
        }


        /// <summary>
        /// Does not check the module flag, so messages can be added while scheduled messages are
        /// disabled. The checks run in a fixed order and the first failure returns: an existing
        /// exact title, then the hour, then the minutes.
        /// </summary>
        [ChatSubCommand("sched", "Adds new scheduled message.", "sched-Add", ChatAuthorizationLevel.Admin)]
        public static void SchedAdd(User user, string title, string msgText, int hour, int minutes, bool showAsPopUp)
        {
            var thisCmd = "schedAdd";

            var titleSanitized = Helpers.SanitizeTitle(title);
            // The message body goes through the same SanitizeTitle helper as the title.
            var msgTextSanitized = Helpers.SanitizeTitle(msgText);

            if (Helpers.TimedMessageExistsExact(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMsgAlreadyExists(user, thisCmd);
                return;
            }

            // Valid hours are 0 to 23, so 24 or -1 is rejected. Minutes below are limited to 0 to
            // 59 the same way.
            if (hour < 0 || hour > 23)
            {
                Errors.ErrorHourWrongValue(user, thisCmd);
                return;
            }

            if (minutes < 0 || minutes > 59)
            {
                Errors.ErrorMinuteWrongValue(user, thisCmd);
                return;
            }

            // Only these five properties are set here. Any other ScheduledMessage property keeps
            // whatever default the type gives it.
            var newMsg = new ScheduledMessage
            {
                Title = titleSanitized,
                Hour = hour,
                Minutes = minutes,
                Message = msgTextSanitized,
                ShowAsPopUp = showAsPopUp,
            };


            lock (TimedMessagesDirector.schedListLocker)
            {
                // The add happens under the list lock. The config is saved afterwards under its
                // own lock, so a failed save still leaves the message in memory.
                TimedMessagesDirector.Config.ScheduledMessages.Add(newMsg);
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }

            var resMsg = Textual.LocalizeFormat("Added new scheduled message: {0}{1}{2}, which will trigger at {3}{4}{5} o'clock, show as PopUp: {6}{7}{8}",
                "<color=green>", newMsg.Title, "</color>", "<color=yellow>", Helpers.FormatTriggerTime(newMsg, false), "</color>", "<color=yellow>", newMsg.ShowAsPopUp.ToString(), "</color>");

            Chat.SendPlayerConf(user, resMsg);
        }


        /// <summary>
        /// Requires the module to be enabled. An ambiguous title is rejected before the lookup, so
        /// a delete never picks one of several matching messages.
        /// </summary>
        [ChatSubCommand("sched", "Deletes scheduled Message.", "sched-Del", ChatAuthorizationLevel.Admin)]
        public static void SchedDel(User user, string title)
        {
            var thisCmd = "schedDel";

            var titleSanitized = Helpers.SanitizeTitle(title);

            if (!TimedMessagesDirector.Config.ScheduledMessagesEnabled)
            {
                Errors.ErrorModuleDisabled(user, thisCmd);
                return;
            }

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }


            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            // A null result means no message matched the sanitized title, and nothing is changed
            // or saved.
            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }

            lock (TimedMessagesDirector.schedListLocker)
            {
                // The local target reference survives the removal, so its Title is still available
                // for the confirmation below.
                TimedMessagesDirector.Config.ScheduledMessages.Remove(target);
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }        
                        
            var resMsg = Textual.LocalizeFormat("Deleted message: {0}{1}{2}", "<color=green>", target.Title, "</color>");

            Chat.SendPlayerConf(user, resMsg);
        }

        /// <summary>
        /// Has no module-flag check, so times can be changed while the module is disabled. The
        /// range checks run before the title lookup, so for example hour 25 with an unknown title
        /// reports the hour error, not the missing message.
        /// </summary>
        [ChatSubCommand("sched", "Changes the time at which scheduled message will trigger.", "sched-Time",
            ChatAuthorizationLevel.Admin)]
        public static void SchedTime(User user, string title, int hour, int minutes)
        {
            var thisCmd = "schedTime";

            var titleSanitized = Helpers.SanitizeTitle(title);

            if (hour < 0 || hour > 23)
            {
                Errors.ErrorHourWrongValue(user, thisCmd);
                return;
            }

            if (minutes < 0 || minutes > 59)
            {
                Errors.ErrorMinuteWrongValue(user, thisCmd);
                return;
            }

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }


            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }

            // The new values are written to target and then again to whatever
            // GetMatchScheduledMessage(target) returns. Both writes happen under the list lock, so
            // a scheduler reading under the same lock never sees the hour updated without the
            // minutes. Clearing Initiated has the initializer re-arm it with the new time.
            lock (TimedMessagesDirector.schedListLocker)
            {
                target.Hour = hour;
                target.Minutes = minutes;
                Helpers.GetMatchScheduledMessage(target).Hour = target.Hour;
                Helpers.GetMatchScheduledMessage(target).Minutes = target.Minutes;
                target.Initiated = false;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }

            var newTime = Textual.LocalizeFormat("Set new time of {0}{1}{2} for message: {3}{4}{5}", "<color=yellow>", Helpers.FormatTriggerTime(target, false), "</color>", "<color=green>", target.Title, "</color>");
            Chat.SendPlayerConf(user, newTime);
        }

        /// <summary>
        /// Uses the same checks as SchedDel. Only ShowAsPopUp changes, and the new value is copied
        /// onto whatever GetMatchScheduledMessage(target) returns.
        /// </summary>
        [ChatSubCommand("sched", "Changes the show as PopUp window attribute of the message.", "sched-PopUp",
            ChatAuthorizationLevel.Admin)]
        public static void SchedPopUp(User user, string title, bool trueFalse)
        {
            var thisCmd = "schedPopUp";

            var titleSanitized = Helpers.SanitizeTitle(title);

            if (!TimedMessagesDirector.Config.ScheduledMessagesEnabled)
            {
                Errors.ErrorModuleDisabled(user, thisCmd);
                return;
            }

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }


            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }

            lock (TimedMessagesDirector.schedListLocker)
            {
                // Written under the list lock, like every other property edit in this class.
                target.ShowAsPopUp = trueFalse;
                Helpers.GetMatchScheduledMessage(target).ShowAsPopUp = target.ShowAsPopUp;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }

            var newStr = Textual.LocalizeFormat("Set ShowAsPopup attribute to {0}{1}{2} for message: {3}{4}{5}", "<color=yellow>", trueFalse.ToString(), "</color>", "<color=green>", target.Title, "</color>");
            Chat.SendPlayerConf(user, newStr);
        }

        /// <summary>
        /// Both the old and the new title are sanitized before any comparison or lookup uses them.
        /// </summary>
        [ChatSubCommand("sched", "Changes the title of the message.", "sched-Rename", ChatAuthorizationLevel.Admin)]
        public static void SchedRename(User user, string title, string newTitle)
        {
            var thisCmd = "schedRename";

            var titleSanitized = Helpers.SanitizeTitle(title);
            var newTitleSanitized = Helpers.SanitizeTitle(newTitle);

            if (!TimedMessagesDirector.Config.ScheduledMessagesEnabled)
            {
                Errors.ErrorModuleDisabled(user, thisCmd);
                return;
            }

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }


            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }

            // The comparison ignores case, so renaming "News" to "news" is refused as the same
            // name, even though the stored text would differ.
            if (newTitleSanitized.Equals(target.Title, StringComparison.OrdinalIgnoreCase))
            {
                Errors.ErrorSameName(user, thisCmd);
                return;
            }

            // A new title that TimedMessageExistsExact already finds among scheduled messages is
            // refused. This runs after the same-name check, so renaming a message to itself
            // reports that error instead.
            if (Helpers.TimedMessageExistsExact(newTitleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMsgAlreadyExists(user, thisCmd);
                return;
            }

            // Captured before the write so the confirmation can name the message by its former
            // title.
            var oldTitle = target.Title;

            lock (TimedMessagesDirector.schedListLocker)
            {
                target.Title = newTitleSanitized;
                // The renamed title is used to look up the message again inside the same lock, so
                // that second lookup already sees the new name on target.
                Helpers.GetMatchScheduledMessage(target).Title = target.Title;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }

            // The confirmation shows the raw newTitle argument, while the stored title is
            // newTitleSanitized, so the two can differ.
            var newTitleInfo = Textual.LocalizeFormat("New title of {0}{1}{2} has been set for message: {3}{4}{5}", "<color=yellow>", newTitle, "</color>", "<color=green>", oldTitle, "</color>");
            Chat.SendPlayerConf(user, newTitleInfo);
        }

        /// <summary>
        /// Switches a single message on or off, unlike SchedEnable, which switches the whole
        /// module. It requires the module to be enabled and follows the same ambiguity and
        /// not-found checks as the other edits.
        /// </summary>
        [ChatSubCommand("sched", "Activates or Deactivates the chosen scheduled message.", "sched-Active",
            ChatAuthorizationLevel.Admin)]
        public static void SchedActive(User user, string title, bool active)
        {
            var thisCmd = "schedActive";

            var titleSanitized = Helpers.SanitizeTitle(title);

            if (!TimedMessagesDirector.Config.ScheduledMessagesEnabled)
            {
                Errors.ErrorModuleDisabled(user, thisCmd);
                return;
            }

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }

            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }

            lock (TimedMessagesDirector.schedListLocker)
            {
                // Both target and the message returned for it receive the same value before the
                // lock is released.
                target.Active = active;
                Helpers.GetMatchScheduledMessage(target).Active = target.Active;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }

            var textActive = Textual.LocalizeFormat("Set sctive status {0}{1}{2} for message: {3}{4}{5}", "<color=yellow>", active.ToString(), "</color>", "<color=green>", target.Title, "</color>");
            Chat.SendPlayerConf(user, textActive);
        }

        /// <summary>
        /// Requires the module to be enabled. Only the body changes, and the title, time and flags
        /// stay as they are.
        /// </summary>
        [ChatSubCommand("sched", "Changes the text of the message.", "sched-Text", ChatAuthorizationLevel.Admin)]
        public static void SchedText(User user, string title, string newText)
        {
            var thisCmd = "schedText";

            var titleSanitized = Helpers.SanitizeTitle(title);
            // The new body is also cleaned with the title helper. The confirmation at the end
            // shows the raw newText, not this stored value.
            var newTextSanitized = Helpers.SanitizeTitle(newText);

            if (!TimedMessagesDirector.Config.ScheduledMessagesEnabled)
            {
                Errors.ErrorModuleDisabled(user, thisCmd);
                return;
            }

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }


            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }


            lock (TimedMessagesDirector.schedListLocker)
            {
                target.Message = newTextSanitized;
                Helpers.GetMatchScheduledMessage(target).Message = target.Message;
            }

            lock (TimedMessagesDirector.configSaveLocker)
            {
                TimedMessagesDirector.SaveConfig();
            }

            // The two br tags put the new text on its own line between the leading label and the
            // message title.
            var newTextInfo = Textual.LocalizeFormat("New text: {0}{1}{2}{3}{4} has been set for message: {5}{6}{7}", "<br>", "<color=yellow>", newText, "</color>", "<br>", "<color=green>", target.Title, "</color>");
            Chat.SendPlayerConf(user, newTextInfo);
        }


        /// <summary>
        /// Read-only view that builds a formatted panel for one message. It skips the module-flag
        /// check, so it also works while the module is disabled, and it reads the message without
        /// taking the list lock.
        /// </summary>
        [ChatSubCommand("sched", "Displays message configuration in a seperate window.", "sched-ShowMsg",
            ChatAuthorizationLevel.Admin)]
        public static void SchedShowMsg(User user, string title)
        {
            var thisCmd = "sched-ShowMsg";

            var titleSanitized = Helpers.SanitizeTitle(title);

            if (Helpers.IsMultipleMsg(titleSanitized, Config.Type.Scheduled))
            {
                Errors.ErrorMultipleMsgs(user, thisCmd, titleSanitized);
                return;
            }


            var target = Helpers.GetMatchScheduledMessage(titleSanitized);

            if (target == null)
            {
                Errors.ErrorMsgUnableFind(user, thisCmd);
                return;
            }

            var msgTitle = Textual.LocalizeStr("Message title");
            var active = Textual.LocalizeStr("Active");
            var popUp = Textual.LocalizeStr("Show As PopUp");
            var triggerAt = Textual.LocalizeStr("Triggers at");
            // These two start empty and are filled only for active messages, because the
            // next-trigger row is written only in that case.
            var nextActivationIn = string.Empty;
            var nextActivation = string.Empty;
            var messageText = Textual.LocalizeFormat("{0}Message Text{1}", "<u>", "</u>");

            var sb = new StringBuilder();
            sb.AppendLine(Display.TextDisplayColumn($"<size=26><color=white>{msgTitle}: </color>", 2, $@"<color=yellow>{target.Title}</color></size>", 1));
            // An active message shows its Active value and later a countdown from
            // FormatTimeLeftShortTimers. An inactive one shows a red localized "disabled" instead
            // and gets no countdown row.
            if (target.Active)
            {
                nextActivationIn = Textual.LocalizeStr("Next trigger in");
                nextActivation = Helpers.FormatTimeLeftShortTimers(target, false);
                sb.AppendLine(Display.TextDisplayColumn($"<size=26><color=white>{active}: </color>", 3, $@"<color=yellow>{target.Active}</color>", 1));
            }
            else
            {
                sb.AppendLine(Display.TextDisplayColumn($"<size=26><color=white>{active}: </color>", 3, $@"<color=red>" + Textual.LocalizeStr("disabled") + "</color>", 1));
            }
            sb.AppendLine("");
            sb.AppendLine(Display.TextDisplayColumn($"<size=26><color=white>{popUp}: </color>", 1, $@"<color=yellow>{target.ShowAsPopUp}</color>", 1));
            // The trigger time uses the same FormatTriggerTime call with false as the add and time
            // confirmations, followed by a literal "o'clock".
            sb.AppendLine(Display.TextDisplayColumn($@"<size=26><color=white>{triggerAt}: </color>", 2, $@"<color=yellow>{Helpers.FormatTriggerTime(target, false)}" + "</color> o'clock</size>", 1));
            sb.AppendLine("");
            if (target.Active)
            {
                sb.AppendLine(Display.TextDisplayColumn($@"<size=26><color=white>{nextActivationIn}: </color>", 2, $@"<color=yellow>{nextActivation}</color>", 1));
            }
            sb.AppendLine("");
            sb.AppendLine($@"<size=26><color=white>" + messageText + ": </color>" + $"</size>");
            sb.AppendLine("");
            // The message body goes in unformatted as the last line, after the underlined "Message
            // Text" heading.
            sb.AppendLine(target.Message);

            // The panel opens only when the user is online. For an offline user nothing is sent,
            // not even an error.
            if (Welbeto.Helpers.Player.IsOnline(user))
            {
                var headline = Textual.LocalizeStr("Timed Message Configuration");
                // The panel identifier is a fixed prefix followed by the user's name, so each user
                // gets a distinct identifier and repeated calls by the same user reuse it.
                user.Player.OpenInfoPanel(headline, sb.ToString(), "nidtoolbox-msgConfig" + user.Name);
            }
        }
    }
}
