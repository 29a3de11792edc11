/*
 * Checks startup: a first run writes the sample messages without runtime fields, and a later load
 * reads back what was saved. A configuration file that cannot be parsed makes a separately started
 * Example.dll report the failure and exit with a non-zero code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            // Descendants walks properties at every depth, so a runtime field nested inside any
            // message would be caught.
            string[] stored = written.Descendants().OfType<JProperty>().Select(p => p.Name).Distinct().ToArray();
            Assert.DoesNotContain("Initiated", stored);
            Assert.DoesNotContain("TriggerTime", stored);
            Assert.DoesNotContain("TimeLeft", stored);

            Run("/timer-Del Cats");
            // Loading again after the delete shows that the change came from the file.
            Load();

            Assert.Equal(3, Config.TimerMessages.Count);
            Assert.DoesNotContain(Config.TimerMessages, m => m.Title.StartsWith("Cats"));
        }

        [Fact]
        public void AConfigThatCannotBeReadEndsTheStart()
        {
            File.WriteAllText(ConfigFile, "{ not json");
            // Environment.ProcessPath is the executable running the tests, used here to start
            // Example.dll in its own process.
            var start = new ProcessStartInfo(Environment.ProcessPath, Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using Process example = Process.Start(start);
            // Closing standard input gives the child end of input at once.
            example.StandardInput.Close();
            string output = example.StandardOutput.ReadToEnd() + example.StandardError.ReadToEnd();
            example.WaitForExit();

            Assert.Contains("Timed Messages configuration files could not be loaded.", output);
            // Besides the message, a non-zero exit code shows that the start ended in failure.
            Assert.NotEqual(0, example.ExitCode);
        }
    }
}
