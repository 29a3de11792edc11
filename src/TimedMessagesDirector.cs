using System;
using System.IO;
using Eco.EM.Framework.FileManager;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;

namespace Eco.Welbeto.Timed
{
    /// <summary>
    /// Plugin entry point. It loads the config in the constructor and starts threads in Initialize.
    /// </summary>
    public class TimedMessagesDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin
    {
        /// <summary>
        /// Shared locks for saving the config and changing the lists. Code that writes either one
        /// should take the matching lock.
        /// </summary>
        public static object configSaveLocker = new object();

        public static object schedListLocker = new object();
        public static object timerListLocker = new object();

        public static bool generateDefaultGroups = false; // Logic bool to control if new config gets defaults or not

        public static Config Config { get; private set; }


        public override string ToString()
        {
            return "Welbeto Toolbox Timed Messages";
        }

        public string GetStatus()
        {
            return "Loaded.";
        }

        // Server Load Calls
        public TimedMessagesDirector()
        {
            // Checks the core version first, so the process ends before any config work if the
            // core version is too old.
            Helpers.CoreCorrectVersion(new Version(1, 0, 3));

            // Must run before the null check below, because loading can leave Config null.
            LoadGenerateConfigs();
            Helpers.ConfigsCouldNotLoad(Config);

            CreateDefaultMsgs();
            SaveConfig();
        }


        // Why is this here? Well, this avoids sequence when ECO server can load fast, thus triggerer threads get spun up faster
        // than .NET can even load plugins. Ending up with strong circular reference and such thing. I don't know. But it's here now and works fine.
        public void Initialize(TimedTask timer)
{
            // Threads start here, after the plugin is initialised, instead of in the constructor.
            Relays.FeaturesMonitor();
        }


        // Config Loads
        public static Config LoadConfig()
        {
            try
            {
                // Returns null on failure, and callers must handle that. ReloadConfig keeps the
                // running config then.
                return FileManager<Config>.ReadTypeHandledFromFile(Defaults.configsPath, Config.configFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleLoadingData(Config.configFullName, ex);
                return null;
            }
        }

        public static void ReloadConfig()
        {
            // Replaces the whole object, so worker threads read the new lists on their next pass.
            Config = LoadConfig() ?? Config;
        }


        public static void SaveConfig()
        {
            try
            {
                FileManager<Config>.WriteTypeHandledToFile(Config, Defaults.configsPath, Config.configFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleSavingData(Config.configFullName, ex);
            }
        }



        // Default Generators

        // Create Default Files
        private static void LoadGenerateConfigs()
        {

            Config = LoadConfig();
            // A missing file means this is a first run. The loaded config is written out, and the
            // sample messages get added.
            if (!File.Exists(Config.configFullNamePath))
            {
                SaveConfig();
                generateDefaultGroups = true;
            }
        }

        // Populate lists with default messages, if new file and lists are empty.
        private static void CreateDefaultMsgs()
        {
            if (Config != null)
            {
                bool changeState = false;
                // Samples are added only on first run and only to a list that is empty and not
                // null, so a file with messages in it is never overwritten.
                if (Config.ScheduledMessages != null && Config.ScheduledMessages.Count <= 0
                    && generateDefaultGroups)
                {
                    Config.ScheduledMessages = Config.defaultScheduledMsgs;
                    changeState = true;
                }
                if (Config.TimerMessages != null && Config.TimerMessages.Count <= 0
                    && generateDefaultGroups)
                {
                    Config.TimerMessages = Config.defaultTimerMsgs;
                    changeState = true;
                }
                // Saves only when something was added. The constructor saves again anyway.
                if (changeState)
                {
                    SaveConfig();
                }
            }
        }
    }
}
