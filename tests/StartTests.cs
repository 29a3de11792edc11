using System.IO;
using System.Linq;
using Eco.Welbeto.Timed;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class StartTests : Server
    {
        [Fact]
        public void FirstRunWritesTheSamplesWithoutRuntimeStateAndALaterRunLoadsTheFile()
        {
            JObject written = JObject.Parse(File.ReadAllText(ConfigFile));
            Assert.Equal(4, written["TimerMessages"].Count());
            Assert.Equal(3, written["ScheduledMessages"].Count());
            string[] stored = written.Descendants().OfType<JProperty>().Select(p => p.Name).Distinct().ToArray();
            Assert.DoesNotContain("Initiated", stored);
            Assert.DoesNotContain("TriggerTime", stored);
            Assert.DoesNotContain("TimeLeft", stored);

            Run("/timer-Del Cats");
            Load();

            Assert.Equal(3, TimedMessagesDirector.Config.TimerMessages.Count);
            Assert.DoesNotContain(TimedMessagesDirector.Config.TimerMessages, m => m.Title.StartsWith("Cats"));
        }
    }
}
