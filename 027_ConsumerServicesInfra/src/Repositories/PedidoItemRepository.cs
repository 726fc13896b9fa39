using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Repositories.Models;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for order items (ITENSPEDIDO). Items form a tree through CODIGOPAI: the main items
    /// of an order have no parent, their complements, combo items and options hang below them. An
    /// item is active while DATADELETE is null. Entities are returned tracked, so the callers can
    /// change and save them.
    /// </summary>
    public class PedidoItemRepository : EFCrudRepository<ITENSPEDIDO, int, ConsumerContext>, IPedidoItemRepository
    {
        private const int TipoComplemento = (int)PedidoItemTipos.Complemento;
        private const int TipoServico = (int)PedidoItemTipos.Servico;

        public PedidoItemRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<ITENSPEDIDO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        private IQueryable<ITENSPEDIDO> DoPedido(int codPedido, bool apenasAtivos)
        {
            return Db.ITENSPEDIDO.Where(r => r.CODIGOPEDIDO == codPedido && (!apenasAtivos || r.DATADELETE == null));
        }

        private IQueryable<ITENSPEDIDO> Principais(int codPedido)
        {
            return DoPedido(codPedido, true).Where(r => r.CODIGOPAI == null);
        }

        public ITENSPEDIDO Localizar(int codigo)
        {
            return Db.ITENSPEDIDO.FirstOrDefault(r => r.CODIGO == codigo);
        }

        /// <summary>The latest item made from the given one (CODIGOITEMORIGEM), e.g. by an edit.</summary>
        public ITENSPEDIDO LocalizarPorItemOrigem(int codItemOrigem)
        {
            return Db.ITENSPEDIDO.Where(r => r.CODIGOITEMORIGEM == codItemOrigem).OrderByDescending(r => r.CODIGO).FirstOrDefault();
        }

        public IEnumerable<int> ListarCodigoPorPedido(int codPedido, bool apenasAtivos)
        {
            return DoPedido(codPedido, apenasAtivos).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>The order's items tied to a payment (CODIGOPAGAMENTO set).</summary>
        public IEnumerable<int> ListarCodigoPorPagamento(int codPedido, bool apenasAtivos)
        {
            return DoPedido(codPedido, apenasAtivos).Where(r => r.CODIGOPAGAMENTO != null).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>The active direct children of the item.</summary>
        public IEnumerable<int> ListarEstruturaCodigo(int codPai)
        {
            return Db.ITENSPEDIDO.Where(r => r.CODIGOPAI == codPai && r.DATADELETE == null).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        public IEnumerable<int> ListarEstruturaCodigoPrincipalPedido(int codPedido)
        {
            return Principais(codPedido).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>The active main items entered from partirDe on.</summary>
        public IEnumerable<int> ListarEstruturaCodigoPrincipalPedido(int codPedido, DateTime partirDe)
        {
            return Principais(codPedido).Where(r => r.DATAHORACADASTRO >= partirDe).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        public IEnumerable<int> ListarEstruturaCodigoPrincipalPedidoTotalNulo(int codPedido)
        {
            return Principais(codPedido).Where(r => r.VALORTOTAL == null).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>
        /// The active main items, entered from inicioEm on in orders not deleted, whose product is
        /// made in the kitchen; produzido/entregue filter on the production/delivery stamps when
        /// given (true: stamped, false: not stamped).
        /// </summary>
        public IEnumerable<int> ListarCodigoCozinhaPrincipal(int codCozinha, DateTime inicioEm, bool? produzido, bool? entregue)
        {
            var consulta = Db.ITENSPEDIDO.Where(r => r.CODIGOPAI == null && r.DATADELETE == null
                && r.DATAHORACADASTRO >= inicioEm && r.PEDIDOS.DATADELETE == null
                && r.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == codCozinha);

            if (produzido.HasValue)
                consulta = produzido.Value ? consulta.Where(r => r.DATAHORAPRODUZIDO != null) : consulta.Where(r => r.DATAHORAPRODUZIDO == null);
            if (entregue.HasValue)
                consulta = entregue.Value ? consulta.Where(r => r.DATAHORAENTREGUE != null) : consulta.Where(r => r.DATAHORAENTREGUE == null);

            return consulta.OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>The active children of the item whose product is made in the kitchen.</summary>
        public IEnumerable<int> ListarCodigoCozinhaFilhos(int codItemPai, int codCozinha)
        {
            return Db.ITENSPEDIDO
                .Where(r => r.CODIGOPAI == codItemPai && r.DATADELETE == null && r.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA == codCozinha)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }

        /// <summary>Every active item of the order, main items and children.</summary>
        public IEnumerable<ITENSPEDIDO> ListarPorPedido(int codPedido)
        {
            return DoPedido(codPedido, true).OrderBy(r => r.CODIGO).ToList();
        }

        /// <summary>
        /// The order's items as the filter says: deleted ones only with IncluirExcluidos, children
        /// only with IncluirFilhos (main items otherwise), and service items (tips) left out with
        /// IgnorarItensServico.
        /// </summary>
        public IEnumerable<ITENSPEDIDO> ListarPorPedido(int codPedido, FiltroItem filtro)
        {
            filtro = filtro ?? new FiltroItem(false);
            var consulta = DoPedido(codPedido, !filtro.IncluirExcluidos);
            if (!filtro.IncluirFilhos)
                consulta = consulta.Where(r => r.CODIGOPAI == null);
            if (filtro.IgnorarItensServico)
                consulta = consulta.Where(r => r.CODIGOITEMPEDIDOTIPO == null || r.CODIGOITEMPEDIDOTIPO != TipoServico);

            return consulta.OrderBy(r => r.CODIGO).ToList();
        }

        /// <summary>
        /// The active items whose product detail controls stock, so deleting them can give the
        /// stock back: those of the order (codPedido) and/or the item itself with its direct
        /// children (codItem).
        /// </summary>
        public IEnumerable<ITENSPEDIDO> SelecionarPassivelDevolucao(int? codPedido, int? codItem)
        {
            var consulta = Db.ITENSPEDIDO.Include(r => r.PRODUTODETALHE)
                .Where(r => r.DATADELETE == null && r.PRODUTODETALHE.ESTOQUECONTROLADO);
            if (codPedido.HasValue)
            {
                var pedido = codPedido.Value;
                consulta = consulta.Where(r => r.CODIGOPEDIDO == pedido);
            }
            if (codItem.HasValue)
            {
                var item = codItem.Value;
                consulta = consulta.Where(r => r.CODIGO == item || r.CODIGOPAI == item);
            }

            return consulta.OrderBy(r => r.CODIGO).ToList();
        }

        /// <summary>The active children of the item that are not complements.</summary>
        public IEnumerable<ITENSPEDIDO> SelecionarItensNaoComplementoInterno(int codItemPai)
        {
            return Db.ITENSPEDIDO
                .Where(r => r.CODIGOPAI == codItemPai && r.DATADELETE == null && (r.CODIGOITEMPEDIDOTIPO == null || r.CODIGOITEMPEDIDOTIPO != TipoComplemento))
                .OrderBy(r => r.CODIGO)
                .ToList();
        }

        /// <summary>The order's active items directly below codPai (the main items when it is null).</summary>
        public IEnumerable<ITENSPEDIDO> ListarEstruturaPedido(int codPedido, int? codPai)
        {
            var consulta = DoPedido(codPedido, true);
            if (codPai.HasValue)
            {
                var pai = codPai.Value;
                consulta = consulta.Where(r => r.CODIGOPAI == pai);
            }
            else
            {
                consulta = consulta.Where(r => r.CODIGOPAI == null);
            }

            return consulta.OrderBy(r => r.CODIGO).ToList();
        }

        /// <summary>
        /// The children of the item: Certo gives its complements, Opcional the other children
        /// (combo items, options).
        /// </summary>
        public IEnumerable<ITENSPEDIDO> ListarFilho(int codPai, TiposItemFilho tipo, bool somenteAtivos)
        {
            var consulta = Db.ITENSPEDIDO.Where(r => r.CODIGOPAI == codPai && (!somenteAtivos || r.DATADELETE == null));
            consulta = tipo == TiposItemFilho.Certo
                ? consulta.Where(r => r.CODIGOITEMPEDIDOTIPO == TipoComplemento)
                : consulta.Where(r => r.CODIGOITEMPEDIDOTIPO == null || r.CODIGOITEMPEDIDOTIPO != TipoComplemento);

            return consulta.OrderBy(r => r.CODIGO).ToList();
        }

        /// <summary>The product details of the order's active items of the type (one per item).</summary>
        public IEnumerable<int> ListarDetalhesPorTipo(int codPedido, int codTipoItem)
        {
            return DoPedido(codPedido, true)
                .Where(r => r.CODIGOITEMPEDIDOTIPO == codTipoItem && r.CODIGOPRODUTODETALHE != null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGOPRODUTODETALHE.Value)
                .ToList();
        }

        /// <summary>The order's active items of the type or of one of the product details.</summary>
        public IEnumerable<int> ListarCodigosPorTipoOuProduto(int codPedido, int codTipoItem, IEnumerable<int> codProdutos)
        {
            var produtos = codProdutos?.ToList() ?? new List<int>();
            var consulta = produtos.Any()
                ? DoPedido(codPedido, true).Where(r => r.CODIGOITEMPEDIDOTIPO == codTipoItem || produtos.Contains(r.CODIGOPRODUTODETALHE.Value))
                : DoPedido(codPedido, true).Where(r => r.CODIGOITEMPEDIDOTIPO == codTipoItem);

            return consulta.OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>True when the item has fiscal data (ITEMPEDIDOFISCAL), i.e. went into an invoice.</summary>
        public bool VerificarVinculoFiscal(int codItem)
        {
            return Db.ITEMPEDIDOFISCAL.Any(r => r.CODIGO == codItem);
        }

        public bool VerificarItensAtivos(int codPedido)
        {
            return DoPedido(codPedido, true).Any();
        }

        /// <summary>True when the order has an active main item.</summary>
        public bool VerificarItensLancados(int codPedido)
        {
            return Principais(codPedido).Any();
        }

        public bool VerificarItensTotalNulo(int codPedido)
        {
            return Principais(codPedido).Any(r => r.VALORTOTAL == null);
        }

        /// <summary>True when the item's product, or the product of an active child, goes to a kitchen printer.</summary>
        public bool VerificarImpressaoPrincipalOuFilhos(int codItem)
        {
            return Db.ITENSPEDIDO.Any(r => (r.CODIGO == codItem || (r.CODIGOPAI == codItem && r.DATADELETE == null))
                && r.PRODUTODETALHE.PRODUTOS.CODIGOCOZINHA != null);
        }
    }
}
