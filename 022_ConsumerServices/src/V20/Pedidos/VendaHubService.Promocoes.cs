/*
 * Answers two loyalty questions for an order: whether its client may redeem points now, and which
 * loyalty transaction is recorded for it. Both methods open a unit per call, delegate to services
 * built by Factory, log and wrap exceptions, and disconnect in finally.
 */
using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Business;

using Consumer.ServiceAbstractions.Services.Geral;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        public SingleResponse<InfoResgateModel> VerificarResgateFidelidade(int codPedido)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);
                var fidelidadeService = Factory.CriarFidelidadeService(unitOptions);

                var paramVerificacao = new VerificacaoEdicaoParam();
                // The order must first pass the service's edit check with a default parameter; a
                // failed check ends in the catch block instead of returning a redemption answer.
                pedidoService.VerificarEdicao(codPedido, paramVerificacao)
                    .ThrowWhenFalse();

                // This model, built with false, is returned unchanged unless the client's point
                // check answers true.
                var model = new InfoResgateModel(false);
                var optQuerty = new EFSelectOptions<PEDIDOS>(false);
                // Loaded with EFSelectOptions built with false; an order with no
                // CODIGOCONTATOCLIENTE returns the untouched model without consulting the loyalty
                // service.
                var pedido = unitOptions.Unit.Pedido.Find(codPedido, optQuerty);
                
                // Verificar se o cliente do pedido possui a quantidade de pontos para resgate 
                if (pedido.CODIGOCONTATOCLIENTE.HasValue == false)
                    return new SingleResponse<InfoResgateModel>(model);

                var respConsulta = fidelidadeService.VerificarPontosParaResgate(pedido.CODIGOCONTATOCLIENTE.Value);
                respConsulta.ThrowWhenFalse();

                // Only a true answer sets Permite and records the client code the redemption would
                // apply to.
                if (respConsulta.Model)
                {
                    model.Permite = true;
                    model.CodigoCliente = pedido.CODIGOCONTATOCLIENTE.Value;
                }

                return new SingleResponse<InfoResgateModel>(model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<InfoResgateModel>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        public SingleResponse<RetornoTransacaoFidelidade> RetornarTransacaoFidelidade(int codPedido)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var fidelidadeService = Factory.CriarFidelidadeService(unitOptions);

                // The loyalty service's response is returned as is, success or failure; only
                // thrown exceptions are wrapped below.
                return fidelidadeService.RetornarTransacao(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<RetornoTransacaoFidelidade>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
    }
}
