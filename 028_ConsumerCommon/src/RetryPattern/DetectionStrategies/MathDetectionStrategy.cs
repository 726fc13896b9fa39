/*
 * Error classifier for the retry executor that treats only DivideByZeroException as transient; any
 * other exception, or null, gives false.
 */
using Consumer.Abstractions.RetryPattern;
using System;

namespace Consumer.Common.RetryPattern.DetectionStrategies
{
    public class MathDetectionStrategy : IErrorDetectionStrategy
    {
        public bool IsTransient(Exception ex)
        {
            var should = false;
            if (ex is DivideByZeroException)
                should = true;
            return should;
        }
    }
}
