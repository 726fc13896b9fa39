/*
 * Prepares the order service by running the base setup and then building its common-order, log,
 * product and customer services from the factory, each given the same Options. The fields it fills
 * are read by other parts of the partial class, such as the deletion log writer.
 */
using Consumer.Auth.Provider;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.Services.Extensoes;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Data.Common;
using System.Net.Http;
using static System.String;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService : ServiceUnit, IPedidoService
    {
        #region Serviços

        /// <summary>
        /// Each of these fields is assigned only in Inicializar, so it stays null until that method
        /// runs.
        /// </summary>
        private IComumPedidoService srvComumPedido;
        /// <summary>
        /// CriarLogInternal writes through srvLog, so deletion logging throws if this is still
        /// null.
        /// </summary>
        private ILogService srvLog;
        private IProdutoService srvProduto;
        private IClienteService srvCliente;
        #endregion

        /// <summary>
        /// Base setup runs first so Options and SrvFactory are ready before the dependent services
        /// are built.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            // With no factory these services stay null, and any call that uses them will fail.
            srvComumPedido = SrvFactory?.CriarComumPedidoService(Options);
            srvLog = SrvFactory?.CriarLogService(Options);
            srvProduto = SrvFactory?.CriarProdutoService(Options);
            srvCliente = SrvFactory?.CriarClienteService(Options);
        }
    }
}
