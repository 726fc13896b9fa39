/*
 * Retry settings: a FirstFast flag, MaxRetries, a Delay, and GetPauseBetweenFailures, which
 * returns the wait for a given attempt number.
 */
using System;

namespace Consumer.Abstractions.RetryPattern
{
    public interface IRetryStrategy
    {
        bool FirstFast { get; set; }
        int MaxRetries { get; set; }
        TimeSpan Delay { get; set; }
        TimeSpan GetPauseBetweenFailures(int attempt);
    }
}
