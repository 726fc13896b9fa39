/*
 * Convenience overloads that pack a status, source, message and an optional exception or extra
 * text into a ProgressData and pass it to the reporter's ReportProgress delegate. Every overload
 * funnels through Report(ProgressData), so only that method touches the delegate. Fields an
 * overload does not take stay at their defaults; for example, ReportInfo leaves Exception and
 * AdditionalInfo null.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Progress;
using System;

namespace Consumer.Common
{
    public static class ProgressReporterExtensions
    {
        /// <summary>
        /// The null-conditional call makes reporting a no-op when no ReportProgress handler is set,
        /// but a null self still throws NullReferenceException because the property is read on it.
        /// </summary>
        public static void Report(this IProgressReporter self, ProgressData progress) => self.ReportProgress?.Invoke(progress);
        /// <summary>
        /// General form that lets the caller pick any EntryStatus; the ReportError overloads below
        /// are this same call with the status fixed to Error.
        /// </summary>
        public static void Report(this IProgressReporter self, EntryStatus status, string source, string message, Exception exception, string additionalInfo)
        {
            var progress = new ProgressData()
            {
                Status = status,
                Source = source,
                Message = message,
                Exception = exception,
                AdditionalInfo = additionalInfo
            };

            self.Report(progress);
        }

        public static void ReportInfo(this IProgressReporter self, string source, string message)
        {
            var progress = new ProgressData()
            {
                Status = EntryStatus.Info,
                Source = source,
                Message = message
            };

            self.Report(progress);
        }
        
        public static void ReportAlert(this IProgressReporter self, string source, string message)
        {
            var progress = new ProgressData()
            {
                Status = EntryStatus.Alert,
                Source = source,
                Message = message
            };

            self.Report(progress);
        }

        /// <summary>
        /// The three ReportError overloads differ only in how many of Exception and AdditionalInfo
        /// they fill in.
        /// </summary>
        public static void ReportError(this IProgressReporter self, string source, string message)
        {
            var progress = new ProgressData()
            {
                Status = EntryStatus.Error,
                Source = source,
                Message = message
            };

            self.Report(progress);
        }

        public static void ReportError(this IProgressReporter self, string source, string message, Exception exception)
        {
            var progress = new ProgressData()
            {
                Status = EntryStatus.Error,
                Source = source,
                Message = message,
                Exception = exception
            };

            self.Report(progress);
        }

        public static void ReportError(this IProgressReporter self, string source, string message, Exception exception, string additionalInfo)
        {
            var progress = new ProgressData()
            {
                Status = EntryStatus.Error,
                Source = source,
                Message = message,
                Exception = exception,
                AdditionalInfo = additionalInfo
            };

            self.Report(progress);
        }
    }
}
