/*
 * Classifies exceptions from the Firebird client by error code. Unwrap walks the inner-exception
 * chain to the first FbException, and the two predicates test that exception's ErrorCode against
 * fixed sets. Deadlock and lock conflict count both as concurrency conflicts and as transient
 * failures. Update conflict is only a concurrency conflict, and the two connection codes are only
 * transient.
 */
using FirebirdSql.Data.FirebirdClient;

namespace ComandaApp.Api.Common;

public static class FirebirdErrorCodes
{
    public const int Deadlock = 335544336; // deadlock
    public const int LockConflict = 335544345; // lock conflict
    public const int UpdateConflict = 335544451; // update conflicts with concurrent update
    public const int ConnectionLost = 335544741; // connection lost to database
    public const int ConnectionTimeout = 335544721;

    private static readonly int[] ConcurrencyConflicts = [Deadlock, LockConflict, UpdateConflict];
    private static readonly int[] TransientFailures = [Deadlock, LockConflict, ConnectionLost, ConnectionTimeout];

    public static bool IsConcurrencyConflict(System.Exception exception)
    {
        FbException? fb = Unwrap(exception);
        return fb is not null && ConcurrencyConflicts.Contains(fb.ErrorCode);
    }

    public static bool IsTransientFailure(System.Exception exception)
    {
        FbException? fb = Unwrap(exception);
        return fb is not null && TransientFailures.Contains(fb.ErrorCode);
    }

    /// <summary>
    /// Walks the exception chain to find the underlying FbException.
    /// </summary>
    public static FbException? Unwrap(System.Exception exception)
    {
        // The outermost FbException wins. An exception with no FbException anywhere in its chain
        // yields null, so both predicates then return false.
        for (System.Exception? current = exception; current is not null; current = current.InnerException)
        {
            if (current is FbException fb) return fb;
        }
        return null;
    }
}
