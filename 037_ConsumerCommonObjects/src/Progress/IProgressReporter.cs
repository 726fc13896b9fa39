using System;

namespace Consumer.CommonObjects.Progress
{
    /// <summary>
    /// Operação que avisa seu andamento a quem assinar <see cref="ReportProgress"/>.
    /// </summary>
    public interface IProgressReporter
    {
        Action<ProgressData> ReportProgress { get; set; }
    }

    /// <summary>
    /// Objeto que recebe avisos de andamento.
    /// </summary>
    public interface INotifyProgress
    {
    }

    /// <summary>
    /// Objeto que recebe avisos de andamento do tipo <typeparamref name="T"/>.
    /// </summary>
    public interface INotifyProgress<T> : INotifyProgress
    {
        void Report(T data);
    }
}
