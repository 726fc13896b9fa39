/*
 * Logs an elapsed time as an alert, but only while a debugger is attached. The caller's member
 * name, file and line are filled in at the call site and forwarded to WriteAlert. A missing logger
 * means nothing is written.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Consumer.Services
{
    public static class Execution
    {
        public static void Register(this ILoggable loggable, TimeSpan ts,
                                    [CallerMemberName] string memberName = "",
                                    [CallerFilePath] string fileName = "",
                                    [CallerLineNumber] int lineNumber = 0)
        {

            // Outside a debugging session both overloads return without touching the logger.
            if (Debugger.IsAttached)
            {
                var log = loggable.Logger;
                if (log == null)
                    return;

                // The TimeSpan uses its default format, so 1.5 seconds is written as "Tempo:
                // 00:00:01.5000000".
                log.WriteAlert(string.Format("Tempo: {0}", ts), null, memberName, fileName, lineNumber);
            }
        }

        public static void Register(ILogger logger, TimeSpan ts,
                                    [CallerMemberName] string memberName = "",
                                    [CallerFilePath] string fileName = "",
                                    [CallerLineNumber] int lineNumber = 0)
        {
            if (Debugger.IsAttached)
            {
                if (logger != null)
                {
                    logger.WriteAlert(string.Format("Tempo: {0}", ts), null, memberName, fileName, lineNumber);
                }
            }
        }
    }
}
