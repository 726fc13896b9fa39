namespace Consumer.CommonObjects.Responses
{
    public partial class ExecutionResponse
    {
        /// <summary>Resultado só com o sucesso informado, sem mensagem.</summary>
        public ExecutionResponse(bool success)
        {
            Success = success;
        }
    }
}
