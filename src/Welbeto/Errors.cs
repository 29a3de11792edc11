using System;
using System.Collections.Generic;
using Eco.Gameplay.Players;
using NLog;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto
{
    /// <summary>
    /// Shared error output: console errors also go to the log, user errors go to the calling user
    /// in chat.
    /// </summary>
    public class Errors
    {
        private static readonly Logger logger = LogManager.GetLogger("WelbetoToolbox");

        public static void ErrorConsole(string message, string details, string more = null)
        {
            string text = more == null ? $"{message} {details}" : $"{message} {details} {more}";
            logger.Error(text);
            Textual.WriteLine(text, true, Log.LogType.Console);
        }

        public static void ErrorConsoleLoadingData(string fileName, Exception ex)
        {
            ErrorConsole(Textual.LocalizeFormat("There was an error when loading data file {0}.", fileName), ex.Message);
        }

        public static void ErrorConsoleSavingData(string fileName, Exception ex)
        {
            ErrorConsole(Textual.LocalizeFormat("There was an error when saving data file {0}.", fileName), ex.Message);
        }

        /// <summary>
        /// Names the command, then whichever of message, suggestion and the further lines are given.
        /// </summary>
        public static void Error(User user, string command, string message = null, string suggestion = null, params string[] more)
        {
            var parts = new List<string> { Textual.LocalizeFormat("{0}Error in command {1}:{2}", "<color=red>", command, "</color>") };
            if (message != null)
                parts.Add(message);
            if (suggestion != null)
                parts.Add(suggestion);
            parts.AddRange(more);
            Chat.SendPlayerConf(user, string.Join(" ", parts));
        }
    }
}
