using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PEDIDOS keyed by int, with lookups by code, open number, date range, printing
    /// state and tags.
    /// </summary>
    public interface IPedidoRepository : ICrudRepository<PEDIDOS, int>
    {
        /// <summary>
        /// Selecionar o primeiro pedido
        /// </summary>
        PEDIDOS SelecionarPrimeiro();

        /// <summary>
        /// Selecionar o último pedido
        /// </summary>
        PEDIDOS SelecionarUltimo();

        /// <summary>
        /// Localizar um pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        PEDIDOS Selecionar(int codPedido);

        /// <summary>
        /// Localizar um pedido aberto pelo numero
        /// </summary>
        /// <param name="numero">numero da mesa ou senha</param>
        PEDIDOS SelecionarNumeroAberto(int numero);

        /// <summary>
        /// Localizar os pedidos na data
        /// </summary>
        /// <param name="periodo">Faixa de data</param>
        IEnumerable<PEDIDOS> ListarPeriodo(Intervalo<DateTime> periodo);

        /// <summary>
        /// Lista os códigos dos pedidos aguardando impressão
        /// </summary>
        IEnumerable<int> ListarCodigoAguardandoImpressao();

        /// <summary>
        /// Lista o código dos pedidos conforme filtro
        /// </summary>
        /// <param name="qtd">Quantidade de itens retornados</param>
        /// <param name="tags">Conjunto de tags para filtrar os itens</param>
        IEnumerable<int> ListarCodigosMobilePorTag(int qtd, params string[] tags);

        /// <summary>
        /// Selecionar os dados do pedido
        /// </summary>
        InfoPedidoNumero SelecionarNumero(int codPedido);

        /// <summary>
        /// Listar os pedidos em aberto do tipo mesa e comanda
        /// </summary>
        IEnumerable<PEDIDOS> ListarMesasOuComandasAbertos();
    }
}
