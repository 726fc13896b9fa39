/*
 * Applies active promotions and campaign pricing to order items inside the item service, and also
 * saves, loads and checks single order items. AjustarPromocaoProdutoInternal and
 * AjustarPromocaoProdutoTamahoPersonalizadoInternal look up the active promotion for each item.
 * They then pass the item to the per-type helpers (discount, value, free item, free fractional
 * item), which return adjusted clones and leave the inputs unchanged. The price and promotion
 * services come from SrvFactory in Inicializar, so Inicializar must run before any adjustment or
 * logging call. Salvar, VerificarEdicao and VerificarItemComPagamento load the entity through
 * SelecionarValidacaoInternal and turn exceptions into failed responses.
 */
using Consumer.Utils.Extensions.Logging;
using Consumer.Common.Misc.Sequences;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Geral.LogModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using Consumer.Services.Extensoes;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Responses;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService : ServiceUnit, IItemPedidoService
    {
        /// <summary>
        /// Applies a discount-type promotion. The item comes back untouched when the promotional
        /// amount, quantity or unit price is not positive, or when a promotion code is already set.
        /// </summary>
        private ItemModel AjustarPromocaoDescontoInternal(ItemModel item, PromocaoAtiva promo)
        {
            ItemModel item2 = item;

            if (promo.ValorQtdPromocional.GetValueOrDefault() <= 0) return item;
            if (item.Quantidade <= 0) return item;
            if (item.ValorUnitario <= 0) return item;
            if (item.CodigoPromocao != null) return item;

            // ThrowWhenFalse turns a failed price calculation into an exception, so no partially
            // priced item is returned.
            var preco = srvCalculoPreco.CalcularPrecoVendaPromo(promo, item.ValorUnitario.GetValueOrDefault())
                .ThrowWhenFalse().Model;

            // A clone is made only when the computed price differs. If the promotion does not
            // change the price, the caller gets the same instance back and no promotion code is
            // recorded.
            if (preco != item.ValorUnitario)
            {
                item2 = item.Clone();
                item2.ValorUnitario = preco;
                item2.AplicarPromocao(promo.Codigo);
            }

            return item2;
        }

        /// <summary>
        /// Same guards as the discount path, but for a value-type promotion. Once the guards pass,
        /// it always returns a clone with the new price and the promotion code, even if the price
        /// is unchanged.
        /// </summary>
        private ItemModel AjustarPromocaoValorInternal(ItemModel item, PromocaoAtiva promo)
        {
            if (promo.ValorQtdPromocional.GetValueOrDefault() <= 0) return item;
            if (item.Quantidade <= 0) return item;
            if (item.ValorUnitario <= 0) return item;
            if (item.CodigoPromocao != null) return item;

            var preco = srvCalculoPreco
                .CalcularPrecoVendaPromo(promo, item.ValorUnitario.GetValueOrDefault())
                .ThrowWhenFalse().Model;

            var item2 = item.Clone();
            item2.ValorUnitario = preco;
            item2.AplicarPromocao(promo.Codigo);

            return item2;
        }

        /// <summary>
        /// Splits an item for a free-item promotion. It returns null (meaning no change) when a
        /// guard fails or the promotion service allows no free units. Unlike the price paths, it
        /// does not skip items that already carry a promotion code.
        /// </summary>
        private AjustePromocaoItemModel AjustarPromocaoItemGratisInternal(int codPedido, PromocaoAtiva promo, ItemGrupoModel item)
        {
            AjustePromocaoItemModel ajuste = null;

            if (promo.ValorQtdPromocional.GetValueOrDefault() <= 0) return ajuste;
            if (item.Item.Quantidade <= 0) return ajuste;
            if (item.Item.ValorUnitario <= 0) return ajuste;

            // verifica a quantidade permitida para o produto.
            var paramVerificarPromocao = new VerificarPromocaoAplicadaParam()
            {
                Promocao = promo,
                CodigoProdutoDetalhe = item.Item.CodigoProdutoDetalhe,
                Quantidade = item.Item.Quantidade,
                TipoVerificacao = TiposVerificacao.Item,
                IgnorarItensOpcaoResposta = true
            };

            // The service decides how many of the requested units may be free for this order,
            // checked at item level and ignoring option-answer items.
            var quantidadePromo = srvPromocao.VerificarQtdPromocao(codPedido, paramVerificarPromocao)
                .ThrowWhenFalse().Model;

            if (quantidadePromo <= 0) return ajuste;

            ajuste = new AjustePromocaoItemModel();
            // preço de venda do item promocional.
            var precoPromo = item.Clone();

            // When every unit is free, the single line is priced at 0.01 and tagged with the
            // promotion. Otherwise the line is split: for quantity 5 with 2 free, Principal keeps
            // 3 units at the original price and a second line with 2 units at 0.01 goes into
            // Promocoes.
            if (quantidadePromo == item.Item.Quantidade)
            {
                precoPromo.Item.ValorUnitario = 0.01M;
                precoPromo.Item.AplicarPromocao(promo.Codigo);
            }
            else
            {
                // obtém a quantidade pelo preço original.
                precoPromo.Item.Quantidade -= quantidadePromo;

                var precoNormal = item.Clone();
                precoNormal.Item.AplicarPromocao(promo.Codigo);
                precoNormal.Item.Quantidade = quantidadePromo;
                precoNormal.Item.ValorUnitario = 0.01M;

                ajuste.Promocoes.Add(precoNormal);
            }

            ajuste.Principal = precoPromo;

            return ajuste;
        }

        /// <summary>
        /// Prices a fractional item at 0.01 when its subgroup is still allowed a free unit. Items
        /// that are not fractional, or have no promotional amount, come back as the same instance.
        /// </summary>
        private ItemGrupoModel AjustarPromocaoItemGratisFracionadoInternal(int codPedido, PromocaoAtiva promo, ItemGrupoModel item)
        {
            if (promo.ValorQtdPromocional.GetValueOrDefault() <= 0) return item;
            if (item.Item.TipoItem != PedidoItemTipos.Fracionado) return item;

            // verifica a quantidade permitida para o produto.
            var paramVerificarPromocao = new VerificarPromocaoAplicadaParam()
            {
                Promocao = promo,
                CodigoProdutoDetalhe = item.Item.CodigoProdutoDetalhe,
                Quantidade = 1,
                TipoVerificacao = TiposVerificacao.Subgrupo,
                IgnorarItensOpcaoResposta = true
            };

            // The service is asked about one unit at subgroup level, so the whole fractional item
            // becomes free or none of it does.
            var subgrupoPermitido = srvPromocao.VerificarQtdPromocao(codPedido, paramVerificarPromocao)
                .ThrowWhenFalse().Model;

            if (subgrupoPermitido < 1) return item;

            // preço de venda do item promocional
            var itemPromocao = item.Clone();
            itemPromocao.Item.ValorUnitario = 0.01M;
            itemPromocao.Item.AplicarPromocao(promo.Codigo);

            return itemPromocao;
        }

        /// <summary>
        /// Works on a clone of the structure and returns a list whose first element is always the
        /// adjusted structure. For free-item promotions, the list then holds one extra structure
        /// per split-off promotional line.
        /// </summary>
        private List<ItemEstruturaModel> AjustarPromocaoProdutoInternal(int codPedido, ItemEstruturaModel estrutura)
        {
            var itensAjuste = new List<ItemEstruturaModel>();
            var elementoAjuste = estrutura.Clone();

            CALVONO.Consumer.Data.Entities.ITENSPEDIDO itemPedido = null;

            // Validar se existe um Item de Pedido não é de origem externa PDV
            if (elementoAjuste.Principal.Item.CodigoItemOrigem != null)
            {
                // Items carrying an origin item code are returned unchanged, wrapped in a
                // one-element list.
                itensAjuste = new List<ItemEstruturaModel> { elementoAjuste };
                return itensAjuste;
            }

            if (elementoAjuste.Principal.Item.Quantidade <= 0 ||
                elementoAjuste.Principal.Item.ValorUnitario <= 0)
            {
                itensAjuste = new List<ItemEstruturaModel> { elementoAjuste };
                return itensAjuste;
            }

            // A child item is adjusted only when its parent is a custom-size item. A missing
            // parent raises DBKeyNotFoundException, and a parent of any other type leaves the
            // child as it is.
            if (elementoAjuste.CodigoItemPai != null)
            {
                itemPedido = Options.Unit.PedidoItem.Find(elementoAjuste.CodigoItemPai.Value);

                if (itemPedido == null)
                    throw new DBKeyNotFoundException(elementoAjuste.CodigoItemPai.ToString());

                if (itemPedido.CODIGOITEMPEDIDOTIPO != (int?)PedidoItemTipos.TamanhoPersonalizado)
                {
                    itensAjuste = new List<ItemEstruturaModel> { elementoAjuste };
                    return itensAjuste;
                }
            }

            // verifica se existe promoção de preco ativa com a origem do item
            var origem = elementoAjuste.Principal.Item.OrigemEnum ?? PedidoOrigens.PDV;
            var promo = srvPromocao.VerificarPromocaoAtiva(
                    elementoAjuste.Principal.Item.CodigoProdutoDetalhe,
                    origem)
                .ThrowWhenFalse().Model;

            // promoção não localizada, apenas retorna o item original.
            if (promo == null)
            {
                itensAjuste = new List<ItemEstruturaModel> { elementoAjuste };
                return itensAjuste;
            }

            itensAjuste = new List<ItemEstruturaModel>();

            if (promo.TipoPromo == TiposPromocao.Desconto)
            {
                // Discount and value promotions are applied only to items without a promotion
                // code, so calling this again does not discount twice.
                if (elementoAjuste.Principal.Item.CodigoPromocao == null)
                {
                    elementoAjuste.Principal.Item = AjustarPromocaoDescontoInternal(
                        elementoAjuste.Principal.Item, promo);
                }
            }
            else if (promo.TipoPromo == TiposPromocao.Valor)
            {
                if (elementoAjuste.Principal.Item.CodigoPromocao == null)
                {
                    elementoAjuste.Principal.Item = AjustarPromocaoValorInternal(
                        elementoAjuste.Principal.Item, promo);
                }
            }
            else if (promo.TipoPromo == TiposPromocao.ItemGratis)
            {
                // A null adjustment means nothing is free, so only the original structure goes
                // into the list.
                var ajuste = AjustarPromocaoItemGratisInternal(codPedido, promo, elementoAjuste.Principal);
                if (ajuste != null)
                {
                    elementoAjuste.Principal = ajuste.Principal;
                    foreach (var item in ajuste.Promocoes)
                    {
                        // Each free line is wrapped in a clone of the already-adjusted structure,
                        // copying its other members, with Principal replaced by the free line.
                        var ajuste2 = elementoAjuste.Clone();
                        ajuste2.Principal = item;
                        itensAjuste.Add(ajuste2);
                    }
                }
            }

            // Inserted at index 0 after the free lines are added, so callers can rely on the main
            // structure coming first.
            itensAjuste.Insert(0, elementoAjuste);

            return itensAjuste;
        }

        /// <summary>
        /// Adjusts each child of a custom-size structure in place on a clone and returns a
        /// one-element list. Only discount and free-item promotions change a child; other promotion
        /// types leave it as it is.
        /// </summary>
        private List<ItemEstruturaModel> AjustarPromocaoProdutoTamahoPersonalizadoInternal(int codPedido, ItemEstruturaModel estrutura)
        {
            var itensAjuste = new List<ItemEstruturaModel>();
            var elementoAjuste = estrutura.Clone();

            for (var indice = 0; indice < elementoAjuste.Filhos.Count; indice++)
            {
                var elemento = elementoAjuste.Filhos[indice].Content;

                // Validar se existe um Item de Pedido não é de origem externa PDV
                if (elemento.Item.CodigoItemOrigem != null)
                    continue;

                // verifica se existe promoção de preco ativa com a origem do item
                var origem = elemento.Item.OrigemEnum ?? PedidoOrigens.PDV;
                var promo = srvPromocao.VerificarPromocaoAtiva(
                        elemento.Item.CodigoProdutoDetalhe,
                        origem)
                    .ThrowWhenFalse().Model;

                // promoção não localizada, apenas segue fluxo.
                if (promo == null)
                    continue;

                if (promo.TipoPromo == TiposPromocao.Desconto)
                {
                    if (elemento.Item.CodigoPromocao == null)
                    {
                        elemento.Item = AjustarPromocaoDescontoInternal(elemento.Item, promo);
                    }
                    else
                    {
                        // Caso a Promoção de Desconto já tenha sido aplicada, reaplica o desconto.
                        elemento.Item.AplicarPromocao(elemento.Item.CodigoPromocao.Value);
                    }
                }
                else if (promo.TipoPromo == TiposPromocao.ItemGratis)
                {
                    elemento = AjustarPromocaoItemGratisFracionadoInternal(codPedido, promo, elemento);
                }

                // Writing the content back is needed because the helpers return new instances
                // rather than changing the child.
                elementoAjuste.Filhos[indice].Content = elemento;
            }

            itensAjuste.Insert(0, elementoAjuste);

            return itensAjuste;
        }

        /// <summary>
        /// Marks a campaign prize on a clone: it appends the Ganhou suffix to the product name and
        /// sets the unit price to 0.01.
        /// </summary>
        private ItemEstruturaModel AjustarCampanhaElementoInternal(int codPedido, ItemEstruturaModel elementoParam)
        {
            var elemento = elementoParam.Clone();
            var itemPedido = elemento.Principal;

            // The suffix check keeps repeated calls from adding the suffix twice.
            if (!itemPedido.Item.NomeProduto.EndsWith(ConstantesCampanha.Ganhou))
            {
                itemPedido.Item.NomeProduto += ConstantesCampanha.Ganhou;
            }
            itemPedido.Item.ValorUnitario = 0.01M;

            elemento.Principal = itemPedido;

            return elemento;
        }

        /// <summary>
        /// Each service field is set from SrvFactory. When SrvFactory is null, the null-conditional
        /// calls leave every field null, and later adjustment, promotion and log calls would then
        /// fail.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            srvCalculoPreco = SrvFactory?.CriarCalculoPrecoService(Options);
            srvCampanha = SrvFactory?.CriarCampanhaService(Options);
            srvEstoque = SrvFactory?.CriarEstoqueService(Options);
            srvLog = SrvFactory?.CriarLogService(Options);
            srvMensagem = SrvFactory?.CriarMensagemService(Options);
            srvPromocao = SrvFactory?.CriarPromocaoService(Options);
        }

        /// <summary>
        /// Loads an order item by code and throws RuleValidationException when it does not exist.
        /// </summary>
        private CALVONO.Consumer.Data.Entities.ITENSPEDIDO SelecionarValidacaoInternal(int codItemPedido)
        {
            CALVONO.Consumer.Data.Entities.ITENSPEDIDO item;
            try
            {
                item = Options.Unit.PedidoItem.Find(codItemPedido);
            }
            catch (DbUpdateException e)
            {
                Logger?.WriteException(e);
                this.HandleFbException(SrvFactory.OrigemOperacao, e);

                // After a DbUpdateException is logged and handled, the thread blocks for 3 seconds
                // and the lookup is retried once. A second failure propagates to the caller.
                Task.Delay(TimeSpan.FromSeconds(3)).Wait();

                item = Options.Unit.PedidoItem.Find(codItemPedido);
            }

            if (item == null)
                throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codItemPedido));

            return item;
        }

        /// <summary>
        /// Writes an exclusion log entry for an item and throws if the log service reports failure.
        /// </summary>
        private void CriarLogInternal(int codPedidoItem, ExclusaoItemParam param)
        {
            var log = new NovoLogParam
            {
                CodigoItemPedido = codPedidoItem,
                CodigoUsuario = param.CodigoUsuario,
                CodigoUsuarioAdmin = param.CodigoUsuarioAdmin,
                Motivo = param.Motivo,
            };

            // An empty but non-null stock-return list adds a marker to the reason showing stock
            // was not returned. A null list leaves the reason unchanged.
            if (param.DevolucaoEstoque != null && param.DevolucaoEstoque.Count() == 0)
                log.Motivo += $"(DevolverEstoque = false)";

            srvLog.Criar(log).ThrowWhenFalse();
        }

        /// <summary>
        /// Creates or updates an item from the DTO and returns it as re-read from the repository.
        /// Validation failures and other exceptions are returned as failed responses instead of
        /// being thrown.
        /// </summary>
        public SingleResponse<PedidoItemDto> Salvar(PedidoItemDto dto)
        {
            try
            {
                dto.GetValidationResponse()
                    .ThrowWhenFalse();

                ITENSPEDIDO entidade;

                // A non-default code means an update, so the existing entity must exist or
                // SelectionarValidacaoInternal's not-found error is returned.
                if (dto.Codigo != default)
                {
                    entidade = SelecionarValidacaoInternal(dto.Codigo);
                }
                else
                {
                    entidade = new ITENSPEDIDO();
                }

                MapperItem.Map(dto, entidade);

                entidade.GetValidationResponse()
                    .ThrowWhenFalse();

                int codItemPedido;

                // The entity's code after mapping decides between Add, which supplies the new
                // code, and Modify.
                if (entidade.CODIGO == default)
                {
                    codItemPedido = Options.Unit.PedidoItem.Add(entidade);
                }
                else
                {
                    codItemPedido = entidade.CODIGO;
                    Options.Unit.PedidoItem.Modify(entidade);
                }

                // The entity is read again so the returned DTO reflects what the repository now
                // holds.
                entidade = Options.Unit.PedidoItem.Find(codItemPedido);

                if (entidade == null)
                    throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codItemPedido));

                return new SingleResponse<PedidoItemDto>(MapperItem.Map(entidade));
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<PedidoItemDto>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<PedidoItemDto>(e);
            }
        }

        /// <summary>
        /// Collects every validation message and fails with all of them together. Currently the
        /// only check is whether the item was deleted.
        /// </summary>
        public IExecutionResponse VerificarEdicao(int codPedidoItem)
        {
            try
            {
                IExecutionResponse resp;
                var mensagens = new List<string>();

                var rItem = SelecionarValidacaoInternal(codPedidoItem);

                var rVerificarExcluido = rItem.VerificarExcluido();
                if (!rVerificarExcluido.Success)
                {
                    mensagens.Add(rVerificarExcluido.ErrorMessage);
                }

                if (mensagens.Count == 0)
                {
                    resp = new ExecutionResponse();
                }
                else
                {
                    resp = new ExecutionResponse(false, "Existem validações") { ErrorMessages = mensagens };
                }

                return resp;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        /// <summary>
        /// Returns true when the item's payment check fails, meaning a failed VerificarPagamento is
        /// read as "the item has a payment". A missing item or other error gives a failed response
        /// rather than false.
        /// </summary>
        public SingleResponse<bool> VerificarItemComPagamento(int codPedidoItem)
        {
            try
            {
                var possuiPagto = false;

                var item = SelecionarValidacaoInternal(codPedidoItem);

                var resp = item.VerificarPagamento();
                if (!resp.Success)
                {
                    possuiPagto = true;
                }

                return new SingleResponse<bool>(possuiPagto);
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<bool>(e);
            }
        }
    }
}
