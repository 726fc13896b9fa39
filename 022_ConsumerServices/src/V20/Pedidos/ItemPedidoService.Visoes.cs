/*
 * Builds read-only views of one order's items and links items to payments. Both list methods query
 * the order's undeleted ITENSPEDIDO rows in CODIGO order and map each row through a private
 * mapper, and both mappers build their description text with FormatarDescricaoProdutoItem. Every
 * public method catches ResponseException and any other Exception, logs through the optional
 * Logger and returns a response object instead of throwing. The payment-link methods set
 * CODIGOPAGAMENTO only on items that have none, so an existing link is never replaced.
 */
using System;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService : ServiceUnit, IItemPedidoService
    {
        #region Listagens

        /// <summary>
        /// Lista o resumo dos itens do pedido (ITENSPEDIDO)
        /// </summary>
        public ListResponse<ItemCozinhaView> ListarItensPorPedidoView(int codPedido)
        {
            ListResponse<ItemCozinhaView> response;

            try
            {
                // Rows with DATADELETE set are soft-deleted and left out; the CODIGO order becomes
                // the order of the returned list.
                var select = new EFSelectParam<ITENSPEDIDO> 
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null,
                    Order = r => r.OrderBy(s => s.CODIGO)
                };
                
                // Each include loads a navigation that MaparItemCozinhaView reads, so keep this
                // list in step with the fields the mapper fills.
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE);
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE.PRODUTOS);
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE.PRODUTOS.COZINHAS);
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE.PRODUTOS.UNIDADECOMERCIALIZACAO1);
                select.SelectOptions.Includes.Add(r => r.CONTATOS);
                select.SelectOptions.Includes.Add(r => r.PEDIDOS);
                select.SelectOptions.Includes.Add(r => r.PEDIDOS.CONTATOSCOLABORADOR);
                select.SelectOptions.Includes.Add(r => r.PAGAMENTOS);

                response = new ListResponse<ItemCozinhaView>(
                    Options.Unit.PedidoItem.Select(select).Select(r => MaparItemCozinhaView(r)).ToList()
                );
            }
            catch (ResponseException exception)
            {
                Logger?.WriteException(exception, null, nameof(ListarItensPorPedidoView));
                // A ResponseException already carries a response, so its content is turned into a
                // list response rather than wrapping the exception.
                response = exception.Response.ToListResponse<ItemCozinhaView>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception, null, nameof(ListarItensPorPedidoView));
                response = new ListResponse<ItemCozinhaView>(exception);
            }

            return response;
        }

        /// <summary>
        /// The null-conditional chains let the mapper handle items without product, order, contact
        /// or payment data, using 0, empty text or false in their place.
        /// </summary>
        private ItemCozinhaView MaparItemCozinhaView(ITENSPEDIDO r)
        {
            // A missing quantity or unit price counts as 0, which makes Subtotal 0 rather than
            // failing.
            var quantidade = r.QUANTIDADE ?? 0;
            var valorUnitario = r.VALORUNITARIO ?? 0;
            
            var unidadeComercializacao = r.PRODUTODETALHE?.PRODUTOS?.UNIDADECOMERCIALIZACAO1?.SIGLA ?? "";
            var itemCozinha = r.PRODUTODETALHE?.PRODUTOS?.ITEMCOZINHA == "S";
            var tipoPedido = r.PEDIDOS?.CODIGOPEDIDOORIGEM ?? 0;

            // An item qualifies when it has no parent or its CODIGOITEMPEDIDOTIPO is 1, 4 or 5.
            var ePizzarioOuRodizio = (!r.CODIGOPAI.HasValue || r.CODIGOITEMPEDIDOTIPO == 1 || r.CODIGOITEMPEDIDOTIPO == 4 || r.CODIGOITEMPEDIDOTIPO == 5);
            bool impressoCozinha;
            if (!itemCozinha)
            {
                // A product not marked as a kitchen item qualifies only when the order origin is 3
                // or 8, its unit SIGLA is "UN" and the item type is not 3. For example, a
                // parentless item of type 2 with origin 3 and unit "UN" gives true, and the same
                // item with origin 5 gives false.
                impressoCozinha = ePizzarioOuRodizio &&
                    (tipoPedido == 3 || tipoPedido == 8) &&
                    unidadeComercializacao == "UN" &&
                    r.CODIGOITEMPEDIDOTIPO != 3;
            }
            else
            {
                impressoCozinha = ePizzarioOuRodizio;
            }

            // The name comes first from the item's own contact, then from the order's
            // collaborator, and falls back to fixed text when both are null or empty.
            var nomeColaborador = r.CONTATOS?.NOME;
            if (string.IsNullOrEmpty(nomeColaborador))
            {
                nomeColaborador = r.PEDIDOS?.CONTATOSCOLABORADOR?.NOME;
            }
            if (string.IsNullOrEmpty(nomeColaborador))
            {
                nomeColaborador = "Nao Informado";
            }

            // ImpressoCozinha is true only when the rule above holds and IMPRESSO is "S". For
            // Subtotal, a quantity of 3 at 1.333 gives 3.999, which rounds to 4.00.
            return new ItemCozinhaView
            {
                Codigo = r.CODIGO,
                CodigoPai = r.CODIGOPAI,
                CodigoItemPedidoTipo = r.CODIGOITEMPEDIDOTIPO,
                Quantidade = quantidade,
                ValorUnitario = valorUnitario,
                Subtotal = Math.Round(quantidade * valorUnitario, 2),
                DescricaoProduto = FormatarDescricaoProdutoItem(r.NOMEPRODUTO, r.DETALHES),
                CodigoProduto = r.PRODUTODETALHE?.CODIGOPRODUTO ?? 0,
                NomeColaborador = nomeColaborador,
                DescricaoCozinha = r.PRODUTODETALHE?.PRODUTOS?.COZINHAS?.DESCRICAO ?? "",
                Numero = r.PEDIDOS?.NUMERO ?? 0,
                ItemCozinha = itemCozinha,
                CodigoPedidoOrigem = tipoPedido,
                UnidadeComercializacao = unidadeComercializacao,
                ImpressoCozinha = impressoCozinha && r.IMPRESSO == "S",
                CodigoPagamento = r.CODIGOPAGAMENTO,
                IsentoTaxaServico = r.PRODUTODETALHE?.PRODUTOS?.ISENTOTAXASERVICO == "S",
                Observacao = r.PAGAMENTOS?.OBSERVACAO ?? ""
            };

        }

        /// <summary>
        /// Lista o resumo do histórico do pedido
        /// </summary>
        public ListResponse<ItemPedidoHistoricoView> ListarResumoHistorico(int codPedido)
        {
            ListResponse<ItemPedidoHistoricoView> response;

            try
            {
                var select = new EFSelectParam<ITENSPEDIDO>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null,
                    Order = r => r.OrderBy(s => s.CODIGO)
                };
                
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE);
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE.PRODUTOS);

                // Only the product navigations are loaded, because the history mapper reads just
                // the product name as a fallback.
                var itensOriginal = Options.Unit.PedidoItem.Select(select).ToList();
                
                // The ordering places each child right after its parent. The key is the parent
                // code or the item's own code, a parent (0) sorts before its children (1), and
                // ties break by CODIGO. For example, items 10, 11 (parent 10), 12 and 13 (parent
                // 10) come out as 10, 11, 13, 12.
                var itensOrdenados = itensOriginal
                    .OrderBy(r => r.CODIGOPAI ?? r.CODIGO)
                    .ThenBy(r => r.CODIGOPAI.HasValue ? 1 : 0)
                    .ThenBy(r => r.CODIGO)
                    .Select(r => MaparItemPedidoHistoricoView(r))
                    .ToList();

                response = new ListResponse<ItemPedidoHistoricoView>(itensOrdenados);
            }
            catch (ResponseException exception)
            {
                Logger?.WriteException(exception, null, nameof(ListarResumoHistorico));
                response = exception.Response.ToListResponse<ItemPedidoHistoricoView>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception, null, nameof(ListarResumoHistorico));
                response = new ListResponse<ItemPedidoHistoricoView>(exception);
            }

            return response;
        }

        private ItemPedidoHistoricoView MaparItemPedidoHistoricoView(ITENSPEDIDO r)
        {
            var quantidade = r.QUANTIDADE ?? 0;
            var valorUnitario = r.VALORUNITARIO ?? 0;
            // Stored totals take priority: VALORTOTAL, then VALORITEM. Quantity times unit price
            // is computed only when both are null.
            var subtotal = r.VALORTOTAL ?? r.VALORITEM ?? Math.Round(quantidade * valorUnitario, 2);

            // The name saved on the item wins over the current product name, and empty text is
            // used when both are missing.
            var nomeProduto = r.NOMEPRODUTO ?? r.PRODUTODETALHE?.PRODUTOS?.NOME ?? "";
            var descricaoFormatada = FormatarDescricaoProdutoItem(nomeProduto, r.DETALHES);
            
            // Child items get a "... " prefix, and the StartsWith check keeps a name that already
            // begins with "..." from getting a second one.
            if (r.CODIGOPAI != null && !descricaoFormatada.StartsWith("..."))
            {
                descricaoFormatada = "... " + descricaoFormatada;
            }

            return new ItemPedidoHistoricoView
            {
                Codigo = r.CODIGO,
                CodigoPai = r.CODIGOPAI,
                CodigoPedido = r.CODIGOPEDIDO,
                Quantidade = quantidade,
                DescricaoProduto = descricaoFormatada,
                ValorUnitario = valorUnitario,
                Subtotal = subtotal
            };
        }

        /// <summary>
        /// Each comma-separated detail is trimmed and appended as "*detail ". For example, "Pizza"
        /// with "borda, sem cebola" gives "Pizza *borda *sem cebola". A detail of blanks alone is
        /// not removed by RemoveEmptyEntries, so it still adds "* ".
        /// </summary>
        private string FormatarDescricaoProdutoItem(string nomeProduto, string detalhes)
        {
            var complementos = "";
            if (!string.IsNullOrEmpty(detalhes))
            {
                var partes = detalhes.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var parte in partes)
                {
                    complementos += "*" + parte.Trim() + " ";
                }
            }
            // The final Trim drops the trailing space, and the leading space too when the name is
            // null or empty.
            return (nomeProduto + " " + complementos).Trim();
        }
        #endregion

        /// <summary>
        /// Vincula um item de pedido a um pagamento específico.
        /// </summary>
        public IExecutionResponse VincularPagamento(int codItem, int codPagamento)
        {
            IExecutionResponse response;

            try
            {
                // The item is looked up by its key; a missing one is turned into a failed response
                // by one of the catch blocks below.
                var item = Options.Unit.PedidoItem.Find(codItem);

                if (item == null)
                {
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codItem));
                }

                // An item that is already linked is left unchanged, and the call still returns
                // success.
                if (!item.CODIGOPAGAMENTO.HasValue)
                {
                    item.CODIGOPAGAMENTO = codPagamento;
                    Options.Unit.PedidoItem.Modify(item);
                }

                response = new ExecutionResponse();
            }
            catch (ResponseException exception)
            {
                // Here the exception's own response is logged and returned unchanged, unlike the
                // list methods, which convert it.
                Logger?.WriteResponse(exception.Response, null, nameof(VincularPagamento));
                response = exception.Response;
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception, null, nameof(VincularPagamento));
                response = new ExecutionResponse(exception);
            }

            return response;
        }

        /// <summary>
        /// Vincula múltiplos itens a um mesmo pagamento em uma única operação.
        /// </summary>
        public IExecutionResponse VincularPagamentoBulk(int[] codigos, int codPagamento)
        {
            IExecutionResponse response;

            try
            {
                // A null or empty array returns success without reading any item.
                if (codigos == null || codigos.Length == 0)
                {
                    return new ExecutionResponse();
                }

                // Unlike VincularPagamento, codes that match no item are skipped silently. An
                // exception partway through stops the loop after earlier items have already been
                // passed to Modify.
                foreach (var codItem in codigos)
                {
                    var item = Options.Unit.PedidoItem.Find(codItem);
                    if (item != null && !item.CODIGOPAGAMENTO.HasValue)
                    {
                        item.CODIGOPAGAMENTO = codPagamento;
                        Options.Unit.PedidoItem.Modify(item);
                    }
                }

                response = new ExecutionResponse();
            }
            catch (ResponseException exception)
            {
                Logger?.WriteResponse(exception.Response, null, nameof(VincularPagamentoBulk));
                response = exception.Response;
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception, null, nameof(VincularPagamentoBulk));
                response = new ExecutionResponse(exception);
            }

            return response;
        }
    }
}
