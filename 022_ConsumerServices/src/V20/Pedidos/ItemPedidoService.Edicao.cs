/*
 * Removes and transfers order items. Excluir removes one item structure and then writes a log
 * through CriarLogInternal. ExcluirPedido copies the order-level parameters and removes each main
 * item structure of the order without that log. VincularTransferenciaPedido only records transfer
 * rows for the origin order's items and leaves the items unchanged. TransferirItemInternal copies
 * an item into the destination order and marks the original as deleted. The public methods return
 * failures as responses instead of throwing.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Extensions;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Services.All;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Responses;
using Enumerable = System.Linq.Enumerable;
using Consumer.Core.Json;
using Consumer.Utils.Extensions.Logging;
using ItemPedidoModels = Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using PedidoModels = Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region EXCLUIR
        /// <summary>
        /// The log is written only after removal succeeds. Unexpected exceptions come back wrapped
        /// in a SingleResponse of PedidoDto.
        /// </summary>
        public IExecutionResponse Excluir(int codPedidoItem, ItemPedidoModels.ExclusaoItemParam param)
        {
            try
            {
                ProcessarRemocaoInternal(codPedidoItem, param);
                CriarLogInternal(codPedidoItem, param);

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoModels.PedidoDto>(ex);
            }
        }

        public IExecutionResponse ExcluirPedido(int codPedido, PedidoModels.ExclusaoPedidoParam param)
        {
            try
            {
                var paramItem = new ItemPedidoModels.ExclusaoItemParam
                {
                    CodigoUsuario = param.CodigoUsuario,
                    CodigoUsuarioAdmin = param.CodigoUsuarioAdmin,
                    Motivo = param.Motivo,
                    DevolucaoEstoque = param.DevolucaoEstoque
                };

                // Only the codes of the main structures are listed, and each is passed to the
                // removal routine. The first failure stops the remaining removals.
                var codigos = Options.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedido(codPedido);
                foreach (var cod in codigos)
                {
                    ProcessarRemocaoInternal(cod, paramItem);
                }

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoModels.PedidoDto>(ex);
            }
        }
        #endregion

        /// <summary>
        /// For each item code listed for the origin order, checks that the item is not cancelled
        /// and not already in the destination, then adds an ITEMPEDIDOTRANSF row. All rows share
        /// one timestamp. Exceptions are returned without logging.
        /// </summary>
        public IExecutionResponse VincularTransferenciaPedido(int codPedidoOrigem, int codPedidoDestino)
        {
            try
            {
                ITENSPEDIDO item;

                var momento = Options.Unit.Db.ObterDataHoraServidor();
                var codigos = Options.Unit.PedidoItem.ListarCodigoPorPedido(codPedidoOrigem, true);
                foreach (var codItem in codigos)
                {
                    item = SelecionarValidacaoInternal(codItem);

                    if (item.DATADELETE.HasValue)
                    {
                        throw new RuleValidationException($"Item {codItem} já cancelado.");
                    }

                    // A matching order means origin and destination are the same, so the whole
                    // call fails.
                    if (item.CODIGOPEDIDO == codPedidoDestino)
                    {
                        throw new RuleValidationException($"Pedido de origem e destino é o mesmo.");
                    }

                    var transf = new ITEMPEDIDOTRANSF()
                    {
                        INSERIDOEM = momento,
                        CODITEMPEDIDO = item.CODIGO,
                        CODPEDIDOORIGEM = item.CODIGOPEDIDO.Value,
                        CODPEDIDODESTINO = codPedidoDestino
                    };

                    Options.Unit.ItemPedidoTransf.Add(transf);
                }

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
        }

        #region INTERNAS

        /// <summary>
        /// Moves one item to another order. A copy is added to the destination with a new
        /// timestamp, JUNCAOMESA set to Sim and CODIGOITEMORIGEM pointing at the original. The
        /// original is then stamped with DATADELETE, and a transfer row is recorded.
        /// </summary>
        private void TransferirItemInternal(int codItem, int codPedidoDestino, DateTime momento)
        {
            var item = SelecionarValidacaoInternal(codItem);

            if (item.DATADELETE.HasValue)
            {
                throw new RuleValidationException($"Item {codItem} já cancelado.");
            }

            if (item.CODIGOPEDIDO == codPedidoDestino)
            {
                throw new RuleValidationException($"Pedido de origem e destino é o mesmo.");
            }

            // The copy is made before DATADELETE is set on the original, so the copy starts
            // without a deletion stamp.
            var novoItem = item.Clone();
            novoItem.CODIGOPEDIDO = codPedidoDestino;
            novoItem.DATAHORACADASTRO = momento;
            novoItem.JUNCAOMESA = OpcoesSN.Sim;
            novoItem.CODIGOITEMORIGEM = item.CODIGO;
            Options.Unit.PedidoItem.Add(novoItem);

            item.DATADELETE = momento;
            Options.Unit.PedidoItem.Modify(item);

            // The origin order is read from the original item, which still holds its old
            // CODIGOPEDIDO. INSERIDOEM takes a fresh server time rather than momento.
            var transf = new ITEMPEDIDOTRANSF()
            {
                INSERIDOEM = Options.Unit.Db.ObterDataHoraServidor(),
                CODITEMPEDIDO = item.CODIGO,
                CODPEDIDOORIGEM = item.CODIGOPEDIDO.Value,
                CODPEDIDODESTINO = codPedidoDestino
            };

            Options.Unit.ItemPedidoTransf.Add(transf);
        }
        #endregion
    }
}
