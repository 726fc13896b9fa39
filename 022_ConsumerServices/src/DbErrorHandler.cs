/*
 * Turns Firebird-related DataException and DbException errors into IExecutionResponse results.
 * HandleException passes the exception to FbExceptionHandler.HandleException, lets
 * HandleContentInternal clear all connection pools when the situation is PoolFull, and then builds
 * the response. Any exception thrown along the way is caught and wrapped, so callers get a
 * response instead of an exception.
 */
using Consumer.CommonObjects.Responses;

using System;
using System.Data;
using System.Data.Common;

using Consumer.Db.Firebird.Exceptions;

using Consumer.Resources;

using FirebirdSql.Data.FirebirdClient;


namespace Consumer.Services
{
    public static class DbErrorHandler
    {
        static IExecutionResponse CreateResponseInternal(this FbExceptionContent self, Exception original) 
        {
            IExecutionResponse response;
            // If the analysis produced no content or no exception, the original exception is
            // reported with the support message. Otherwise a ProtocolDesync situation gets the
            // support message and every other situation gets ErroComunicacaoBD.
            if (self?.Exception != null)
            {
                string msg = GeralRes.ErroComunicacaoBD;
                if (self.Situation == FbSituations.ProtocolDesync)
                    msg = GeralRes.ErroComunicacaoBDSuporte;
                response = new ExecutionResponse(self.Exception, msg);
            }
            else
            {
                response = new ExecutionResponse(original, GeralRes.ErroComunicacaoBDSuporte);
            }
            return response;
        }

        static IExecutionResponse HandleContentInternal(this FbExceptionContent self)
        {
            try
            {
                if (self != null)
                {
                    if (self.Situation == FbSituations.PoolFull)
                    {
                        // This clears pools globally for the process, not just the failing
                        // connection.
                        FbConnection.ClearAllPools();
                        
                    }
                }
                return new ExecutionResponse();
            }
            catch (Exception excpt)
            {
                return new ExecutionResponse(excpt);
            }
        }

        public static IExecutionResponse HandleException(this DataException self)
        {
            try
            {
                var content = FbExceptionHandler.HandleException(self);
                // Pool clearing happens before the response is built. A failure while clearing is
                // caught inside HandleContentInternal, so the response is still created.
                HandleContentInternal(content);
                return CreateResponseInternal(content, self);
            }
            catch (Exception excpt)
            {
                return new ExecutionResponse(excpt);
            }
        }
        public static IExecutionResponse HandleException(this DbException self)
        {
            try
            {
                var content = FbExceptionHandler.HandleException(self);
                HandleContentInternal(content);
                return CreateResponseInternal(content, self);
            }
            catch (Exception excpt)
            {
                return new ExecutionResponse(excpt);
            }
        }

        public static IExecutionResponse TryClearPool(Exception except)
        {
            try
            {
                // This checks only the exception against the full-pool test and does not go
                // through FbExceptionContent. Any other exception leaves the pools untouched and
                // yields an empty response.
                if (FbExceptionHandler.TestFullPoolMessage(except))
                    FbConnection.ClearAllPools();

                return new ExecutionResponse();
            }
            catch (Exception excpt)
            {
                return new ExecutionResponse(excpt);
            }
        }
    }
}
