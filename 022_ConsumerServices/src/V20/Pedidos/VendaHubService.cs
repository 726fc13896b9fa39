using Consumer.Auth.Provider;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CYSAREX.Componente.Fiscal;
using Consumer.Abstractions.Data.V2;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using CALVONO.Common.Data.EF.Patterns.V2;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Consumer.Core.Json;
using Consumer.Services.V20.Pedidos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF;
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
