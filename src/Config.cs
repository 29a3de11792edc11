/*
 * Holds the module's settings as one serializable object: two on/off switches and two message
 * lists, one for messages fired at a set hour and minute and one for messages repeated every few
 * minutes. The static lists give starter content, which TimedMessagesDirector puts into the
 * settings only when the file did not exist at startup and the lists are empty. The static path
 * strings say where that file lives, and the Type enum lets helper code pick which of the two
 * lists an operation works on.
 */
using System.Collections.Generic;
using System.IO;
using Eco.EM.Framework.Groups;

namespace Eco.Welbeto.Timed
{
    public class Config : IGroupAuthorizable
    {
       
        public const string moduleName = "Timed Messages";
        /// <summary>
        /// This is the base name without extension, which is what the file manager reads and
        /// writes; configFullNamePath adds the extension for the existence check.
        /// </summary>
        public const string configFileName = "TimedMessages";
        public const string configFileType = ".json";
        public const string scheduledName = "Scheduled Messages";
        public const string timerName = "Timer Messages";
        /// <summary>
        /// Several helpers treat any value other than Scheduled as Timer.
        /// </summary>
        public enum Type
        {
            Scheduled,
            Timer,
        }

        // Properties
        public string Identifier => "WelbetoToolbox-TimedMessages";
        public string Info1 { get; set; } = "WelbetoToolbox Light: Timed Messages settings.";
        /// <summary>
        /// The worker threads read both switches once per second, so a change to the in-memory
        /// settings takes effect on their next pass.
        /// </summary>
        public bool TimerMessagesEnabled { get; set; } = true;
        public bool ScheduledMessagesEnabled { get; set; } = true;
        public List<Entities.ScheduledMessage> ScheduledMessages { get; set; } = new();
        public List<Entities.TimerMessage> TimerMessages { get; set; } = new();



        // Permissions
        public bool Permit(SimpleGroupUser user)
        {
            return true;
        }

        // DEFAULTS
        public static readonly List<Entities.TimerMessage> defaultTimerMsgs = new()
        {
            new Entities.TimerMessage() { Title = "Read Rules Reminder", ShowAsPopup = false, 
                TimerMinutes = 30f, Message = "Remember to read our rules! Command: <color=yellow>/rules-show</color>" },
             new Entities.TimerMessage() { Title = "Restart Hours Announcer", ShowAsPopup = false,
                TimerMinutes = 180f, Message = "This server restarts <b>at <u>1:00 AM</i> daily.</b>" },
              new Entities.TimerMessage() { Title = "Stay Hydrated Reminder", ShowAsPopup = false,
                TimerMinutes = 240f, Message = "Make sure you always have a <color=yellow>glass of water</color> nearby!" },
              new Entities.TimerMessage() { Title = "Cats Are Nice Reminder", ShowAsPopup = false,
                TimerMinutes = 75f, Message =  "<b>I meant</b>,<i> said Ipslore bitterly</i>,<br>" +
                                            "<b>What is there" + " in this world that truly makes living worthwhile?" +
                                            "<br></b><i> Death thought about it.</i><br>" +
                                            "<b>CATS, </b><i>he said eventually</i>. <b>CATS ARE NICE.</b>" }

        };

         /// <summary>
         /// Hour and Minutes are compared with the server's local clock by
         /// Helpers.CheckScheduledTrigger, so 5 and 30 fire at 05:30:00 local time.
         /// </summary>
         public static readonly List<Entities.ScheduledMessage> defaultScheduledMsgs = new()
        {
            new Entities.ScheduledMessage() { Title = "Restart Announcement 30 min to reboot", ShowAsPopUp = true,
                Hour = 5, Minutes = 30, Message = "Server will restart in <u>30 minutes</u>, at 06:00 servertime!" },
             new Entities.ScheduledMessage() { Title = "Restart Announcement 5 min to reboot", ShowAsPopUp = true,
                Hour = 5, Minutes = 55, Message = "Server will restart in <b>5 minutes</b>, at <color=yellow>06:00!</color> Please get to safety and log out!" },
              new Entities.ScheduledMessage() { Title = "Daily officers meeting", ShowAsPopUp = true,
                Hour = 17, Minutes = 0, Message = "There is <color=yellow>officers server meeting</color> happening in <b>one hour</b> at <u>18:00</u> server time!"  },
        };

        // PATHS
        public static readonly string configFullName = configFileName + configFileType;
        /// <summary>
        /// The platform separator joins the configs path and TimedMessages.json, giving a forward
        /// slash on Linux and a backslash on Windows.
        /// </summary>
        public static readonly string configFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + configFullName;
    }
}
