/*
 * Contract for wizard questions. Questions come back as PerguntaModel, options as
 * PerguntaOpcaoModel filtered by answer type, and the questions of a product detail as a list of
 * codes. ValidarPergunta checks the chosen answers against a question.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Questions (wizard) asked when a product is sold, and their options.
    /// </summary>
    public interface IPerguntaService
    {
        ListResponse<PerguntaOpcaoModel> ListarOpcoes(int codPergunta, WizardTiposRespostas tipoResposta);

        SingleResponse<bool> PossuiOpcaoIndisponivel(int codPergunta);

        ListResponse<int> SelecionarCodigoPerguntas(int codProdutoDetalhe);

        SingleResponse<PerguntaOpcaoModel> SelecionarOpcao(int codOpcao);

        SingleResponse<PerguntaModel> SelecionarPergunta(int codPergunta);

        SingleResponse<PerguntaModel> SelecionarPerguntaParaVenda(int codPergunta);

        /// <summary>
        /// Answers a nullable bool, so the result can carry no verdict as well as true or false.
        /// </summary>
        SingleResponse<bool?> ValidarPergunta(int codPergunta, List<WizardRespostaEscolhida> respostasEscolhidas);
    }
}
