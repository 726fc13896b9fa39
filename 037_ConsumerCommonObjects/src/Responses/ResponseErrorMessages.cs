namespace Consumer.CommonObjects.Responses
{
    /// <summary>
    /// Mensagens padrão das respostas quando quem as cria não informa nenhuma.
    /// </summary>
    public static class ResponseErrorMessages
    {
        /// <summary>Falha sem mensagem própria (exceção sem texto ou resposta negativa vazia).</summary>
        public const string ErroNaoInformado = "Ocorreu um erro ao executar a operação.";
    }
}
