using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using ConfiguracaoService = Consumer.Services.Config.ConfiguracaoService;

namespace Consumer.Services.Estoque
{
    /// <summary>
    /// Stock movements of order items (ESTOQUEMOVIMENTACAO) and the current stock of the variants
    /// (PRODUTODETALHE.ESTOQUEATUAL). A sale takes the item's variant out when its stock is
    /// controlled, and each ingredient of its recipe (PRODUTOFICHA) that is controlled and was not
    /// removed from the item (ITEMPEDIDOFICHA); a return puts the same back; a stock in adds to the
    /// variant alone. Types: "S" sale, "D" return, "E" stock in. Created either with an EF context
    /// shared with the caller (the legacy services, which save and commit) or by the ServiceFactory
    /// on a unit (then each call saves).
    /// </summary>
    public class EstoqueService : ServiceUnit, IEstoqueService
    {
        private const string TipoSaida = "S";
        private const string TipoDevolucao = "D";
        private const string TipoEntrada = "E";

        private readonly ConsumerContext context;
        private EstoqueConfigLocal config;

        public EstoqueService()
        {
        }

        public EstoqueService(ILogger logger, ConsumerContext context)
        {
            Logger = logger;
            this.context = context;
        }

        /// <summary>The caller's context, else the one behind the unit of work.</summary>
        private ConsumerContext Db => context ?? (Options?.Unit as EFUnitOfWork<ConsumerContext>)?.Context;

        #region Legacy (context shared with the caller, which saves)

        /// <summary>
        /// Sale of an item (added to the context, saved or not). Returns the variants whose stock
        /// was short while negative stock is not allowed; nothing is posted for those.
        /// </summary>
        public List<ItemSemEstoque> LancarSaida(ITENSPEDIDO item, PRODUTODETALHE produtoDetalhe, int? codigoUsuario)
        {
            var faltas = new List<ItemSemEstoque>();
            var observacao = String.Format("Venda de {0}{1} do pedido {2}",
                produtoDetalhe?.PRODUTOS?.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Complemento ? "complemento " : "",
                item.NOMEPRODUTO, item.CODIGOPEDIDO);
            Movimentar(item, produtoDetalhe?.CODIGO ?? item.CODIGOPRODUTODETALHE, -Math.Abs(item.QUANTIDADE.GetValueOrDefault()), observacao, codigoUsuario, faltas);
            return faltas;
        }

        /// <summary>Returns to stock what the item took out (it is being removed).</summary>
        public void LancarDevolucao(int codigoItemPedido, string observacao, int codigoUsuario)
        {
            var item = Db.ITENSPEDIDO.Find(codigoItemPedido);
            if (item == null)
                return;
            Movimentar(item, item.CODIGOPRODUTODETALHE, Math.Abs(item.QUANTIDADE.GetValueOrDefault()), observacao, codigoUsuario, null, true);
        }

        /// <summary>
        /// Edit of an item's quantity: <paramref name="diferenca"/> is original minus current, so
        /// below zero takes the increase out of stock and above zero returns the decrease.
        /// <paramref name="exclusao"/>: the item is being removed, so the return reverses its sale.
        /// </summary>
        public List<ItemSemEstoque> LancarSaidaOuDevolucaoEditarItem(ITENSPEDIDO item, decimal diferenca, string observacao, int codigoUsuario, bool exclusao)
        {
            var faltas = new List<ItemSemEstoque>();
            if (diferenca != 0)
                Movimentar(item, item.CODIGOPRODUTODETALHE, diferenca, observacao, codigoUsuario, faltas, exclusao);
            return faltas;
        }

        #endregion

        #region IEstoqueService (unit)

