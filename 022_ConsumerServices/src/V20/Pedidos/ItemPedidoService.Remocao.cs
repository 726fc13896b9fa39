/*
 * Soft-deletes an order item and its whole child structure by stamping DATADELETE, recursing
 * depth-first through the codes returned by ListarEstruturaCodigo. A stock return is posted for
 * each item the DevolucaoEstoque list allows.
 */
using System.Linq;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region Métodos, Funções e Rotinas

        private void ExcluirInternal(int codPedidoItem, LancamentoEstoqueDevolucaoParam param)
        {
            var entidade = SelecionarValidacaoInternal(codPedidoItem);

            entidade.DATADELETE = param.Momento;

            Options.Unit.PedidoItem.Modify(entidade);
        }

        private void ExcluirEstruturaInternal(int codPedidoItem, LancamentoEstoqueDevolucaoParam param)
        {
            ExcluirInternal(codPedidoItem, param);

            // A null DevolucaoEstoque means every item in the structure gets a stock return.
            // Otherwise only codes present in that list get one.
            var permitirDevolucao = param.DevolucaoEstoque?.Exists(r => r == codPedidoItem) ?? false;

            if (param.DevolucaoEstoque == null || permitirDevolucao)
            {
                srvEstoque.LancarDevolucao(codPedidoItem, param).ThrowWhenFalse();
            }

            var lista = Options.Unit.PedidoItem.ListarEstruturaCodigo(codPedidoItem);

            if (lista.Count() == 0)
            {
                return;
            }

            // Each child is processed recursively with the same param, so the whole subtree shares
            // one timestamp and one return list.
            foreach (var filho in lista)
            {
                ExcluirEstruturaInternal(filho, param);
            }
        }

        private void ProcessarRemocaoInternal(int codPedidoItem, ExclusaoItemParam param)
        {
            var paramEstoque = new LancamentoEstoqueDevolucaoParam()
            {
                CodigoUsuario = param.CodigoUsuario,

                Observacao = param.Motivo,

                Momento = Options.Unit.Db.ObterDataHoraServidor(),

                DevolucaoEstoque = param.DevolucaoEstoque
            };

            ExcluirEstruturaInternal(codPedidoItem, paramEstoque);
        }

        #endregion
    }
}
