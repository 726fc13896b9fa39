/*
 * Records NFC-e notes and the changes in their life cycle through the entity context Db.
 * SalvarNota inserts or updates an NFCE row and then asks the order service to refresh the order's
 * emission status; RegistrarInsercao builds that row's model from imported note data. TratarNota
 * decides, for each imported note, whether to insert, cancel, change the status, rewrite fields or
 * ignore it, and records the outcome in the processing result's lists. RegistrarCancelamento and
 * RegistrarAtualizacao change an existing note and add an EVENTONFCE row in the same SaveChanges;
 * AtualizarSituacao derives the situation from a status-query reply before calling
 * RegistrarAtualizacao. ExcluirRegistroNota removes a note together with its events and unlinks
 * the requests that point to it. Most methods catch exceptions and return them as failed
 * responses, writing to the optional Logger.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Consumer.Services.Pedido;
using MelvoLix.NFCe;
using MelvoLix;
using MelvoLix.Commom;
using CYSAREX.Componente.Fiscal;
using Consumer.Services.Fiscal.Info;
using Consumer.Services.Geral;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System.Data.Entity;
using System.Xml.Linq;
using RetornoConsultaStatusNota = MelvoLix.NFCe.RetornoConsultaStatusNota;
using Consumer.CommonObjects.Responses;
using System.Xml.Serialization;
using Consumer.CommonObjects.Progress;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal.NFCe;

public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
{
    public SingleResponse<long> SalvarNota(NFCeModeloExtendido modelo)
	{
		SingleResponse<long> response = null;
        SituacoesNFCe situacaoNota = (SituacoesNFCe)modelo.SituacaoNFCe;
        var vIsNew = true;
        NFCE nFce = null;
        try
        {
            // Without Codigo a new row is built, and only here are the order, info, random code,
            // series, number, emission type and cancellation fields copied; on the update path
            // those columns keep their stored values.
            if (!modelo.Codigo.HasValue)
            {
                nFce = new NFCE
                {
                    PEDIDO = modelo.CodigoPedido,
                    CODNFINFO = modelo.CodigoNFInfo,
                    CODIGONUMERICOALEATORIO = modelo.CodigoNumericoAleatorio,
                    SERIE = modelo.Serie,
                    NUMERO = modelo.Numero,
                    TIPOEMISSAO = modelo.TipoEmissao,
                    PROTOCOLOCANCELAMENTO = modelo.ProtocoloCancelamento,
                    JUSTIFICATIVACANCELAMENTO = modelo.JustificativaCancelamento
                };
            }
            else
            {
                vIsNew = false;
                // If no row has this code, nFce is null, so the assignments below throw and the
                // catch turns this into a failed response.
                nFce = Db.NFCE
                    .Where(r => r.CODIGO == modelo.Codigo.Value)
                    .FirstOrDefault();
            }

            nFce.CHAVEACESSO = modelo.ChaveAcesso;
            nFce.DATAHORAEMISSAO = modelo.DataHoraEmissao;
            nFce.SITUACAONFCE = modelo.SituacaoNFCe;
            nFce.SUBTOTAL = modelo.Subtotal;
            nFce.ACRESCIMO = modelo.Acrescimo.RetornarNuloSe(0);
            nFce.DESCONTO = modelo.Desconto.RetornarNuloSe(0);
            nFce.VALOR = modelo.Valor;
            nFce.NUMEROPROTOCOLO = modelo.NumeroProtocolo;
            nFce.CODIGOESTACAO = this.codigoEstacao;

            // Setting the state explicitly attaches the new entity as Added or marks the loaded
            // one Modified, so a single SaveChanges serves both paths.
            Db.Entry(nFce).State = vIsNew ? EntityState.Added : EntityState.Modified;
            Db.SaveChanges();

            response = new SingleResponse<long>(true, $"Nota fiscal {nFce.NUMERO} inserida com situação {situacaoNota} para o pedido {nFce.PEDIDO}.")
            {
                Model = nFce.CODIGO
            };

            // Ajustar a Situação da Emissão da nota do Pedido.
            var response2 = this.srvPedido.AtualizarSituacaoEmissaoNotaPedido(modelo.CodigoPedido);
            // A failure to refresh the order is only logged; the note save still reports success.
            if (!response2.Success)
	            Logger?.WriteResponse(response2);
		}
		catch (Exception ex)
		{
			Logger?.WriteError(ex);
			response = new SingleResponse<long>(false, "Erro ao inserir nota: " + ex.Message);
        }

        // This block runs whether the save succeeded or not and only logs the order's current
        // state; any error here, including a missing order, is logged and never changes the
        // response.
        try
        {
            // AsNoTracking reads the order without attaching it to Db, so this diagnostic read
            // adds no tracked entity to later saves.
            var pedido = Db.PEDIDOS.Where(r => r.CODIGO == modelo.CodigoPedido).AsNoTracking().FirstOrDefault();
            var msg = $"Pedido {pedido.CODIGO}, versão reg {pedido.VERSAOREG} e nota emitida: {pedido.NOTAEMITIDA}";
            Logger?.WriteInfo(msg);
        }
        catch (Exception ex)
        {
            Logger?.WriteError(ex, "Não foi possível obter os dados do pedido.");
        }

        return response;
	}

    private SingleResponse<long> RegistrarInsercao(SolicitacaoEnvioViewModel solic, SituacoesNFCe situacao, DadosNFViewModel dadosNF, string motivoComplementar)
    {
		// Server time is fetched up front but used only when the imported data carries no emission
		// date.
		var dthServ = srvDb.ObterDataHoraServidor();
		// Valor and Subtotal both take the total, with null becoming 0. Serie.Value and
		// NumNF.Value throw when absent, and since this method has no catch, that exception
		// reaches the caller.
		var modelo = new NFCeModeloExtendido
		{
			CodigoPedido = solic.CodigoPedido.Value,
			CodigoNFInfo = solic.CodNFInfo,
			DataHoraEmissao = dadosNF.DataEmissao ?? dthServ,
			CodigoNumericoAleatorio = dadosNF.CodNF.ToInt32(),
			Serie = dadosNF.Serie.Value,
			Numero = dadosNF.NumNF.Value,
			ChaveAcesso = dadosNF.Chave,
			Valor = dadosNF.ValorTotal.GetValueOrDefault(),
			Subtotal = dadosNF.ValorTotal.GetValueOrDefault(),
			SituacaoNFCe = (short)situacao,
			ProtocoloCancelamento = dadosNF.NumProtCancelamento,
			JustificativaCancelamento = dadosNF.JustCancelamento
		};
		return this.SalvarNota(modelo);
    }

    public IExecutionResponse RegistrarCancelamento(long codigoNFCe, EmissorCancelamentoParam param)
    {
    	IExecutionResponse response;

		// A failed lookup is converted and returned at once, without being written to the Logger.
		var responseItem = this.SelecionarNFCe(codigoNFCe);
		if (!responseItem.Success)
		{
			response = responseItem.ToExecutionResponse();
			return response;
		}

        try
        {
            var nota = responseItem.Model;
            nota.JUSTIFICATIVACANCELAMENTO = param.Justificativa.LadoEsquerdo(255);
            nota.PROTOCOLOCANCELAMENTO = param.Protocolo;
            // Only when EfetivaCancelamento is true does the situation become Cancelada; otherwise
            // just the justification and protocol are stored, still with an event.
            if (param.EfetivaCancelamento)
                nota.SITUACAONFCE = (short)SituacoesNFCe.Cancelada;
            Db.Entry(nota).State = EntityState.Modified;

            // Registrar evento.
            var evto = new EVENTONFCE
            {
                DATAHORALOCAL = srvDb.ObterDataHoraServidor(),
                NFCE = nota.CODIGO,
                CODIGOSTATUS = param.CodigoStatus,
                MOTIVO = param.MensagemStatus ?? "N/E"
            };
            // The note change and the new event are written by the single SaveChanges below, so
            // they are committed together.
            Db.Entry(evto).State = EntityState.Added;

            Db.SaveChanges();

            var msg = $"NFC-e ({nota.CODIGO}) {nota.NUMERO} - {nota.SERIE} cancelada em {srvDb.ObterDataHoraServidor()}";
            // The general log is saved after the commit; if it fails, its response is returned
            // while the cancellation stays saved, and the Logger write at the end is skipped.
            response = this.srvLogGeral.Salvar("Pedido", nota.PEDIDO, msg);
            if (!response.Success)
            {
                return response;
            }

            response = new ExecutionResponse
            {
                Message = $"Cancelamento da nota fiscal {nota.NUMERO} realizado."
            };
        }
        catch (Exception ex)
        {
            // The innermost exception message is used, so an error wrapped by the data layer
            // reports its underlying cause.
            response = new ExecutionResponse(false, "Erro no registro de cancelamento: " + ex.GetInnerMostExceptionMessage());
        }

		this.Logger?.WriteResponse(response);
		return response;
	}

	public ExecutionResponse RegistrarAtualizacao(long codigoNFCe, SituacoesNFCe situacao, string numeroProtocolo = null)
	{
		ExecutionResponse response;

		var responseItem = this.SelecionarNFCe(codigoNFCe);
		if (!responseItem.Success)
		{
			response = responseItem.ToExecutionResponse();
			return response;
		}

		try
		{
			var nota = responseItem.Model;
			nota.SITUACAONFCE = (short)situacao;

			// The authorization protocol is filled only when none is stored yet, so an existing
			// one is never overwritten by a later query.
			if (situacao == SituacoesNFCe.Autorizada && !string.IsNullOrEmpty(numeroProtocolo) && string.IsNullOrEmpty(nota.NUMEROPROTOCOLO))
				nota.NUMEROPROTOCOLO = numeroProtocolo;

			// In the same way, a cancellation protocol is stored only if the note has none; the
			// text is converted to a long first.
			if (situacao == SituacoesNFCe.Cancelada && !string.IsNullOrEmpty(numeroProtocolo))
				if (!nota.PROTOCOLOCANCELAMENTO.HasValue)
					nota.PROTOCOLOCANCELAMENTO = numeroProtocolo.ToInt64OrNull();
			Db.Entry(nota).State = EntityState.Modified;

            // Registrar evento
            var evto = new EVENTONFCE
            {
                DATAHORALOCAL = srvDb.ObterDataHoraServidor(),
                NFCE = nota.CODIGO,
                CODIGOSTATUS = 0,
                MOTIVO = "Atualização de Status"
            };
            Db.Entry(evto).State = EntityState.Added;

            Db.SaveChanges();

            response = new ExecutionResponse
            {
                Message = $"Situação da nota fiscal {nota.NUMERO} atualizada para {situacao.ToString()}."
            };
            // The order's emission status is refreshed only after a successful save; a failure
            // there is logged but does not change the response.
            var response2 = this.srvPedido.AtualizarSituacaoEmissaoNotaPedido(nota.PEDIDO);
            if (!response2.Success)
	            Logger?.WriteResponse(response2);
		}
		catch (Exception ex)
		{
			response = new ExecutionResponse(false, "Erro na atualização do status: " + ex.GetInnerMostExceptionMessage());
        }

		Logger?.WriteResponse(response);
        return response;
    }

    /// <summary>
    /// Grava em EVENTONFCE pendência por XML de distribuição ausente.
    /// </summary>
    private IExecutionResponse RegistrarPendenciaXmlDistribuicao(NFCE nota, short codigoStatus, string motivo)
    {
        IExecutionResponse response;
        try
        {
            // The caller's reason is appended to a fixed prefix, and the combined text is cut to
            // 255 characters; for example, a 300-character text keeps its first 255.
            var texto = "Nota autorizada sem XML de distribuição. " + motivo;
            var evto = new EVENTONFCE
            {
                DATAHORALOCAL = srvDb.ObterDataHoraServidor(),
                NFCE = nota.CODIGO,
                CODIGOSTATUS = codigoStatus,
                MOTIVO = texto.Length > 255 ? texto.Substring(0, 255) : texto
            };
            Db.Entry(evto).State = EntityState.Added;
            Db.SaveChanges();

            // This log entry is keyed by "NFCe" and the note code, whereas cancellation and
            // deletion log under "Pedido" with the order code.
            response = srvLogGeral.Salvar("NFCe", nota.CODIGO, $"NFC-e série {nota.SERIE} nº {nota.NUMERO} (chave {nota.CHAVEACESSO}), pedido {nota.PEDIDO}: {texto}");
        }
        catch (Exception ex)
        {
            response = new ExecutionResponse(false, "Erro ao registrar a pendência do XML de distribuição: " + ex.GetInnerMostExceptionMessage());
        }
        Logger?.WriteResponse(response);
        return response;
    }


    public IExecutionResponse TratarNota(SolicitacaoEnvioViewModel solic, ResultadoProcessamentoNota resultProcessamento, DadosNFViewModel dadosNF, SituacoesNFCe situacao, string origem)
    {
        IExecutionResponse response = null;

        // Without an access key nothing is written, and the raw returned line is echoed in the
        // message.
        if (string.IsNullOrEmpty(dadosNF.Chave))
        {
            response = new ExecutionResponse(false, $"Chave nula (retorno original: '{dadosNF.Linha}').");
            return response;
        }

		// An existing note is matched by number and series only.
		var nota = Db.NFCE.Where(r => r.NUMERO == dadosNF.NumNF && r.SERIE == dadosNF.Serie).FirstOrDefault();
        if (nota == null)
        {
            var situacoesRetorno = new List<short> { 1, 999, 1000 };
            // Only the situations listed above create a row for a note not yet in the database.
            if (situacoesRetorno.Contains((short)situacao))
            {
                response = RegistrarInsercao(solic, situacao, dadosNF, origem).ToExecutionResponse();
                // A note is counted as imported only when its insertion succeeded.
                if (response.Success) resultProcessamento.NotasImportadas.Adicionar(dadosNF.CodNF.GetValueOrDefault(), dadosNF.Serie.GetValueOrDefault(), dadosNF.NumNF.GetValueOrDefault());
            }
        }
        else if (nota.SITUACAONFCE.Value != (int)situacao)
        {
            // A change to Cancelada goes through the cancellation path, with status code 2 and
            // EfetivaCancelamento set, so the situation really changes; every other situation goes
            // through RegistrarAtualizacao.
            if (situacao == SituacoesNFCe.Cancelada)
            {
			    var paramsCanc = new EmissorCancelamentoParam
			    {
					Justificativa = dadosNF.JustCancelamento,
					Protocolo = dadosNF.NumProtCancelamento.ToInt64(),
					CodigoStatus = 2,
					MensagemStatus = dadosNF.JustCancelamento,
					EfetivaCancelamento = true
				};
                response = this.RegistrarCancelamento(nota.CODIGO, paramsCanc);
            }
            else
            {
                response = RegistrarAtualizacao(nota.CODIGO, situacao);
            }
            // The note is counted as updated whether or not the call above succeeded.
            resultProcessamento.NotasAtualizadas.Adicionar(nota.CODIGONUMERICOALEATORIO, nota.SERIE, nota.NUMERO);
        }
        else if (nota.CHAVEACESSO != dadosNF.Chave || nota.VALOR.GetValueOrDefault() != dadosNF.ValorTotal.GetValueOrDefault() || nota.DATAHORAEMISSAO.GetValueOrDefault() != dadosNF.DataEmissao.GetValueOrDefault())
        {
            response = this.AtualizarNota(nota.CODIGO, null, "Atualização", dadosNF, situacao);
            resultProcessamento.NotasAtualizadas.Adicionar(nota.CODIGONUMERICOALEATORIO, nota.SERIE, nota.NUMERO);
        }
        else
        {
            resultProcessamento.NotasIgnoradas.Adicionar(nota.CODIGONUMERICOALEATORIO, nota.SERIE, nota.NUMERO);
            // An unchanged note is counted as ignored and reported as a failed response, so
            // callers can tell that nothing was written.
            response = new ExecutionResponse(false, $"Nota fiscal {dadosNF.NumNF}-{dadosNF.Serie} não possui modificação de status.");
        }

		this.Logger?.WriteResponse(response);
        return response;
    }

	public IExecutionResponse ExcluirRegistroNota(long codigoNota, ExcluirRegistroNotaParam param)
    {
        IExecutionResponse response = null;
        string mensagem = null;
        int codPedido = 0;

        try
        {
            var nota = Db.NFCE.Where(r => r.CODIGO == codigoNota).FirstOrDefault();
            if (nota == null)
            {
                response = new ExecutionResponse(false, $"Nota {codigoNota} não encontrada!");
                return response;
            }

            var msgLog = $"Exclusão NFC-e {nota.NUMERO} Série {nota.SERIE} Situacao {nota.SITUACAONFCE} por {param.Usuario}. Just: '{param.Justificativa}'.";
            // The order code is kept in a local because the note is marked Deleted before the log
            // entry is saved.
            codPedido = nota.PEDIDO;

            // ToList takes a snapshot, so the loop is not disturbed if marking events Deleted
            // changes the navigation collection.
            foreach (var evto in nota.EVENTONFCE.ToList())
                Db.Entry(evto).State = EntityState.Deleted;

            // Requests that point to this note are unlinked rather than deleted, and each one gets
            // the deletion message in its history.
            foreach (var solic in Db.SOLICNFINFO.Where(r => r.CODNFCE == nota.CODIGO).ToList())
			{
				solic.CODNFCE = null;
				this.Db.Entry(solic).State = EntityState.Modified;
                srvSolicitacao.AdicionarHistorico(solic.CODIGO, msgLog);
            }

            // Se não houver mais notas no pedido, desmarcar pedido sem nota.
            if (Db.NFCE.Where(r => r.PEDIDO == nota.PEDIDO && r.CODIGO != nota.CODIGO).Count() == 0)
            {
                var pedido = Db.PEDIDOS.Where(r => r.CODIGO == nota.PEDIDO).FirstOrDefault();
                pedido.NOTAEMITIDA = null;
                Db.Entry(pedido).State = EntityState.Modified;
            }
            mensagem = $"Nota fiscal {nota.NUMERO} Série {nota.SERIE} excluída com sucesso!";

			Db.Entry(nota).State = EntityState.Deleted;
			// Event deletions, request unlinks, the order change and the note deletion are all
			// committed by this one SaveChanges.
			Db.SaveChanges();

			// As in cancellation, a failed log save is returned as is after the commit, and the
			// final Logger write is skipped.
			response = this.srvLogGeral.Salvar("Pedido", codPedido, msgLog);
			if (!response.Success)
			{
				return response;
			}

			response = new ExecutionResponse
            {
                Message = mensagem
            };
        }
        catch (Exception ex)
        {
            response = new ExecutionResponse(false, "Erro ao excluir: " + ex.GetInnerMostExceptionMessage());
        }

		this.Logger?.WriteResponse(response);
		return response;
	}

	public ExecutionResponse AtualizarSituacao(NFCE nota, string statusConsulta, string retornoCancSefaz = "")
    {
        ExecutionResponse response;
        SituacoesNFCe? codigoSituacao;
        string situacaoRetorno;
        string protocoloAut = null;

        try
        {
            // Two reply formats exist: without the component, statusConsulta is parsed by
            // RetornoConsultaStatusNota; with it, the reply is XML.
            if (!emiteNFViaComponente)
            {
                var resCons = new RetornoConsultaStatusNota(statusConsulta);
                situacaoRetorno = resCons.Status;
                if (!resCons.Sucesso)
                {
                    // On an unsuccessful query, the query's own message is returned and nothing is
                    // written.
                    response = new ExecutionResponse(false, resCons.Mensagem);
                    return response;
                }
                codigoSituacao = CupomFiscalHelper.VerificarSituacao(resCons.Status);
            }
            else
            {
                // Converte o xml que retorna no consulta e obtém o status de retorno
                var xDoc = XDocument.Parse(statusConsulta);
                Dictionary<string, string> respostaConsultaDic = new Dictionary<string, string>();
                // Elements are keyed by local name; with repeated names the first value wins, so
                // cStat and xMotivo are the note's and not those of a later event, while nProt keeps
                // the last one. If cStat or xMotivo is missing, the lookup throws and the catch
                // below handles it.
                foreach (var item in xDoc.Descendants())
                {
                    if (!respostaConsultaDic.ContainsKey(item.Name.LocalName) || item.Name.LocalName == "nProt")
                        respostaConsultaDic[item.Name.LocalName] = item.Value;
                }
                situacaoRetorno = CupomFiscalHelper.RetornarSituacaoNF(respostaConsultaDic["cStat"], respostaConsultaDic["xMotivo"]);
                codigoSituacao = CupomFiscalHelper.VerificarSituacao(situacaoRetorno);
                // Recupera o protocolo de retorno da consulta da nota na sefaz
                respostaConsultaDic.TryGetValue("nProt", out protocoloAut);
            }

            // Both early exits, and the catch, put retornoCancSefaz in front of the message when
            // it is given, followed by ". \n".
            if (!codigoSituacao.HasValue)
            {
                response = new ExecutionResponse(false, $"{((!string.IsNullOrEmpty(retornoCancSefaz)) ? $"{retornoCancSefaz}. \n" : "")}Após consulta na Sefaz, situação {situacaoRetorno} não identificada.");
                return response;
            }
            else if ((int?)nota.SITUACAONFCE == (int)codigoSituacao)
            {
                response = new ExecutionResponse(false, $"{((!string.IsNullOrEmpty(retornoCancSefaz)) ? $"{retornoCancSefaz}. \n" : "")}Após consulta na Sefaz, situação atual do cupom fiscal é a mesma da operação solicitada ({codigoSituacao}).");
                return response;
            }

            // A protocol reaches this call only from the XML path; in the other path protocoloAut
            // is still null.
            response = RegistrarAtualizacao(nota.CODIGO, codigoSituacao.Value, protocoloAut);
        }
        catch (Exception ex)
        {
            response = new ExecutionResponse(false, $"{((!string.IsNullOrEmpty(retornoCancSefaz)) ? $"{retornoCancSefaz}. \n" : "")}Erro ao atualizar a situação da nota: " + ex.GetInnerMostExceptionMessage());
        }

        // A response that came from RegistrarAtualizacao was already logged there and is written
        // again here.
        Logger?.WriteResponse(response);
        return response;
    }
}
