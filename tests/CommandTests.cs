/*
 * Drives each timer and scheduled message command through chat and checks three things: the reply
 * text, the running Config, and the saved file, which is read back through
 * TimedMessagesDirector.LoadConfig. Every test relies on the sample messages, four timer and three
 * scheduled. Title parts such as Cats, Daily or Read each resolve to exactly one sample. Tests
 * that read a countdown call Armed first, and the time patterns allow a few seconds for elapsed
 * time.
 */
using System;
using System.IO;
using System.Linq;
using Eco.Welbeto.Timed;
using Xunit;

namespace Tests
{
    public class CommandTests : Server
    {
        /// <summary>
        /// True only when all three worker threads exist and are alive; a null thread makes the
        /// null-conditional yield null, which is not equal to true.
        /// </summary>
        private static bool WorkersAlive() => FeaturesEnabler.initilizerLastThread?.IsAlive == true
            && FeaturesEnabler.triggererLastThread?.IsAlive == true && FeaturesEnabler.tickerLastThread?.IsAlive == true;

        [Fact]
        public void ModulesSwitchOffAndOnAndTheWorkersStopOnlyWithBothOff()
        {
            Assert.True(Until(WorkersAlive, 3));
            Assert.Contains("Module Timer Messages is now disabled.", Run("/timer-Enable false"));
            // LoadConfig reads the file again, so this shows that the switch was saved, not only
            // applied.
            Assert.False(TimedMessagesDirector.LoadConfig().TimerMessagesEnabled);
            Assert.Contains("Module Scheduled Messages is now disabled.", Run("/sched-Enable false"));
            Assert.False(TimedMessagesDirector.LoadConfig().ScheduledMessagesEnabled);
            // The workers stop only after the second module is off; the first assert leaves them
            // running with scheduled messages still on.
            Assert.True(Until(() => !WorkersAlive(), 3));

            Assert.Contains("Module Scheduled Messages is now enabled.", Run("/sched-Enable true"));
            Assert.True(Until(WorkersAlive, 3));
        }

        [Fact]
        public void ListShowsTheServerTimeThenActiveMessagesSoonestFirstThenDisabledOnes()
        {
            Armed();
            Run("/timer-Active Restart Hours, false");
            string list = Run("/timer-List");

            int[] order = new[] { "It is now", "Read Rules Reminder will trigger", "Cats Are Nice Reminder will trigger",
                "Stay Hydrated Reminder will trigger", "Restart Hours Announcer is currently disabled." }.Select(text => list.IndexOf(text)).ToArray();
            // IndexOf gives -1 for a missing line, so every expected line must be present.
            Assert.DoesNotContain(-1, order);
            // The indices must already be ascending. This means the server time comes first, then
            // the active messages soonest first, and the disabled message comes last.
            Assert.Equal(order.OrderBy(i => i), order);
            string sched = Run("/sched-List");
            Assert.True(sched.IndexOf("Restart Announcement 30 min") < sched.IndexOf("Restart Announcement 5 min"));
        }

        [Fact]
        public void ATimerOverADayCountsDownInTotalHours()
        {
            // 1500 minutes is 25 hours, so the countdown must read 25h rather than wrap to 1h or
            // show days.
            Run("/timer-Add Long, text, 1500, false");
            Armed();

            Assert.Matches(@"Long will trigger in about (25h00m00|24h59m5\d)s", Run("/timer-List"));
            Assert.Matches(@"Next trigger in:\s+(25h00m00|24h59m5\d)s", Run("/timer-ShowMsg Long"));
        }

        [Fact]
        public void AddConfirmsAndSavesNewMessages()
        {
            Assert.Contains("Added new timer message: Water, with timer every 0.5 minutes, show as PopUp: True",
                Run("/timer-Add Water, Drink some water!, 0.5, true"));
            Assert.Contains("Added new scheduled message: Lunch, which will trigger at 12:30 o'clock, show as PopUp: False",
                Run("/sched-Add Lunch, Eat, 12, 30, false"));

            Config saved = TimedMessagesDirector.LoadConfig();
            Assert.Equal(0.5f, saved.TimerMessages.Single(m => m.Title == "Water").TimerMinutes);
            Assert.Equal(30, saved.ScheduledMessages.Single(m => m.Title == "Lunch").Minutes);
        }

        [Fact]
        public void AddRefusesADuplicateTitleAndValuesOutOfRange()
        {
            // The existing title is given in lower case, so duplicate titles are detected
            // regardless of case.
            Assert.Contains("This message already exists.", Run("/timer-Add cats are nice reminder, x, 5, false"));
            // Valid timer values run from 0.2 to 2000 minutes; 0.1 and 3000 fall on either side of
            // that range.
            Assert.Contains("Wrong timer value: 0.1, please use values between 0.2 and 2000.", Run("/timer-Add Tiny, x, 0.1, false"));
            Assert.Contains("Wrong timer value: 3000,", Run("/timer-Add Huge, x, 3000, false"));
            Assert.Contains("This message already exists.", Run("/sched-Add Daily officers meeting, x, 1, 0, false"));
            // Hour 24 and minute 60 are each one past the last valid value.
            Assert.Contains("Wrong hour value", Run("/sched-Add Late, x, 24, 0, false"));
            Assert.Contains("Wrong minutes value", Run("/sched-Add Late, x, 23, 60, false"));

            // The counts are still those of the samples, so none of the refused adds was stored.
            Assert.Equal(4, Config.TimerMessages.Count);
            Assert.Equal(3, Config.ScheduledMessages.Count);
        }

