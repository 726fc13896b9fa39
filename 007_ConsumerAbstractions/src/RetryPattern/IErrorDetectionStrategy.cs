/*
 * Two classifiers that decide whether a failure is transient: one typed over T, and one over
 * Exception, which is the form IRetryExecutor takes.
 */
using System;

namespace Consumer.Abstractions.RetryPattern
{
    public interface IErrorDetectionStrategy<T>
    {
        bool IsTransient(T element);
    }

    public interface IErrorDetectionStrategy
    {
        bool IsTransient(Exception ex);
    }
}
