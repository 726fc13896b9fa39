using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Concurrency.Locks;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.Common.Misc.SignalR;
using Consumer.Db.Firebird.UnitOfWork;
using Consumer.Infra.Email;
using Consumer.Infra.Sms;
using Consumer.ServiceAbstractions.RepositoriesCmd.Pedido;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.CadastrosBasicos.ProdutoModels;
using Consumer.ServiceAbstractions.Services.Financas.Nfce;
using Consumer.ServiceAbstractions.Services.Financas.NfceModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.ServiceAbstractions.Services.Usuario.PermissaoGerenteModels;
using Consumer.ServiceAbstractions.Services.Usuario.AutorizacaoUsuarioModels;
using Consumer.SharedModules.Infra.CrossCutting.Rpc;
using JsonNet = Newtonsoft.Json.JsonConvert;
using JsonSer = Newtonsoft.Json.Serialization;
using Consumer.Services.V20.Pedidos.Models;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Misc.Sequences.Interfaces;
using Consumer.CommonObjects.Logging;
using Consumer.Concurrency.Mutexes.DbLocksExperiments.Bases.Models;
using Consumer.Core.Json;
using Consumer.Utils.Extensions;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Auth.Abstractions.Models;
using Consumer.ServiceAbstractions.Services.Geral.CanalRoutingModels;
using Consumer.CommonObjects.Misc;
using Consumer.ServiceAbstractions.Services.Fidelidade;
using CALVONO.Common.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.MeldaNia.Provider;
using Consumer.Providers.Application;
using Consumer.MeldaNia.Provider.Masks;
using Consumer.ServiceAbstractions.Services.Geral;
using DeliveryIntegration.Service.Ifood.Interfaces.Menu;
using DeliveryIntegration.Domain.Merchant.ValueObject;
using DeliveryIntegration.Service.Ifood.Facade;
using Consumer.IFood.Provider;
using Consumer.ServiceAbstractions.Services.Delivery;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.Services.V20.Pedidos.Requests;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Serviço contendo funcionalidades do InovaPDV relacionadas ao pedido de Venda
    /// </summary>
    public partial class VendaHubService : HubService, IVendaHubService
    {
    }
}
