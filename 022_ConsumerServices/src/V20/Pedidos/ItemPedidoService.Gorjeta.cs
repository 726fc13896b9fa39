using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Services.V20.Produtos;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        /// <summary>
        /// Lista os códigos dos itens de gorjeta de um pedido, pelo tipo de item ou pelos produtos de gorjeta configurados.
        /// </summary>
        /// <param name="codPedido">Codigo do pedido</param>
        /// <param name="configGorjeta">Configuração de gorjeta</param>
        /// <returns>Lista com os códigos dos itens de gorjeta</returns>
        private List<int> ListarCodigosGorjetaInternal(int codPedido, GorjetaConfig configGorjeta)
        {
            var produtosGorjeta = new List<int>();
            if (configGorjeta != null)
            {
                if (configGorjeta.CodigoProdutoGorjeta.HasValue)
                {
                    produtosGorjeta.Add(configGorjeta.CodigoProdutoGorjeta.Value);
                }
                if (configGorjeta.CodigoProdutoGorjetaExcedente.HasValue)
                {
                    produtosGorjeta.Add(configGorjeta.CodigoProdutoGorjetaExcedente.Value);
                }
            }

            // A tip line is found either by item type 8 or by being one of the configured tip
            // products, normal or excess; with no config only the type counts.
            return Options.Unit.PedidoItem.ListarCodigosPorTipoOuProduto(codPedido, 8, produtosGorjeta).ToList();
        }

        /// <summary>
        /// Remove todos os itens de gorjeta de um pedido, possibilitando o recálculo.
        /// Itens com vínculo fiscal são excluídos logicamente.
        /// </summary>
        /// <param name="codPedido">Codigo do pedido</param>
        /// <param name="configGorjeta">Configuração de gorjeta</param>
        /// <returns></returns>
        private IExecutionResponse RemoverItensGorjetaInternal(int codPedido, GorjetaConfig configGorjeta)
        {
            try
            {
                var codigosGorjeta = ListarCodigosGorjetaInternal(codPedido, configGorjeta);

                // All logical deletions in one run share the same server time.
                var momento = Options.Unit.Db.ObterDataHoraServidor();
                var removidos = new List<int>();
                var excluidosLogicamente = new List<int>();

                foreach (var codItem in codigosGorjeta)
                {
                    // Items with a fiscal link must keep their record, so they only get DATADELETE
                    // set; the others are physically removed.
                    if (Options.Unit.PedidoItem.VerificarVinculoFiscal(codItem))
                    {
                        if (!ExcluirLogicamenteItemGorjetaInternal(codItem, momento))
                        {
                            Logger?.WriteInfo($"Pedido {codPedido}: item de gorjeta {codItem} não localizado para exclusão lógica.");
                            // An item that can't be found is skipped and left out of the removed
                            // count, and the run goes on.
                            continue;
                        }
                        excluidosLogicamente.Add(codItem);
                    }
                    else
                    {
                        Options.Unit.PedidoItem.Remove(codItem);
                    }

                    removidos.Add(codItem);
                }

                if (removidos.Count > 0)
                {
                    Logger?.WriteInfo($"Pedido {codPedido}: {removidos.Count} item(ns) de gorjeta removido(s) - códigos: {string.Join(", ", removidos)}." +
                        (excluidosLogicamente.Count > 0 ? $" Excluído(s) logicamente por vínculo fiscal: {string.Join(", ", excluidosLogicamente)}." : string.Empty));
                }

                // Success is returned even when no tip line existed.
                return new ExecutionResponse(true, Resources.Services.PedidoServiceRes.ItensGorjetaRemovidosComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Marca um item de gorjeta como excluído logicamente, preservando o registro.
        /// </summary>
        /// <param name="codItem">Código do item</param>
        /// <param name="momento">Momento da exclusão</param>
        /// <returns>True se o item foi localizado e marcado</returns>
        private bool ExcluirLogicamenteItemGorjetaInternal(int codItem, DateTime momento)
        {
            var item = Options.Unit.PedidoItem.Localizar(codItem);
            if (item == null)
            {
                return false;
            }

            // The record stays, and the lookup in ConfigurarItemGorjetaInternal filters on
            // DATADELETE == null, so a logically deleted tip is never reused or updated again.
            item.DATADELETE = momento;
            Options.Unit.PedidoItem.Modify(item);
            return true;
        }

        /// <summary>
        /// Configura o item de gorjeta, caso já exista um item de gorjeta com o mesmo produto de detalhe, atualiza os valores do item
        /// </summary>
        /// <param name="codPedido">Código único do pedido.</param>
        /// <param name="itemParam">Parametros do item.</param>
        /// <returns></returns>
        private IExecutionResponse ConfigurarItemGorjetaInternal(int codPedido, CriarItemParam itemParam)
        {
            try
            {
                var qtt = 1;
                //pesquisa o item pedido
                bool itemPedidoNovo = false;
                var filter = new EFFilterParam<ITENSPEDIDO>();
                // At most one live tip line per order and product detail is expected; if one
                // exists its values are overwritten instead of a second line being added.
                filter.Filter = r => r.CODIGOPEDIDO == codPedido && r.CODIGOPRODUTODETALHE == itemParam.CodigoProdutoDetalhe && r.DATADELETE == null;

                var itemPedido = Options.Unit.PedidoItem.FindFirst(filter);
                if (itemPedido == null)
                {
                    itemPedidoNovo = true;
                    // A product detail that doesn't exist makes the property access throw, and the
                    // caller gets an error response.
                    var prodDetalhe = Options.Unit.ProdutoDetalhe.Find(itemParam.CodigoProdutoDetalhe);
                    itemPedido = new ITENSPEDIDO
                    {
                        CODIGOPEDIDO = codPedido,
                        CODIGOPRODUTODETALHE = prodDetalhe.CODIGO,
                        NOMEPRODUTO = prodDetalhe.PRODUTOS.NOME,
                        CODIGOCOLABORADOR = itemParam.CodigoColaborador,
                        CODIGOITEMPEDIDOTIPO = 8,
                        ITEMPEDIDOPAI = null,
                        DATAHORACADASTRO = DateTime.Now,
                        IMPRESSO = "N",
                        JUNCAOMESA = "N",
                        DETALHES = "",
                        QUANTIDADE = qtt,
                        CODIGOPEDIDOORIGEM = 1,
                    };

                    if (itemParam.Origem.HasValue)
                    {
                        itemPedido.CODIGOPEDIDOORIGEM = (int)itemParam.Origem.Value;
                    }
                }
                // The tip quantity is 1, so unit, item and total values are all equal; these three
                // are set for both new and existing lines.
                itemPedido.VALORUNITARIO = itemParam.ValorUnitario;
                itemPedido.VALORITEM = itemParam.ValorUnitario;
                itemPedido.VALORTOTAL = itemParam.ValorUnitario;

                if (itemPedidoNovo)
                {
                    Options.Unit.PedidoItem.Add(itemPedido);
                }
                else
                {
                    Options.Unit.PedidoItem.Modify(itemPedido);
                }

                return new ExecutionResponse(true, string.Format(Resources.Services.PedidoServiceRes.ItemDefinidoComSucesso, itemParam.CodigoProdutoDetalhe));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Realiza o calculo do valor da gorjeta e do valor excedente gerados para o garçom/balcão.
        /// </summary>
        /// <param name="configGorjeta">Configuração de gorjeta</param>
        /// <param name="valorServico">Valor do Serviço</param>
        /// <param name="valorItens">Valor dos Itens</param>
        /// <returns></returns>
        private CalculoGorjetaModel CalcularGorjetaInternal(GorjetaConfig configGorjeta, decimal? valorServico, decimal? valorItens)
        {
            var model = new CalculoGorjetaModel();
            try
            {
                var valorTotalGorjeta = valorServico.GetValueOrDefault();
                // The normal part is items × limit %, truncated (not rounded) to 2 decimals; e.g.
                // 123.45 at 10% gives 12.34.
                var valorGorjetaNormal = FormatacaoHelper.Truncar(valorItens.GetValueOrDefault() * ((decimal)configGorjeta.LimitePercentualGorjeta / 100), 2);

                // When there is no service charge, the whole tip is zero.
                if (valorTotalGorjeta == decimal.Zero)
                {
                    //-- Nao existe o servico
                    valorGorjetaNormal = decimal.Zero;
                }
                else if (valorGorjetaNormal > valorTotalGorjeta)
                {
                    //--Caso o valor limite da gorjeta seja maior que o valor cobrado pelo servico, cobra o valor completo.
                    valorGorjetaNormal = valorTotalGorjeta;
                }
                else if (valorTotalGorjeta != valorGorjetaNormal &&
                         Math.Abs(valorTotalGorjeta - valorGorjetaNormal) <= 0.05M)
                {
                    // A difference of up to 0.05 is folded into the normal part, so tiny rounding
                    // leftovers don't create an excess line; e.g. 12.34 against 12.38 gives normal
                    // 12.38 and excess 0.
                    valorGorjetaNormal = valorTotalGorjeta;
                }

                model.ValorNormal = valorGorjetaNormal;
                // Excess is what remains of the charged service above the normal part, and it is
                // never negative given the branches above.
                model.ValorExcedente = valorTotalGorjeta - valorGorjetaNormal;
            }
            catch (Exception ex)
            {
                // On any failure a model with default values is returned instead of an exception.
                Logger?.WriteException(ex);
            }
            return model;
        }
    }
}
