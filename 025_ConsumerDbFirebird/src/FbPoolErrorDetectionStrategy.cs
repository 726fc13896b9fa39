/*
 * Treats an exception as transient only when the message of its innermost exception contains
 * "Connection pool is full", a case-sensitive match. This lets a retry wait for a pooled
 * connection to be freed.
 */
using Consumer.Abstractions.RetryPattern;
using CALVONO.Common.Extensions;
using System;

namespace Consumer.Db.Firebird
{
    public class FbPoolErrorDetectionStrategy : IErrorDetectionStrategy
    {
        public bool IsTransient(Exception ex)
        {
            bool result = false;

            if (ex.GetInnerMostException().Message.Contains("Connection pool is full"))
            {
                result = true;
            }

            return result;
        }
    }
}
