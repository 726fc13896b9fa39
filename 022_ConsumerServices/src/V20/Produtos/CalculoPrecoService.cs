/*
 * Works out the prices of one order item. SelecionarPreco loads the product detail and starts from
 * its stored sale and cost prices. It then fills a promotional price from one of three private
 * helpers, depending on the item: the combo option price, the wizard option price, or an active
 * promotion found through the promotion service. Each public method catches any exception, writes
 * it to the logger when one is set, and returns it inside the response instead of throwing. All
 * entity reads go through the Options.Unit repositories inherited from ServiceUnit.
 */
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.CalculoPrecoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.V20.Produtos
{
    public class CalculoPrecoService : ServiceUnit, ICalculoPrecoService
    {
        #region métodos privados

        /// <summary>
        /// Prices one component of a combo. It uses the option price set for this product inside
        /// the parent combo, or the product's own sale price when no option row is found, and
        /// divides it by the quantity. For example, PRECONOCOMBO 20 with Quantidade 4 gives 5
        /// before TruncarValor, while a quantity of 1 or less leaves 20 as it is.
        /// </summary>
        private decimal CalcularPrecoVendaComboInterno(ItemModel item, int? codProdutoDetalhePai)
        {
            // Combo options are looked up by parent and child code together, so without the parent
            // code there is nothing to search.
            if (!codProdutoDetalhePai.HasValue)
            {
                throw new RuleValidationException($"É necessário informar o código do produto pai do item do combo: {item.CodigoProdutoDetalhe}");
            }

            var prodDet = Options.Unit.ProdutoDetalhe.Selecionar(item.CodigoProdutoDetalhe);
            if (prodDet == null)
            {
                throw new DBKeyNotFoundException(item.CodigoProdutoDetalhe.ToString());
            }
            var itemOpcao = Options.Unit.ComboItemOpcao.SelecionarOpcaoCombo(codProdutoDetalhePai.Value, item.CodigoProdutoDetalhe);
            // A missing option row makes the null-conditional yield null, so the fallback to the
            // product's own sale price applies.
            var valorVenda = itemOpcao?.PRECONOCOMBO ?? prodDet.PRECOVENDA;
            if (item.Quantidade > 1m)
            {
                valorVenda = valorVenda / item.Quantidade;
            }
            return valorVenda.TruncarValor();
        }

        /// <summary>
        /// For Desconto, ValorQtdPromocional percent is subtracted from the base price: base 50
        /// with 10 gives 50 - 5 = 45, and 100 or more drops to zero or below and becomes 0.01. For
        /// PercentualReajuste, ValorQtdPromocional itself becomes the price and precoBase is not
        /// used. Any other type returns the initial 0.01. A missing value counts as 0, so a
        /// Desconto without a value returns the base price.
        /// </summary>
        private decimal CalcularPrecoVendaPromoInterno(PromocaoAtiva promo, decimal precoBase)
        {
            var precoVenda = 0.01M;
            switch (promo.TipoPromo)
            {
                case TiposPromocao.Desconto:
                    precoVenda = precoBase - (precoBase * promo.ValorQtdPromocional.GetValueOrDefault()) / 100m;
                    precoVenda = precoVenda.TruncarValor();
                    if (precoVenda <= 0)
                    {
                        precoVenda = 0.01M;
                    }
                    break;

                case TiposPromocao.PercentualReajuste:
                    precoVenda = promo.ValorQtdPromocional.GetValueOrDefault();
                    precoVenda = precoVenda.TruncarValor();
                    if (precoVenda <= 0)
                    {
                        precoVenda = 0.01M;
                    }
                    break;
            }
            return precoVenda;
        }

        /// <summary>
        /// Starts from the price already on the item. It swaps in the wizard option's PRECOPROMO
        /// only while neither the option nor its question carries a DATADELETE. SelecionarPreco
        /// calls it only when CodigoOpcaoWizardSelecionada has a value.
        /// </summary>
        private decimal? CalcularPrecoVendaWizardInterno(ItemModel item)
        {
            var precoVendaWizard = item.ValorUnitario;

            var opcaoWizard = Options.Unit.WizardOpcao.Find(item.CodigoOpcaoWizardSelecionada.Value);
            if (opcaoWizard == null)
            {
                throw new DBKeyNotFoundException(item.CodigoOpcaoWizardSelecionada.ToString());
            }

            if (!opcaoWizard.DATADELETE.HasValue && !opcaoWizard.WIZARDPERGUNTAS.DATADELETE.HasValue)
            {
                precoVendaWizard = opcaoWizard.PRECOPROMO;
            }

            return precoVendaWizard;
        }

        #endregion métodos privados

        #region IPrecosService

        /// <summary>
        /// The combo check comes first and the wizard check second. The promotion lookup runs only
        /// when neither applies. PrecoVendaPromocional stays null when no branch sets it, for
        /// example when no promotion is active.
        /// </summary>
        public SingleResponse<PrecosItemModel> SelecionarPreco(ItemModel item, int? codProdutoDetalhePai)
        {
            try
            {
                var prodDet = Options.Unit.ProdutoDetalhe.Selecionar(item.CodigoProdutoDetalhe);
                if (prodDet == null)
                {
                    throw new DBKeyNotFoundException(item.CodigoProdutoDetalhe.ToString());
                }

                // A null stored cost is reported as 0.
                var retorno = new PrecosItemModel { PrecoCusto = prodDet.PRECOCUSTO.GetValueOrDefault(), PrecoVenda = prodDet.PRECOVENDA };

                if (item.TipoItem == PedidoItemTipos.ItemCombo)
                {
                    retorno.PrecoVendaPromocional = this.CalcularPrecoVendaComboInterno(item, codProdutoDetalhePai);
                }
                else if (item.CodigoOpcaoWizardSelecionada.HasValue)
                {
                    var valor = this.CalcularPrecoVendaWizardInterno(item);
                    if (valor != null)
                    {
                        retorno.PrecoVendaPromocional = valor.Value;
                    }
                }
                else
                {
                    var srvPromo = SrvFactory.CriarPromocaoService(Options);
                    // Promotions are looked up per order origin, and items without an origin are
                    // priced as Manual orders.
                    var origem = item.OrigemEnum ?? PedidoOrigens.Manual;
                    var promoResp = srvPromo.VerificarPromocaoAtiva(item.CodigoProdutoDetalhe, origem);
                    // A failed lookup response is turned into an exception here, so it ends in the
                    // catch below rather than being read as "no promotion".
                    promoResp.ThrowWhenFalse();

                    // verificar se tem promoção para a origem do pedido
                    var promo = promoResp.Model;
                    // Only the two promotion types that CalcularPrecoVendaPromoInterno prices set
                    // a promotional price and promotion code; any other type leaves only the base
                    // prices.
                    if (promo != null && (promo.TipoPromo == TiposPromocao.Desconto || promo.TipoPromo == TiposPromocao.PercentualReajuste))
                    {
                        var precoVendaPromo = this.CalcularPrecoVendaPromoInterno(promo, retorno.PrecoVenda);
                        // aplicar nova tabela de preços a partir da promoção do produto
                        retorno.PrecoVendaPromocional = precoVendaPromo;
                        retorno.CodigoPromocao = promo.Codigo;
                    }
                }

                // Clamping runs after every branch, so a negative price from the database or from
                // a wizard option comes out as 0. Comparing a null promotional price with 0 is
                // false, so a null stays null.
                if (retorno.PrecoVenda < 0)
                {
                    retorno.PrecoVenda = 0;
                }
                retorno.PrecoVenda = retorno.PrecoVenda.TruncarValor();
                if (retorno.PrecoVendaPromocional < 0)
                {
                    retorno.PrecoVendaPromocional = 0;
                }
                if (retorno.PrecoVendaPromocional != null)
                {
                    retorno.PrecoVendaPromocional = retorno.PrecoVendaPromocional.Value.TruncarValor();
                }

                return new SingleResponse<PrecosItemModel>(retorno);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PrecosItemModel>(ex);
            }
        }

        /// <summary>
        /// Returns the stored cost, 0 when that cost is null, or the not-found exception inside the
        /// response.
        /// </summary>
        public SingleResponse<decimal?> SelecionarPrecoCusto(int codProdutoDetalhe)
        {
            try
            {
                var prodDet = Options.Unit.ProdutoDetalhe.Selecionar(codProdutoDetalhe);
                if (prodDet == null)
                {
                    throw new DBKeyNotFoundException(codProdutoDetalhe);
                }
                return new SingleResponse<decimal?>(prodDet.PRECOCUSTO.GetValueOrDefault());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<decimal?>(ex);
            }
        }

        #endregion IPrecosService

        #region métodos publicos

        /// <summary>
        /// Exposes the promotion price rule to other callers and returns any exception inside the
        /// response.
        /// </summary>
        public SingleResponse<decimal> CalcularPrecoVendaPromo(PromocaoAtiva promo, decimal precoBase)
        {
            try
            {
                return new SingleResponse<decimal>(this.CalcularPrecoVendaPromoInterno(promo, precoBase));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<decimal>(ex);
            }
        }

        #endregion métodos publicos

    }
}
