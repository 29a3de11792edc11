using System;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using NLog;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Text for a server in English: texts as given, formats through string.Format.
    /// </summary>
    public class Textual
    {
        private static readonly Logger logger = LogManager.GetLogger("WelbetoToolbox");

        public static string LocalizeStr(string text) => text;

        public static string LocalizeFormat(string format, params object[] args) => string.Format(format, args);

        /// <summary>
        /// One line on the server console; Info lines also go to the log.
        /// </summary>
        public static void WriteLine(string text, bool prefixed, Log.LogType logType)
        {
            Console.WriteLine(prefixed ? "[WelbetoToolbox]: " + text : text);
            if (logType == Log.LogType.Info)
                logger.Info(text);
        }
    }

    public class Log
    {
        public enum LogType
        {
            Console,
            Info,
        }
    }

    public class Chat
    {
        public static void SendAll(string text)
        {
            UserManager.OnlineUsers.ForEach(u => u.Player.Msg(text));
        }

        public static void SendPlayerConf(User user, params string[] lines)
        {
            lines.ForEach(line => user.Player.Msg(line));
        }

        public static void SendPlayerConfModuleStatus(User user, string moduleName, bool enabled)
        {
            SendPlayerConf(user, Textual.LocalizeFormat("Module {0}{1}{2} is now {3}.", "<color=green>", moduleName, "</color>",
                enabled ? "<color=green>enabled</color>" : "<color=red>disabled</color>"));
        }
    }

    public class Display
    {
        /// <summary>
        /// One row: the left text, leftTabs tabs, the right text, rightTabs tabs.
        /// </summary>
        public static string TextDisplayColumn(string left, int leftTabs, string right, int rightTabs)
        {
            return left + new string('\t', leftTabs) + right + new string('\t', rightTabs);
        }
    }

    public class Player
    {
        public static bool IsOnline(User user) => UserManager.OnlineUsers.Contains(user);
    }
}
