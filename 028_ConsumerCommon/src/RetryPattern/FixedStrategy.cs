/*
 * Retry policy that waits the same Delay after every failed attempt, whatever the attempt number.
 * FirstFast makes the pause zero, and MaxRetries caps the total number of attempts the executor
 * makes.
 */
using Consumer.Abstractions.RetryPattern;
using System;

namespace Consumer.Common.RetryPattern
{
    public class FixedStrategy : IRetryStrategy
    {
        public bool FirstFast { get; set; }
        public int MaxRetries { get; set; }

        public TimeSpan Delay { get; set; }

        public FixedStrategy() { }

        public FixedStrategy(int maxRetry, TimeSpan delay)
        {
            MaxRetries = maxRetry;
            Delay = delay;
        }

        public TimeSpan GetPauseBetweenFailures(int attempt)

        {
            var delay = Delay;
            if (FirstFast)
            {
                delay = TimeSpan.Zero;
            }

            return delay;
        }
    }
}
