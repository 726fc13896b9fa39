namespace CYSAREX.Componente.Fiscal
{
    /// <summary>
    /// Outcome of looking a recomposed access key up at the tax authority.
    /// </summary>
    public enum SituacoesLocalizacaoChave
    {
        /// <summary>The recorded data did not allow recomposing a key, or the answers settle nothing.</summary>
        Inconclusiva,
        /// <summary>The authority knows the key; Chave holds it.</summary>
        Encontrada,
        /// <summary>Every key tried was answered "not in the authority's base" (217).</summary>
        NaoEncontrada,
        /// <summary>The query could not be made from this station (certificate, connection).</summary>
        SemCertificado,
        /// <summary>The authority answered with a status that does not settle the note's state.</summary>
        FalhaNaConsulta
    }
}
