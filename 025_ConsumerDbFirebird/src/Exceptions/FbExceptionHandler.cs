/*
 * Classifies an exception raised during Firebird access into an FbExceptionContent.
 * HandleException first searches the whole inner-exception chain for the protocol-desync
 * signature. It then handles an FbException or InvalidOperationException found at the current
 * level, and otherwise moves down one InnerException and repeats. The private builders fill the
 * fields and set the situation, and the result is null when nothing in the chain matches.
 */
using Consumer.CommonObjects.Logging;
using FirebirdSql.Data.FirebirdClient;
using System;

namespace Consumer.Db.Firebird.Exceptions
{
    public static class FbExceptionHandler
    {
        private static bool TestFullPoolMessageInternal(Exception ex)
        {
            bool ret = false;

            // string.Contains is ordinal and case-sensitive, so only the lowercase text "pool"
            // anywhere in the message counts; "Pool" does not.
            if (ex.Message.Contains("pool"))
            {
                ret = true;
            }

            return ret;
        }

        private static FbExceptionContent CreateContentInternal(FbException ex)
        {
            FbExceptionContent ret = new FbExceptionContent();

            ret.Exception = ex;
            ret.ErrorCode = ex.ErrorCode;
            ret.Message = ex.Message;
            ret.ExceptionContent = ex.GetExceptionContent();

            try
            {
                // Casting an int to an enum does not throw, so FbErrorCode ends up holding the raw
                // code even when it matches no named member.
                ret.FbErrorCode = (FbErrorCodes)ex.ErrorCode;
            }
            catch
            {
            }
            
            // Only NetworkRequest maps to a situation here; every other code leaves Situation at
            // None.
            if (ret.FbErrorCode == FbErrorCodes.NetworkRequest)
            {
                ret.Situation = FbSituations.ConnectionProblem;
            }

            return ret;
        }

        private static FbExceptionContent CreateContentInternal(InvalidOperationException ex)
        {
            FbExceptionContent ret = new FbExceptionContent();

            ret.Exception = ex;
            ret.Message = ex.Message;
            ret.ExceptionContent = ex.GetExceptionContent();

            if (TestFullPoolMessageInternal(ex))
            {
               ret.Situation = FbSituations.PoolFull;
            }

            return ret;
        }

        public static bool TestFullPoolMessage(Exception ex)
        {
            return TestFullPoolMessageInternal(ex);
        }


        public static FbExceptionContent HandleException(Exception ex)
        {
            FbExceptionContent ret = null;

            // This check runs before the type tests, so a desync buried under an FbException or
            // InvalidOperationException takes precedence; Localizar walks the whole chain.
            var protoErr = FbProtocoloDessincronizado.Localizar(ex);

            if (protoErr != null)
            {
                ret = new FbExceptionContent()
                {
                    Exception = protoErr,
                    Message = protoErr.Message,
                    ExceptionContent = $"{protoErr.GetType().FullName}: {protoErr.Message}",
                    Situation = FbSituations.ProtocolDesync
                };
                return ret;
            }

            FbException fbEx = ex as FbException;
            if (fbEx != null)
            {
                ret = CreateContentInternal(fbEx);
            } 
            else
            {
                InvalidOperationException invEx = ex as InvalidOperationException;
                if (invEx != null)
                {
                    ret = CreateContentInternal(invEx);
                } 
                else
                {
                    // Neither type matched, so the next inner exception is classified the same
                    // way; at the end of the chain ret stays null.
                    if (ex.InnerException != null)
                    {
                        ret = HandleException(ex.InnerException);
                    } 
                }
            }

            return ret;
        }
    }
}
