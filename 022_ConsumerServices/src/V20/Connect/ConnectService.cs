/*
 * Keeps the first Connect configuration record and the sync bookkeeping around it. It reads or
 * replaces the Connect identifier, stores the base version and the start, finish and
 * deletion-request times, and restarts synchronization table by table. Identifier reads try the
 * command layer first and fall back to the configuration repository. Each public method catches
 * exceptions, logs them through the optional Logger and returns a response object instead of
 * throwing. Changing the identifier, the deletion request or the sync restart also writes general
 * log entries, and each log result is checked with ThrowWhenFalse.
 */
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using Consumer.CommonObjects.Responses;
using Consumer.Providers.Application;
using Consumer.ServiceAbstractions.Services.Connect;
using ConnectModels = Consumer.ServiceAbstractions.Services.Connect.ConnectModels;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConnectCmd;
using Consumer.ServiceAbstractions.Services;
using System.Collections.Generic;
using CALVONO.Common;
using Consumer.Services.Texto;
using Consumer.Abstractions.Data.V2.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions;
using CALVONO.Common.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Connect;

public class ConnectService : ServiceUnit, IConnectService
{
    /// <summary>
    /// The command-layer value wins. Only a null or empty result there falls back to the
    /// configuration repository, so the result can still be null or empty when neither source holds
    /// an id.
    /// </summary>
    private string SelecionarIdInternal()
    {
        var id = Options.CmdUnit.ConnectCmd.SelecionarId();
        if (string.IsNullOrEmpty(id))
        {
            id = Options.Unit.ConnectConfig.SelecionarId();
        }
        return id;
    }

    /// <summary>
    /// Wraps the resolved id in a SingleResponse. Any exception is logged and turned into a failed
    /// response that carries it.
    /// </summary>
    public SingleResponse<string> SelecionarId()
    {
        try
        {
            return new(SelecionarIdInternal());
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new(ex);
        }
    }

    /// <summary>
    /// Gives true when neither source yields an id, using the same two-step lookup as SelecionarId.
    /// </summary>
    public SingleResponse<bool?> VerificarIdVazio()
    {
        try
        {
            return new(string.IsNullOrEmpty(SelecionarIdInternal()));
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new(ex);
        }
    }

    public IExecutionResponse AtribuirIdentificador(ConnectModels.AtribuicaoIdentificadorParam param)
    {
        try
        {
            // The GUID is made before anything is stored and is returned whatever the command
            // reports, including when no row was changed.
            var novoGuid = Guid.NewGuid();
            // The previous id for the log text comes only from the configuration repository, not
            // from the command layer used by SelecionarIdInternal.
            var connectId = Options.Unit.ConnectConfig.SelecionarId();

            // With Origem "Menu" and no stored id, the text reads " (Menu): de '' para ''", with
            // the NaoDefinido marker standing in for the missing id.
            var descricaoLog = $" ({param.Origem}): de '{connectId ?? Siglas.NaoDefinido}' para '{novoGuid}'";
            // The manager-code part is added when either code is non-null. A null new code is
            // interpolated as an empty string, giving empty quotes.
            if (param.CodigoGestorAtual != null || param.CodigoGestorNovo != null)
                descricaoLog += $" - CodigoGestor: de '{(Helper.ToStringOrNull(param.CodigoGestorAtual) ?? Siglas.NaoDefinido)}' para '{param.CodigoGestorNovo}' ";

            var alterado = Options.CmdUnit.ConnectCmd.AtribuirIdentificador(novoGuid);
            // A general log entry is written only when the command reports at least one changed
            // row. The info log below is written in every successful run.
            if (alterado > 0)
            {
                var logParam = new NovoLogParam
                {
                    Origem = "Connect",
                    CodigoOrigem = 0,
                    Descricao = "GUID Connect alterado" + descricaoLog
                };
                var logService = SrvFactory.CriarLogGeralService();
                logService.Criar(logParam).ThrowWhenFalse();
            }

            Logger?.WriteInfo("Atribuição de identificador solicitada" + descricaoLog);

            return new SingleResponse<Guid?>(novoGuid);
        }
        catch (ResponseException exResult)
        {
            // A ResponseException is logged through its own Response and then wrapped in the
            // failed result. Other exceptions are logged as plain exceptions.
            Logger?.WriteResponse(exResult.Response);
            return new SingleResponse<Guid?>(exResult);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<Guid?>(ex);
        }
    }

