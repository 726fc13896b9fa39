namespace Consumer.Services.V20.Pedidos
{
    using Consumer.Sdk.NetCore.Providers.Auth.Interfaces;
    using Consumer.CommonObjects;
    using Consumer.Common.Db.Extensions;
    using Consumer.Gateway;
    using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
    using Consumer.ServiceAbstractions.Providers.Print;
    using Consumer.ServiceAbstractions.Providers.Print.Params;
    using Consumer.ServiceAbstractions.Providers.Print.Params.Model;
    using Consumer.ServiceAbstractions.Providers.Print.Params.Model.Cupom;
    using Consumer.ServiceAbstractions.Providers.Print.Params.Model.Internal;
    using Consumer.ServiceAbstractions.Providers.Print.Params.Options;
    using Consumer.ServiceAbstractions.Services;
    using Consumer.ServiceAbstractions.Services.Clientes;
    using Consumer.ServiceAbstractions.Services.Estoque;
    using Consumer.ServiceAbstractions.Services.Pedidos;
    using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
    using Consumer.ServiceAbstractions.Services.Regras;
    using Consumer.Utils.Extensions.Responses;
    using Consumer.Services.Utils;
    using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
    using Consumer.Services.V20.Pedidos.Rules.StatusDelivery;
    using Consumer.ServiceAbstractions.Services.Produtos;
    using Consumer.Services.Pedido.Inclusao;
    using Consumer.Services.Pedido.Exclusao;
    using Consumer.Services.Cache;
    using Consumer.Abstractions.Data.Validations;
    using Consumer.Cache.Abstractions;
    using Consumer.Cache.Expirations;
    using Consumer.Caixa;
    using Consumer.Common.Filters.Extensions;
    using Consumer.Core.Localized;
    using Consumer.Services.Extensions;
    using Consumer.Services.Filial;
    using Consumer.Services.Infra.Filters.Pedidos;
    using Consumer.Services.Itens.Definitions;
    using Consumer.Services.Ordenador.Interfaces;
    using Consumer.Services.Orders;
    using Consumer.Services.Pedido;
    using Consumer.Services.Pedido.Integracao.Pedir.Factory;
    using Consumer.Services.Pedido.Models;
    using Consumer.Services.PedidoHistory;
    using Consumer.Services.Senhas.Definitions;
    using Consumer.Services.Utils.Definitions.Fisconforme;
    using Consumers.Cache.Abstractions.Models;
    using Consumers.Cache.Abstractions.Settings;
    using Consumers.Cache.Abstractions.Settings.Options;
    using Consumers.Cache.Abstractions.Settings.Options.Models;
    using Consumers.Common.Validations.Helpers;
    using Consumers.Common.Validations.Options;
    using Consumer.Resources.Services;
    using Consumers.Tef.Properties;
    using CALVONO.Common.Data.Filters.Extensions;
    using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
    using CALVONO.Common;
    using CALVONO.Common.Extensions;
    using CALVONO.Consumer.Data.Entities;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using ConstsLocal = Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels.ConstsLocal;
    using Consumer.Abstractions.Data.Filters;
    using Consumer.Services.WheelCalculus;

    public partial class PedidoService : ServiceUnit, IPedidoService
    {
        /// <summary>
        /// Used for the courier queue and change notifications.
        /// </summary>
        private IComumPedidoService srvComumPedido;

        /// <summary>
        /// Supplies the product detail codes counted as tips when totalling items.
        /// </summary>
        private IProdutoService srvProduto;
    }
}
