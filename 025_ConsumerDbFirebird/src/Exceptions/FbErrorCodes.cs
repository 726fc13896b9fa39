/*
 * Names the numeric Firebird error codes that FbExceptionHandler casts from FbException.ErrorCode
 * to classify a failure.
 */
namespace Consumer.Db.Firebird.Exceptions
{
    public enum FbErrorCodes
    {
        Deadlock = 335544336,
        ConnectionLost = 335544741,
        LockConflict = 335544345,
        SqlDaMissing = 335544583,
        NetworkRequest = 335544721,
        NetworkWriteError = 335544726,
        NetworkReadError = 335544727
    }
}
