/*
 * Treats an exception as transient if the base Firebird check accepts it. Otherwise it unwraps one
 * EF update or command-execution wrapper and checks the inner exception again. Any other exception
 * type is not transient.
 */
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;

namespace Consumer.Db.Firebird.EF
{
    public class EFFbErrorDetectionStrategy : FbErrorDetectionStrategy
    {
        public override bool IsTransient(Exception ex)
        {
            var b = false;

            if (base.IsTransient(ex))
            {
                b = true;

                return b;
            }

            // Calling this override recursively peels nested wrappers one layer per call, e.g.
            // DbUpdateException around UpdateException around a Firebird error.
            if (ex is DbUpdateException dbUpdateEx)
                b = IsTransient(dbUpdateEx.InnerException);

            else if (ex is UpdateException updateEx)
                b = IsTransient(updateEx.InnerException);

            else if (ex is EntityCommandExecutionException entityEx)
                b = IsTransient(entityEx.InnerException);

            return b;
        }
    }
}
