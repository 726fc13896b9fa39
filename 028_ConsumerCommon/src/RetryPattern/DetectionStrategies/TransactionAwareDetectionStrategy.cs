/*
 * Wraps another error classifier and blocks retries while a transaction is open: when
 * transactionOpen returns true, every exception counts as non-transient, and otherwise the inner
 * strategy decides.
 */
using Consumer.Abstractions.RetryPattern;
using System;

namespace Consumer.Common.RetryPattern.DetectionStrategies
{
    public class TransactionAwareDetectionStrategy : IErrorDetectionStrategy
    {
        private readonly IErrorDetectionStrategy inner;
        private readonly Func<bool> transactionOpen;

        public TransactionAwareDetectionStrategy(
            IErrorDetectionStrategy inner,
            Func<bool> transactionOpen)
        {
            this.inner = inner;
            this.transactionOpen = transactionOpen;
        }

        public bool IsTransient(Exception ex)
        {
            if (transactionOpen != null && transactionOpen())
            {
                return false; // 🔒 TransactionScope em curso
            }

            // A null inner strategy makes every error non-transient, and a null transactionOpen
            // never blocks a retry.
            return inner != null && inner.IsTransient(ex);
        }
    }
}
