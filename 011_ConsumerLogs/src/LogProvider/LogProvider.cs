using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using System;

namespace Consumer.Logs.LogProvider
{
    /// <summary>
    /// Result of Prepare; None is the default value, so a response that never set a status reads as
    /// None rather than Success.
    /// </summary>
    public enum ProviderPreparationStatus
    {
        /// <summary>
        /// Default value of the enum, left when preparation never reported an outcome.
        /// </summary>
        None,
        Success,
        Error
    }
    /// <summary>
    /// Outcome carried by LogProviderInfo from the clear operations; None is the default, as above.
    /// </summary>
    public enum ProviderStatusOptions
    {
        /// <summary>
        /// Default value of the enum, left when no outcome was recorded.
        /// </summary>
        None,
        Success,
        PreparationError,
        /// <summary>
        /// Reported by ClearData and ClearDataBefore when removal fails, distinct from a failed
        /// Prepare.
        /// </summary>
        ClearError,
    }
    /// <summary>
    /// Returned by both clear operations so callers get a status option plus a readable message in
    /// one object.
    /// </summary>
    public class LogProviderInfo
    {
        /// <summary>
        /// Defaults to None until the provider sets it, so an unset result is not mistaken for
        /// Success.
        /// </summary>
        public ProviderStatusOptions StatusOption { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Implement this interface for creating a provider for logger.
    /// To enable the support of interface compatibility with log interfaces, a different interface has been implemented as the base one.
    /// This interface cannot be used for instancing.
    /// <br/>
    /// Implementing this interface deeply ties the logger to type <typeparamref name="T"/> as the entry type.
    /// </summary>
    public interface ILogProvider<T>:ILogProvider
        where T : ILogEntry
    {
        /// <summary>
        /// Provides the backend calls to select the entries of the logs.
        /// </summary>
        /// <param name="start">The date-time range start of the desired entries.</param>
        /// <param name="end">The date-time range end of the desired entires.</param>
        /// <param name="rowCount">The count of rows to select.</param>
        /// <param name="status">The entry filtering status.</param>
        ListResponse<T> Select(DateTime start, DateTime end, int rowCount, EntryStatus? status);
    }
    /// <summary>
    /// Implement this interface for creating a provider for logger.
    /// </summary>
    public interface ILogProvider
    {
        /// <summary>
        /// Gets the parent logger for this provider instance.
        /// </summary>
        ILogger Logger { get; }
        /// <summary>
        /// Direct operation is for checking the provider status, as well as for preparation. Preparation is usually creating the resources for this provider. 
        /// The implementations of this provider must respect and implement this contract.
        /// </summary>
        /// <returns>The execution response.</returns>
        SingleResponse<ProviderPreparationStatus> Prepare();
        /// <summary>
        /// Direct operation is for clearing all logged data in this provider.
        /// </summary>
        /// <returns>The execution response with a provider information.</returns>
        SingleResponse<LogProviderInfo> ClearData();
        /// <summary>
        /// Direct operation is for clearing all logged data older than dateTime in this provider.
        /// </summary>
        /// <returns>The execution response with a provider information.</returns>
        SingleResponse<LogProviderInfo> ClearDataBefore(DateTime start);
        /// <summary>
        /// Inserts the log to a provider by direct operation.
        /// </summary>
        /// <param name="status">The level of the log.</param>
        /// <param name="source">The source of the log.</param>
        /// <param name="message">The message content.</param>
        /// <param name="exception">The <see cref="Exception"/> for inspection.</param>
        /// <param name="user">The log user. If this value is <see langword="null"/> then the Provider will do the inserting with <see cref="Environment.UserName"/>.</param>
        /// <returns>The execution response.</returns>
        IExecutionResponse Insert(
            EntryStatus status,
            string source,
            string message,
            Exception exception,
            string user
            );
    }
}
