/*
 * Declares storage of text settings keyed by ConfiguracoesTexto: save a value, read it back, or
 * delete it.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels;

namespace Consumer.ServiceAbstractions.Services.Configuracoes
{
    public interface IConfiguracaoTextoService
    {
        IExecutionResponse Salvar(ConfiguracoesTexto config, string valor);
        /// <summary>
        /// Returns only the value string, not a whole record.
        /// </summary>
        SingleResponse<string> SelecionarValor(ConfiguracoesTexto config);
        IExecutionResponse Excluir(ConfiguracoesTexto config);
    }
}
