/*
 * Turns each failure case of the timed-message commands and worker threads into fixed, mostly
 * localized text and hands it to the shared Eco.Welbeto.Errors reporter. Methods that take a User
 * and a command name send the text back to that player through Error, while the two console
 * methods write to the server console through ErrorConsole. Each method only builds text and
 * reports it; none checks a condition itself, so callers decide when a case applies.
 */
using System;
using Eco.Gameplay.Players;
using Textual = Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.Timed
{
    public class Errors
    {
        /// <summary>
        /// Called by the monitor loop when creating or starting a handler thread throws; only the
        /// exception message is passed on, not its stack trace.
        /// </summary>
        public static void ErrorConsoleStartingThread(string threadName, Exception ex)
        {
            string msg = Textual.LocalizeFormat("There was an error when starting thread {0}", threadName);
            string details = ex.Message;
            Eco.Welbeto.Errors.ErrorConsole(msg, details);
        }

        public static void ErrorConsoleUIUserOffline(Exception ex)
        {
            // These two strings are not passed through Textual, so they stay in English.
            string msg = $"Timed Message Error: When trying to open UI Panel there was an error";
            string details = $"Timed Message Error: Most likely targeted user was offline.";
            Eco.Welbeto.Errors.ErrorConsole(msg, details, ex.Message);
        }

        /// <summary>
        /// The suggestion names timer-reload because the in-memory settings are replaced only when
        /// they are read from the file again.
        /// </summary>
        public static void ErrorModuleListEmpty(User user, string cmd, string moduleName)
        {
            string message = Textual.LocalizeFormat("Module {0} messages list is empty.", moduleName);
            string suggestion = "Try adding messages via the command or file edit. If you edit via the file, use timer-reload, once done.";
            Eco.Welbeto.Errors.Error(user, cmd, message: message, suggestion: suggestion);
        }

        public static void ErrorMsgAlreadyExists(User user, string cmd)
        {
            string message = Textual.LocalizeStr("This message already exists. Please use different title name.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorHourWrongValue(User user, string cmd)
        {
            string message = Textual.LocalizeStr("Wrong hour value, please use values between 0 and 23.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorMinuteWrongValue(User user, string cmd)
        {
            string message = Textual.LocalizeStr("Wrong minutes value, please use values between 0 and 59.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorModuleDisabled(User user, string cmd)
        {
            string message = Textual.LocalizeStr("Module is disabled.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorMsgUnableFind(User user, string cmd)
        {
            string message = Textual.LocalizeStr("Could not find message. Check typed message title name.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        /// <summary>
        /// Meant for the case Helpers.IsMultipleMsg reports: no exact title match, but more than
        /// one title containing the typed text.
        /// </summary>
        public static void ErrorMultipleMsgs(User user, string cmd, string title)
        {
            string message = Textual.LocalizeFormat("Message: {0} returns multiple messages. Use more precise name.", title);
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorTimerWrongValue(User user, string cmd, float wrongValue, float minValue, float maxValue)
        {
            // float.ToString() uses the current culture, so 2.5 may print as 2,5 on some servers.
            string message = Textual.LocalizeFormat("Wrong timer value: {0}, please use values between {1} and {2}.",
                wrongValue.ToString(), minValue.ToString(), maxValue.ToString());
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorSameName(User user, string cmd)
        {
            string message = Textual.LocalizeStr("New name is the same as the old one.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);
        }

        public static void ErrorNoMsgsToShow(User user, string cmd)
        {
            string message = Textual.LocalizeStr("There are currently no messages to show.");
            Eco.Welbeto.Errors.Error(user, cmd, message: message);

        }
    }
}
