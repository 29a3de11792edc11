using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Eco.Core.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Timed;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Does the server's part as the example does: two users online, the plug-in loaded in a clean
    /// folder for each test, the monitor started once, chat commands typed by "admin". Everything
    /// printed is kept, and each test reads what came after its own start.
    /// </summary>
    public abstract class Server
    {
        private static readonly StringWriter printed = new();
        private static readonly TextWriter console = TextWriter.Synchronized(printed);
        private static readonly ChatManager chat;
        private static readonly User admin;
        private static bool monitorStarted;
        private int mark;

        static Server()
        {
            Console.SetOut(console);
            admin = UserManager.Login("admin");
            UserManager.Login("player");
            chat = new ChatManager(typeof(TimedMessagesDirector).Assembly);
        }

        protected Server()
        {
            string folder = Path.Combine(Path.GetTempPath(), "timed-messages-tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            TimedMessagesDirector plugin = Load();
            // The first run put the shared sample lists into the config: read the file back so that
            // no test changes those samples for the tests after it.
            TimedMessagesDirector.ReloadConfig();
            Mark();
            if (!monitorStarted)
            {
                plugin.Initialize(new TimedTask());
                monitorStarted = true;
            }
        }

        protected static Config Config => TimedMessagesDirector.Config;

        protected static string ConfigFile => Path.Combine("Configs", "TimedMessages.json");

        /// <summary>
        /// Constructs the plug-in as the server does at its start; what it prints counts from here.
        /// </summary>
        protected TimedMessagesDirector Load()
        {
            Mark();
            return new TimedMessagesDirector();
        }

        /// <summary>
        /// WaitFor looks at what is printed from here on.
        /// </summary>
        protected void Mark()
        {
            mark = Printed().Length;
        }

        /// <summary>
        /// Runs a chat command and gives what was printed while it ran.
        /// </summary>
        protected string Run(string line)
        {
            int before = Printed().Length;
            chat.Run(admin, line);
            return Printed().Substring(before);
        }

        /// <summary>
        /// Waits until what was printed since the test's start matches the pattern.
        /// </summary>
        protected bool WaitFor(string pattern, int seconds)
        {
            return Until(() => Regex.IsMatch(Printed().Substring(mark), pattern), seconds);
        }

        protected static bool Until(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>
        /// Waits until the initializer has armed every active message.
        /// </summary>
        protected static void Armed()
        {
            Assert.True(Until(() => Config.TimerMessages.All(m => m.Initiated || !m.Active)
                && Config.ScheduledMessages.All(m => m.Initiated || !m.Active), 3));
        }

        private static string Printed()
        {
            lock (console)
                return printed.ToString();
        }
    }
}
