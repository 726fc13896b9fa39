/*
 * One calendar date with its list of schedule times and the interval between them, all held as
 * TimeSpan values.
 */
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantDateSchedules
    {
        public DateTime Date { get; set; }
        public IList<TimeSpan> Schedules { get; set; }
        public TimeSpan IntervalBetweenSchedules { get; set; }
    }
}