    public ListResponse<PendenciaSincronizacaoInfo> ListarPendencias()
    {
        try
        {
            return new(Options.CmdUnit.ConnectCmd.ListarPendencias());
        }
        catch (ResponseException exResult)
        {
            Logger?.WriteResponse(exResult.Response);
            return new ListResponse<PendenciaSincronizacaoInfo>(exResult);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ListResponse<PendenciaSincronizacaoInfo>(ex);
        }
    }

    public SingleResponse<bool> VerificarSincronizacaoPendente()
    {
        try
        {
            // True when any listed table has a positive pending count. An empty list gives false.
            var pendente = Options.CmdUnit.ConnectCmd.ListarPendencias().Any(r => r.QuantidadePendente > 0);
            return new SingleResponse<bool>(pendente);
        }
        catch (ResponseException exResult)
        {
            Logger?.WriteResponse(exResult.Response);
            return new SingleResponse<bool>(exResult);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            // A general exception here is not carried in the response. It gives a false value with
            // a fixed message, while a ResponseException is wrapped as it is.
            return new SingleResponse<bool>(false, "Não foi possível verificar as sincronizações pendentes.");
        }
    }

    public IExecutionResponse AtualizarVersaoBase(ConnectModels.AtualizacaoBaseParam param)
    {
        try
        {
            var options = new EFSelectOptions<CONNECTCONFIG>(true);

            var conn = Options.Unit.ConnectConfig.GetFirst(options);
            // A missing configuration row raises DBKeyNotFoundException. The catch below turns it
            // into the generic failure message.
            if (conn == null)
                throw new Common.Db.DBKeyNotFoundException("Configuração do Connect indisponível.");

            var atualizar = true;
            // When SomenteNulo is true, an existing version is kept. For example, if VERSAOBASE
            // already holds "3", nothing is saved and only an alert is logged.
            if (param.SomenteNulo && conn.VERSAOBASE != null)
            {
                // Somente preencher se estiver nulo
                atualizar = false;
            }

            if (atualizar)
            {
                conn.VERSAOBASE = param.Versao;
                // After a version change the record shows no completed synchronization until
                // RegistrarTerminoSincronizacao sets the time again.
                conn.ULTIMASINCRONIZACAOCOMPLETA = null;
                Options.Unit.ConnectConfig.Atualizar(conn);
            }
            else
            {
                Logger?.WriteAlert($"Versão da base já preenchida com {conn.VERSAOBASE}.");
            }

            return new ExecutionResponse();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ExecutionResponse(false, "Não foi possível parametrizar a nova vesão do Connect.");
        }
    }

    public IExecutionResponse RegistrarInicioSincronizacao()
    {
        try
        {
            // The time comes from the database server, not the local clock, and is read before the
            // record is loaded.
            var inicializadaEm = Options.Unit.Db.ObterDataHoraServidor();

            var options = new EFSelectOptions<CONNECTCONFIG>(true);

            var conn = Options.Unit.ConnectConfig.GetFirst(options);
            if (conn == null)
                throw new Common.Db.DBKeyNotFoundException("Configuração do Connect indisponível.");

            // Only the start time changes. ULTIMASINCRONIZACAOCOMPLETA keeps its earlier value
            // until the finish is recorded.
            conn.SINCRONIZACAOINICIADAEM = inicializadaEm;
            Options.Unit.ConnectConfig.Atualizar(conn);
            return new ExecutionResponse();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao registrar iniício da sincronização.");
        }
    }