        public IExecutionResponse LancarEntrada(LancamentoEstoqueEntradaParam param)
        {
            try
            {
                if (param == null || param.Quantidade == 0)
                    return new ExecutionResponse(false, "Lançamento de entrada sem produto e quantidade.");
                if (Db.PRODUTODETALHE.Find(param.CodigoProdutoDetalhe) == null)
                    return new ExecutionResponse(false, $"Produto {param.CodigoProdutoDetalhe} não localizado.");

                Movimentar(null, param.CodigoProdutoDetalhe, Math.Abs(param.Quantidade), param.Observacao, param.CodigoUsuario, null);

                Db.SaveChanges();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public SingleResponse<EstoqueSaidaResposta> LancarSaida(int codItemPedido, LancamentoEstoqueParam param)
        {
            try
            {
                var item = Db.ITENSPEDIDO.Find(codItemPedido);
                if (item == null)
                    return new SingleResponse<EstoqueSaidaResposta>(false, $"Item {codItemPedido} não localizado.");

                var faltas = LancarSaida(item, Db.PRODUTODETALHE.Find(item.CODIGOPRODUTODETALHE ?? 0), param?.CodigoUsuario);
                if (faltas.Count > 0)
                {
                    DescartarPendentes();
                    return new SingleResponse<EstoqueSaidaResposta>(false, "Estoque insuficiente: " + String.Join(", ", faltas.Select(f => f.NomeProduto)));
                }

                Db.SaveChanges();
                return new SingleResponse<EstoqueSaidaResposta>(new EstoqueSaidaResposta());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<EstoqueSaidaResposta>(ex);
            }
        }

        public IExecutionResponse LancarDevolucao(int codItemPedido, LancamentoEstoqueParam param)
        {
            try
            {
                var item = Db.ITENSPEDIDO.Find(codItemPedido);
                if (item == null)
                    return new ExecutionResponse(false, $"Item {codItemPedido} não localizado.");

                var observacao = (param as LancamentoEstoqueDevolucaoParam)?.Observacao
                                 ?? String.Format("Exclusão de {0} do pedido {1}", item.NOMEPRODUTO, item.CODIGOPEDIDO);
                Movimentar(item, item.CODIGOPRODUTODETALHE, Math.Abs(item.QUANTIDADE.GetValueOrDefault()), observacao, param?.CodigoUsuario, null, true);

                Db.SaveChanges();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        #endregion

        #region Internal

        private sealed class EstoqueConfigLocal
        {
            public bool NegativoProdutos;
            public bool NegativoInsumos;
        }

        private EstoqueConfigLocal Config
        {
            get
            {
                if (config == null && context == null && SrvFactory != null)
                {
                    var r = SrvFactory.CriarConfiguracaoService().RetornarConfigEstoque();
                    r.ThrowWhenFalse();
                    config = new EstoqueConfigLocal { NegativoProdutos = r.Model.PermiteEstoqueNegativoProdutos, NegativoInsumos = r.Model.PermiteEstoqueNegativoInsumos };
                }
                else if (config == null)
                {
                    var srv = new ConfiguracaoService(Logger, Db);
                    var produtos = srv.RetornarConfiguracao<bool>(ParametrosEnum.PermiteEstoqueNegativoProdutos);
                    produtos.ThrowWhenFalse();
                    var insumos = srv.RetornarConfiguracao<bool>(ParametrosEnum.PermiteEstoqueNegativoInsumos);
                    insumos.ThrowWhenFalse();
                    config = new EstoqueConfigLocal { NegativoProdutos = produtos.Model, NegativoInsumos = insumos.Model };
                }
                return config;
            }
        }

        /// <summary>
        /// Posts <paramref name="quantidade"/> (negative: out, positive: back) for the variant when
        /// its stock is controlled, and quantity × recipe quantity for each controlled ingredient
        /// not removed from the item (a stock in has no item: the variant alone). With
        /// <paramref name="faltas"/> given, an exit the stock cannot cover (negative stock not
        /// allowed) is listed there and not posted.
        /// </summary>
        private void Movimentar(ITENSPEDIDO item, int? codProdutoDetalhe, decimal quantidade, string observacao, int? codigoUsuario, List<ItemSemEstoque> faltas, bool estorno = false)
        {
            if (codProdutoDetalhe == null || quantidade == 0)
                return;

            var produtoDetalhe = Db.PRODUTODETALHE.Find(codProdutoDetalhe.Value);
            if (produtoDetalhe == null)
                return;

            if (produtoDetalhe.ESTOQUECONTROLADO)
                MovimentarVariante(item, produtoDetalhe, quantidade, observacao, codigoUsuario, faltas, estorno);
            if (item == null)
                return;

            var removidos = IngredientesRemovidos(item);
            var fichas = Db.PRODUTOFICHA
                           .Where(f => f.CODIGOPRODUTODETALHE == produtoDetalhe.CODIGO)
                           .Select(f => new { f.CODIGOPRODUTODETALHEITEM, f.QUANTIDADE })
                           .ToList();

            foreach (var ficha in fichas.Where(f => !removidos.Contains(f.CODIGOPRODUTODETALHEITEM)))
            {
                var insumo = Db.PRODUTODETALHE.Find(ficha.CODIGOPRODUTODETALHEITEM);
                if (insumo != null && insumo.ESTOQUECONTROLADO)
                    MovimentarVariante(item, insumo, quantidade * ficha.QUANTIDADE.GetValueOrDefault(), observacao, codigoUsuario, faltas, estorno);
            }
        }

        private void MovimentarVariante(ITENSPEDIDO item, PRODUTODETALHE produtoDetalhe, decimal quantidade, string observacao, int? codigoUsuario, List<ItemSemEstoque> faltas, bool estorno)
        {
            if (quantidade == 0)
                return;

            var atual = produtoDetalhe.ESTOQUEATUAL.GetValueOrDefault();

            if (quantidade < 0 && faltas != null && atual + quantidade < 0)
            {
                var insumo = Db.PRODUTOS.Where(p => p.CODIGO == produtoDetalhe.CODIGOPRODUTO)
                               .Select(p => new { p.NOME, p.CODIGOPRODUTOTIPO }).FirstOrDefault();
                var permite = insumo?.CODIGOPRODUTOTIPO == (int)ProdutoTipos.Insumo ? Config.NegativoInsumos : Config.NegativoProdutos;
                if (!permite)
                {
                    faltas.Add(new ItemSemEstoque
                    {
                        CodigoProdutoDetalhe = produtoDetalhe.CODIGO,
                        NomeProduto = insumo?.NOME ?? item.NOMEPRODUTO,
                        QuantidadeSolicitada = -quantidade,
                        QuantidadeEstoque = atual
                    });
                    return;
                }
            }

            var mov = new ESTOQUEMOVIMENTACAO
            {
                CODIGOPRODUTODETALHE = produtoDetalhe.CODIGO,
                CODIGOUSUARIO = codigoUsuario,
                QTDINICIAL = atual,
                QTD = quantidade,
                QTDFINAL = atual + quantidade,
                TIPO = quantidade < 0 ? TipoSaida : item == null ? TipoEntrada : TipoDevolucao,
                OBSERVACAO = observacao?.Length > 255 ? observacao.Substring(0, 255) : observacao,
                DATAINSERT = DateTime.Now
            };

            // An item not saved yet has no code: the link goes through the navigation.
            if (item?.CODIGO == 0)
                mov.ITENSPEDIDO = item;
            else
                mov.CODIGOITEMPEDIDO = item?.CODIGO;

            if (estorno && item.CODIGO != 0)
            {
                mov.CODIGOMOVIMENTACAOESTORNO = Db.ESTOQUEMOVIMENTACAO
                    .Where(m => m.CODIGOITEMPEDIDO == item.CODIGO && m.CODIGOPRODUTODETALHE == produtoDetalhe.CODIGO
                                && m.TIPO == TipoSaida && m.DATADELETE == null)
                    .OrderByDescending(m => m.CODIGO)
                    .Select(m => (int?)m.CODIGO)
                    .FirstOrDefault();
            }

            Db.ESTOQUEMOVIMENTACAO.Add(mov);

            produtoDetalhe.ESTOQUEATUAL = atual + quantidade;
            // Change detection may be off in the caller, so the column is marked by hand.
            var entry = Db.Entry(produtoDetalhe);
            if (entry.State == System.Data.Entity.EntityState.Unchanged || entry.State == System.Data.Entity.EntityState.Modified)
                entry.Property(p => p.ESTOQUEATUAL).IsModified = true;
        }

        /// <summary>Recipe ingredients taken out of this item by the customer.</summary>
        private HashSet<int> IngredientesRemovidos(ITENSPEDIDO item)
        {
            if (item.CODIGO == 0)
                return new HashSet<int>((item.ITEMPEDIDOFICHA ?? new List<ITEMPEDIDOFICHA>())
                                        .Where(f => f.DATADELETE == null)
                                        .Select(f => f.CODIGOPRODUTODETALHE));

            return new HashSet<int>(Db.ITEMPEDIDOFICHA
                                      .Where(f => f.CODIGOITEMPEDIDO == item.CODIGO && f.DATADELETE == null)
                                      .Select(f => f.CODIGOPRODUTODETALHE)
                                      .ToList());
        }

        /// <summary>Drops movements added but not saved (a refused unit exit) and the stock they changed.</summary>
        private void DescartarPendentes()
        {
            foreach (var entry in Db.ChangeTracker.Entries<ESTOQUEMOVIMENTACAO>().Where(e => e.State == System.Data.Entity.EntityState.Added).ToList())
                entry.State = System.Data.Entity.EntityState.Detached;
            foreach (var entry in Db.ChangeTracker.Entries<PRODUTODETALHE>().Where(e => e.State == System.Data.Entity.EntityState.Modified).ToList())
                entry.Reload();
        }

        #endregion
    }
}