        [Fact]
        public void DeleteRemovesAndSavesTheMessage()
        {
            // "Daily" is only part of the title, and it is enough because exactly one scheduled
            // message contains it.
            Assert.Contains("Deleted message: Daily officers meeting", Run("/sched-Del Daily"));
            Assert.Contains("Deleted message: Stay Hydrated Reminder", Run("/timer-Del Stay Hydrated Reminder"));

            Config saved = TimedMessagesDirector.LoadConfig();
            Assert.DoesNotContain(saved.ScheduledMessages, m => m.Title.StartsWith("Daily"));
            // Four samples minus the deleted one leaves three.
            Assert.Equal(3, saved.TimerMessages.Count);
        }

        [Fact]
        public void TitlesMatchExactlyFirstThenByPartAndAmbiguousOrUnknownTitlesAreRefused()
        {
            Run("/timer-Add Water, x, 5, false");
            Run("/timer-Add Water break, x, 5, false");

            // "Wat" is part of both Water and Water break, so it is refused as ambiguous.
            Assert.Contains("Message: Wat returns multiple messages.", Run("/timer-Del Wat"));
            Assert.Contains("Message: Restart returns multiple messages.", Run("/sched-Del Restart"));
            // "water" matches Water exactly, ignoring case, and that exact match wins over the
            // partial match on Water break.
            Assert.Contains("Deleted message: Water", Run("/timer-Del water"));
            // With Water gone, "wat" now matches only Water break.
            Assert.Contains("Deleted message: Water break", Run("/timer-Del wat"));
            Assert.Contains("Could not find message.", Run("/timer-Del Nothing"));
            Assert.Contains("Could not find message.", Run("/sched-ShowMsg Nothing"));
            // Both added messages are gone again, leaving the four samples.
            Assert.Equal(4, Config.TimerMessages.Count);
        }

        [Fact]
        public void EditsChangeAndSaveTheirField()
        {
            Run("/timer-Minutes Cats, 3");
            Run("/timer-PopUp Cats, true");
            Run("/timer-Text Cats, Dogs too");
            Assert.Contains("New title of Kittens has been set.", Run("/timer-Rename Cats, Kittens"));
            Run("/sched-Time Daily, 18, 15");
            Run("/sched-PopUp Daily, false");
            Run("/sched-Text Daily, Meet now");
            // The reply names the old title, unlike the timer rename above, which names the new
            // one.
            Assert.Contains("has been set for message: Daily officers meeting", Run("/sched-Rename Daily, Officers"));

            Config saved = TimedMessagesDirector.LoadConfig();
            var timer = saved.TimerMessages.Single(m => m.Title == "Kittens");
            Assert.Equal((3f, true, "Dogs too"), (timer.TimerMinutes, timer.ShowAsPopup, timer.Message));
            var sched = saved.ScheduledMessages.Single(m => m.Title == "Officers");
            Assert.Equal((18, 15, false, "Meet now"), (sched.Hour, sched.Minutes, sched.ShowAsPopUp, sched.Message));

            // A new name differing only in case counts as the same name.
            Assert.Contains("New name is the same as the old one.", Run("/timer-Rename Kittens, KITTENS"));
            Assert.Contains("New name is the same as the old one.", Run("/sched-Rename Officers, Officers"));
            // Renaming to another message's title, in any case, is refused, and the checks below
            // show that nothing was renamed.
            Assert.Contains("This message already exists.", Run("/timer-Rename Kittens, read rules reminder"));
            Assert.Contains("This message already exists.", Run("/sched-Rename Officers, Restart Announcement 5 min to reboot"));
            Assert.Single(Config.TimerMessages, m => m.Title == "Kittens");
            Assert.Single(Config.ScheduledMessages, m => m.Title == "Officers");
        }

        [Fact]
        public void SchedTimeRearmsTheCountdownToTheNewTime()
        {
            // Armed is called again after the change so the list shows the re-armed countdown:
            // three hours, minus the seconds already passed.
            Armed();
            DateTime later = DateTime.Now.AddHours(3);
            Run($"/sched-Time Daily, {later.Hour}, {later.Minute}");
            Armed();

            Assert.Matches(@"Daily officers meeting will trigger at \d\d:\d\d server time, in about (03h00m00|02h59m\d\d)s", Run("/sched-List"));
        }

        [Fact]
        public void RunningSetsTheTimeLeftNowWithoutSavingIt()
        {
            Armed();
            string before = File.ReadAllText(ConfigFile);
            Assert.Contains("Set time left of 1 minutes for message: Cats Are Nice Reminder", Run("/timer-running Cats, 1"));

            Assert.Matches(@"Cats Are Nice Reminder will trigger in about 00h(01m00|00m5\d)s", Run("/timer-List"));
            // The file is unchanged, so /timer-running alters only the live countdown.
            Assert.Equal(before, File.ReadAllText(ConfigFile));
        }

