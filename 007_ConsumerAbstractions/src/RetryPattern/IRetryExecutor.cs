/*
 * Retry runner contract in which each overload takes a retry strategy, an error detection
 * strategy, the operation, and an onRetry callback that receives the exception and an int. The
 * synchronous overloads wrap an Action or a Func<TResult>, and the asynchronous ones wrap a
 * Func<Task> or a Func<Task<TResult>>.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.Abstractions.RetryPattern
{
    public interface IRetryExecutor
    {
        void Execute(IRetryStrategy strategy, IErrorDetectionStrategy detection, Action operation, Action<Exception, int> onRetry);
        TResult Execute<TResult>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<TResult> operation, Action<Exception, int> onRetry);

        /// <summary>
        /// The asynchronous forms come in pairs, one without and one with a CancellationToken.
        /// </summary>
        Task ExecuteAsync(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task> operation, Action<Exception, int> onRetry);
        Task ExecuteAsync(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task> operation, Action<Exception, int> onRetry, CancellationToken cancellationToken);
        Task<TResult> ExecuteAsync<TResult>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task<TResult>> operation, Action<Exception, int> onRetry);
        Task<TResult> ExecuteAsync<TResult>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task<TResult>> operation, Action<Exception, int> onRetry, CancellationToken cancellationToken);
    }
}
