using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Resultados;
using Consumer.Resources.Services;
using Consumer.Services.Config;
using Consumer.Services.FilaMensagem;
using Consumer.Services.Financeiro;
using Consumer.Services.Fiscal;
using Consumer.Services.Geral;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using static CALVONO.Common.Helper;
using CALVONO.Consumer.Data.CustomQueries.Geral;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Enumeradores;

namespace Consumer.Services.Pedido;

using Consumer.Common.Db;
using Consumer.Services.Contato;
using CALVONO.Consumer.Data.Context;
using Consumer.Services.Estoque;

public partial class PedidoService : ServiceContext
{
    #region Construtores

    public PedidoService()
    {

    }

    public PedidoService(ILogger logger, DbAccessSettings settings)
        : base(logger, settings)
    {
    }

    public PedidoService(ILogger logger, ConsumerContext context = null) : base(logger, context)
    {
    }

    #endregion

    /// <summary>
    /// gorjetaConfig is read through srvConfigNfce, so it must stay after that service is created.
    /// </summary>
    public override void Inicializar()
    {
        srvDb = new DbService(Logger, Db);
        srvConfigNfce = new ConfigNFCeService(Logger, Db);
        srvConfiguracao = new ConfiguracaoService(Logger, Db);
        estSrv = new EstoqueService(Logger, Db);
        srvFila = new FilaMensagemService(Logger, Db);
        srvContato = new ContatoService(Logger, Db);
        srvCalculaduraFiscal = new CalculadoraFiscalService(Logger, Db);
        srvLogGeral = new LogGeralService(Logger, Db);
        gorjetaConfig = srvConfigNfce.ObterConfigGorjeta();
    }

    /// <summary>
    /// Selecionar Pedido pelo código.
    /// </summary>
    /// <param name="codigo">Código do pedido para selecionar.</param>
    /// <returns>Retorna o pedido</returns>
    public SingleResponse<PEDIDOS> SelecionarPedido(int codigo)
    {
        // Tracked query with no DATADELETE filter, so deleted orders are returned too. A missing
        // code gives a null model.
        return new SingleResponse<PEDIDOS>(
            Db.PEDIDOS
                .Where(r => r.CODIGO == codigo)
                .FirstOrDefault());
    }
    public SingleResponse<PEDIDOS> SelecionarPedidoSemRastreio(int codigo)
    {
        return new SingleResponse<PEDIDOS>(
            Db.PEDIDOS.Where(r => r.CODIGO == codigo).AsNoTracking().FirstOrDefault());
    }

    /// <summary>
    /// Selecionar Delivery pelo código do pedido.
    /// </summary>
    /// <param name="codigoPedido">Código do pedido para selecionar.</param>
    /// <returns>Retorna o pedido</returns>
    public SingleResponse<DELIVERY> SelecionarDelivery(int codigoPedido)
    {
        return new SingleResponse<DELIVERY>(Db.DELIVERY
            .Include(r => r.PEDIDOS)
            .Where(r => r.CODIGOPEDIDO == codigoPedido)
            .FirstOrDefault());
    }

    public SingleResponse<DELIVERY> SelecionarDeliverySemRastreio(int codigoPedido)
    {
        return new SingleResponse<DELIVERY>(Db.DELIVERY
            .Where(r => r.CODIGOPEDIDO == codigoPedido).AsNoTracking()
            .FirstOrDefault());
    }


    /// <summary>
    /// Only this lookup turns a query error into a failed response; the other lookups let it
    /// propagate.
    /// </summary>
    public SingleResponse<DELIVERY> SelecionarDeliveryIdentificador(string identificadorApp)
    {
        SingleResponse<DELIVERY> response = null;
        try
        {
            response = new SingleResponse<DELIVERY>(Db.DELIVERY
                .Where(r => r.IDENTIFICADORAPP == identificadorApp).AsNoTracking()
                .FirstOrDefault());
        }
        catch (Exception e)
        {
            response = new SingleResponse<DELIVERY>(e, String.Format(PedidoServiceRes.ErroAoSelecionarPedidoIdentificador, identificadorApp));
        }
        return response;
    }

    /// <summary>
    /// The order must exist, or reading ITENSPEDIDO throws. The item and service sums each go
    /// through ToDecimalRound(2) before being added.
    /// </summary>
    public decimal CalcularTotalItensComTaxaServicoCalculada(int codigoPedido)
    {
        var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codigoPedido).FirstOrDefault();

        var total = pedido.ITENSPEDIDO.Listar().Sum(i => (i.QUANTIDADE * i.VALORUNITARIO)).ToDecimalRound(2) +
                    pedido.ITENSPEDIDO.Listar().Sum(i => (i.QUANTIDADE * i.ValorUnitarioServico)).ToDecimalRound(2);

