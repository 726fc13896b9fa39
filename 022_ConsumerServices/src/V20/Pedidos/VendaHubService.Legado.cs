/*
 * Gives callers access to order operations, each through a unit of work that is opened and closed
 * within a single call. The three public methods follow one pattern: open `options` from `Logger`
 * and `DbSettings`, get a service from `Factory`, hand the call to it, log any exception and
 * return it inside a failed response, and disconnect in `finally`. The two private helpers support
 * joining orders. `ValidarPedidosJuncao` sorts origin order codes into usable codes and reasons
 * for rejection, and `JuntarItensInternal` moves an origin order's main items into the destination
 * order. Both helpers use the caller's `options` and never connect or disconnect it, so they run
 * inside whatever unit and transaction the caller holds.
 */
using System;
using System.Collections.Generic;
using Consumer.Auth.Provider;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CYSAREX.Componente.Fiscal;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2;
using EntityState = System.Data.Entity.EntityState;

namespace Consumer.Services.V20.Pedidos;

public partial class VendaHubService
{
    /// <inheritdoc />
    public IExecutionResponse RemoverImpressaoMobile(int codPedido)
    {
        // Declared outside the `try` so that `finally` can reach it. It stays null if
        // `UnitUtils.Create` throws, which is why the disconnect uses `?.`.
        IUnitOptions options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);
            var svcPedido = Factory.CriarPedidoService(options);
            return svcPedido.RemoverImpressaoMobile(codPedido);
        }
        catch (Exception e)
        {
            // Exceptions are not rethrown: they are logged and turned into a failed response for
            // the caller.
            Logger?.WriteException(e);
            return new SingleResponse<IntegracaoInfoModel>(e);
        }
        finally
        {
            options?.Disconnect();
        }
    }
    
    /// <inheritdoc />
    public SingleResponse<IntegracaoInfoModel> ObterInfoIntegracao(int codPedido, bool faultItens)
    {
        IUnitOptions options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);
            var svcIntegracaoPedido = Factory.CriarIntegracaoPedidoService(options);
            return svcIntegracaoPedido.ObterInfoIntegracao(codPedido, faultItens);
        }
        catch (Exception e)
        {
            Logger?.WriteException(e);
            return new SingleResponse<IntegracaoInfoModel>(e);
        }
        finally
        {
            options?.Disconnect();
        }
    }

    /// <inheritdoc />
    public SingleResponse<IntegracaoEntregaInfoModel> ObterInfoIntegracaoEntrega(int codPedido)
    {
        IUnitOptions options = null;
        try
        {
            options = UnitUtils.Create(Logger, DbSettings);
            var svcIntegracaoPedido = Factory.CriarIntegracaoPedidoService(options);
            return svcIntegracaoPedido.ObterInfoIntegracaoEntrega(codPedido);
        }
        catch (Exception e)
        {
            Logger?.WriteException(e);
            return new SingleResponse<IntegracaoEntregaInfoModel>(e);
        }
        finally
        {
            options?.Disconnect();
        }
    }
    
    /// <summary>
    /// Each origin code either goes into the valid list or adds exactly one message, and the checks
    /// run in this order: not found, closed, deleted, same as destination. A closed order that is
    /// also deleted is therefore reported only as 'finalizado'. For example, with origins {5, 7}
    /// and destination 7, both open, the model is [5] and the message names 7. A code repeated in
    /// the input is checked each time, so it can appear twice in the result.
    /// </summary>
    private ListResponse<int> ValidarPedidosJuncao(IUnitOptions options, int codPedidoDestino, params int[] codigosPedidoOrigem)
    {
        var listErrorMessages = new List<string>();
        
        var codigosValidos = new List<int>();

        var searchOptions = new EFSelectOptions<PEDIDOS>(false);

        foreach (var codigo in codigosPedidoOrigem)
        {
            var pedidoOrigem = options.Unit.Pedido.Find(codigo, searchOptions);

            if (pedidoOrigem == null)
                listErrorMessages.Add($"Pedido '{codigo}' não encontrado.");
            else if (pedidoOrigem.DATAFECHAMENTO.HasValue)
            {
                listErrorMessages.Add(
                    $"Pedido '{pedidoOrigem.CODIGO}', mesa/comanda nº {pedidoOrigem.NUMERO} - 'finalizado'.");
            }
            else if (pedidoOrigem.DATADELETE.HasValue)
            {
                listErrorMessages.Add(
                    $"Pedido '{pedidoOrigem.CODIGO}', mesa/comanda nº {pedidoOrigem.NUMERO} - 'cancelado'.");
            }
            else if (pedidoOrigem.CODIGO == codPedidoDestino)
            {
                listErrorMessages.Add($"Pedido de origem e destino é o mesmo '{pedidoOrigem.CODIGO}'.");
            }
            else
            {
                codigosValidos.Add(codigo);
            }
        }
        
        // Valid codes and messages go back together, so the caller can act on both.
        return new ListResponse<int>(codigosValidos)
        {
            ErrorMessages = listErrorMessages
        };
    }
    
    /// <summary>
    /// Failures are thrown, not returned: a failed response becomes a `ResponseException` and the
    /// caller must catch it. The transfer link is made first. Then, for each main item, the
    /// structure is copied, the origin item is deleted and the copy is added to the destination.
    /// </summary>
    private void JuntarItensInternal(IUnitOptions options, int codPedidoOrigem, int codPedidoDestino, JuncaoParam param)
    {
        var svcItemPedido = Factory.CriarItemPedidoService(options);

        // Convert
        var adicionarParam = param.MapObject<NovoItemParam>();
        adicionarParam.Origem = PedidoOrigens.Pdv;
        adicionarParam.OrigemOperacao = param.OrigemOperacao;
        adicionarParam.CodigoColaborador = param.CodigoColaborador;
        // Price and size-price assignment are turned off for the re-added items, and `JuncaoMesa`
        // marks the adds as part of a join.
        adicionarParam.AtribuiPreco = false;
        adicionarParam.AtribuiPrecoTamanho = false;
        adicionarParam.JuncaoMesa = true;

        // Excluir
        var excluirParam = param.MapObject<ExclusaoItemParam>();
        // Recorded on every deleted origin item; destination 42 gives "Junção com pedido 42 ",
        // trailing space included.
        excluirParam.Motivo = $"Junção com pedido {codPedidoDestino} ";

        // Vincula transferencia.
        var response = svcItemPedido.VincularTransferenciaPedido(codPedidoOrigem, codPedidoDestino);
        if (!response.Success)
            throw new ResponseException(response);

        var itensPrincipal = svcItemPedido.SelecionarItensPrincipais(codPedidoOrigem);

        itensPrincipal.ThrowWhenFalse();

        foreach (var codigoItemPri in itensPrincipal.Model)
        {
            // Copiar Estrutura do Pedido de Origem
            var responseItemPedido = svcItemPedido.CopiarItemEstruturaModel(codigoItemPri, true);
            responseItemPedido.ThrowWhenFalse();

            var copia = responseItemPedido.Model;

            // Excluir itens pedido de origem
            svcItemPedido.Excluir(codigoItemPri, excluirParam).ThrowWhenFalse();

            AdicionarItemInternal(options, codPedidoDestino, adicionarParam, copia);
        }
    }
}
