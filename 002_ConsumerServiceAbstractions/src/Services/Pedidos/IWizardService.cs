/*
 * Declares the answer-choice steps: CriarListaEscolhas turns a product detail code and chosen
 * answers and parts into an EscolhaRespostasModel, which CriarResumo takes to build views, while
 * FormatarRespostasParaInsercao yields ItemEstruturaModel lists for insertion.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IWizardService
    {
        SingleResponse<EscolhaRespostasModel> CriarListaEscolhas(int codProdutoDetalhe, List<WizardRespostaEscolhida> respostasEscolhidas, List<WizardRespostaEscolhida> partesEscolhidas);

        ListResponse<RespostaView> CriarResumo(EscolhaRespostasModel respostas);

        ListResponse<ItemEstruturaModel> FormatarRespostasParaInsercao(FormatacaoRespostaParam param);
    }
}