        [Fact]
        public void RunningRefusesValuesOutOfRangeAndADeactivatedMessage()
        {
            Assert.Contains("Wrong timer value: 0.1,", Run("/timer-running Cats, 0.1"));
            Run("/timer-Active Cats, false");
            // Deactivate first: the running command is refused for a deactivated message.
            Assert.Contains("This message is decativated.", Run("/timer-running Cats, 1"));
        }

        [Fact]
        public void CommandsNeedingTheModuleAreRefusedWhileItIsOff()
        {
            Run("/timer-Enable false");
            Run("/sched-Enable false");

            Assert.Contains("This module is disabled.", Run("/timer-List"));
            Assert.Contains("Module is disabled.", Run("/timer-running Cats, 1"));
            Assert.Contains("Module is disabled.", Run("/timer-Active Cats, false"));
            Assert.Contains("Module is disabled.", Run("/sched-List"));
            Assert.Contains("Module is disabled.", Run("/sched-Del Daily"));
            // The refused /timer-Active left Cats active.
            Assert.True(Config.TimerMessages.Single(m => m.Title.StartsWith("Cats")).Active);
            // The refused /sched-Del left all three scheduled messages in place.
            Assert.Equal(3, Config.ScheduledMessages.Count);
        }

        [Fact]
        public void AnEmptyListCannotBeSwitchedOrListed()
        {
            // These four parts delete all four timer samples.
            foreach (string title in new[] { "Read", "Restart Hours", "Stay", "Cats" })
                Run($"/timer-Del {title}");

            // The module cannot be switched off while it has no messages, and the next assert
            // shows that it stays enabled.
            Assert.Contains("Module Timer Messages messages list is empty.", Run("/timer-Enable false"));
            Assert.True(Config.TimerMessagesEnabled);
            Assert.Contains("There are currently no messages to show.", Run("/timer-List"));
        }

        [Fact]
        public void ReloadReadsTheFileAgainAndKeepsTheRunningConfigWhenItCannotBeRead()
        {
            File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("Cats Are Nice Reminder", "Dogs Are Nice Too"));
            Assert.Contains("Configuration has been reloaded.", Run("/timer-reload"));
            Assert.True(WaitFor("Initialized Timer Message: Dogs Are Nice Too", 3));

            Config running = Config;
            File.WriteAllText(ConfigFile, "{ not json");
            Assert.Contains("Configuration was NOT changed.", Run("/timer-reload"));
            // Assert.Same shows that the unreadable file left the very same Config object in use,
            // not a copy.
            Assert.Same(running, Config);
            // A direct ReloadConfig call keeps the running Config in the same way as the chat
            // command does.
            TimedMessagesDirector.ReloadConfig();
            Assert.Same(running, Config);
        }

        [Fact]
        public void ShowMsgOpensAPanelWithTheMessageConfiguration()
        {
            Armed();
            string timer = Run("/timer-ShowMsg Cats");
            string sched = Run("/sched-ShowMsg Daily");

            // The default timer is 75 minutes, which is 1h15m, so after arming the countdown is
            // expected to read 01h1x.
            Assert.Matches(@"\[admin\] panel ""Timed Message Configuration"": Message title:\s+Cats Are Nice Reminder\s+Active:\s+True\s+"
                + @"Show As PopUp:\s+False\s+Default Timer:\s+every 75 minutes\s+Next trigger in:\s+01h1\dm\d\ds\s+Message Text:\s+.*CATS ARE NICE\.", timer);
            Assert.Matches(@"\[admin\] panel ""Timed Message Configuration"": Message title:\s+Daily officers meeting\s+Active:\s+True\s+"
                + @"Show As PopUp:\s+True\s+Triggers at:\s+17:00 o'clock\s+Next trigger in:\s+\d\dh\d\dm\d\ds\s+Message Text:\s+There is officers", sched);
        }

        [Fact]
        public void AFamilyListsItsSubcommands()
        {
            // Typing only the family name lists each subcommand with its shortcut and help text.
            Assert.Contains("(/timer-Add): Adds new timer message.", Run("/timer"));
            Assert.Contains("(/sched-Time): Changes the time at which scheduled message will trigger.", Run("/sched"));
        }

        [Fact]
        public void ATriggerTimeAlreadyPassedTodayCountsToTomorrow()
        {
            // The arguments are the current time, then the trigger time: 05:00 to 05:30 gives 30
            // minutes.
            Assert.Equal(TimeSpan.FromMinutes(30), Helpers.GetTimeLeft("05:00:00", "05:30:00"));
            // At 06:00 the 05:30 trigger has already passed, so it counts to tomorrow: 24h minus
            // 30m gives 23h30m.
            Assert.Equal(new TimeSpan(23, 30, 0), Helpers.GetTimeLeft("06:00:00", "05:30:00"));
        }
    }
}
