/*
 * A plain, mutable record of one event: its number, raw tick count, timestamp, three text fields
 * and an alarm flag, with no logic or validation.
 */
using System;

namespace Constructor.UI
{
    public class EventRecord
    {
        public int Number { get; set; }
        public long RawTicks { get; set; }
        public DateTime DateTime { get; set; }
        public string Comment { get; set; }
        public string EventName { get; set; }
        public string ContextInfo { get; set; }
        public bool IsAlarm { get; set; } 
    }
}
