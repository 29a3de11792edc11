/*
 * One repeating announcement; TimeLeft is reset to TimerMinutes*60000 milliseconds (1.5 gives
 * 90000), loses 1000 per Ticker call, and fires at zero or below.
 */
using Eco.Shared.Serialization;

namespace Eco.Welbeto.Timed.Entities
{
    public class TimerMessage
    {
        [JsonIgnore]
        public bool Initiated;
        public bool Active { get; set; } = true;
        public string Title { get; set; }
        public bool ShowAsPopup { get; set; }
        public float TimerMinutes { get; set; }
        public string Message { get; set; }
        [JsonIgnore]
        public float TimeLeft { get; set; }
    }
}
