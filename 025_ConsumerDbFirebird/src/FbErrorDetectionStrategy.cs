/*
 * Classifies exceptions for the retry pattern. An exception counts as transient when it is itself
 * a TimeoutException, or an FbException whose ErrorCode is one of a fixed list. Inner exceptions
 * are not examined. IsTransient is virtual so a subclass can widen or narrow the rule.
 */
using Consumer.Abstractions.RetryPattern;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Linq;

namespace Consumer.Db.Firebird
{
    public class FbErrorDetectionStrategy : IErrorDetectionStrategy
    {
        private static readonly int[] retryErrors = new int[] {
                335544336, 335544345, 335544583, 335544721, 335544726, 335544727, 335544741
        };

        public virtual bool IsTransient(Exception ex)
        {
            bool result = false;

            if (ex is TimeoutException)
            {
                return true;
            }

            if (ex is FbException exception)
            {
                // Any FbException code outside the list is treated as permanent.
                result = retryErrors.Contains(exception.ErrorCode);
            }

            return result;
        }
    }
}
