using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;

namespace Consumer.Services.Extensoes
{
    public static class CategoriaContaExtensoes
    {
        /// <summary>
        /// Fails when the account category is already deleted (EXCLUIDAEM set).
        /// </summary>
        public static IExecutionResponse VerificarExcluida(this CATEGORIACONTAS self)
        {
            if (self?.EXCLUIDAEM != null)
                return new ExecutionResponse(false, $"A categoria '{self.DESCRICAO}' já foi excluída.");

            return new ExecutionResponse();
        }
    }
}
