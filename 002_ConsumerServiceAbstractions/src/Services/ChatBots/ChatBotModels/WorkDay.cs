/*
 * Holds one integer DayOfWeek with StartAt and EndAt held as TimeSpan values.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels
{
    public class WorkDay
    {
        public Int32 DayOfWeek { get; set; }
        public TimeSpan StartAt { get; set; }
        public TimeSpan EndAt { get; set; }
    }
}
