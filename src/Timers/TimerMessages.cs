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
    /// Runs repeating interval messages; TimeLeft is in milliseconds and Ticker removes 1000 per
    /// call.
    /// </summary>
    public class TimerMessages
    {
		// Each pass reads a copy taken under the list lock, so a command that adds or deletes a
		// message does not change the list while the pass reads it.
		private static List<TimerMessage> messagesList = new List<TimerMessage>();

		public static void Initializer()
		{
			//check if null and any timermessages set
			lock (TimedMessagesDirector.timerListLocker)
			{
				messagesList = TimedMessagesDirector.Config.TimerMessages?.ToList();
			}

			if (messagesList != null && messagesList.Count > 0 && messagesList.Any(m => m.Initiated == false && m.Active == true))
			{
				var toInitiate = messagesList.FindAll(tmu => tmu.Initiated == false && tmu.Active == true);

				lock (TimedMessagesDirector.timerListLocker)
				{
					//init timer
					toInitiate.ForEach(tmu => tmu.TimeLeft = tmu.TimerMinutes*60000);
					toInitiate.ForEach(tmu => tmu.Initiated = true);
				}

				toInitiate.ForEach(i => Textual.WriteLine(Textual.LocalizeFormat("Initialized Timer Message: {0}", i.Title), true, Log.LogType.Console));

			}
		}

		public static void Triggerer()
		{
			//check if null and any timermessages are ready
			lock (TimedMessagesDirector.timerListLocker)
			{
				messagesList = TimedMessagesDirector.Config.TimerMessages?.ToList();
			}

			// TimeLeft can drop below zero between checks, so anything at or under zero counts as
			// due.
			if (messagesList != null && messagesList.Count > 0 && messagesList.Any(m => m.Initiated == true && m.Active == true && m.TimeLeft <= 0))
			{
				var toTrigger = messagesList.FindAll(m => m.Initiated == true && m.Active == true && m.TimeLeft <= 0);

				lock (TimedMessagesDirector.timerListLocker)
				{
					//reset interval for next triggering
					toTrigger.ForEach(m => m.TimeLeft = m.TimerMinutes*60000);
					//send chat message
					toTrigger.ForEach(m => Chat.SendAll("<size=24><color=yellow>SERVER: </color><color=white>" + m.Message));
				}

				foreach (var message in toTrigger)
                {
					if (message.ShowAsPopup == true)
					{
							// Each user is tried on its own, so a failing user does not stop
							// the pop-up for the users after it.
							UserManager.OnlineUsers.ForEach(p =>
							{
								try
								{
									p.Player.OpenInfoPanel(
									Textual.LocalizeStr("Server Announcement"),
									message.Message,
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

		public static void Ticker()
		{
			lock (TimedMessagesDirector.timerListLocker)
			{
				messagesList = TimedMessagesDirector.Config.TimerMessages?.ToList();
			}
			bool listIsGood = messagesList != null && messagesList.Count > 0;
			// Unlike the scheduled runner, this also requires Active.
			bool anyAreInitiated = listIsGood && messagesList.Any(m => m.Initiated == true && m.Active == true);

			if (listIsGood && messagesList.Any(d => d.Active == false && d.Initiated == true))
			{
				// Disabled entries lose Initiated so re-enabling them restarts the full interval
				// through Initializer.
				var toUnInitiate = messagesList.Where(d => d.Initiated == true && d.Active == false).ToList();
				toUnInitiate.ForEach(e => e.Initiated = false);
				toUnInitiate.ForEach(e => Textual.WriteLine(Textual.LocalizeFormat("Disabled Timer Message: {0}", e.Title), true, Log.LogType.Console));
			}
			
			if (anyAreInitiated)
			{
				lock (TimedMessagesDirector.timerListLocker)
				{
					messagesList.Where(m => m.Initiated == true && m.Active == true).ToList().ForEach(m => m.TimeLeft -= 1000);
				}
			}
		}
    }
}