    public IExecutionResponse RegistrarTerminoSincronizacao()
    {
        try
        {
            var finalizadaEm = Options.Unit.Db.ObterDataHoraServidor();

            var options = new EFSelectOptions<CONNECTCONFIG>(true);

            var conn = Options.Unit.ConnectConfig.GetFirst(options);
            if (conn == null)
                throw new Common.Db.DBKeyNotFoundException("Configuração do Connect indisponível.");

            // Stores the server time as the last completed synchronization, the same field that
            // AtualizarVersaoBase clears.
            conn.ULTIMASINCRONIZACAOCOMPLETA = finalizadaEm;
            Options.Unit.ConnectConfig.Atualizar(conn);
            return new ExecutionResponse();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao registrar o término da sincronização.");
        }
    }

    public IExecutionResponse AtualizarSolicitacaoExclusao(bool preencher)
    {
        // Defaults to the removal label and switches to the request label only when preencher is
        // true. It is declared outside the try block.
        string descricaoAp = "Remover";

        try
        {
            // When preencher is false, the value stays null. That clears the stored request and
            // also leaves the log entry's Momento null.
            DateTime? valor = null;
            if (preencher)
            {
                valor = Options.Unit.Db.ObterDataHoraServidor();
                descricaoAp = "Requisitar";
            }

            var options = new EFSelectOptions<CONNECTCONFIG>(true);

            var conn = Options.Unit.ConnectConfig.GetFirst(options);
            if (conn == null)
                throw new Common.Db.DBKeyNotFoundException("Configuração do Connect indisponível.");

            conn.SOLICITACAOEXCLUSAOEM = valor;
            Options.Unit.ConnectConfig.Atualizar(conn);

            //  Criar log
            var logParam = new NovoLogParam
            {
                Origem = "Connect",
                CodigoOrigem = 0,
                Momento = valor,
                Descricao = "Exclusão GUID " + conn.DATABASEID + " - " + descricaoAp
            };
            var logService = SrvFactory.CriarLogGeralService();
            logService.Criar(logParam).ThrowWhenFalse();

            return new ExecutionResponse();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao registrar a solicitação de exclusão do Connect.");
        }
    }

    /// <summary>
    /// Keys are the table names passed to InicializarSincronizacao and values are display labels.
    /// Keys are used with their mixed casing as given, and a new dictionary is built on every call.
    /// </summary>
    private Dictionary<string, string> CriarListaOpcoesInternal()
    {
        return new Dictionary<string, string>()
        {
            { "Caixa",                              "Caixa" },
            { "CaixaOperacao",                      "Caixa Operação" },
            { "Campanha",                           "Campanha" },
            { "CampanhaContato",                    "Campanha - Contato" },
            { "CampanhaExtrato",                    "Campanha - Extrato" },
            { "CategoriaContas",                    "Categoria da Conta" },
            { "Etiquetas",                          "Categoria" },
            { "ClienteOrigem",                      "Cliente Origem" },
            { "Contatos",                           "Cliente/Colaborador" },
            { "Config",                             "Config" },
            { "CONTASBANCARIAS",                    "Conta Bancária" },
            { "CONTACORRENTE",                      "Conta Corrente - Fiado" },
            { "CONTASPAGAR",                        "Contas à Pagar" },
            { "COZINHAS",                           "Cozinha" },
            { "ESTOQUEMOVIMENTACAO",                "Movimentação do Estoque" },
            { "FORMASPAGAMENTO",                    "Formas de Pagamento" },
            { "FORNECEDORES",                       "Fornecedor" },
            { "OPERADORACARTAO",                    "Operadora de Cartão" },
            { "PAGAMENTOS",                         "Pagamento" },
            { "PEDIDOS",                            "Pedido" },
            { "ITENSPEDIDO",                        "Itens do Pedido" },
            { "PRODUTOS",                           "Produto" },
            { "PRODUTODETALHE",                     "Produto Detalhes" },
            { "PRODUTOPERSONALIZADO",               "Produto Personalizado" },
            { "PRODUTOTAMANHO",                     "Produto Tamanho" },
            { "PROMOCAO",                           "Promoção" },
            { "PROMOCAOAGENDA",                     "Promoção Agenda" },
            { "PROMOCAOPRODUTODETALHE",             "Promoção Produto" },
            { "TAXAENTREGA",                        "Taxa de Entrega" },
            { "USUARIOS",                           "Usuário" }
        };
    }

