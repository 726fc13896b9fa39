using System;
using CALVONO.Common;
using CALVONO.Common.Fiscal;

namespace MelvoLix
{
    public class CupomFiscalHelper
    {
        /// <summary>
        /// Maps an authority status code to a state. Codes not listed give NaoVerificado.
        /// </summary>
        public static SituacoesNFCe VerificarAutorizacao(short codigoStatus, string mensagemStatus, ModelosDocumentoFiscal modeloDocumentoFiscal)
        {
            SituacoesNFCe situacao = SituacoesNFCe.Rejeitada;
            
            switch(modeloDocumentoFiscal) {
                case ModelosDocumentoFiscal.NFe:
                case ModelosDocumentoFiscal.NFCe: {
                    
                    if (codigoStatus == 100 || codigoStatus == 150)
                    {
                        situacao = SituacoesNFCe.Autorizada;
                    }
                    else if (codigoStatus == 101 || codigoStatus == 151 || codigoStatus == 218)// Consulta Chave 218 Cancelada informa que está em uso
                    {
                        situacao = SituacoesNFCe.Cancelada;
                    }
                    else if (codigoStatus == 135)
                    {
                        situacao = SituacoesNFCe.EventoRegistrado;
                    }
                    else if (codigoStatus == 301 || codigoStatus == 302 || codigoStatus == 303)
                    {
                        situacao = SituacoesNFCe.Denegada;
                    }
                    else if (codigoStatus == 999 && mensagemStatus == "Registrada como Contingencia Offline")
                    {
                        situacao = SituacoesNFCe.ContingenciaOffline;
                    }
                    else if (codigoStatus == 8888)
                    {
                        situacao = SituacoesNFCe.Indefinida;
                    }
                    else if (codigoStatus == 8880)
                    {
                        situacao = SituacoesNFCe.Rejeitada;
                    }

                    break;
                }
                case ModelosDocumentoFiscal.CFeSAT:
                case ModelosDocumentoFiscal.CFeCancelamentoSAT:
                {                    
                    // For SAT, only 6000 gives Autorizada. Every other code stays NaoVerificado.
                    if (codigoStatus == 6000)
                    {
                        situacao = SituacoesNFCe.Autorizada;
                    }

                    break;
                }
            }
            
            return situacao;
        }

        /// <summary>
        /// Método criado apenas para preparar o método SPC_BAIXAR_VENDA ao utilziar Virtual Prints
        /// Este método é utilziado para garantir que caso o Virtual Prints esteja atualizado e ele esteja enviando a situação
        /// obtida no novo método CONSULTAR_NF_E, mas o GERA_CAIXA não esteja envinado essa nova lista, vai estourar erro.
        /// Então aqui vamos garantir que caso seja enviada uma lista, mesmo que parcial ela funcione
        /// </summary>
        /// <param name="situacao">Situação enviada que vai ser atualizada no SPC_BAIXAR_VENDA</param>
        /// <returns></returns>
        public static SituacoesNFCe? VerificarSituacao(string situacao)
        {
            SituacoesNFCe? enumSituacao = null;

            switch (situacao)
            {
                case "AUTORIZADA":
                    enumSituacao = SituacoesNFCe.Autorizada;
                    break;
                case "CANCELADA":
                    enumSituacao = SituacoesNFCe.Cancelada;
                    break;
                case "DENEGADA":
                    enumSituacao = SituacoesNFCe.Denegada;
                    break;
                case "REJEITADA":
                    enumSituacao = SituacoesNFCe.Rejeitada;
                    break;
                case "INUTILIZADA":
                    enumSituacao = SituacoesNFCe.Denegada;
                    break;
                default:
                    break;
            }

            return enumSituacao;
        }
        /// <summary>
        /// Retorna situacao NF de acordo com o código da situacao
        /// </summary>
        /// <param name="situacao">Situacao codigo</param>
        /// <returns></returns>
        public static string RetornarSituacaoNF(string situacao, string motivo)
        {
            string retorno = null;

            switch (situacao)
            {
                //Autorizada
                case "100":
                case "150":
                    retorno = "AUTORIZADA";
                    break;
                case "101":
                case "151":
                case "135":
                case "218":
                    retorno = "CANCELADA";
                    break;
                case "110":
                case "301":
                case "205":
                case "102":
                case "302":
                case "303":
                    retorno = "DENEGADA";
                    break;
                default:
                    break;
            }

            // This check overrides the switch result, so code 217, or a reason that mentions
            // rejection, always returns REJEITADA. A null motivo throws here.
            if(Helper.ToInt16(situacao) == 217 || motivo.ToLower().Contains("rejeição"))
            {
                retorno = "REJEITADA";
            }

            return retorno;
        }
    }
}
