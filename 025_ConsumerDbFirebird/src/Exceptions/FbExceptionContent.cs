/*
 * Holds what FbExceptionHandler extracts from a caught exception: the exception itself, its code
 * and message, a formatted text dump and the situation derived from them.
 */
using System;
using Consumer.Db.Firebird.Exceptions;
using Consumer.Resources;

namespace Consumer.Db.Firebird.Exceptions
{
    public class FbExceptionContent
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public string ExceptionContent { get; set; }

        public FbErrorCodes? FbErrorCode { get; set; }
        public FbSituations Situation { get; set; }

    }
}