    /// <summary>
    /// Returns a fresh copy each call, so changes by a caller do not affect
    /// RefazerTodaSincronizacao.
    /// </summary>
    public Dictionary<string, string> ListarOpcoesRefazer()
    {
        return CriarListaOpcoesInternal();
    }

    /// <summary>
    /// Each table is restarted on its own. A failure is logged with the table name and counted, and
    /// the loop goes on. For example, three tables with one throwing return 1.
    /// </summary>
    private int RefazerSincronizacaoInternal(string[] tabelas)
    {
        int erros = 0;

        foreach (var nomeTabela in tabelas)
        {
            try
            {
                Options.CmdUnit.ConnectCmd.InicializarSincronizacao(nomeTabela);
            }
            catch (Exception ex)
            {
                Logger?.WriteAlert("Tabela: " + nomeTabela);
                Logger?.WriteException(ex);

                erros++;
            }
        }

        return erros;
    }

    public IExecutionResponse RefazerSincronizacao(string[] tabelas)
    {
        //  Criar log
        var logParam = new NovoLogParam
        {
            Origem = "Connect",
            CodigoOrigem = 0
        };

        try
        {
            var svcLog = SrvFactory.CriarLogGeralService();

            var descricao = "Refazer sincronização: " + FormatacaoHelper.Concatenar(tabelas, ",");
            // Each part produced by Dividir(255) is logged as its own entry, with CodigoOrigem
            // counting 0, 1, 2 and so on across the parts.
            foreach (var part in descricao.Dividir(255))
            {
                logParam.Descricao = part;

                svcLog.Criar(logParam).ThrowWhenFalse();
                logParam.CodigoOrigem++;
            }

            // Tables are restarted only after every log part is written. A failing log write ends
            // in the catch before any table is touched.
            var erros = RefazerSincronizacaoInternal(tabelas);
            if (erros == 0)
            {
                return new ExecutionResponse(true, PadraoRes.OperacaoRealizadaSucesso);
            }

            // The error count is formatted into the resource message for the local log. The caller
            // gets only a fixed message.
            Logger?.WriteAlert(string.Format(ConnectServiceRes.OcorreramErrosAtualizacao, erros));
            return new ExecutionResponse(false, "Ocorreram erros ao refazer a sincronização do Connect.");
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao refazer a sincronização.");
        }
    }

    public IExecutionResponse RefazerTodaSincronizacao(string descricaoComplementar)
    {
        try
        {
            //  Criar log
            var logParam = new NovoLogParam
            {
                Origem = "Connect",
                CodigoOrigem = 0,
                Descricao = "Refazer toda sincronização: " + (descricaoComplementar ?? Siglas.NaoDefinido)
            };

            var logService = SrvFactory.CriarLogGeralService();
            logService.Criar(logParam).ThrowWhenFalse();

            //  Todas tabelas
            var tabelas = CriarListaOpcoesInternal().Keys.ToArray();
            // Per-table failures are counted rather than thrown, so a nonzero count still reaches
            // the partial-failure response below.
            var erros = RefazerSincronizacaoInternal(tabelas);
            if (erros == 0)
            {
                return new ExecutionResponse(true, PadraoRes.OperacaoRealizadaSucesso);
            }

            Logger?.WriteAlert(string.Format(ConnectServiceRes.OcorreramErrosAtualizacao, erros));
            return new ExecutionResponse(false, "Ocorreram erros ao refazer a sincronização do Connect.");
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao refazer toda a sincronização.");
        }
    }
}
