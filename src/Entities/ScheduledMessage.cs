/*
 * One announcement that the scheduled-message passes send at a set time of day; the JsonIgnore
 * members hold run-time state those passes set and count down, not saved settings.
 */
using Eco.Shared.Serialization;
using System;

namespace Eco.Welbeto.Timed.Entities
{
    public class ScheduledMessage
    {
        [JsonIgnore]
        public bool Initiated;
        public bool Active { get; set; } = true;
        public string Title { get; set; }
        public int Hour { get; set; }
        public int Minutes { get; set; }
        public bool ShowAsPopUp { get; set; }
        public string Message { get; set; }
        [JsonIgnore]
        public string TriggerTime = string.Empty;
        [JsonIgnore]
        public TimeSpan TimeLeft { get; set; }
    }
}
