using System;

namespace Consumer.CommonObjects.Logging
{
    /// <summary>
    /// Destino de registros de log (arquivo texto, banco, observabilidade…).
    /// </summary>
    public interface ILogger
    {
        /// <summary>Grava um registro.</summary>
        /// <param name="status">Nível do registro.</param>
        /// <param name="source">Origem (quem gerou o registro).</param>
        /// <param name="message">Texto do registro.</param>
        /// <param name="exception">Exceção relacionada, se houver.</param>
        /// <param name="user">Usuário relacionado, se houver.</param>
        void WriteLog(EntryStatus status, string source, string message, Exception exception = null, string user = null);
    }
}
