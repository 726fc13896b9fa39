using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Fiscal
{
    /// <summary>
    /// Checks and counts shared by NFC-e and NF-e issuing.
    /// </summary>
    public class NFComumService : ServiceUnit, INFComumService
    {
        private static readonly short?[] SituacoesBaixaPedido =
        {
            (short)SituacoesNFCe.Autorizada,
            (short)SituacoesNFCe.Cancelada
        };

        /// <summary>
        /// True, with the reason as message, when the order already has an NFC-e or NF-e that
        /// settles it (authorised or cancelled).
        /// </summary>
        public SingleResponse<bool> VerificarEmissaoNotaValida(int codPedido)
        {
            try
            {
                if (Options.Unit.Nfce.Exists(new EFFilterParam<NFCE> { Filter = r => r.PEDIDO == codPedido && SituacoesBaixaPedido.Contains(r.SITUACAONFCE) }))
                    return new SingleResponse<bool>(true, string.Format(PedidoServiceRes.PedidoPossuiNFCeEmitida, codPedido), true);

                if (Options.Unit.Nfe.Exists(new EFFilterParam<NFE> { Filter = r => r.CODIGOPEDIDO == codPedido && SituacoesBaixaPedido.Contains((short?)r.CODIGOSITUACAO) }))
                    return new SingleResponse<bool>(true, string.Format(PedidoServiceRes.PedidoPossuiNFeEmitida, codPedido), true);

                return new SingleResponse<bool>(true, string.Format(PedidoServiceRes.PedidoNaoPossuiNotaFiscalValida, codPedido), false);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// The order's live top-level items, each with its live sub-items; an item is issued when
        /// its product is set to NFC-e, and a group with sub-items is considered through them.
        /// </summary>
        public ListResponse<GrupoItemPedidoViewModel> SelecionarGrupamentoItens(int codPedido)
        {
            try
            {
                var opcoes = new EFSelectOptions<ITENSPEDIDO>();
                opcoes.IncludeProperties.Add("PRODUTODETALHE.PRODUTOS");
                var itens = Options.Unit.PedidoItem.Select(new EFSelectParam<ITENSPEDIDO>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null,
                    Order = q => q.OrderBy(r => r.CODIGO),
                    SelectOptions = opcoes
                }).ToList();

                ElementoItemPedidoViewModel Elemento(ITENSPEDIDO item, bool temFilhos) => new ElementoItemPedidoViewModel
                {
                    CodigoItemPedido = item.CODIGO,
                    EmiteNotaFiscal = item.PRODUTODETALHE?.PRODUTOS?.UTILIZANFCE == 1,
                    ConsideraFilhos = temFilhos
                };

                var grupos = itens.Where(r => r.CODIGOPAI == null).Select(pai =>
                {
                    var filhos = itens.Where(f => f.CODIGOPAI == pai.CODIGO).ToList();
                    return new GrupoItemPedidoViewModel(Elemento(pai, filhos.Count > 0), filhos.Select(f => Elemento(f, false)).ToList());
                }).ToList();

                return new ListResponse<GrupoItemPedidoViewModel>(grupos);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<GrupoItemPedidoViewModel>(ex);
            }
        }

        /// <summary>
        /// Whether the order's payments can go on a fiscal note: null when it has no live payment,
        /// false when a payment has no method or its method has no fiscal code.
        /// </summary>
        public SingleResponse<bool?> ValidarPagamentoEmissao(int codPedido)
        {
            try
            {
                var opcoes = new EFSelectOptions<PAGAMENTOS>();
                opcoes.IncludeProperties.Add("FORMASPAGAMENTO");
                var pagamentos = Options.Unit.Pagamento.Select(new EFSelectParam<PAGAMENTOS>
                {
                    Filter = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null,
                    SelectOptions = opcoes
                }).ToList();

                if (pagamentos.Count == 0)
                    return new SingleResponse<bool?>((bool?)null);

                var invalido = pagamentos.FirstOrDefault(r => r.FORMASPAGAMENTO == null || r.FORMASPAGAMENTO.CODIGOFISCAL <= 0);
                if (invalido != null)
                    return new SingleResponse<bool?>(true, $"O pagamento {invalido.CODIGO} do pedido {codPedido} não possui forma de pagamento fiscal.", false);

                return new SingleResponse<bool?>(true);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool?>(ex);
            }
        }

        /// <summary>
        /// Orders still waiting for a fiscal note since NFC-e came into use.
        /// </summary>
        public SingleResponse<int?> PesquisarQtdeNotasEmitir()
        {
            try
            {
                var configNfce = Options.Unit.ConfigNfce.GetFirst();
                return new SingleResponse<int?>(SrvCreator.Db.PEDIDOS.ListarPendentesEmissaoFiscal(configNfce?.DATAINICIALUSO).Count());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// NFC-e issued in offline contingency and not yet transmitted.
        /// </summary>
        public SingleResponse<int?> PesquisarQtdeNotasContingencia()
        {
            try
            {
                var contingencia = (short)SituacoesNFCe.ContingenciaOffline;
                return new SingleResponse<int?>(Options.Unit.Nfce.Count(new EFFilterParam<NFCE> { Filter = r => r.SITUACAONFCE == contingencia }));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }
    }
}
