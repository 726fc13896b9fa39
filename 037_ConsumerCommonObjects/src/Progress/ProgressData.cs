using System;

namespace Consumer.CommonObjects.Progress
{
    /// <summary>
    /// Um aviso de andamento de uma operação longa (origem, mensagem e nível).
    /// </summary>
    public class ProgressData
    {
        public DateTime OcccuredAt { get; set; } = DateTime.Now;
        public EntryStatus Status { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public string AdditionalInfo { get; set; }

        public ProgressData()
        {
        }

        public ProgressData(string source, string message)
        {
            Source = source;
            Message = message;
        }
    }
}
