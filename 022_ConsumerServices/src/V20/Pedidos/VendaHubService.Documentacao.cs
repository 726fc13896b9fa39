using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using JsonNet = Newtonsoft.Json.JsonConvert;
using JsonSer = Newtonsoft.Json.Serialization;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Logging;
using Consumer.Core.Json;
using Consumer.Utils.Extensions;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using CALVONO.Common.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.Providers.Application;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Financas;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Serviço contendo funcionalidades do InovaPDV relacionadas ao pedido de Venda
    /// </summary>
    public partial class VendaHubService : HubService, IVendaHubService
    {
    }
}
