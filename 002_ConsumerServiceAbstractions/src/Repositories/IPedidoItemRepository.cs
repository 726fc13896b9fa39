using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for ITENSPEDIDO keyed by int; items form a parent/child tree through CODITEM, so
    /// many queries take a parent code instead of an order code.
    /// </summary>
    public interface IPedidoItemRepository : ICrudRepository<ITENSPEDIDO, int>
    {
        /// <summary>
        /// Localizar um produto por código
        /// </summary>
        /// <param name="codigo">Código do item</param>
        ITENSPEDIDO Localizar(int codigo);

        /// <summary>
        /// Localizar um produto por codigo origem
        /// </summary>
        /// <param name="codItemOrigem">Código do item</param>
        ITENSPEDIDO LocalizarPorItemOrigem(int codItemOrigem);

        /// <summary>
        /// Listar todos os produtos do pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        /// <param name="apenasAtivos">Verifica se devem ser filtrados apenas itens ativos</param>
        IEnumerable<int> ListarCodigoPorPedido(int codPedido, bool apenasAtivos);

        /// <summary>
        /// Listar todos os códigos dos itens do pedido por pagamento
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        /// <param name="apenasAtivos">Verifica se devem ser filtrados apenas itens ativos</param>
        IEnumerable<int> ListarCodigoPorPagamento(int codPedido, bool apenasAtivos);

        /// <summary>
        /// Listar todos os produtos do pedido
        /// </summary>
        /// <param name="codPai">código do pedido <see cref="ITENSPEDIDO.CODITEM" /></param>
        /// <returns></returns>
        IEnumerable<int> ListarEstruturaCodigo(int codPai);

        /// <summary>
        /// Selecionar os códigos dos itens principais do pedido
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        IEnumerable<int> ListarEstruturaCodigoPrincipalPedido(int codPedido);

        /// <summary>
        /// Selecionar os códigos dos itens principais do pedido a partir de uma data
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <param name="partirDe">Data de início dos itens</param>
        /// <returns></returns>
        IEnumerable<int> ListarEstruturaCodigoPrincipalPedido(int codPedido, DateTime partirDe);

        /// <summary>
        /// Selecionar os códigos dos itens principais do pedido que estão com o total nulo
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        IEnumerable<int> ListarEstruturaCodigoPrincipalPedidoTotalNulo(int codPedido);

        /// <summary>
        /// Listar os códigos dos principais itens de uma cozinha
        /// </summary>
        /// <param name="codCozinha">código da cozinha</param>
        /// <param name="inicioEm">data inicial</param>
        /// <param name="produzido">Filtrar os itens produzidos</param>
        /// <param name="entregue">Filtrar os itens entregues</param>
        IEnumerable<int> ListarCodigoCozinhaPrincipal(int codCozinha, DateTime inicioEm, bool? produzido, bool? entregue);

        /// <summary>
        /// Listar os códigos dos itens filhos de uma cozinha
        /// </summary>
        /// <param name="codItemPai">Código do item pai</param>
        /// <param name="codCozinha">Código da cozinha</param>
        /// <returns></returns>
        IEnumerable<int> ListarCodigoCozinhaFilhos(int codItemPai, int codCozinha);

        /// <summary>
        /// Preenche todos os produtos do pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        IEnumerable<ITENSPEDIDO> ListarPorPedido(int codPedido);

        /// <summary>
        /// Preenche todos os produtos do pedido conforme filtro
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        /// <param name="filtro">filtro a ser utilizado</param>
        IEnumerable<ITENSPEDIDO> ListarPorPedido(int codPedido, FiltroItem filtro);



        /// <summary>
        /// Listar todos os produtos do pedido que são passivos de devolução
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        IEnumerable<ITENSPEDIDO> SelecionarPassivelDevolucao(int? codPedido, int? codItem);


        /// <summary>
        /// Listar todos os itens do pedido que não são complementos internos
        /// </summary>
        /// <param name="codItemPai">código pai</param>
        IEnumerable<ITENSPEDIDO> SelecionarItensNaoComplementoInterno(int codItemPai);

        /// <summary>
        /// Preencher os itens da estrutura
        /// </summary>
        /// <param name="codPedido">c ódigo do pedido</param>
        /// <param name="codPai">Filtrar apenas os filhos do código pai <see cref="ITENSPEDIDO.CODITEM"/></param>
        IEnumerable<ITENSPEDIDO> ListarEstruturaPedido(int codPedido, int? codPai);

        /// <summary>
        /// Listar os filhos de um item
        /// </summary>
        /// <param name="codPai">Código do pai</param>
        /// <param name="tipo">tipo de filtragem dos itens</param>
        /// <param name="somenteAtivos">Filtrar itens ativos</param>
        IEnumerable<ITENSPEDIDO> ListarFilho(int codPai, TiposItemFilho tipo, bool somenteAtivos);





        /// <summary>
        /// Código dos itens para filtrar um tipo ou produtos específicos
        /// </summary>
        IEnumerable<int> ListarDetalhesPorTipo(int codPedido, int codTipoItem);

        /// <summary>
        /// Código dos itens para filtrar um tipo ou produtos específicos
        /// </summary>
        IEnumerable<int> ListarCodigosPorTipoOuProduto(int codPedido, int codTipoItem, IEnumerable<int> codProdutos);



        /// <summary>
        /// Informar se o pedido possui algum item vinculado fiscalmente
        /// </summary>
        /// <param name="codItem">código do item</param>
        bool VerificarVinculoFiscal(int codItem);

        /// <summary>
        /// Informar se existem itens não cancelados no pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        bool VerificarItensAtivos(int codPedido);

        /// <summary>
        /// Informar se existem itens lançados/ativos que não foram cancelados para o pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        bool VerificarItensLancados(int codPedido);

        /// <summary>
        /// Informar se existe algum item com o total nulo
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        bool VerificarItensTotalNulo(int codPedido);

        /// <summary>
        /// Informar se o item ou seu filho têm impressora
        /// </summary>
        /// <param name="codItem">Código do item</param>
        bool VerificarImpressaoPrincipalOuFilhos(int codItem);
    }
}
