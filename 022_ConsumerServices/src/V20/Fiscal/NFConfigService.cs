/*
 * Saves and reads one station's NF settings as named string values in the fixed group
 * ConstantesFiscal.GrupoNFEstacao, through the station-configuration service that SrvFactory
 * creates. Saving flattens an NFConfigEstacao into 19 key/value pairs and hands them over in one
 * call, while reading asks for each of the same 19 keys one at a time and fills a new
 * NFConfigEstacao. The key strings in both methods must match exactly, or a saved value will not
 * be read back. Both methods catch any exception, log it and return it inside the response instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFConfigModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Fiscal
{
    /// <summary>
    /// Holds no state of its own; each call gets a fresh configuration service from SrvFactory and
    /// works only with codEstacao and the shared group constant.
    /// </summary>
    public class NFConfigService : ServiceUnit, INFConfigService
    {
        /// <summary>
        /// The result of the configuration service's Salvar is returned unchanged to the caller.
        /// </summary>
        public IExecutionResponse SalvarConfigEstacao(short codEstacao, NFConfigEstacao config)
        {
            try
            {
                // Each key is the property name as a literal string, and each value is that
                // property's string as it stands. If config is null, reading its first property
                // throws NullReferenceException, which the catch below turns into an error
                // response.
                var settings = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("ImpressoraCupom", config.ImpressoraCupom),
                    new KeyValuePair<string, string>("Certificado", config.Certificado),
                    new KeyValuePair<string, string>("ImpressoraNFe", config.ImpressoraNFe),
                    new KeyValuePair<string, string>("DiretorioXmlDestinatarioNFCe", config.DiretorioXmlDestinatarioNFCe),
                    new KeyValuePair<string, string>("DiretorioXmlDestinatarioNFe", config.DiretorioXmlDestinatarioNFe),
                    new KeyValuePair<string, string>("ImpressaoAutomaticaNFCe", config.ImpressaoAutomaticaNFCe),
                    new KeyValuePair<string, string>("ExibirDetalhesNFCe", config.ExibirDetalhesNFCe),
                    new KeyValuePair<string, string>("ModeloImpressaoNFCe", config.ModeloImpressaoNFCe),
                    new KeyValuePair<string, string>("RecursosHttpLibs", config.RecursosHttpLibs),
                    new KeyValuePair<string, string>("TimeOut", config.TimeOut),
                    new KeyValuePair<string, string>("ExibirDescAcresItemNFCe", config.ExibirDescAcresItemNFCe),
                    new KeyValuePair<string, string>("ExibirQrCodeLateralNFCe", config.ExibirQrCodeLateralNFCe),
                    new KeyValuePair<string, string>("MargemTopoNFCe", config.MargemTopoNFCe),
                    new KeyValuePair<string, string>("MargemEsquerdaNFCe", config.MargemEsquerdaNFCe),
                    new KeyValuePair<string, string>("DiretorioLogoNFCe", config.DiretorioLogoNFCe),
                    new KeyValuePair<string, string>("DiretorioLogoNFe", config.DiretorioLogoNFe),
                    new KeyValuePair<string, string>("QtdeCopiasNFCe", config.QtdeCopiasNFCe),
                    new KeyValuePair<string, string>("DataVencimentoCertificado", config.DataVencimentoCertificado),
                    new KeyValuePair<string, string>("EmitirNFCeEmContingencia", config.EmitirNFCeEmContingencia),
                };

                // The whole list is saved under the one station code and group, so adding a
                // setting means adding its pair here and its read in SelecionarConfigEstacao.
                return SrvFactory
                    .CriarConfigEstacaoService()
                    .Salvar(codEstacao, ConstantesFiscal.GrupoNFEstacao, settings);
            }
            catch (Exception error)
            {
                // Caso haja alguma exceção, o erro é logado e retornado
                Logger?.WriteException(error);
                // Because of the ?. operator, a null Logger only skips the logging step; the
                // caller still gets the exception wrapped in an ExecutionResponse.
                return new ExecutionResponse(error);
            }
        }

        /// <summary>
        /// Builds the station's configuration field by field and wraps it in a SingleResponse; any
        /// exception is wrapped in the response instead.
        /// </summary>
        public SingleResponse<NFConfigEstacao> SelecionarConfigEstacao(short codEstacao)
        {
            try
            {
                // The object starts empty, and each property is filled by its own read below.
                var response = new NFConfigEstacao();
                // One service instance is created and reused for all 19 reads.
                var service = SrvFactory.CriarConfigEstacaoService();

                // Every line makes a separate Selecionar call with the same station and group and
                // takes only .Model from its result, so one load costs 19 calls.
                response.ImpressoraCupom = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ImpressoraCupom").Model;
                response.Certificado = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "Certificado").Model;
                response.ImpressoraNFe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ImpressoraNFe").Model;
                response.DiretorioXmlDestinatarioNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "DiretorioXmlDestinatarioNFCe").Model;
                response.DiretorioXmlDestinatarioNFe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "DiretorioXmlDestinatarioNFe").Model;
                response.ImpressaoAutomaticaNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ImpressaoAutomaticaNFCe").Model;
                response.ExibirDetalhesNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ExibirDetalhesNFCe").Model;
                response.ModeloImpressaoNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ModeloImpressaoNFCe").Model;
                response.RecursosHttpLibs = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "RecursosHttpLibs").Model;
                response.TimeOut = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "TimeOut").Model;
                response.ExibirDescAcresItemNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ExibirDescAcresItemNFCe").Model;
                response.ExibirQrCodeLateralNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "ExibirQrCodeLateralNFCe").Model;
                response.MargemTopoNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "MargemTopoNFCe").Model;
                response.MargemEsquerdaNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "MargemEsquerdaNFCe").Model;
                response.DiretorioLogoNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "DiretorioLogoNFCe").Model;
                response.DiretorioLogoNFe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "DiretorioLogoNFe").Model;
                response.QtdeCopiasNFCe = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "QtdeCopiasNFCe").Model;
                response.DataVencimentoCertificado = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "DataVencimentoCertificado").Model;
                response.EmitirNFCeEmContingencia = service.Selecionar(codEstacao, ConstantesFiscal.GrupoNFEstacao, "EmitirNFCeEmContingencia").Model;

                // The response is built only after all 19 reads succeed; an exception in any read
                // skips this line and goes to the catch, so no partly filled object is returned.
                return new SingleResponse<NFConfigEstacao>(response);
            }
            catch (Exception error)
            {
                // Caso haja alguma exceção, o erro é logado e retornado
                Logger?.WriteException(error);
                // As in SalvarConfigEstacao, the exception is logged if a Logger is present and
                // then returned inside the response.
                return new SingleResponse<NFConfigEstacao>(error);
            }
        }
    }
}
