/*
 * Updates a stored NFCE from fiscal data obtained elsewhere. It compares fields one by one, copies
 * those that differ and records each change in a text log. The access key is synced in every case.
 * Protocol, emission time, situation and value are synced, the order is marked as emitted and an
 * event is appended only when emiteNFViaComponente is set. A single SaveChanges commits
 * everything, after which the change log is stored through srvLogGeral.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using System.Text;
using MelvoLix.Commom;
using MelvoLix.NFCe;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext
    {
        #region Método Privado

        /// <summary>
        /// Atualizar a nota existente pelos parâmetros informados.
        /// </summary>
        /// <param name="codigoNFCe"></param>
        /// <param name="codigoUsuario"></param>
        /// <param name="motivo"></param>
        /// <param name="dadosNF"></param>
        /// <param name="situacao"></param>
        /// <returns></returns>
        private IExecutionResponse AtualizarNota(long codigoNFCe, int? codigoUsuario, String motivo, DadosNFViewModel dadosNF, SituacoesNFCe situacao)
        {
            IExecutionResponse response;
            StringBuilder log = new StringBuilder();

            // The note is loaded before the try block; if loading fails, that failure is returned
            // unchanged and nothing is logged.
            SingleResponse<NFCE> consulta = SelecionarNFCe(codigoNFCe);
            if (!consulta.Success)
            {
                response = consulta.ToExecutionResponse();
                return response;
            }
            try
            {
                NFCE nfce = consulta.Model;
                // This prefix is always written, so the stored log names the note even when no
                // field changed.
                log.Append($"NFCe {nfce.CODIGO} nro {nfce.NUMERO} série {nfce.SERIE} ");

                if (nfce.CHAVEACESSO != dadosNF.Chave)
                {
                    log.Append($"ChaveAcesso: de {nfce.CHAVEACESSO} para {dadosNF.Chave};");
                    nfce.CHAVEACESSO = dadosNF.Chave;
                }

                if (emiteNFViaComponente)
                {
                    if (nfce.NUMEROPROTOCOLO != dadosNF.NumeroProtocolo)
                    {
                        log.Append($"NumeroProtocolo: de {nfce.NUMEROPROTOCOLO} para {dadosNF.NumeroProtocolo};");
                        nfce.NUMEROPROTOCOLO = dadosNF.NumeroProtocolo;
                    }

                    //Se alterou a situação da nota alterar o evento
                    // e a situação da nota no PDV
                    EVENTONFCE evento;
                    if (nfce.DATAHORAEMISSAO != dadosNF.DataEmissao)
                    {
                        log.Append($"Emissão: de {nfce.DATAHORAEMISSAO.GetValueOrDefault().ToStringUniversal()} para {dadosNF.DataEmissao.GetValueOrDefault().ToStringUniversal()};");
                        nfce.DATAHORAEMISSAO = dadosNF.DataEmissao;
                    }

                    if (nfce.SITUACAONFCE != (short?)situacao)
                    {
                        log.Append($"Situação: de {nfce.SITUACAONFCE} para {(short)situacao};");
                        nfce.SITUACAONFCE = (short)situacao;
                    }

                    // GetValueOrDefault treats null and zero as equal. For example, VALOR null
                    // with ValorTotal 0 is neither copied nor logged.
                    if (nfce.VALOR.GetValueOrDefault() != dadosNF.ValorTotal.GetValueOrDefault())
                    {
                        log.Append($"Valor: de {nfce.VALOR} para {dadosNF.ValorTotal};");
                        nfce.VALOR = dadosNF.ValorTotal;
                    }


                    // The station code is overwritten every time and is not recorded in the log.
                    nfce.CODIGOESTACAO = codigoEstacao;
                    Db.Entry(nfce).State = EntityState.Modified;

                    // The order is flagged as emitted only when its flag is null or 0; any other
                    // value is left as it is.
                    if (nfce.PEDIDOS.NOTAEMITIDA == null || nfce.PEDIDOS.NOTAEMITIDA == 0)
                    {
                        var pedido = nfce.PEDIDOS;
                        pedido.NOTAEMITIDA = 1;
                        Db.Entry(pedido).State = EntityState.Modified;
                    }


                    // In this branch an event is added on every call, even when nothing changed.
                    // It takes the server time, and status 0 is used when CodStat is null.
                    evento = new EVENTONFCE()
                    {
                        DATAHORALOCAL = srvDb.ObterDataHoraServidor(),
                        NFCE = nfce.CODIGO,
                        CODIGOSTATUS = dadosNF.CodStat.GetValueOrDefault(),
                        MOTIVO = motivo
                    };

                    Db.EVENTONFCE.Add(evento);
                }
                // The note, the order and the event are committed together in this single call.
                Db.SaveChanges();
                // The log is written after the commit. If writing it fails, the data stays saved,
                // that failure is returned, and the final logging below is skipped.
                response = srvLogGeral.Salvar("NFCe", 0, log.ToString(), codigoUsuario);
                if (!response.Success)
                {
                    return response;
                }
                response = new ExecutionResponse()
                {
                    Message = $"Nota fiscal {dadosNF.NumNF} - {dadosNF.Serie} atualizada com sucesso!"
                };
            }
            catch (Exception ex)
            {
                // Any exception, including one from SaveChanges, becomes a failed response, and
                // the accumulated change log is discarded.
                response = new ExecutionResponse(false, "Erro ao atualizar nota: " + ex.GetInnerMostExceptionMessage());
            }

            Logger?.WriteResponse(response);

            return response;
        }
        #endregion
    }
}
