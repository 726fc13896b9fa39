namespace Consumer.Services.PedidoOnline
{
    using Consumer.CommonObjects.Logging;
    using Consumer.Common.Idiomas;
    using Consumer.CommonObjects.Responses;
    using Consumer.Services.PedidoOnline.Integracoes.Providers;
    using Consumer.Services.PedidoOnline.Modelos;
    using CALVONO.Common;
    using CALVONO.Common.Extensions;
    using CALVONO.Consumer.Data.Context;
    using CALVONO.Consumer.Data.Entities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using DeliveryIntegration.Domain;
    using DeliveryIntegration.Domain.Entities;
    using PEDIDOS = CALVONO.Consumer.Data.Entities.PEDIDOS;
    using DeliveryIntegration.Domain.Models;
    using Responses = Consumer.CommonObjects.Responses;
    using CONTATOS = CALVONO.Consumer.Data.Entities.CONTATOS;
    using Consumer.Utils.Extensions.Logging;

    /// <summary>
    /// Atendimento e montagem de pedidos de integracao (ForceAtendimentoManual) da PedidoOnlineService.
    /// </summary>
    public partial class PedidoOnlineService : ServiceContext
    {
        #region Metodos Auxiliares

        /// <summary>
        /// When the new item is the first one added and already has a code, that code is used.
        /// Otherwise this returns the newest active top-level item in the order with the same
        /// product detail, or 0 if there is none.
        /// </summary>
        private static int ObterCodigoItemLancado(CALVONO.Consumer.Data.Context.ConsumerContext db, int codigoPedido, CALVONO.Consumer.Data.Entities.ITENSPEDIDO novoItem, List<CALVONO.Consumer.Data.Entities.ITENSPEDIDO> itensPedidoAdd)
        {
            if (novoItem.CODIGO > 0 && itensPedidoAdd.FirstOrDefault() == novoItem)
            {
                return novoItem.CODIGO;
            }
            else
            {
                var codigoProdutoDetalhe = novoItem.PRODUTODETALHE.CODIGO;
                return db.ITENSPEDIDO.Where(i => i.CODIGOPEDIDO == codigoPedido &&
                                                                        i.CODIGOPRODUTODETALHE == codigoProdutoDetalhe &&
                                                                        i.CODIGOPAI == null &&
                                                                        !i.DATADELETE.HasValue)
                                       .OrderByDescending(i => i.CODIGO)
                                       .Select(i => i.CODIGO).FirstOrDefault();
            }
        }

        /// <summary>
        /// Retorna se possui código de integração existente
        /// </summary>
        /// <param name="codigoContato"></param>
        /// <param name="origem"></param>
        /// <returns></returns>
        private bool PossuiCodigoIntegracao(int codigoContato, string origem)
        {
            // Uses its own short-lived context, so uncommitted changes in Db are not seen here.
            using (var db = new ConsumerContext(Settings.Conexao))
            {
                return db.CLIENTEINTEGRACAO.Any(x => x.CODIGOCONTATO == codigoContato && x.ORIGEM == origem && !x.DATADELETE.HasValue);
            }
        }

        /// <summary>
        /// Retorna o código da origem de cliente (CLIENTEORIGEM) para o sistema informado.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="origemSistema"></param>
        /// <returns></returns>
        private int? ObterCodigoClienteOrigemSistema(ConsumerContext db, CALVONO.Common.ClienteOrigemSistema origemSistema)
        {
            var codigoSistema = (short)origemSistema;
            var codigoOrigem = db.CLIENTEORIGEM
                .Where(c => c.CODIGOSISTEMA == codigoSistema && !c.DATADELETE.HasValue)
                .Select(c => (int?)c.CODIGO)
                .FirstOrDefault();

            // A missing origin is only logged. The caller gets null and registers the customer
            // with no origin.
            if (!codigoOrigem.HasValue)
            {
                Logger?.WriteAlert($"Origem de cliente do sistema não encontrada (CODIGOSISTEMA {codigoSistema} - {origemSistema}); o cliente foi cadastrado sem origem.");
            }

            return codigoOrigem;
        }

        /// <summary>
        /// Quando o pedido Didi traz o ID do consumidor, o nome recebido no próprio pedido passa a ser
        /// usado — preenchendo o campo vazio ou renomeando contatos que herdaram o nome genérico.
        /// </summary>
        private void RenomearContatoMascaradoDidi(CONTATOS cliente, PedidoModel pedido, string nomeOrigem)
        {
            // 9 is the Origin value this code treats as a Didi order.
            const int origemDidi = 9;

            if (cliente == null)
            {
                return;
            }

            if (pedido.Origin != origemDidi)
            {
                return;
            }

            // An ExternalId that is blank or "0" is taken as no consumer ID, and the name is left
            // as it is.
            if (string.IsNullOrWhiteSpace(pedido.Customer.ExternalId) || pedido.Customer.ExternalId.Trim() == "0")
            {
                return;
            }

            // The contact is renamed only when the incoming name is real and the stored name is
            // blank or masked, so a real stored name is never overwritten.
            if (!NomeMascaradoDidi(nomeOrigem) && NomeMascaradoDidi(cliente.NOME))
            {
                cliente.NOME = nomeOrigem;
            }
        }

        /// <summary>
        /// True quando está vazio ou quando o nome indica uma máscara genérica do provider.
        /// </summary>
        private bool NomeMascaradoDidi(string nome)
        {
            return string.IsNullOrWhiteSpace(nome) ||
                   nome.Trim().StartsWith(
                       DeliveryIntegration.Domain.Constantes.NomeClienteMascaradoDidi,
                       StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
