/*
 * Shows how the retry pieces fit together: a two-attempt FixedStrategy, MathDetectionStrategy and
 * RetryExecutor wrap a division and turn its outcome into a SingleResponse.
 */
using Consumer.Abstractions.RetryPattern;
using Consumer.Common.RetryPattern.DetectionStrategies;
using Consumer.CommonObjects.Responses;
using System;

namespace Consumer.Common.RetryPattern
{
    class ExemploRetry
    {

        private decimal Dividir(int valA, int valB)
        {
            // Integer division happens before widening to decimal, so 7 and 2 give 3, and a zero
            // divisor throws DivideByZeroException.
            decimal result = valA / valB;
            return result;
        }

        private SingleResponse<decimal> TesteCalcular(int valA, int valB)
        {
            SingleResponse<decimal> response;
            IRetryStrategy strategy = new FixedStrategy(2, TimeSpan.FromSeconds(2));
            IErrorDetectionStrategy detection = new MathDetectionStrategy();
            IRetryExecutor tentar = new RetryExecutor(null);

            try
            {
                // With valB zero, the first call throws and is judged transient, then after a
                // two-second pause the second call throws, attempts reaches 2, and the
                // RetryMaxAttemptsException is caught below.
                var work = tentar.Execute(strategy, detection, () => Dividir(valA, valB), null);
                response = new SingleResponse<decimal>(work);
            }
            catch (RetryMaxAttemptsException exc)
            {
                response = new SingleResponse<decimal>(exc);
            }

            catch (Exception exc)
            {
                response = new SingleResponse<decimal>(exc);
            }

            return response;
        }
    }
}
