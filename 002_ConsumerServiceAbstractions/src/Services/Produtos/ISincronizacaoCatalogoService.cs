using System;
using System.Collections.Generic;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Queues the catalog rows still to publish to the online catalog.
    /// </summary>
    public interface ISincronizacaoCatalogoService
    {
        /// <summary>Queues the product and what hangs on it (variants, combo items and options, wizards); fails while publication is not enabled.</summary>
        SingleResponse<EnfileirarProdutoInfo> EnfileirarSincronizacaoProdutoDependencias(int codProduto);

        /// <summary>True when the stored start of incremental publication differs from the moment.</summary>
        SingleResponse<bool> VerificarNecessidadeAtualizarInicio(DateTime momento);

        /// <summary>Stores the moment as the start of incremental publication.</summary>
        IExecutionResponse AtualizarInicioPublicacaoIncremental(DateTime momento);

        /// <summary>Turns publication back to V1, clears its start and empties the queue, logging the origin.</summary>
        IExecutionResponse LimparSincronizacaoCatalogo(string origem);

        /// <summary>Model true when publication version V2 is set; otherwise the message names the version.</summary>
        SingleResponse<bool> VerificarHabilitada();

        /// <summary>Codes of the rows never sent, per table; the Enfileirar methods queue the given codes and answer how many were queued.</summary>
        ListResponse<int> SelecionarPendentesSincronizacaoCategoria();
        SingleResponse<int?> EnfileirarSincronizacaoCategoria(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoProdutoPersonalizado();
        SingleResponse<int?> EnfileirarSincronizacaoProdutoPersonalizado(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoProdutoTamanho();
        SingleResponse<int?> EnfileirarSincronizacaoProdutoTamanho(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoProdutoDetalhe();
        SingleResponse<int?> EnfileirarSincronizacaoProdutoDetalhe(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoComboItem();
        SingleResponse<int?> EnfileirarSincronizacaoComboItem(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoComboItemOpcao();
        SingleResponse<int?> EnfileirarSincronizacaoComboItemOpcao(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoWizard();
        SingleResponse<int?> EnfileirarSincronizacaoWizard(IEnumerable<int> codigos);
        ListResponse<int> SelecionarPendentesSincronizacaoWizardOpcao();
        SingleResponse<int?> EnfileirarSincronizacaoWizardOpcao(IEnumerable<int> codigos);
    }
}