        return total.GetValueOrDefault();
    }

    /// <summary>
    /// Calcula o total do pedido com os campos: Faturamento(itens, taxa,
    /// entrega, tributos), descontos.
    /// </summary>
    /// <param name="codigoPedido">Código do pedido para calcular.</param>
    /// <returns>Retorna o total calculado do pedido.</returns>
    public decimal CalcularTotalPagar(int codigoPedido)
    {
        var pedido = Db.PEDIDOS
                       .Where(r => r.CODIGO == codigoPedido)
                       .FirstOrDefault();

        // Billed amounts minus discounts, e.g. items 100 + service 10 + delivery 5 + VAT 0 -
        // discount 15 - TOTALDESCONTOICMSDESON 0 = 100. Null fields count as 0. The order must
        // exist.
        return (/*Faturamento*/
                pedido.VALORTOTALITENS.GetValueOrDefault() +
                pedido.TOTALSERVICO.GetValueOrDefault() +
                pedido.VALORENTREGA +
                pedido.VALORIVA.GetValueOrDefault()
                /*Descontos*/ -
                pedido.TOTALDESCONTO.GetValueOrDefault() -
                pedido.TOTALDESCONTOICMSDESON.GetValueOrDefault());
    }

    /// <summary>
    /// Calcula cobranças que devem ser pagas independente do pagamento. (Ex:
    /// Conta fiado)
    /// </summary>
    /// <param name="codigoPedido">Código do pedido para calcular.</param>
    /// <returns>Retorna o valor total pago.</returns>
    public decimal CalcularTotalPago(int codigoPedido)
    {
        // Adds the fiado total to the payments; only a positive fiado amount changes the result.
        var srvContaCorrente = new ContaCorrenteService(Db);

        var totalPago = 0M;
        totalPago = Db.PAGAMENTOS.Listar(codigoPedido).ToList().Sum(r => r.VALOR).ToDecimal();
        var totalFiado = srvContaCorrente.RetornarTotalFiadoPorPedido(codigoPedido);

        if (totalFiado > 0) totalPago += totalFiado.ToDecimal();

        return totalPago;
    }
    /// <summary>
    /// Calcula cobranças que devem ser pagas independente do pagamento. (Ex: Conta fiado)
    /// </summary>
    /// <param name="codigoPedido">Código do pedido para calcular.</param>
    /// <param name="TotalFaltando">Valor que falta para finalizar o pedido, utilizado no ponto de venda</param>
    /// <returns>Retorna o valor total pago.</returns>
    public decimal CalcularTotalPago(int codigoPedido, decimal? TotalFaltando)
    {
        var srvContaCorrente = new ContaCorrenteService(Db);

        var totalPago = 0M;
        totalPago = Db.PAGAMENTOS.Listar(codigoPedido).ToList().Sum(r => r.VALOR).ToDecimal();

        // A given TotalFaltando replaces the fiado lookup rather than adding to it. E.g. payments
        // 80 with TotalFaltando 20 give 100, whatever the fiado balance.
        if (TotalFaltando != null)
        {
            totalPago += TotalFaltando.Value;
        }
        else
        {
            var totalFiado = srvContaCorrente.RetornarTotalFiadoPorPedido(codigoPedido);
            if (totalFiado > 0) totalPago += totalFiado.ToDecimal();
        }

        return totalPago;
    }

    /// <summary>
    /// Listar as operadoras de cartão.
    /// </summary>
    /// <param name="codigoFormaPagamento">Código da forma de pagamento que
    /// define se a operadora é por débito ou crédito.</param>
    /// <returns>Retorna a lista de operadoras.</returns>
    public List<OPERADORACARTAO> ListarOperadorasCartao(int codigoFormaPagamento)
    {
        // Operators are reached through non-deleted payment terms and are not deduplicated, so one
        // linked to several terms appears once per term.
        return Db.FORMAPAGAMENTOPRAZO
                 .Where(r => r.CODIGOFORMAPAGAMENTO == codigoFormaPagamento && r.DATADELETE == null)
                 .Select(r => r.OPERADORACARTAO)
                 .OrderBy(o => o.NOME)
                 .ToList();
    }

    /// <summary>
    /// Requer operadora de cartão ao finalizar uma venda.
    /// </summary>
    /// <param name="codigoFormaPagamento">Código da forma de pagamento para verificar.</param>
    /// <returns>Retorna um booleano indicando se a operadora de cartão deve ser solicitada.</returns>
    public bool RequerOperadoraCartao(int codigoFormaPagamento)
    {
        var requer = false;
        // Assumes a CONFIGNFCE row exists; only the first is read.
        var config = Db.CONFIGNFCE.FirstOrDefault();

        if (!config.UTILIZANFCE.ToBoolean())//se não usar nfce, não requer operadora
            return requer;

        if (codigoFormaPagamento == (int)FormasPagamento.CartaoCredito || codigoFormaPagamento == (int)FormasPagamento.CartaoDebito)
            requer = true;

        return requer;
    }

    /// <summary>
    /// Exclui o pagamento passado
    /// </summary>
    /// <param name="codigoPagamento">Código do pagamonto para excluir.</param>
    /// <param name="codigoUsuario">Código do usuário que vai excluir.</param>
    /// <returns>Retorna o resultado da operação.</returns>
    public ResultadoOperacao ExcluirPagamento(int codigoPagamento, int codigoUsuario)
    {
        // Soft-deletes a payment and records the money leaving the cash register. Checks run in
        // order: permission, existence, already deleted, register owner. Each failure returns a
        // message with Sucesso false and changes nothing.
        var operacao = new ResultadoOperacao(false);

        if (!Db.ACESSO.VerificaPermissao(codigoUsuario, Permissoes.ExcluirRecebimentos, this.Db))
        {
            operacao.Mensagem = PedidoServiceRes.UsuarioSemPermissaoParaEstornoExclusoPagamentos;
            return operacao;
        }

        var pagamento = Db.PAGAMENTOS.Where(r => r.CODIGO == codigoPagamento).FirstOrDefault();

        if (pagamento == null)
        {
            operacao.Mensagem = PedidoServiceRes.PagamentoNaoLocalizado;
            return operacao;
        }

        if (pagamento.DATADELETE.HasValue)
        {
            operacao.Mensagem = PedidoServiceRes.PagamentoJaExcluido;
            return operacao;
        }

        // Only the user who owns the payment's cash register may reverse it, even with the
        // permission.
        if (codigoUsuario != pagamento.CAIXA.USUARIOS.CODIGO)
        {
            operacao.Mensagem = PedidoServiceRes.PagamentoPertenceCaixaOutroUsuario;
            return operacao;
        }

        var qry = new Queries(Db);

        var usuario = Db.USUARIOS.Find(codigoUsuario);

        // Outflow entry for the full payment amount in the same register and payment method.
        // CODIGOFORMAPAGAMENTO must be set or .Value throws.
        var caixaOperacao = new CAIXAOPERACAO
        {
            CODIGOCAIXA = pagamento.CAIXA.CODIGO,
            CODIGOFORMAPAGAMENTO = pagamento.CODIGOFORMAPAGAMENTO.Value,
            DATAOPERACAO = DateTime.Now,
            TIPO = "E",
            VALORSAIDA = pagamento.VALOR,
            OBSERVACAO = string.Format(PedidoServiceRes.UsuarioExcluiuPagamentoPedidoDesseCaixa, usuario.CONTATOS.NOME, pagamento.CODIGOPEDIDO)
        };

        // For a closed register the stored SALDOFINAL is also lowered by the payment; an open one
        // gets only the outflow entry.
        if (pagamento.CAIXA.DATAFECHAMENTO.HasValue)
        {
            caixaOperacao.OBSERVACAO += " " + PedidoServiceRes.ValorFinalDoCaixaFoiAtualizado;
            pagamento.CAIXA.SALDOFINAL = pagamento.CAIXA.SALDOFINAL - pagamento.VALOR;
        }

        Db.CAIXAOPERACAO.Add(caixaOperacao);

        // Deferred query that runs in the loop below. Items paid by this payment lose their link
        // to it.
        var itensPedido = Db.ITENSPEDIDO.Where(r => r.CODIGOPAGAMENTO == codigoPagamento);

        pagamento.DATADELETE = qry.ObterDataHoraServidor();

        foreach (var item in itensPedido)
        {
            item.CODIGOPAGAMENTO = null;
            Db.Entry(item).State = EntityState.Modified;
        }
        Db.Entry(pagamento).State = EntityState.Modified;
        // One SaveChanges writes the register entry, the balance change, the soft delete and the
        // unlinked items together.
        Db.SaveChanges();

        operacao.Mensagem = PedidoServiceRes.PagamentoEstornadoExcluidoSucesso;
        operacao.Sucesso = true;

        return operacao;
    }

    /// <summary>
    /// Criar novo pedido.
    /// </summary>
    /// <param name="param">Parametros para criação.</param>
    /// <returns>Retorna o pedido criado.</returns>
    public PEDIDOS CriarPedido(CriarNovoParam param)
    {
        // Builds the order only. It is not added to Db.PEDIDOS or saved, so the caller must do
        // that. ITENSPEDIDO starts empty so items can be added at once.
        var pedido = Db.PEDIDOS.Create();
        pedido.CODIGOPEDIDOORIGEM = param.CodigoOrigem;
        pedido.NUMERO = param.Numero;
        pedido.DATAABERTURA = srvDb.ObterDataHoraServidor();
        pedido.CODIGOCOLABORADOR = param.CodigoColaborador;
        pedido.CODIGOUSUARIOCRIADOR = param.CodigoUsuario;
        pedido.QUANTIDADEPESSOAS = param.QtdPessoas;
        pedido.ITENSPEDIDO = new List<ITENSPEDIDO>();

        return pedido;
    }


}
