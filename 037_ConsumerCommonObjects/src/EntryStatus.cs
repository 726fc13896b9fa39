namespace Consumer.CommonObjects
{
    /// <summary>
    /// Nível de um registro de log ou de um aviso de progresso.
    /// </summary>
    public enum EntryStatus
    {
        /// <summary>Registro informativo; é o valor padrão.</summary>
        Information = 0,
        /// <summary>Mesmo nível que <see cref="Information"/>, pelo nome curto.</summary>
        Info = Information,
        /// <summary>Alerta: algo fora do esperado, sem falha.</summary>
        Alert,
        /// <summary>Erro tratado, descrito por mensagem.</summary>
        Error,
        /// <summary>Exceção capturada.</summary>
        Exception,
        /// <summary>Registros que não são do fluxo normal (cabeçalhos, marcações).</summary>
        Other
    }
}
