/*
 * Retry policy whose pause doubles after each failed attempt, up to MaxDelay. MaxRetries and
 * FirstFast are read by the executor, and FirstFast here makes every pause zero.
 */
using Consumer.Abstractions.RetryPattern;
using System;

namespace Consumer.Common.RetryPattern
{
    public class ExponentialStrategy : IRetryStrategy
        {
                 public bool FirstFast { get; set; }
                public int MaxRetries { get; set; }

                public TimeSpan Delay { get; set; }

                public TimeSpan MaxDelay { get; set; }

                /// <summary>
                /// The parameterless form leaves MaxDelay at TimeSpan.Zero, which caps every pause
                /// at zero unless it is set.
                /// </summary>
                public ExponentialStrategy(){ }

                public ExponentialStrategy(int maxRetry, TimeSpan delay, TimeSpan maxDelay)
                {
                        MaxRetries = maxRetry;
                        Delay = delay;
                        MaxDelay = maxDelay;
                }

                public TimeSpan GetPauseBetweenFailures(int attempt)
                {
                        TimeSpan delta;
                        if (!FirstFast)
                        {
                                // attempt counts from 1, so a Delay of 2s gives 2s, 4s and 8s for
                                // attempts 1, 2 and 3; with a MaxDelay of 5s the third pause
                                // becomes 5s.
                                delta = TimeSpan.FromMilliseconds(Delay.TotalMilliseconds * Math.Pow(2, attempt - 1));

                                if (delta > MaxDelay)
                                    delta = MaxDelay;
                        }
                        else
                        {
                                delta = TimeSpan.Zero;
                        }
                       return delta;
                }
                }
}
