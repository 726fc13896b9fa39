/*
 * Runs an operation and calls it again after failures that the detection strategy calls transient,
 * pausing as the retry strategy says, until it succeeds or the attempt count reaches MaxRetries,
 * which counts the first call too. Every public overload checks the delegate for null and adapts
 * it to one of two loops: ExecuteInternal blocks the thread with Thread.Sleep, and
 * ExecuteInternalAsync awaits Task.Delay. Void operations are wrapped to return a dummy value. The
 * synchronous loop tests the attempt limit before transience and replaces the pause with one
 * second when FirstFast is set; the asynchronous loop tests transience first and uses the
 * strategy's pause unchanged.
 */
using Consumer.Abstractions.RetryPattern;
using Consumer.CommonObjects.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.Common.RetryPattern
{
    public class RetryExecutor : IRetryExecutor
    {
        public ILogger Logger { get; set; }

        public RetryExecutor(ILogger logger)
        {
            Logger = logger;
        }

        private T ExecuteInternal<T>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<T> operation, Action<Exception, int> onRetry)
        {
            T result;
            var attempts = 0;

            while (true)
            {
                try
                {
                    attempts++;
                    result = operation();
                    break;
                }

                catch (Exception exc)
                {
                    // Checked before transience, so when the last permitted attempt fails even a
                    // non-transient error comes out wrapped in RetryMaxAttemptsException; a
                    // MaxRetries of 0 or 1 allows a single call.
                    if (attempts >= strategy.MaxRetries)
                    {
                        throw new RetryMaxAttemptsException($"Max retry attempts: {strategy.MaxRetries}", exc);
                    }

                    if (!detection.IsTransient(exc))
                    {
                        throw; // Rethrow
                    }

                    // attempts is already 1 after the first failure, so the strategy's first pause
                    // is computed for attempt 1.
                    var delay = strategy.GetPauseBetweenFailures(attempts);

                    if (strategy.FirstFast)
                    {
                        delay = TimeSpan.FromSeconds(1);
                    }

                    System.Threading.Thread.Sleep(delay);

                    if (onRetry != null)
                    {
                        onRetry(exc, attempts);
                    }
                    
                    continue;
                }
            }

            return result;
        }
        
        private async Task<T> ExecuteInternalAsync<T>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task<T>> operation, Action<Exception, int> onRetry, CancellationToken cancellationToken)
        {
            var attempts = 0;
            T result;
            
            while (true)
            {
                try
                {
                    attempts++;
                    result = await operation();
                    break;
                }
                catch (Exception exc)
                {
                    // Here a non-transient error is rethrown unwrapped on any attempt, and only
                    // transient errors reach the limit check.
                    if (!detection.IsTransient(exc))
                    {
                        throw; // Rethrow
                    }

                    if (attempts >= strategy.MaxRetries)
                    {
                        throw new RetryMaxAttemptsException($"Max retry attempts: {strategy.MaxRetries}", exc);
                    }

                    // The pause sits inside the catch block, so cancelling the token during it
                    // throws the cancellation exception straight out of the loop. The token is not
                    // passed to operation, so a call already running is not cancelled.
                    await Task.Delay(strategy.GetPauseBetweenFailures(attempts), cancellationToken);
                    onRetry?.Invoke(exc, attempts);
                }
            }

            return result;
        }

        public void Execute(IRetryStrategy strategy, IErrorDetectionStrategy detection, Action operation, Action<Exception, int> onRetry = null)
        {
            Check.NotNull(operation,nameof(operation));

                // The Action is wrapped to return null so the generic loop can run it, and the
                // result is discarded.
                this.ExecuteInternal(strategy, detection, () =>
                {
                    operation();
                    return (object)null;
                }, onRetry);
        }

        public T Execute<T>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<T> operation, Action<Exception, int> onRetry = null)
        {
            Check.NotNull(operation, nameof(operation));
            return ExecuteInternal(strategy, detection, operation, onRetry);
        }

        public Task ExecuteAsync(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task> operation, Action<Exception, int> onRetry)
        {
            Check.NotNull(operation, nameof(operation));

            // This source is never cancelled here, so the pauses always run their full length.
            var cts = new CancellationTokenSource();
            var token = cts.Token;

            return this.ExecuteInternalAsync(strategy, detection, async () =>
            {
                await operation();
                return true;
            }, onRetry, token);
        }

        public Task ExecuteAsync(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task> operation, Action<Exception, int> onRetry, CancellationToken cancellationToken)
        {
            Check.NotNull(operation, nameof(operation));

            // A token that is already cancelled throws synchronously, before any attempt and
            // before a Task is returned.
            cancellationToken.ThrowIfCancellationRequested();

            return this.ExecuteInternalAsync(strategy, detection, async () =>
            {
                await operation();
                return true;
            }, onRetry, cancellationToken);
        }

        public Task<TResult> ExecuteAsync<TResult>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task<TResult>> operation, Action<Exception, int> onRetry)
        {
            Check.NotNull(operation, nameof(operation));

            var cts = new CancellationTokenSource();
            var token = cts.Token;

            return this.ExecuteInternalAsync(strategy, detection, operation, onRetry, token);
        }

        public Task<TResult> ExecuteAsync<TResult>(IRetryStrategy strategy, IErrorDetectionStrategy detection, Func<Task<TResult>> operation, Action<Exception, int> onRetry, CancellationToken cancellationToken)
        {
            Check.NotNull(operation, nameof(operation));

            cancellationToken.ThrowIfCancellationRequested();

            return this.ExecuteInternalAsync(strategy, detection, operation, onRetry, cancellationToken);
        }
    }
}
