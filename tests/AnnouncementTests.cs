/*
 * Checks that announcements reach players: a timer message shows as a panel and as a chat line for
 * admin and player when its minutes run out, a scheduled message fires at its clock time and then
 * counts toward the next day, and a deactivated timer keeps its time left until reactivation
 * restarts it.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class AnnouncementTests : Server
    {
        [Fact]
        public void ATimerMessageReachesEveryOnlineUserWhenItsMinutesRunOut()
        {
            // 0.2 minutes is 12 seconds, which fits inside the 16 allowed for the panel below.
            Run("/timer-Add Water, Drink some water!, 0.2, true");

            Assert.True(WaitFor("Initialized Timer Message: Water", 3));
            Assert.True(WaitFor(@"\[player\] panel ""Server Announcement"": Drink some water!", 16));
            Assert.True(WaitFor(@"\[admin\] chat: SERVER: Drink some water!", 1));
            Assert.True(WaitFor(@"\[player\] chat: SERVER: Drink some water!", 1));
        }

        [Fact]
        public void AScheduledMessageIsAnnouncedAtItsTimeAndTheConsoleNamesTheNextAnnouncement()
        {
            // Starting before second 55 leaves at least five seconds before the scheduled minute
            // begins, so the trigger is still ahead when it is added.
            while (DateTime.Now.Second >= 55)
                Thread.Sleep(500);
            DateTime next = DateTime.Now.AddMinutes(1);
            Run($"/sched-Add Noon, Lunch is served, {next.Hour}, {next.Minute}, true");

            Assert.True(WaitFor(@"\[player\] panel ""Server Announcement"": Lunch is served", 66));
            Assert.True(WaitFor(@"\[player\] chat: SERVER: Lunch is served", 1));
            // 23h59m5x means the next announcement is at the same time tomorrow, less the seconds
            // spent since the trigger.
            Assert.True(WaitFor(@"Scheduled message: Noon has been announced\. Next announcement in 23h59m5\ds", 1));
        }

        [Fact]
        public void ADeactivatedTimerStopsCountingAndIsArmedAfreshWhenActivatedAgain()
        {
            Armed();
            Run("/timer-running Read Rules, 1");
            Run("/timer-Active Read Rules, false");
            Assert.True(WaitFor("Disabled Timer Message: Read Rules Reminder", 3));
            float left = Config.TimerMessages.Single(m => m.Title == "Read Rules Reminder").TimeLeft;
            Thread.Sleep(1500);

            // TimeLeft is unchanged after 1.5 seconds, so the countdown is stopped while the
            // message is disabled.
            Assert.Equal(left, Config.TimerMessages.Single(m => m.Title == "Read Rules Reminder").TimeLeft);
            Assert.Contains("Read Rules Reminder is currently disabled.", Run("/timer-List"));

            Mark();
            Run("/timer-Active Read Rules, true");
            Assert.True(WaitFor("Initialized Timer Message: Read Rules Reminder", 3));
            // Reactivation restarts from the full 30 minutes, not the 1 minute set above; the
            // seconds alternative allows for time already elapsed.
            Assert.Matches(@"Read Rules Reminder will trigger in about 00h(30m00|29m5\d)s", Run("/timer-List"));
        }
    }
}
