/*
 * Gathers the fiscal settings for one station into a string-keyed dictionary. It reads the first
 * CONFIG and CONFIGNFCE rows from the context, then asks a freshly created NF config service for
 * the station's NFConfigEstacao. The dictionary is filled only when both rows exist, each station
 * key falling back to a default when the station is missing. Any exception is logged and
 * swallowed, so callers receive either an empty dictionary or one with every key.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Responses;
using Consumer.Services;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.NFConfigModels;

using System;
using System.Collections.Generic;
using System.Linq;

using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;

using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Fiscal;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Db, Logger and DbSettings used by RetornaDadosConfig come from the ServiceContext base.
    /// </summary>
    public class ParametrosComponenteTS : ServiceContext
    {
        public ParametrosComponenteTS(ILogger logger, ConsumerContext context) : base(logger, context)
        {
        }

        public Dictionary<string, string> RetornaDadosConfig(short codEstacao)
        {
            // Starts empty so that every path, including the catch, returns a dictionary rather
            // than null.
            var dados = new Dictionary<string, string>();

            try
            {
                // Only the first row of each table is used; an empty table yields null, which
                // leaves the dictionary empty.
                var config = this.Db.CONFIG.FirstOrDefault();
                var configNfce = this.Db.CONFIGNFCE.FirstOrDefault();

                NFConfigEstacao configuracaoEstacao = null;

                // A new factory is built on each call from this context's Logger and DbSettings,
                // and the service is created with a null argument.
                IServiceFactory serviceFactory = new ServiceFactory(Logger, DbSettings);
                var configuracaoEstacaoService = serviceFactory.CriarNFConfigService(null);
                var configuracaoEstacaoResponse = configuracaoEstacaoService.SelecionarConfigEstacao(codEstacao);
                // A null or failed response is not treated as an error: configuracaoEstacao stays
                // null and the defaults below apply.
                if (configuracaoEstacaoResponse != null && configuracaoEstacaoResponse.Success)
                {
                    configuracaoEstacao = configuracaoEstacaoResponse.Model;
                }

                // Both rows are needed, since CNPJ and UF come from CONFIG and the environments
                // and CSC values come from CONFIGNFCE.
                if (config != null && configNfce != null)
                {
                    // Each station value falls back via ??; with no station, for example,
                    // ExibirDetalhesNFCe and QtdeCopiasNFCe are "1", margins are "0", and
                    // directories, certificate and CSC values are empty strings.
                    dados = new Dictionary<string, string>
                    {
                        ["NomeCertificado"] = configuracaoEstacao?.Certificado ?? "",
                        ["CNPJ"] = config.CNPJ.ToString(),
                        ["UF"] = config.UF.ToString(),
                        ["Ambiente"] = configNfce.AMBIENTE.ToString(),
                        ["AmbienteNFe"] = configNfce.AMBIENTENFE.ToString(),
                        ["CscId"] = configNfce.CSCID ?? "",
                        ["CscToken"] = configNfce.CSCTOKEN ?? "",
                        ["DiretorioXmlDestinatarioNFCe"] = configuracaoEstacao?.DiretorioXmlDestinatarioNFCe ?? "",
                        ["DiretorioXmlDestinatarioNFe"] = configuracaoEstacao?.DiretorioXmlDestinatarioNFe ?? "",
                        ["ExibirDetalhesNFCe"] = configuracaoEstacao?.ExibirDetalhesNFCe ?? "1",
                        ["ModeloImpressaoNFCe"] = configuracaoEstacao?.ModeloImpressaoNFCe ?? ModeloImpressaoNFCe.Retrato,
                        ["HttpLibsRecursos"] = configuracaoEstacao?.RecursosHttpLibs ?? RecursosHttpLibsNF.WininetSBB,
                        ["TimeOut"] = configuracaoEstacao?.TimeOut ?? TimeOutComponenteNF.Zero,
                        ["MargemTopoNFCe"] = configuracaoEstacao?.MargemTopoNFCe ?? "0",
                        ["MargemEsquerdaNFCe"] = configuracaoEstacao?.MargemEsquerdaNFCe ?? "0",
                        ["ExibirDescAcresItemNFCe"] = configuracaoEstacao?.ExibirDescAcresItemNFCe ?? "0",
                        ["ExibirQrCodeLateralNFCe"] = configuracaoEstacao?.ExibirQrCodeLateralNFCe ?? "0",
                        ["DiretorioLogoNFCe"] = configuracaoEstacao?.DiretorioLogoNFCe ?? "",
                        ["DiretorioLogoNFe"] = configuracaoEstacao?.DiretorioLogoNFe ?? "",
                        ["QtdeCopiasNFCe"] = configuracaoEstacao?.QtdeCopiasNFCe ?? "1",
                        ["DataVencimentoCertificado"] = configuracaoEstacao?.DataVencimentoCertificado ?? "",
                        ["EmitirNFCeEmContingencia"] = configuracaoEstacao?.EmitirNFCeEmContingencia ?? "0"
                    };
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is kept and it is written through WriteInfo; Logger?. skips the
                // write when there is no logger, and dados keeps whatever it held before the
                // failure.
                string mensagemErro = "Ocorreu um erro ao retornar os dados de configurações fiscais componente TS." + Environment.NewLine + ex.Message;
                Logger?.WriteInfo(mensagemErro, null, "RetornaDadosConfig");
            }

            return dados;
        }
    }
}
