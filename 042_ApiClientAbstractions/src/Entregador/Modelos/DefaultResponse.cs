namespace ApiClient.Abstractions.Entregador.Modelos
{
    /// <summary>Envelope das respostas da API: se deu certo e, senão, a mensagem de erro.</summary>
    public class DefaultResponse
    {
        public bool Success { get; set; }

        public string Error_Message { get; set; }
    }

    /// <summary>Envelope com o conteúdo devolvido pela API.</summary>
    public class GenericResponse<T> : DefaultResponse
    {
        public T Content { get; set; }
    }
}
