/*
 * Tests the retry strategies and RetryExecutor. The strategy tests check the pause returned for a
 * given attempt number and how TransactionAwareDetectionStrategy wraps another detector. The
 * executor tests mostly use FixedStrategy(3, TimeSpan.Zero), allowing at most three calls with no
 * waiting, together with MathDetectionStrategy, under which DivideByZeroException counts as
 * transient and InvalidOperationException does not. They check call counts, the attempt numbers
 * passed to the callback, which exception escapes, and cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Abstractions.RetryPattern;
using Consumer.Common.RetryPattern;
using Consumer.Common.RetryPattern.DetectionStrategies;
using Xunit;

namespace Consumer.Base.Tests
{
    public class RetryStrategyTests
    {
        [Fact]
        public void Exponential_DoublesEachAttemptUpToMaxDelay()
        {
            // The pause is the initial delay doubled for each earlier attempt, then capped.
            // Attempt 1 gives 1 s, 2 gives 2 s, 3 gives 4 s, and 4 would give 8 s but stops at the
            // 5 s maximum.
            var estrategia = new ExponentialStrategy(5, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5));

            Assert.Equal(TimeSpan.FromSeconds(1), estrategia.GetPauseBetweenFailures(1));
            Assert.Equal(TimeSpan.FromSeconds(2), estrategia.GetPauseBetweenFailures(2));
            Assert.Equal(TimeSpan.FromSeconds(4), estrategia.GetPauseBetweenFailures(3));
            Assert.Equal(TimeSpan.FromSeconds(5), estrategia.GetPauseBetweenFailures(4));
        }

        [Fact]
        public void FirstFast_MeansNoPause()
        {
            // FirstFast gives a zero pause for attempt 2 of the exponential strategy and attempt 1
            // of the fixed one. Without it, FixedStrategy returns its 2 s even for the third
            // attempt.
            Assert.Equal(TimeSpan.Zero, new ExponentialStrategy(3, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(9)) { FirstFast = true }.GetPauseBetweenFailures(2));
            Assert.Equal(TimeSpan.Zero, new FixedStrategy(3, TimeSpan.FromSeconds(2)) { FirstFast = true }.GetPauseBetweenFailures(1));
            Assert.Equal(TimeSpan.FromSeconds(2), new FixedStrategy(3, TimeSpan.FromSeconds(2)).GetPauseBetweenFailures(3));
        }

        [Fact]
        public void TransactionAware_NeverRetriesInsideATransaction()
        {
            var aberta = true;
            // The lambda captures aberta, so changing the variable changes what the strategy sees
            // on the next call.
            var deteccao = new TransactionAwareDetectionStrategy(new MathDetectionStrategy(), () => aberta);

            // While a transaction is open, even a transient error is not retried; once it is
            // closed, the inner MathDetectionStrategy decides.
            Assert.False(deteccao.IsTransient(new DivideByZeroException()));
            aberta = false;
            Assert.True(deteccao.IsTransient(new DivideByZeroException()));
            Assert.False(deteccao.IsTransient(new InvalidOperationException()));
            // With no inner strategy and no transaction check, nothing is treated as transient.
            Assert.False(new TransactionAwareDetectionStrategy(null, null).IsTransient(new DivideByZeroException()));
        }
    }

    public class RetryExecutorTests
    {
        private static readonly IRetryStrategy SemPausa = new FixedStrategy(3, TimeSpan.Zero);
        private readonly RetryExecutor executor = new RetryExecutor(null);

        /// <summary>Fails with the given exceptions in order, then returns the number of calls.</summary>
        private static Func<int> Falhando(params Exception[] falhas)
        {
            // The counter lives in the closure, so each operation returned by Falhando keeps its
            // own count across retries.
            var chamadas = 0;
            return () =>
            {
                chamadas++;
                // Call n throws falhas[n-1] while n is within the array, and the first call after
                // that returns n; for example, two failures give 3.
                if (chamadas <= falhas.Length)
                    throw falhas[chamadas - 1];
                return chamadas;
            };
        }

        [Fact]
        public void TransientFailures_AreRetriedUntilSuccess()
        {
            var tentativas = new List<int>();

            // Two transient failures and then a success make three calls, and the callback runs
            // once per failure with attempt numbers 1 and 2.
            var resultado = executor.Execute(SemPausa, new MathDetectionStrategy(),
                Falhando(new DivideByZeroException(), new DivideByZeroException()), (ex, n) => tentativas.Add(n));

            Assert.Equal(3, resultado);
            Assert.Equal(new[] { 1, 2 }, tentativas);
        }

        [Fact]
        public void NonTransientFailure_IsRethrownAsItIs()
        {
            var erro = new InvalidOperationException("x");

            var lancada = Assert.Throws<InvalidOperationException>(() =>
                executor.Execute(SemPausa, new MathDetectionStrategy(), Falhando(erro), null));

            // The original exception object escapes unwrapped after a single call.
            Assert.Same(erro, lancada);
        }

        [Fact]
        public void MaxRetries_CountsEveryCallAndWrapsTheLastFailure()
        {
            var chamadas = 0;
            var ultima = new DivideByZeroException();

            // When every call fails transiently, the executor stops after three calls, the
            // strategy's count, and wraps the last exception as the InnerException of
            // RetryMaxAttemptsException.
            var ex = Assert.Throws<RetryMaxAttemptsException>(() =>
                executor.Execute(SemPausa, new MathDetectionStrategy(), () => { chamadas++; throw ultima; }, null));

            Assert.Equal(3, chamadas);
            Assert.Same(ultima, ex.InnerException);
        }

        [Fact]
        public void Sync_LastAttemptIsWrappedEvenWhenNotTransient()
        {
            // With a single allowed attempt, the synchronous Execute wraps even a non-transient
            // InvalidOperationException in RetryMaxAttemptsException.
            Assert.Throws<RetryMaxAttemptsException>(() =>
                executor.Execute(new FixedStrategy(1, TimeSpan.Zero), new MathDetectionStrategy(), (Action)(() => throw new InvalidOperationException()), null));
        }

        [Fact]
        public async Task Async_LastAttemptNotTransientIsRethrownAsItIs()
        {
            // On the same setup, ExecuteAsync lets the InvalidOperationException out unwrapped,
            // unlike the synchronous path.
            await Assert.ThrowsAsync<InvalidOperationException>(() =>
                executor.ExecuteAsync<int>(new FixedStrategy(1, TimeSpan.Zero), new MathDetectionStrategy(), () => throw new InvalidOperationException(), null));
        }

        [Fact]
        public async Task Async_RetriesTransientFailuresThenGivesUp()
        {
            var f = Falhando(new DivideByZeroException());
            // f fails once and then returns 2; Task.FromResult is reached only on the second call.
            Assert.Equal(2, await executor.ExecuteAsync(SemPausa, new MathDetectionStrategy(), () => Task.FromResult(f()), null));

            var chamadas = 0;
            var ex = await Assert.ThrowsAsync<RetryMaxAttemptsException>(() =>
                executor.ExecuteAsync(SemPausa, new MathDetectionStrategy(), () => { chamadas++; throw new DivideByZeroException(); }, null));
            Assert.Equal(3, chamadas);
            Assert.IsType<DivideByZeroException>(ex.InnerException);
        }

        [Fact]
        public async Task Async_CancellationStopsBeforeFirstCallOrDuringThePause()
        {
            // The token is already cancelled when the call is made.
            var cancelado = new CancellationToken(true);
            var chamadas = 0;
            // Thrown by the call itself, before any task exists.
            Assert.IsType<OperationCanceledException>(Record.Exception(() =>
            {
                executor.ExecuteAsync(SemPausa, new MathDetectionStrategy(), () => { chamadas++; return Task.CompletedTask; }, null, cancelado);
            }));
            Assert.Equal(0, chamadas);

            using (var cts = new CancellationTokenSource())
            {
                var longa = new FixedStrategy(3, TimeSpan.FromMinutes(5));
                // The first call fails transiently, so the executor enters the five-minute pause,
                // which the cancel cuts short. The task ends with OperationCanceledException or a
                // subclass of it.
                var tarefa = executor.ExecuteAsync<int>(longa, new MathDetectionStrategy(), () => { chamadas++; throw new DivideByZeroException(); }, null, cts.Token);
                cts.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => tarefa);
            }
            // chamadas is shared with the first part of the test, where it stayed 0, so a value of
            // 1 means only the first attempt ran before cancellation.
            Assert.Equal(1, chamadas);
        }

        [Fact]
        public void NullOperation_IsRejected()
        {
            // A null operation is rejected before anything runs. For ExecuteAsync the exception
            // comes from the call itself, not from the returned task, which is why
            // Record.Exception catches it without awaiting.
            Assert.Throws<ArgumentNullException>(() => executor.Execute<int>(SemPausa, new MathDetectionStrategy(), null, null));
            Assert.IsType<ArgumentNullException>(Record.Exception(() => { executor.ExecuteAsync(SemPausa, new MathDetectionStrategy(), null, null); }));
        }
    }
}
