using Consumer.Core.Shared;
using Consumer.Services.V20.Pedidos.Extensoes;
using Consumer.Core.Log;
using Consumer.Integradores.Providers.Roteiro;
using Consumer.Api.SendPedidos.MetaCloud.Models;
using Consumer.Auth.Provider;
using Consumer.CommonObjects.Consts;
using Consumer.CommonObjects.Enums;
using Consumer.CommonObjects.Extensions;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Threading;
using Consumer.DineIn.Provider.Models;
using Consumer.Services.V20.Pedidos.Refattoring;
using CALVONO.Abstractions.Facade.Controller;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Schema;
using CALVONO.Consumer.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.EF.Repositories;
using CALVONO.Consumer.Facade.Services;
using CYSAREX.Componente.Fiscal;
using Consumer.Abstractions.Data.V2;
using Consumer.ServiceAbstractions.Services.Colaboradores.ColaboradorModels;
using Consumer.Services.V20.Pedidos.Refattoring.Models;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Delivery;
using Consumer.ServiceAbstractions.Services.Delivery.Impressao;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels.JuncaoItemModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels.PedidoAvulso;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels.PedidoItemAvulso;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels.PedidoItemAvulso.Complementos;
using CALVONO.Abstractions.Comum.Model;
using CALVONO.Common.Data.EF.Patterns.V2;
using CALVONO.Common.V2.Patterns;
using CALVONO.Consumer.Data.Services;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Consumer.CommonObjects.Configuracoes.Factory.Providers;
using Consumer.Core.Json;
using Consumer.Services.V20.Pedidos;
using Consumer.Utils.Extensions.Consts;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.MappingUtils;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.StringUtils;
using CALVONO.Common.Data.EF;
using CALVONO.Consumer.Data.EF.Patterns.Repositories;
using CALVONO.Consumer.Facade.Abstractions.Comum.Model;
using Newtonsoft.Json;

namespace Consumer.Services.V20.Pedidos
{
    ///<summary>
    /// Classe funcional de serviços de Hub de venda
    /// </summary>
    public partial class VendaHubService : HubService, IVendaHubService
    {
    }
}
