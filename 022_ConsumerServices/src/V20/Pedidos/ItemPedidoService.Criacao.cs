/*
 * Adds order items with their children, stock exits and campaign redemptions. Adicionar first
 * normalizes the top item's origin, cost, unit price and promotion according to its type. It can
 * then expand the structure into a list through the promotion adjusters. AdicionarListaInterna
 * handles each structure in turn: campaign adjustment, optional value calculation, then insertion
 * through AdicionarEstruturaInternal, ProcessarItemInternal and AdicionarItemInternal, which write
 * one ITENSPEDIDO row per item and post a stock exit for each. The result is the code of the first
 * structure's main item. CriarFilhosCombo and CriarFilho build child item models for combos and
 * for split-size parts.
 */
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Extensions;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Services.All;
using Consumer.Services.V20.Fiscal;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using Consumer.Services.V20.Promocoes;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using ItemPedidoModels = Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels;
using Consumer.Common.Misc.Sequences;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region CRIACAO ITENS

        /// <summary>
        /// Adds one ITEMPEDIDOFICHA row per deselected entry, using each entry's Chave as the
        /// product detail. An empty list adds nothing. A validation failure throws midway, and rows
        /// already passed to Add for earlier entries are not undone here.
        /// </summary>
        private void AdicionarItensFichaInternal(int codItemPedido, int codUsuario, List<ItemExibicaoInt32> itensFichaDesmarcados)
        {
            ITEMPEDIDOFICHA itemPedidoficha;
            // Read once before the loop, so every row of this call carries the same DATAINSERT.
            var momento = Options.Unit.Db.ObterDataHoraServidor();
            foreach (var itemFichaDesmarcado in itensFichaDesmarcados)
            {
                itemPedidoficha = new ITEMPEDIDOFICHA()
                {
                    CODIGOITEMPEDIDO = codItemPedido,
                    CODIGOCOLABORADOR = codUsuario,
                    CODIGOPRODUTODETALHE = itemFichaDesmarcado.Chave,
                    DATAINSERT = momento
                };

                itemPedidoficha.GetValidationResponse().ThrowWhenFalse();
                Options.Unit.ItemPedidoFicha.Add(itemPedidoficha);
            }
        }

        /// <summary>
        /// Links the new item to its chosen wizard option, validating the row before it is added.
        /// </summary>
        private void AdicionarOpcaoWizardInternal(int codItemPedido, int codOpcaoWizard)
        {
            var itemPedidoOpcao = new ITEMPEDIDOWIZARDOPCAO()
            {
                CODIGOITEMPEDIDO = codItemPedido,
                CODIGOWIZARDOPCAO = codOpcaoWizard
            };

            itemPedidoOpcao.GetValidationResponse().ThrowWhenFalse();
            Options.Unit.ItemPedidoWizardOpcao.Add(itemPedidoOpcao);
        }

        /// <summary>
        /// Validates the model and requires the product detail to exist. It computes the exempted
        /// ICMS, builds and validates the ITENSPEDIDO row, and adds it. It then attaches the wizard
        /// option and ficha rows using the new code. Returns that code. Errors are logged and
        /// rethrown, so the caller's handlers still receive them.
        /// </summary>
        private int AdicionarItemInternal(int codPedido, ItemPedidoModels.NovoItemParam param, ItemPedidoModels.ItemModel item, int? codItemPai)
        {
            try
            {
                item.GetValidationResponse().ThrowWhenFalse();

                var prodDetalhe = Options.Unit.ProdutoDetalhe.Find(item.CodigoProdutoDetalhe);
                if (prodDetalhe == null)
                {
                    throw new RuleValidationException($"Não encontrado");
                }

                var detalhes = item.FormatarObservacao();

                // The exempted ICMS is based on the product code and the item total. A failure
                // throws before any row is added.
                var resIcms = RetornarIcmsDesoneradoItem(codPedido, prodDetalhe.CODIGOPRODUTO, item.ValorTotal);
                resIcms.ThrowWhenFalse();

                var itemPedido = new ITENSPEDIDO
                {
                    IMPRESSO = OpcoesSN.Nao,
                    JUNCAOMESA = OpcoesSN.Nao,
                    CODIGOPEDIDO = codPedido,
                    CODIGOCOLABORADOR = item.CodigoColaborador ?? param.CodigoColaborador,
                    CODIGOPAI = codItemPai,
                    CODIGOITEMPEDIDOTIPO = (int)item.TipoItem,
                    CODIGOPEDIDOORIGEM = 1,
                    CODIGOPRODUTODETALHE = item.CodigoProdutoDetalhe,
                    NOMEPRODUTO = item.NomeProduto,
                    QUANTIDADE = item.Quantidade,
                    PRECOCUSTO = item.PrecoCusto,
                    VALORUNITARIO = item.ValorUnitario,
                    VALORITEM = item.ValorItem,
                    VALORCOMPLEMENTO = item.ValorComplemento,
                    VALORFILHO = item.ValorFilho,
                    VALORTOTAL = item.ValorTotal,
                    VALORICMSDESON = resIcms.Model.N28a_vICMSDeson,
                    ICMSDESONDESCNF = resIcms.Model.N28_ICMSDesonDescNF,
                    CODIGOITEMORIGEM = item.CodigoItemOrigem
                };

                // Origin precedence is the item's OrigemEnum, then param.Origem. With neither, the
                // item keeps origin 1.
                if (item.OrigemEnum != null)
                {
                    itemPedido.CODIGOPEDIDOORIGEM = (int)item.OrigemEnum.Value;
                }
                else if (param.Origem != null)
                {
                    itemPedido.CODIGOPEDIDOORIGEM = (int)param.Origem.Value;
                }

                itemPedido.DATAHORACADASTRO = Options.Unit.Db.ObterDataHoraServidor();
                itemPedido.DETALHES = detalhes.LadoEsquerdo(255);
                // An empty details value is swapped for Siglas.NaoDefinido only so validation sees
                // a non-empty value. The check after validation turns it back into "" before the
                // row is added.
                if (itemPedido.DETALHES == "")
                {
                    itemPedido.DETALHES = Siglas.NaoDefinido;
                }

                // The promotion is looked up by code and attached to the item's PROMOCAO
                // collection.
                if (item.CodigoPromocao != null)
                {
                    var promocao = Options.Unit.Promocao.Find(item.CodigoPromocao.Value);
                    itemPedido.PROMOCAO.Add(promocao);
                }

                if (param.JuncaoMesa)
                {
                    itemPedido.JUNCAOMESA = OpcoesSN.Sim;
                }

                // Compared with true, so anything other than true leaves IMPRESSO as Nao.
                if (item.ImpressaoRealizada == true)
                {
                    itemPedido.IMPRESSO = OpcoesSN.Sim;
                }

                itemPedido.GetValidationResponse().ThrowWhenFalse();
                if (itemPedido.DETALHES == Siglas.NaoDefinido)
                {
                    itemPedido.DETALHES = "";
                }

                // Add returns the new item code. The wizard option and ficha rows below depend on
                // it, so they must come after this call.
                var codItem = Options.Unit.PedidoItem.Add(itemPedido);

                if (item.CodigoOpcaoWizardSelecionada != null)
                {
                    AdicionarOpcaoWizardInternal(codItem, item.CodigoOpcaoWizardSelecionada.Value);
                }

                if (item.ItensFichaRemocao != null)
                {
                    AdicionarItensFichaInternal(codItem, param.CodigoUsuario, item.ItensFichaRemocao);
                }

                return codItem;
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                throw;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                throw;
            }

        }

        /// <summary>
        /// Inserts a group's main item under codItemPai. It then inserts each complemento as a
        /// child of that main item and posts a stock exit right after each insertion. A null
        /// Complementos means only the main item is written. Returns the main item's code.
        /// </summary>
        private int ProcessarItemInternal(int codPedido, ItemPedidoModels.NovoItemParam param, ItemPedidoModels.ItemGrupoModel item, int? codItemPai)
        {
            int codItem;
            int idFilho;

            #region VERIFICAR_ESTOQUE
            // A single parameter object carrying only the user code is reused for every stock exit
            // in this group.
            var paramLanc = new LancamentoEstoqueParam()
            {
                CodigoUsuario = param.CodigoUsuario
            };
            #endregion

            #region ADICIONAR_PRINCIPAL
            codItem = AdicionarItemInternal(codPedido, param, item.Item, codItemPai);
            // The stock exit is keyed by the new item code, so it can only follow the insertion. A
            // failed exit throws and stops the group.
            srvEstoque.LancarSaida(codItem, paramLanc).ThrowWhenFalse();
            #endregion

            #region ADICIONAR_FILHOS
            if (item.Complementos != null)
            {
                foreach (var complemento in item.Complementos)
                {
                    idFilho = AdicionarItemInternal(codPedido, param, complemento.Content, codItem);
                    srvEstoque.LancarSaida(idFilho, paramLanc).ThrowWhenFalse();
                }
            }
            #endregion

            return codItem;

        }

        /// <summary>
        /// Writes one structure. The principal group goes under elemento.CodigoItemPai, and every
        /// filho group goes under the principal's code. Example: principal P with complemento C,
        /// and filho F with complemento D, yields P (parent CodigoItemPai), C (parent P), F (parent
        /// P) and D (parent F).
        /// </summary>
        private int AdicionarEstruturaInternal(int codPedido, ItemPedidoModels.NovoItemParam param, ItemPedidoModels.ItemEstruturaModel elemento)
        {
            int codItem;
            var principal = elemento.Principal;

            #region ADICIONAR_PRINCIPAL
            codItem = ProcessarItemInternal(codPedido, param, principal, elemento.CodigoItemPai);
            #endregion

            #region ADICIONAR_FILHOS
            foreach (var filho in elemento.Filhos)
            {
                ProcessarItemInternal(codPedido, param, filho.Content, codItem);
            }
            #endregion

            return codItem;
        }

        /// <summary>
        /// Inserts the structures in order and returns the code of the first one's main item. The
        /// result is null only when the list is empty.
        /// </summary>
        private int? AdicionarListaInterna(int codPedido, ItemPedidoModels.NovoItemParam param, List<ItemPedidoModels.ItemEstruturaModel> lista)
        {
            int? codItemPrincipal = null;
            int codItem;
            
            ItemPedidoModels.ItemEstruturaModel estrutura;
            for (int i = 0; i < lista.Count; i++)
            {
                estrutura = lista[i];
                
                #region CAMPANHA
                bool temContato = false;
                // The flag is kept separately because the adjustment below may replace the
                // estrutura reference.
                if (estrutura.CodigoCampanhaContato != null)
                {
                    temContato = true;
                    estrutura = AjustarCampanhaElementoInternal(codPedido, estrutura);
                }
                #endregion

                #region CALCULO_VALORES
                // When requested, the structure's values are calculated first and then summed. The
                // summed result is what gets inserted.
                if (param.CalculaValorItem)
                {
                    estrutura = this.CalcularEstruturaGenericaInternal<ItemPedidoModels.ItemEstruturaModel, ItemPedidoModels.ItemGrupoModel, ItemPedidoModels.ItemModel>(estrutura);
                    estrutura = SomarEstruturaInternal(estrutura);
                }
                #endregion

                codItem = AdicionarEstruturaInternal(codPedido, param, estrutura);
                // Only the first structure's main item becomes the returned code.
                if (i == 0)
                {
                    codItemPrincipal = codItem;
                }

                #region VINCULAR_CAMPANHA
                // The redemption needs the inserted item code, so it runs after insertion. It asks
                // for balance validation, and a failure throws and stops the remaining structures.
                if (temContato)
                {
                    var paramResgatar = new LancarResgateItemParam()
                    {
                        ValidarSaldo = true,
                        CodigoItemPedido = codItem
                    };
                    srvCampanha.LancarResgateItem(estrutura.CodigoCampanhaContato.Value, paramResgatar)
                        .ThrowWhenFalse();
                }

                #endregion
            }

            return codItemPrincipal;
        }

        /// <summary>
        /// Public entry for adding an item structure to an order. Adjustments are applied to the
        /// principal item in place before insertion. Any failure is logged and returned as an error
        /// response instead of thrown.
        /// </summary>
        public SingleResponse<int> Adicionar(int codPedido, ItemPedidoModels.NovoItemParam param, ItemPedidoModels.ItemEstruturaModel estrutura)
        {
            try
            {
                #region TRATAMENTOS_CONFORME_PARAM
                // Only the principal item gets a default here, Sistema when the parameter has
                // none. Children fall back to param.Origem, or to origin 1, inside
                // AdicionarItemInternal.
                if (estrutura.Principal.Item.OrigemEnum == null)
                {
                    estrutura.Principal.Item.OrigemEnum = param.Origem ?? PedidoOrigens.Sistema;
                }

                // For combo or custom-size types, the cost is zeroed and the unit price cleared
                // before insertion.
                if (PedidoItemFuncoes.VerificarComboOuTamanhoPersonalizado(estrutura.Principal.Item.TipoItem))
                {
                    estrutura.Principal.Item.PrecoCusto = decimal.Zero;
                    estrutura.Principal.Item.ValorUnitario = null;
                }

                if (estrutura.Principal.Item.TipoItem == PedidoItemTipos.NovoTamanhoPersonalizado)
                {
                    estrutura.Principal.Item.RemoverPromocao(true);
                }
                #endregion
                
                List<ItemPedidoModels.ItemEstruturaModel> lista = null;

                #region AJUSTAR_PROMOCAO
                // Promotions are adjusted only for Produto, Combo and NovoTamanhoPersonalizado
                // items. They are skipped when the parameter says to ignore them.
                if (!param.Valor.IgnorarPromocao)
                {
                    if (estrutura.Principal.Item.TipoItem == PedidoItemTipos.Produto ||
                        estrutura.Principal.Item.TipoItem == PedidoItemTipos.Combo)
                    {
                        lista = AjustarPromocaoProdutoInternal(codPedido, estrutura);
                    }
                    else if (estrutura.Principal.Item.TipoItem == PedidoItemTipos.NovoTamanhoPersonalizado)
                    {
                        lista = AjustarPromocaoProdutoTamahoPersonalizadoInternal(codPedido, estrutura);
                    }
                }
                #endregion

                #region INSERIR_LISTA_ITENS
                // The structure is inserted on its own when no adjuster ran or when an adjuster
                // returned null.
                if (lista == null)
                {
                    lista = new List<ItemPedidoModels.ItemEstruturaModel>() { estrutura };
                }

                int? codItemPrincipal = AdicionarListaInterna(codPedido, param, lista);

                // Only an empty list from an adjuster leaves this null, which is reported as a
                // rule failure.
                if (codItemPrincipal == null)
                {
                    throw new RuleValidationException($"Não foi possível adicionar o item {estrutura.Principal.Item.CodigoProdutoDetalhe}");
                }
                #endregion

                return new SingleResponse<int>(codItemPrincipal.Value);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }
        #endregion

        #region SUB-METODOS
        /// <summary>
        /// Builds one Complemento group per combo entry and splits PrecoNoCombo over its quantity.
        /// When an even split is impossible, an extra one-unit line absorbs the remainder. Any
        /// exception is logged and returned as an error response.
        /// </summary>
        public ListResponse<ItemPedidoModels.ItemGrupoModel> CriarFilhosCombo(List<ComboItemInfo> filhos)
        {
            var complementos = new List<ItemPedidoModels.ItemGrupoModel>();
            try
            {
                ItemPedidoModels.ItemGrupoModel grupoModel;
                ItemPedidoModels.ItemModel model;
                ItemPedidoModels.ItemModel modelExtra;
                decimal vl;
                decimal vlCalc;
                decimal vlDif;

                foreach (var item in filhos)
                {
                    modelExtra = null;
                    model = new ItemPedidoModels.ItemModel()
                    {
                        TipoItem = PedidoItemTipos.Complemento,
                        CodigoProdutoDetalhe = item.CodigoProdutoDetalhe,
                        NomeProduto = item.NomeProdutoDetalhe,
                        Quantidade = item.Quantidade,
                        Observacao = new ItemPedidoModels.ItemObservacaoModel()
                    };

                    #region CALCULAR_VALOR
                    vl = item.PrecoNoCombo;
                    // Quantities of one or less take the whole PrecoNoCombo as unit value.
                    // Example: price 9 and quantity 3 give unit value 3, and 3 × 3 = 9, so no
                    // extra line is made.
                    if (model.Quantidade > decimal.One)
                    {
                        vl = item.PrecoNoCombo / item.Quantidade;
                        vl = vl.TruncarValor();
                        vlCalc = vl * item.Quantidade;
                        vlDif = item.PrecoNoCombo - vlCalc;

                        // When the truncated unit value u does not rebuild the price, the main
                        // line shrinks by one unit. With quantity 3 and price 10, the main line
                        // becomes quantity 2 at u, and a clone of quantity 1 gets 10 − 2u,
                        // truncated.
                        if (vlCalc != item.PrecoNoCombo)
                        {
                            model.Quantidade -= 1;
                            vlCalc = vl * model.Quantidade;
                            vlDif = (item.PrecoNoCombo - vlCalc).TruncarValor();
                            // The clone is taken before the main line's unit value is set on the
                            // next lines. For that reason the clone's quantity and unit value are
                            // assigned explicitly.
                            modelExtra = model.Clone();
                            modelExtra.Quantidade = 1;
                            modelExtra.ValorUnitario = vlDif;
                        }
                    }
                    model.ValorUnitario = vl;
                    #endregion

                    grupoModel = new ItemPedidoModels.ItemGrupoModel(model);
                    complementos.Add(grupoModel);

                    // The remainder line is added right after its main line.
                    if (modelExtra != null)
                    {
                        grupoModel = new ItemPedidoModels.ItemGrupoModel(modelExtra);
                        complementos.Add(grupoModel);
                    }
                }

                return new ListResponse<ItemPedidoModels.ItemGrupoModel>(complementos);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemPedidoModels.ItemGrupoModel>(ex);
            }
        }

        /// <summary>
        /// Returns a TamanhoComplemento group for the product. It reuses the group in existentes
        /// that has the same product detail code, or else creates a new group with an empty
        /// complement list. A new group is not added to existentes. A reused group is changed in
        /// place.
        /// </summary>
        private ItemPedidoModels.ItemGrupoModel CriarFilho(List<ItemPedidoModels.ItemGrupoModel> existentes, int qtdPartes, decimal qtdItem, IProdutoDetalheVendaInfo produto)
        {
            var philho = existentes.Where(r => r.Item.CodigoProdutoDetalhe == produto.Codigo)
                .FirstOrDefault();

            var nova = philho==null ? new ItemPedidoModels.ItemGrupoModel()
            {
                Item = new ItemPedidoModels.ItemModel()
                {
                    TipoItem = PedidoItemTipos.TamanhoComplemento,
                    CodigoProdutoDetalhe = produto.Codigo
                },
                Complementos = new SequenceList32<ItemPedidoModels.ItemModel>()
            }:philho;
            // Example: qtdPartes 2 and product name "X" give "1/2 X".
            nova.Item.NomeProduto = $"1/{qtdPartes} {produto.Nome}";
            nova.Item.Quantidade = qtdItem;

            // A reused group gets its own promotion code applied again after its name and quantity
            // are overwritten.
            if(philho!=null)
            {
                if(philho.Item.CodigoPromocao!=null)
                    nova.Item.AplicarPromocao(philho.Item.CodigoPromocao.Value);
            }

            return nova;
        }
        #endregion
    }
}
