using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using System;

namespace Consumer.Logs
{
    /// <summary>
    /// Implement this interface to perform the concerned operations around the logged items in the provider.
    /// </summary>
    /// <typeparam name="T">The transformed/shaped container type.</typeparam>
    public interface ILogFormatter<T>
    {
        /// <summary>
        /// Formats the items passed into a specific output.
        /// </summary>
        /// <param name="status">The <see cref="EntryStatus"/> of the log.</param>
        /// <param name="source">The source of the object executed with or the raiser of the log entry.</param>
        /// <param name="message">The log message.</param>
        /// <param name="user">The concerned user.</param>
        /// <returns>The formatted output without changing the input integrity.</returns>
        T Format(EntryStatus status, string source, string message, Exception exception, string user);
        /// <summary>
        /// Applies a transformation of the input into a readable output for the <see cref="ILogger"/>.
        /// <br/>
        /// See also: <seealso cref="ILogger.Format"/>.
        /// </summary>
        /// <param name="source">The <typeparamref name="T"/> input.</param>
        /// <returns>The applied transformed input as an <see cref="ILogEntry"/>.</returns>
        ILogEntry Transform(T source);
    }
}
