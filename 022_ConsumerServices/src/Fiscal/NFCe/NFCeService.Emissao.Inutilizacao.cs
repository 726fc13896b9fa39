/*
 * Voids a range of NFCe numbers through the fiscal component set up for the current station and
 * returns the protocol number. The component is built from the given service parameters and
 * initialised with the station's configuration, then asked to void the range. Its xDoc holds the
 * returned XML, which is scanned for nProt, cStat and xMotivo. Only status 102 without an
 * EXCEPTION reason counts as success; after that an access key is computed for the range and the
 * XML is stored in the station's recipient XML folder through NFService. Failures are returned as
 * an error SingleResponse rather than thrown.
 */
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Progress;
using Consumer.Db.Firebird;
using Consumer.Services.Fiscal.Info;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFCe;
using MelvoLix.Commom;
using MelvoLix.NFCe;
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Consumer.Db.Firebird.EF;
using System.Net;
using System.Linq;
using System.Net.Http;
using Consumer.Core.Json;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        #region Inutilizar NFCes
        /// <summary>
        /// Inutiliza a numeração de NFCes informada através do componente fiscal, usando as configurações da estação.
        /// Em caso de sucesso, salva o XML de inutilização na pasta de XMLs de destinatário da estação e
        /// retorna o número do protocolo.
        /// </summary>
        /// <param name="paramSrvCompoTS"></param>
        /// <param name="paramInut"></param>
        public SingleResponse<string> InutilizarNotas(ParametroServicoComponenteNFCe paramSrvCompoTS, ParametrosInutilizacaoNF paramInut)
        {
            // Arrange
            SingleResponse<string> response = new SingleResponse<string>();

            // Act
            try
            {
                // Without the component there is no other way to void numbers, so the else branch
                // throws a ResponseException that ends up as the error response.
                if (emiteNFViaComponente)
                {
                    XmlDocument doc = new XmlDocument();

                    #region Integração componente TS
                    var serv = new ComponenteNFCe(paramSrvCompoTS, Logger);

                    var configs = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);

                    // Initialisation must succeed before InutilizarNF is called; a false result
                    // stops the method here.
                    serv.Inicializar(configs).ThrowWhenFalse();

                    var inutResponse = serv.InutilizarNF(paramInut);
                    // xDoc is read right after the call because the XML scanned below comes from
                    // the component, not from inutResponse.
                    doc = serv.xDoc;

                    // A null inutResponse is also wrapped, so the ResponseException catch below
                    // turns it into the returned response.
                    if (inutResponse == null || !inutResponse.Success)
                        throw new ResponseException(inutResponse);

                    response.Model = doc.InnerXml.ToString();
                    Logger?.WriteInfo(response.Model);
                    string[] retorno = new string[3] { "", "", "" };
                    // Every descendant is visited and later matches overwrite earlier ones, so if
                    // cStat appears in both an outer and an inner element, the one last in
                    // document order is used; missing tags leave empty strings.
                    foreach (XElement element in XDocument.Parse(doc.InnerXml.ToString()).Descendants())
                    {
                        if (element.Name.LocalName == "nProt") retorno[0] = element.Value;
                        if (element.Name.LocalName == "cStat") retorno[1] = element.Value;
                        if (element.Name.LocalName == "xMotivo") retorno[2] = element.Value;
                    }

                    // Only cStat 102 passes. An empty or non-numeric cStat makes Convert.ToInt16
                    // throw a FormatException, which the general catch reports; for example cStat
                    // 241 with xMotivo X gives the message "Rejeição: '241 - X'".
                    if (!Convert.ToInt16(retorno[1]).In((short)102))
                        throw new ResponseException($"Rejeição: '{retorno[1]} - {retorno[2]}'");

                    // This runs even after a 102 status, so a reply whose xMotivo reads EXCEPTION
                    // in any letter case is still a failure, and the full XML goes into the
                    // message.
                    if(retorno[2].ToUpper() == "EXCEPTION")
                        throw new ResponseException($"Retorno com exceção: '{doc.InnerXml.ToString()}'");

                    // Saving the XML is best effort: if the key cannot be computed or the save
                    // fails, the void is still reported as successful and only a log entry
                    // remains.
                    var calcChaveAcessoResponse = serv.CalcularChaveInutilizacaoNF(paramInut);

                    if (calcChaveAcessoResponse != null && calcChaveAcessoResponse.Success)
                    {
                        if (calcChaveAcessoResponse.Model != null)
                        {
                            var nfCongiguracaoService = new ServiceFactory(Logger, DbSettings)
                                                            .CriarNFConfigService();

                            var nfConfigResponse = nfCongiguracaoService.SelecionarConfigEstacao(codigoEstacao);

                            // The target folder comes from the station's NF configuration, which
                            // is looked up again here through a newly created config service.
                            var dirXmlDest = nfConfigResponse.Model.DiretorioXmlDestinatarioNFCe?.ToString();
                            var nfxml = new NFXml()
                            {
                                CodigoEstacao = this.codigoEstacao,
                                ModeloDocumentoFiscal = ModelosDocFiscal.NFCe.ToInt16(),
                                SituacaoNF = SituacoesNFCe.Inutilizada.ToInt16()
                            };

                            var pInnNF = new ParamSalvarXmlNF()
                            {
                                EmiteViaComponente = emiteNFViaComponente,
                                ChaveAcesso = calcChaveAcessoResponse.Model,
                                PastaXml = dirXmlDest,
                                TipoXml = CYSAREX.Componente.Fiscal.TiposExtensaoXmlNF.InutilizadaNF,
                                NFXml = nfxml
                            };

                            var nfService = new NFService(Logger, DbSettings);

                            var saveNFCe = nfService.SalvarXmlNF(pInnNF);

                            if (!saveNFCe.Success)
                                Logger?.WriteResponse(saveNFCe);
                        }
                    }
                    // Replaces the response built above, so the returned Model is the protocol
                    // number (nProt) and the raw XML is only logged.
                    response = new SingleResponse<string>
                    {
                        Message = $"{inutResponse.Message}: {inutResponse.Model}",
                        Model = retorno[0].ToString()
                    };
                    #endregion
                }
                else
                    throw new ResponseException($"Não foi possível realizar a inutilização das NFCes, pois não está usando o componente.");
            }
            catch (ResponseException e)
            {
                Logger?.WriteError(e.Message);
                // Keeps the data of the failed response carried by the exception, converted to the
                // string response type.
                response = e.Response.ToSingleResponse<string>();
            }
            catch (WebException e)
            {
                Logger?.WriteError(exception: e, logContext: $"Web");
                response = new SingleResponse<string>(e, $"Não foi possível realizar a inutilização das NFCes.: {e.Message}");
            }
            catch (Exception e)
            {
                Logger?.WriteError(exception: e, logContext: $"General");
                response = new SingleResponse<string>(e);
            }

            return response;
        }
        #endregion
    }
}
