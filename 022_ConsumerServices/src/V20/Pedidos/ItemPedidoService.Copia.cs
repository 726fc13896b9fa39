/*
 * Checks whether an order item and everything attached to it can be copied, rebuilds an item's
 * chosen answers for editing, and offers order-wide summary, sum and filter helpers. Validation
 * and answer listing walk the same item shape: a principal item with its complements, then child
 * groups, each holding an item and its own complements. Validation reuses one parameter object
 * across that walk, updating the parent codes before each nested check, and stops at the first
 * product that ValidarCopiaItemInternal rejects. Each public method here catches exceptions and
 * returns them inside the response instead of throwing.
 */
#region using...
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.Services.Infra.Filters.PedidoItens;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
#endregion


namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService :
        ServiceUnit,
        IItemPedidoService
    {
        /// <summary>
        /// Returns a response holding true when the principal item, its complements, every child
        /// group item and that child's complements all pass ValidarCopiaItemInternal. The first
        /// rejection is thrown as a RuleValidationException, so the loops stop right there.
        /// </summary>
        public SingleResponse<bool> ValidarItemPassivelCopia(int codPedidoItem, ValidacaoItemCopiaParam param)
        {
            try
            {
                ItemPedidoEstrutura estrutura = SelecionarItemPedidoEstruturaInternal(codPedidoItem);

                // One parameter object is shared by every check. Only Plataforma comes from the
                // caller, and the parent codes stay unset while the principal item itself is
                // checked.
                ValidacaoItemCopiaInternaParam validacaoItemCopiaInternaParam = new ValidacaoItemCopiaInternaParam
                {
                    Plataforma = param.Plataforma,
                };

                string msgResult = ValidarCopiaItemInternal(estrutura.Principal.Item, validacaoItemCopiaInternaParam);

                if (msgResult != null)
                    throw new RuleValidationException(msgResult);
                
                foreach(var itemValor in estrutura.Principal.Complementos)
                {
                    // Complements of the principal report the principal as their parent.
                    validacaoItemCopiaInternaParam.CodigoItemPai = estrutura.Principal.Item.Codigo;
                    validacaoItemCopiaInternaParam.CodigoProdutoDetalhePai = estrutura.Principal.Item.CodigoProdutoDetalhe;
                    msgResult = ValidarCopiaItemInternal(itemValor.Content, validacaoItemCopiaInternaParam);

                    if (msgResult != null)
                        throw new RuleValidationException(msgResult);
                }

                foreach (var itemPedidoGrupo in estrutura.Filhos)
                {
                    // A child group's own item also reports the principal as its parent, while the
                    // child's complements below report the child item instead.
                    validacaoItemCopiaInternaParam.CodigoItemPai = estrutura.Principal.Item.Codigo;
                    validacaoItemCopiaInternaParam.CodigoProdutoDetalhePai = estrutura.Principal.Item.CodigoProdutoDetalhe;
                    msgResult = ValidarCopiaItemInternal(itemPedidoGrupo.Content.Item, validacaoItemCopiaInternaParam);

                    if (msgResult != null)
                        throw new RuleValidationException(msgResult);

                    foreach (var itemValor in itemPedidoGrupo.Content.Complementos)
                    {
                        // Parent codes are overwritten here and set back to the principal at the
                        // top of the next child iteration, so the shared object holds the nearest
                        // enclosing item for each check.
                        validacaoItemCopiaInternaParam.CodigoItemPai = itemPedidoGrupo.Content.Item.Codigo;
                        validacaoItemCopiaInternaParam.CodigoProdutoDetalhePai = itemPedidoGrupo.Content.Item.CodigoProdutoDetalhe;
                        msgResult = ValidarCopiaItemInternal(itemValor.Content, validacaoItemCopiaInternaParam);

                        if (msgResult != null)
                            throw new RuleValidationException(msgResult);
                    }
                }

                return new SingleResponse<bool>(true);
            }
            catch (RuleValidationException ruleException)
            {
                Logger?.WriteAlert(ruleException.Message);
                // Rule failures are logged as alerts rather than exceptions. They come back as a
                // response built with true, the reason prefixed by a sentence saying the copy
                // cannot be done, and false.
                return new SingleResponse<bool>(true, "Não será possível realizar a cópia do item. Erro: " + ruleException.Message, false);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Any other error, including a failure while loading the structure, becomes an
                // exception response.
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Returns why the item cannot be copied, or null when it can: its product must still exist,
        /// not be discontinued nor paused, and be sold on the platform the copy goes to. Items
        /// without a product pass.
        /// </summary>
        private string ValidarCopiaItemInternal(ItemValorModel item, ValidacaoItemCopiaInternaParam param)
        {
            // A null item, or an item with no product detail code, is accepted without a lookup.
            if (item?.CodigoProdutoDetalhe == null)
                return null;

            var detalhe = Options.Unit.ProdutoDetalhe.Find(item.CodigoProdutoDetalhe.Value);
            // A missing detail, a detail with a DATADELETE value, and a product flagged
            // DESCONTINUADO = "S" all give the same unavailable message, which names the detail
            // code and the item code.
            if (detalhe == null || detalhe.DATADELETE != null || detalhe.PRODUTOS?.DESCONTINUADO == "S")
                return $"O produto {item.CodigoProdutoDetalhe} do item {item.Codigo} não está mais disponível.";

            // Pausing is checked only after availability, so a product that is both deleted and
            // paused reports as unavailable.
            if (detalhe.DATAPAUSADO != null)
                return $"O produto {detalhe.NomeExtendido} está pausado.";

            bool vendido;
            // Each listed platform reads its own sale flag from the detail. For example,
            // ComandaMobile with COMANDAMOBILE false yields the not-for-sale message. Any platform
            // value not listed counts as sold.
            switch (param.Plataforma)
            {
                case PlataformaVendaProdutos.DesktopPdv: vendido = detalhe.DESKTOP; break;
                case PlataformaVendaProdutos.ComandaMobile: vendido = detalhe.COMANDAMOBILE; break;
                case PlataformaVendaProdutos.CardapioDigital: vendido = detalhe.CARDAPIODIGITAL; break;
                case PlataformaVendaProdutos.Online: vendido = detalhe.MELDANIA; break;
                case PlataformaVendaProdutos.Totem: vendido = detalhe.TOTEM; break;
                default: vendido = true; break;
            }

            return vendido ? null : $"O produto {detalhe.NomeExtendido} não está disponível para venda em {param.Plataforma}.";
        }

        /// <summary>
        /// Flattens an item's chosen answers into one list in a fixed order: the principal's
        /// free-text entries, then the principal's complements, then for each child group the child
        /// item, its free-text entries and its complements.
        /// </summary>
        public ListResponse<RespostasEscolhidasEdicao> SelecionarRespostasItemEdicao(int codPedidoItem)
        {
            var listaRespostas = new List<RespostasEscolhidasEdicao>();

            try
            {
                var estrutura = SelecionarItemEstruturaModel(codPedidoItem).Model;
                // Free text is split on commas, empty pieces are dropped and each remaining piece
                // is trimmed, so "a, b,,c" gives "a", "b" and "c". A piece made only of spaces
                // survives the split and becomes an empty description.
                var respostas = estrutura.Principal.Item.Observacao.Livre.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                RespostasEscolhidasEdicao resposta;
                for (int i = 0; i < respostas.Length; i++)
                {
                    resposta = new RespostasEscolhidasEdicao
                    {
                        CodigoDetalhePai = estrutura.Principal.Item.CodigoProdutoDetalhe,
                        Descricao = respostas[i].Trim(),
                    };
                    listaRespostas.Add(resposta);
                }

                // Entries tied to a wizard option look that option up to recover its question
                // code, and entries without an option keep CodigoPergunta null. The variable is
                // reset on each iteration so a previous question code is not carried over.
                int? codigoWizardPergunta;
                foreach (var item in estrutura.Principal.Complementos)
                {
                    codigoWizardPergunta = null;
                    if (item.Content.CodigoOpcaoWizardSelecionada != null)
                    {
                        var wizardResposta = Options.Unit.WizardOpcao.Find(item.Content.CodigoOpcaoWizardSelecionada.Value);
                        codigoWizardPergunta = wizardResposta.CODIGOWIZARDPERGUNTA;
                    }

                    resposta = new RespostasEscolhidasEdicao
                    {
                        CodigoDetalhePai = estrutura.Principal.Item.CodigoProdutoDetalhe,
                        CodigoPergunta = codigoWizardPergunta,
                        CodigoOpcao = item.Content.CodigoOpcaoWizardSelecionada,
                        CodigoProdutoDetalhe = item.Content.CodigoProdutoDetalhe,
                        Descricao = item.Content.NomeProduto,
                        Quantidade = item.Content.Quantidade,
                    };
                    listaRespostas.Add(resposta);
                }
                
                foreach(var grupo in estrutura.Filhos)
                {
                    codigoWizardPergunta = null;
                    if (grupo.Content.Item.CodigoOpcaoWizardSelecionada != null)
                    {
                        var wizardResposta = Options.Unit.WizardOpcao.Find(grupo.Content.Item.CodigoOpcaoWizardSelecionada.Value);
                        codigoWizardPergunta = wizardResposta.CODIGOWIZARDPERGUNTA;
                    }

                    // Only child group item entries carry CodigoItem. Free-text and complement
                    // entries leave it unset.
                    resposta = new RespostasEscolhidasEdicao
                    {
                        CodigoDetalhePai = estrutura.Principal.Item.CodigoProdutoDetalhe,
                        CodigoPergunta = codigoWizardPergunta,
                        CodigoOpcao = grupo.Content.Item.CodigoOpcaoWizardSelecionada,
                        CodigoProdutoDetalhe = grupo.Content.Item.CodigoProdutoDetalhe,
                        Descricao = grupo.Content.Item.NomeProduto,
                        Quantidade = grupo.Content.Item.Quantidade,
                        CodigoItem = grupo.Content.Item.Codigo,
                    };
                    listaRespostas.Add(resposta);

                    // The child's free-text entries and complements name the child's product
                    // detail as CodigoDetalhePai, not the principal's.
                    respostas = grupo.Content.Item.Observacao.Livre.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < respostas.Length; i++)
                    {
                        resposta = new RespostasEscolhidasEdicao
                        {
                            CodigoDetalhePai = grupo.Content.Item.CodigoProdutoDetalhe,
                            Descricao = respostas[i].Trim(),
                        };
                        listaRespostas.Add(resposta);
                    }

                    foreach (var item in grupo.Content.Complementos)
                    {
                        codigoWizardPergunta = null;
                        if (item.Content.CodigoOpcaoWizardSelecionada != null)
                        {
                            var wizardResposta = Options.Unit.WizardOpcao.Find(item.Content.CodigoOpcaoWizardSelecionada.Value);
                            codigoWizardPergunta = wizardResposta.CODIGOWIZARDPERGUNTA;
                        }

                        resposta = new RespostasEscolhidasEdicao
                        {
                            CodigoDetalhePai = grupo.Content.Item.CodigoProdutoDetalhe,
                            CodigoPergunta = codigoWizardPergunta,
                            CodigoOpcao = item.Content.CodigoOpcaoWizardSelecionada,
                            CodigoProdutoDetalhe = item.Content.CodigoProdutoDetalhe,
                            Descricao = item.Content.NomeProduto,
                            Quantidade = item.Content.Quantidade,
                        };
                        listaRespostas.Add(resposta);
                    }
                }
                
                return new ListResponse<RespostasEscolhidasEdicao>(listaRespostas);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Any exception discards the partly built list and returns an exception response.
                return new ListResponse<RespostasEscolhidasEdicao>(ex);
            }
        }

        public SingleResponse<ResumoItens> SelecionarResumoItens(int codPedido)
        {
            try
            {
                var result = Options.CmdUnit.PedidoItemCmd.SelecionarResumo(codPedido);

                return new SingleResponse<ResumoItens>(result);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ResumoItens>(ex);
            }
        }

        public SingleResponse<decimal> SomarItensPrincipais(int codPedido)
        {
            try
            {
                var result = Options.CmdUnit.PedidoItemCmd.SomarItensPrincipais(codPedido);

                // GetValueOrDefault turns a null sum from the repository into 0.
                return new SingleResponse<decimal>(result.GetValueOrDefault());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<decimal>(ex);
            }
        }

        /// <summary>
        /// Builds one predicate over ITENSPEDIDO by And-combining filters on Codigo, CodigoPedido
        /// and ExcluidoEm. Filters on any other column are skipped. With an empty list, or with no
        /// recognised column, the result is null.
        /// </summary>
        private Expression<Func<CALVONO.Consumer.Data.Entities.ITENSPEDIDO, bool>> CriarFiltroPesquisa(List<Consumer.Abstractions.Data.Filters.IFilterItem> filtros)
        {
            Expression<Func<CALVONO.Consumer.Data.Entities.ITENSPEDIDO, bool>> exp = null;
            var exCod = new PedidoItemExpressao();

            foreach (var item in filtros)
            {
                Expression<Func<CALVONO.Consumer.Data.Entities.ITENSPEDIDO, bool>> expTemp = null;

                if (item.Column == PedidoItemColunas.Codigo)
                    expTemp = exCod.CriarCodigo(item);
                else if (item.Column == PedidoItemColunas.CodigoPedido)
                    expTemp = exCod.CriarCodigoPedido(item);                
                else if (item.Column == PedidoItemColunas.ExcluidoEm)
                    expTemp = exCod.CriarExcluidoEm(item);

                if (expTemp != null)
                    exp = exp.And(expTemp);
            }

            return exp;
        }
    }
}
