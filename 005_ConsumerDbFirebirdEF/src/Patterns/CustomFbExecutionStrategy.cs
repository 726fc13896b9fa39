/*
 * Keeps EF's retry loop, counting and delays, but lets EFFbErrorDetectionStrategy decide which
 * failures are retried, including Firebird errors wrapped in EF exceptions.
 */
using System;
using System.Data.Entity.Infrastructure;

namespace Consumer.Db.Firebird.EF.Patterns
{
    /// <summary>
    /// <para>Configuration to automatically retry operations on transient Firebird errors</para>
    /// </summary>
    public class CustomFbExecutionStrategy : DbExecutionStrategy
    {
        /// <summary>
        /// Uses the same limits that CustomFbDBConfiguration passes explicitly: 3 retries and a
        /// 2-second delay cap.
        /// </summary>
        public CustomFbExecutionStrategy()
            : this(3, TimeSpan.FromSeconds(2.0))
        {

        }

        public CustomFbExecutionStrategy(int maxRetryCount, TimeSpan maxDelay)
            : base(maxRetryCount, maxDelay)
        {

        }

        private FirebirdSql.Data.FirebirdClient.FbException GetDbException(Exception ex)
        {
            var dbException = ex as FirebirdSql.Data.FirebirdClient.FbException;

            if (dbException == null
                && ex.InnerException != null)
            {
                dbException = GetDbException(ex.InnerException);
            }

            return dbException;
        }

        /// <summary>
        /// The base strategy calls this after each failure. Returning false rethrows the error
        /// immediately, without further attempts.
        /// </summary>
        protected override bool ShouldRetryOn(Exception ex)
        {
            var strategy = new EFFbErrorDetectionStrategy();

            return strategy.IsTransient(ex);
        }
    }
}
