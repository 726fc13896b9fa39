using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Legacy shared order queries, built over the caller's context.
    /// </summary>
    public class PedidoComumService : ServiceContext
    {
        public PedidoComumService() { }

        public PedidoComumService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// The order's live top-level items, each with its live sub-items; an item is issued when
        /// its product is set to NFC-e, and a group with sub-items is considered through them.
        /// </summary>
        public List<GrupoItemPedidoViewModel> SelecionarGrupamentoItens(int codPedido)
        {
            var itens = Db.ITENSPEDIDO.Include(r => r.PRODUTODETALHE.PRODUTOS)
                .Where(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null).OrderBy(r => r.CODIGO).ToList();

            ElementoItemPedidoViewModel Elemento(ITENSPEDIDO item, bool temFilhos) => new ElementoItemPedidoViewModel
            {
                CodigoItemPedido = item.CODIGO,
                EmiteNotaFiscal = item.PRODUTODETALHE?.PRODUTOS?.UTILIZANFCE == 1,
                ConsideraFilhos = temFilhos
            };

            return itens.Where(r => r.CODIGOPAI == null).Select(pai =>
            {
                var filhos = itens.Where(f => f.CODIGOPAI == pai.CODIGO).ToList();
                return new GrupoItemPedidoViewModel(Elemento(pai, filhos.Count > 0), filhos.Select(f => Elemento(f, false)).ToList());
            }).ToList();
        }

        /// <summary>The products, with their type, of the order's live items that go on the fiscal note.</summary>
        public List<PRODUTOS> SelecionarProdutosNotaFiscalValidacao(int codPedido)
        {
            var codigos = Db.ITENSPEDIDO
                .Where(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null && r.PRODUTODETALHE.PRODUTOS.UTILIZANFCE == 1)
                .Select(r => r.PRODUTODETALHE.CODIGOPRODUTO).Distinct().ToList();

            return Db.PRODUTOS.Include(r => r.PRODUTOTIPO).Where(r => codigos.Contains(r.CODIGO)).ToList();
        }

        /// <summary>Fails when a live payment of the order has no method or its method has no fiscal code.</summary>
        public IExecutionResponse ValidarPagamentoFiscal(int codPedido)
        {
            var invalido = Db.PAGAMENTOS.Include(r => r.FORMASPAGAMENTO)
                .Where(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null)
                .FirstOrDefault(r => r.FORMASPAGAMENTO == null || r.FORMASPAGAMENTO.CODIGOFISCAL <= 0);

            if (invalido != null)
                return new ExecutionResponse(false, $"O pagamento {invalido.CODIGO} do pedido {codPedido} não possui forma de pagamento fiscal.");

            return new ExecutionResponse();
        }
    }
}
