/*
 * Checks whether fiscal configuration, products, payments and orders are complete enough to issue
 * a fiscal document, and gathers every problem instead of stopping at the first. Inicializar loads
 * the first CONFIG and CONFIGNFCE rows and the document model into fields, and the configuration
 * checks and ValidarEmissao read those fields later. Each validator fills a list of message
 * strings and turns it into an ExecutionResponse that succeeds only when the list is empty. The
 * composite methods (ValidarConfiguracoes, ValidarEmissao, ValidarReclassificacao) call the
 * smaller validators in sequence and merge their messages, often folding one entity's messages
 * into a single ValidacaoItem line.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.Pedido;
using Consumer.Services.V20.Produtos;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using Consumer.Services.Cliente;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal
{
    public class ValidadorFiscalService : ServiceContext
    {
        /// <summary>
        /// Joins the several messages of one product, payment, order or recipient into one line,
        /// and separates the duplicated detail codes in the gratuity log entry.
        /// </summary>
        const string SEPARADOR = ", ";

        /// <summary>
        /// Filled only by Inicializar; ValidarConfig and ValidarConfigNFCe read these rows without
        /// reloading them, so Inicializar must have run before either is called.
        /// </summary>
        CONFIG config;
        CONFIGNFCE configNfce;
        ModelosDocumentoFiscal modelo;

        public ValidadorFiscalService()
            : base() { }

        public ValidadorFiscalService(ILogger logger, ConsumerContext context)
           : base(logger, context) { }

        /// <summary>
        /// Takes the first row of each configuration table, with no ordering, so the checks assume
        /// a single company configuration.
        /// </summary>
        public override void Inicializar()
        {
            config = this.Db
                .CONFIG
                .FirstOrDefault();

            configNfce = this.Db
                .CONFIGNFCE
                .FirstOrDefault();

            // The stored model number becomes the enum once here; ValidarConfig uses it to decide
            // whether the address block is required, and ValidarEmissao passes it on to
            // ValidarPedido.
            modelo = (ModelosDocumentoFiscal)configNfce.MODELODOCUMENTOFISCAL;
        }

        /// <summary>
        /// Valida Configurações de ICMS
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public IExecutionResponse ValidarConfigIcms(CONFIGICMS item)
        {
            IExecutionResponse resultado = null;

            // Messages pile up without returning early, so one call reports every broken field of
            // the ICMS configuration at once.
            List<string> mensagens = new List<string>();
            OpcoesPreenchimentoService opcoesPreenchimentoService = new OpcoesPreenchimentoService(Logger, this.Db);

            #region Propriedades Obrigatórias

            // The CFOP and the goods origin are matched against the option lists from
            // OpcoesPreenchimentoService; a code missing from the list counts as invalid.
            if (opcoesPreenchimentoService.ListarCfop().Count(r => r.CODIGO == item.CFOP) == 0)
                mensagens.Add("CFOP inválida");

            if (opcoesPreenchimentoService.ListarOrigemMercadoria().Count(r => r.CODIGO == item.ORIGEMMERCADORIA) == 0)
                mensagens.Add("Origem da Mercadoria inválida");

            // When SITUACAOTRIBUTARIA is null or empty, only this message is added, and every
            // check in the else branch, including the IS and IBS/CBS rules, is skipped.
            if (String.IsNullOrEmpty(item.SITUACAOTRIBUTARIA))
                mensagens.Add("Situação Tributária inválida");
            else
            {
                if (opcoesPreenchimentoService.ListarSituacaoTributaria().Count(r => r.CODIGO == item.SITUACAOTRIBUTARIA.Trim()) == 0)
                    mensagens.Add("Situação Tributária inválida");

                // The trimmed tax situation decides which rates are mandatory: 00, 20, 90 and 900
                // need ALIQUOTAICMS, 90 and 900 also need ALIQUOTAICMSST, and 101 needs
                // PERCCREDITOSN.
                if (item.SITUACAOTRIBUTARIA.Trim().In(new String[] { "00", "20", "90", "900" }) && !item.ALIQUOTAICMS.HasValue)
                    mensagens.Add("Alíquota do ICMS inválida");

                if (item.SITUACAOTRIBUTARIA.Trim().In(new String[] { "90", "900" }) && !item.ALIQUOTAICMSST.HasValue)
                    mensagens.Add("Alíquota do ICMS ST inválida");

                if (item.SITUACAOTRIBUTARIA.Trim().In(new String[] { "101" }) && !item.PERCCREDITOSN.HasValue)
                    mensagens.Add("Alíquota Aplicável de Cálculo do Crédito Simples Nacional Inválida");


                // Filling in a relief percentage makes a reason code mandatory; a stored zero
                // counts as not filled in.
                if (item.PERCICMSDESON.HasValue && (!item.CODIGOMOTIVOICMSDESNONERADO.HasValue || item.CODIGOMOTIVOICMSDESNONERADO == 0))
                    mensagens.Add("Motivo do ICMS Desonerado não Informado");

                if (item.PERCICMSDESON.HasValue)
                {
                    // The comparisons are lifted nullable comparisons, so a missing reason never
                    // equals 3, 9 or 12. Example: situation 20 with PERCICMSDESON set and no
                    // reason adds both the missing-reason message above and this one.
                    if (item.SITUACAOTRIBUTARIA.Trim().In(new String[] { "20", "70", "90" }) && item.CODIGOMOTIVOICMSDESNONERADO != 3 && item.CODIGOMOTIVOICMSDESNONERADO != 9 && item.CODIGOMOTIVOICMSDESNONERADO != 12)
                        mensagens.Add("Motivo do ICMS Desonerado Inválido para essa Situação Tributária. Informar Motivo 3, 9 ou 12");

                    if (item.SITUACAOTRIBUTARIA.Trim().In(new String[] { "30" }) && item.CODIGOMOTIVOICMSDESNONERADO != 6 && item.CODIGOMOTIVOICMSDESNONERADO != 7 && item.CODIGOMOTIVOICMSDESNONERADO != 9)
                        mensagens.Add("Motivo do ICMS Desonerado Inválido para essa Situação Tributária. Informar Motivo 6, 7 ou 9");
                }

                // The IS situation and IS classification must be filled in together, and a filled
                // situation also requires ALIQUOTAIS; whitespace-only text counts as empty.
                if (!string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIS))
                {
                    if (string.IsNullOrWhiteSpace(item.CLASSIFICACAOTRIBIS))
                    {
                        mensagens.Add("Informe a Classificação Tributária do Imposto Seletivo ( IS ) ");
                    }
                }

                if (string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIS) && !string.IsNullOrWhiteSpace(item.CLASSIFICACAOTRIBIS))
                {
                    mensagens.Add("Informe a Situação Tributária do Imposto Seletivo ( IS ) ");
                }

                if (!string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIS))
                {
                    if (!item.ALIQUOTAIS.HasValue)
                    {
                        mensagens.Add("Informe a Alíquota do Imposto Seletivo ( IS ) ");
                    }
                }

                // The IBS/CBS pair follows the same pattern, and a filled situation requires all
                // three rates (IBS for the UF, IBS for the municipality, CBS), each reported on
                // its own.
                if (!string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIBSCBS))
                {
                    if (string.IsNullOrWhiteSpace(item.CLASSIFICACAOTRIBIBSCBS))
                    {
                        mensagens.Add("Informe a Classificação Tributária do IBS/CBS ");
                    }
                }

                if (string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIBSCBS) && !string.IsNullOrWhiteSpace(item.CLASSIFICACAOTRIBIBSCBS))
                {
                    mensagens.Add("Informe a Situação Tributária do IBS/CBS ");
                }

                if (!string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIBSCBS))
                {
                    if (!item.ALIQUOTAIBSUF.HasValue)
                    {
                        mensagens.Add("Informe a Alíquota IBS do UF");
                    }
                }

                if (!string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIBSCBS))
                {
                    if (!item.ALIQUOTAIBSMUN.HasValue)
                    {
                        mensagens.Add("Informe a Alíquota IBS do Município");
                    }
                }

                if (!string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIBSCBS))
                {
                    if (!item.ALIQUOTACBS.HasValue)
                    {
                        mensagens.Add("Informe a Alíquota CBS ");
                    }
                }
            }

            #endregion

            // A response built without arguments stands for success; the failure response carries
            // the full message list in ErrorMessages.
            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }


        /// <summary>
        /// Lista avisos informativos sobre as alíquotas de IBS/CBS configuradas,
        /// comparando com as alíquotas de teste esperadas para o ano informado.
        /// </summary>
        /// <param name="item">Configuração de ICMS (CST/CSOSN) com as alíquotas IBS/CBS.</param>
        /// <param name="anoReferencia">Ano de referência da nota fiscal.</param>
        /// <returns></returns>
        public ListResponse<string> ListarAvisosAliquotasIbsCbs(CONFIGICMS item, int anoReferencia)
        {
            // Any exception, including one from a null item, is logged and returned as an error
            // ListResponse instead of being thrown.
            try
            {
                // Sem CST/CSOSN de Reforma Tributária no produto, não há alíquotas IBS/CBS a avisar
                if (string.IsNullOrWhiteSpace(item.SITUACAOTRIBUTARIAIBSCBS))
                    return new ListResponse<string>(new List<string>());

                // Alíquotas de teste esperadas, por ano de referência:
                // até 2026: IBS UF 0,10% / IBS Município 0% / CBS 0,90%
                // 2027-2028: IBS UF 0,05% / IBS Município 0,05% (CBS sem aviso)
                // demais anos: sem aviso
                decimal? aliquotaIbsUfEsperada = null;
                decimal? aliquotaIbsMunEsperada = null;
                decimal? aliquotaCbsEsperada = null;

                // The year selects the expected test rates. Example: 2027 expects 0.05 for IBS UF
                // and IBS municipality and nothing for CBS; 2029 leaves all three null, so the
                // list comes back empty.
                if (anoReferencia <= 2026)
                {
                    aliquotaIbsUfEsperada = (decimal)0.1;
                    aliquotaIbsMunEsperada = 0;
                    aliquotaCbsEsperada = (decimal)0.9;
                }
                else if (anoReferencia <= 2028)
                {
                    aliquotaIbsUfEsperada = (decimal)0.05;
                    aliquotaIbsMunEsperada = (decimal)0.05;
                }

                // Each tax is compared on its own, so from zero to three warnings can come back.
                var avisos = new List<string>();
                AdicionarAvisoAliquota(avisos, "IBS da UF", item.ALIQUOTAIBSUF, aliquotaIbsUfEsperada, anoReferencia);
                AdicionarAvisoAliquota(avisos, "IBS do Município", item.ALIQUOTAIBSMUN, aliquotaIbsMunEsperada, anoReferencia);
                AdicionarAvisoAliquota(avisos, "CBS", item.ALIQUOTACBS, aliquotaCbsEsperada, anoReferencia);

                return new ListResponse<string>(avisos);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<string>(ex);
            }
        }

        /// <summary>
        /// Adiciona um aviso à lista quando a alíquota configurada difere da alíquota de teste esperada.
        /// Quando a alíquota esperada é nula (sem regra para o ano), não há aviso.
        /// </summary>
        private static void AdicionarAvisoAliquota(List<string> avisos, string nomeTributo, decimal? configurada, decimal? esperada, int anoReferencia)
        {
            // Uses nullable equality. A null expected rate means no rule and no warning. A null
            // configured rate never equals an expected one, so with 2026 and IBS municipality
            // unset, the expected 0 still produces a warning.
            if (esperada == null || configurada == esperada)
                return;

            // Example: IBS UF configured at 0.10 for 2027 gives a warning that it should be 0.05%
            // but is 0.10%, both printed with the n2 format of the current culture.
            avisos.Add($"A alíquota do {nomeTributo} para {anoReferencia} deve ser {esperada:n2}%, " +
                       $"mas está configurada como {configurada:n2}%. A nota pode ser rejeitada pela SEFAZ.");
        }

        /// <summary>
        /// Valida Configurações do Produto
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        IExecutionResponse ValidarProdutoInterno(PRODUTOS item, ValidacaoProdutoParam param)
        {
            IExecutionResponse resultado;
            var mensagens = new List<string>();
            OpcoesPreenchimentoService opcoesPreenchimentoService = new OpcoesPreenchimentoService(Logger, this.Db);

            #region Propriedades Obrigatórias

            // Stays null when ICMS validation is turned off or no configuration was found; only a
            // non-null value goes through ValidarConfigIcms.
            CONFIGICMS configIcms = null;

            {
                // Checked first: a product not flagged for fiscal notes still goes through the
                // other checks, so every problem is listed together.
                if (!Helper.ToBoolean(item.UTILIZANFCE))
                    mensagens.Add("Produto não configurado para nota fiscal");

                // The name is measured after TratarCaracteresEspeciais, so a name made only of the
                // characters it treats can end up empty and invalid.
                if (item.NOME.TratarCaracteresEspeciais().Length < 1)
                    mensagens.Add("Nome inválido");

                if (item.UNIDADECOMERCIALIZACAO1 != null)
                {
                    if (opcoesPreenchimentoService.ListarUnidadeComercializacao().Count(r => r.SIGLA == item.UNIDADECOMERCIALIZACAO1.SIGLA) == 0)
                        mensagens.Add("Unidade de Comercialização inválida");
                }
                else
                {
                    mensagens.Add("Unidade de Comercialização vazia");
                }

                // Helper.EhValido receives a per-field number; here NCM uses 2.
                if (!Helper.EhValido(item.NCM, 2))
                    mensagens.Add("NCM inválido");

                if (!item.ALIQUOTATRANSPARENCIA.HasValue)
                    mensagens.Add("Aliquota de Transparencia vazia");

                // Both the PIS and the COFINS checks are controlled by the ValidarPis flag of the
                // parameter.
                if (param.ValidarPis && !Helper.EhValido(item.SITUACAOTRIBUTARIAPIS, 2))
                    mensagens.Add("Código da Situação Tributária PIS vazio");

                if (param.ValidarPis && !Helper.EhValido(item.SITUACAOTRIBUTARIACOFINS, 2))
                    mensagens.Add("Código da Situação Tributária COFINS vazio");

                if (param.ValidarIcms)
                {
                    // With USACONFIGICMS on, the product must point to a shared configuration
                    // through CONFIGICMS and its navigation CONFIGICMS1.
                    if (Helper.ToBoolean(item.USACONFIGICMS))
                    {
                        if (!item.CONFIGICMS.HasValue)
                            mensagens.Add("Configuração do ICMS não selecionada");
                        else
                            configIcms = item.CONFIGICMS1;
                    }
                    else
                    {
                        // Otherwise a product-specific row is looked up by CODIGOPRODUTO; if there
                        // are several, FirstOrDefault takes one in query order.
                        configIcms = this.Db.CONFIGICMS.Where(r => r.CODIGOPRODUTO == item.CODIGO).FirstOrDefault();

                        if (configIcms == null)
                            mensagens.Add("Configuração do ICMS do produto inexistente");
                    }

                    if (configIcms != null)
                    {
                        // The ICMS messages are added directly to the product's list, so they
                        // later become part of the same comma-joined line as the product's own
                        // messages.
                        var respIcms = ValidarConfigIcms(configIcms);

                        if (!respIcms.Success)
                            mensagens.AddRange(respIcms.ErrorMessages);
                    }
                }
            }

            #endregion

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        IExecutionResponse ValidarProdutosInterno(IEnumerable<PRODUTOS> produtos)
        {
            var validacaoProduto = new ValidacaoProdutoParam();
            return ValidarProdutosInterno(produtos, validacaoProduto);
        }

        IExecutionResponse ValidarProdutosInterno(IEnumerable<PRODUTOS> produtos, ValidacaoProdutoParam param)
        {
            IExecutionResponse resultado;
            var mensagens = new List<string>();

            // Each failing product becomes one message line, so N failing products give N lines in
            // ErrorMessages.
            foreach (var item in produtos)
            {
                resultado = ValidarProdutoInterno(item, param);

                if (!resultado.Success)
                {
                    // Only failures with non-empty joined text are reported.
                    var mensagem = resultado.ErrorMessages.Concatenar(SEPARADOR);

                    if (!String.IsNullOrEmpty((mensagem)))
                    {
                        var codigoProduto = item.CODIGO.ToString();
                        // The custom code is added only when the AtivaBuscaPersonalizadaProduto
                        // parameter is "S" and the product has one. Example: code 15 with custom
                        // code 300 gives "15 [Cód. Pers.: 300]".
                        if (clsParametros.AtivaBuscaPersonalizadaProduto == "S" && item.CODIGOPERSONALIZADO != null)
                            codigoProduto += " [Cód. Pers.: " + item.CODIGOPERSONALIZADO.ToString() + "]";

                        var itemValidacao = new ValidacaoItem()
                        {
                            Area = item.PRODUTOTIPO.DESCRICAO + " " + item.NomeExtendido,
                            Identificador = codigoProduto,
                            Mensagem = mensagem
                        };

                        mensagens.Add(itemValidacao.ToString());
                    }
                }
            }

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações nos produtos.")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        /// <summary>
        /// Detail codes are mapped to their parent products with no distinct step, so two details
        /// of the same product validate it twice and give two lines; exceptions are returned in the
        /// response without being logged.
        /// </summary>
        IExecutionResponse ValidarProdutosDetalheInterno(IEnumerable<int> codigos, ValidacaoProdutoParam param)
        {
            IExecutionResponse resultado;
            try
            {
                var produtos = this.Db.PRODUTODETALHE.Where(r => codigos.Contains(r.CODIGO)).Select(r => r.PRODUTOS).ToList();
                resultado = ValidarProdutosInterno(produtos, param);
            }
            catch (Exception ex)
            {
                resultado = new ExecutionResponse(ex);
            }

            return resultado;
        }

        /// <summary>
        /// Valida Configurações do Produto
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public IExecutionResponse ValidarProduto(PRODUTOS item)
        {
            var validacaoItem = new ValidacaoProdutoParam();
            return ValidarProdutoInterno(item, validacaoItem);
        }

        /// <summary>
        /// Valida Configurações da NFCe
        /// </summary>
        /// <returns></returns>
        ExecutionResponse ValidarConfigNFCe()
        {
            ExecutionResponse resultado;

            var mensagens = new List<ValidacaoItem>();
            ValidacaoItem itemMensagem;

            // All messages here use the same area label, and they are turned into strings through
            // ValidacaoItem.ToString only when the response is built.
            if (!Helper.ToBoolean(configNfce.UTILIZANFCE))
            {
                itemMensagem = new ValidacaoItem("Configurações da Nota Fiscal", "Utiliza Nota Fiscal desativado (não configurado para uso da Nota Fiscal)");
                mensagens.Add(itemMensagem);
            }

            if (!Helper.EhValido(configNfce.ENDERECOSERVIDOR, 2))
            {
                itemMensagem = new ValidacaoItem("Configurações da Nota Fiscal", "Endereço do Servidor NeverStop inválido");
                mensagens.Add(itemMensagem);
            }

            // CFeSAT and MFeSAT require the application signature and the SAT version.
            switch ((ModelosDocumentoFiscal)configNfce.MODELODOCUMENTOFISCAL)
            {
                case ModelosDocumentoFiscal.CFeSAT:
                case ModelosDocumentoFiscal.MFeSAT:
                    if (!Helper.EhValido(configNfce.ASSINATURAAPLICATIVO, 1))
                    {
                        itemMensagem = new ValidacaoItem("Configurações da Nota Fiscal", "Assinatura do Aplicativo inválida");
                        mensagens.Add(itemMensagem);
                    }

                    if (!configNfce.VERSAOSAT.HasValue)
                    {
                        itemMensagem = new ValidacaoItem("Configurações da Nota Fiscal", "Versão do SAT inválida");
                        mensagens.Add(itemMensagem);
                    }
                    break;
            }

            // A second switch because the sets overlap: CFeSAT also falls here, so it gets all
            // three model checks, while NFCe gets only the card-processor check and other models
            // get none.
            switch ((ModelosDocumentoFiscal)configNfce.MODELODOCUMENTOFISCAL)
            {
                case ModelosDocumentoFiscal.NFCe:
                case ModelosDocumentoFiscal.CFeSAT:

                    if (!configNfce.CREDENCIADORACARTAO.HasValue)
                    {
                        itemMensagem = new ValidacaoItem("Configurações da Nota Fiscal", "Credenciadora do Cartão inválida");
                        mensagens.Add(itemMensagem);
                    }
                    break;
            }

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
            {
                // Messages are added to the ErrorMessages list of the new failure response rather
                // than set as a new list.
                resultado = new ExecutionResponse(false, "Existem validações");
                mensagens.ForEach(r => resultado.ErrorMessages.Add(r.ToString()));
            }

            return resultado;
        }

        /// <summary>
        /// Valida Configurações da Empresa
        /// </summary>
        /// <returns></returns>
        ExecutionResponse ValidarConfig()
        {
            ExecutionResponse resultado;

            var mensagens = new List<ValidacaoItem>();
            ValidacaoItem itemMensagem = null;

            // CNPJ and IE are checked for every model; CNPJ is called with 14 and IE with 2.
            if (!Helper.EhValido(config.CNPJ, 14))
            {
                itemMensagem = new ValidacaoItem("Configurações", "CNPJ inválido");
                mensagens.Add(itemMensagem);
            }

            if (!Helper.EhValido(config.IE, 2))
            {
                itemMensagem = new ValidacaoItem("Configurações", "IE inválido (informe 'ISENTO', caso não possua)");
                mensagens.Add(itemMensagem);
            }

            // The address and contact block is required only for the NFCe model or when NF-e use
            // is turned on in CONFIGNFCE.
            if (modelo == ModelosDocumentoFiscal.NFCe || Helper.ToBoolean(configNfce.UTILIZANFE))
            {

                if (!Helper.EhValido(config.RAZAOSOCIAL, 2))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Razão Social inválida");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.NOMEESTABELECIMENTO, 1))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Nome Fantasia inválido");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.ENDERECO, 2))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Endereço inválido");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.NUMERO, 1))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Número inválido");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.BAIRRO, 2))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Bairro inválido");
                    mensagens.Add(itemMensagem);
                }

                if (!config.CODIGOMUNICIPIO.HasValue)
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Código do Município não preenchido");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.CIDADE, 2))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Cidade inválida");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.UF, 2))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "UF inválida");
                    mensagens.Add(itemMensagem);
                }

                if (!config.CODIGOUF.HasValue)
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Código da UF inválido");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.CEP, 8))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "CEP inválido");
                    mensagens.Add(itemMensagem);
                }

                if (!Helper.EhValido(config.TELEFONE, 6))
                {
                    itemMensagem = new ValidacaoItem("Configurações", "Telefone inválido");
                    mensagens.Add(itemMensagem);
                }

            }

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
            {
                resultado = new ExecutionResponse(false, "Existem validações");
                mensagens.ForEach(r => resultado.ErrorMessages.Add(r.ToString()));
            }

            return resultado;
        }

        /// <summary>
        /// Valida Configurações
        /// </summary>
        /// <param name="tudo">Indica se deve validar todas as configurações ou apenas da NFCe</param>
        /// <returns>String com as mensagens</returns>
        public IExecutionResponse ValidarConfiguracoes(bool tudo)
        {
            IExecutionResponse resultado;
            var mensagens = new List<string>();

            // The NFC-e configuration check always runs first.
            resultado = ValidarConfigNFCe();

            if (!resultado.Success)
                mensagens.AddRange(resultado.ErrorMessages);

            // With tudo false, the NFC-e response is returned as is and the collected list is not
            // used.
            if (!tudo)
                return resultado;

            resultado = ValidarConfig();

            if (!resultado.Success)
                mensagens.AddRange(resultado.ErrorMessages);

            // The full run also validates every product returned by ListarFiscal, with the default
            // ValidacaoProdutoParam, so one failing product line per product is added.
            var produtos = this.Db.PRODUTOS.ListarFiscal();

            resultado = ValidarProdutosInterno(produtos);

            if (!resultado.Success)
                mensagens.AddRange(resultado.ErrorMessages);

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        IExecutionResponse ValidarPedido(PEDIDOS pedido, ModelosDocumentoFiscal modelo)
        {
            IExecutionResponse resultado;
            var mensagens = new List<string>();

            // An order already marked as issued is reported but still goes through the remaining
            // checks.
            if (Helper.ToBoolean(pedido.NOTAEMITIDA))
                mensagens.Add("Nota fiscal já emitida para este pedido");

            // Evita duplicidade de numeração: se o pedido já tem uma NFC-e ou NF-e sem retorno definitivo da SEFAZ
            // (ex.: timeout, situação 8888), uma segunda emissão pode aproveitar o próximo número da série e gerar
            // notas fiscais distintas com o mesmo número para os mesmos itens.
            string tipoNotaSituacaoIndefinida = null;
            int serieNotaSituacaoIndefinida = 0;
            int numeroNotaSituacaoIndefinida = 0;

            // NF-e (mod 55): acompanha o pedido pelo vínculo CODIGOPEDIDO.
            var nfeSituacaoIndefinida = this.Db.NFE
                .Where(r => r.CODIGOPEDIDO == pedido.CODIGO && r.CODIGOSITUACAO == 8888)
                .OrderByDescending(r => r.CODIGO)
                .Select(r => new { r.SERIE, r.NUMERO })
                .FirstOrDefault();

            // The NF-e table is checked first, and the NFC-e table only when no NF-e is found, so
            // at most one pending note is named: the one with the highest CODIGO.
            if (nfeSituacaoIndefinida != null)
            {
                tipoNotaSituacaoIndefinida = "NF-e";
                serieNotaSituacaoIndefinida = nfeSituacaoIndefinida.SERIE;
                numeroNotaSituacaoIndefinida = nfeSituacaoIndefinida.NUMERO;
            }
            else
            {
                // NFC-e (mod 65): acompanha o pedido pelo vínculo PEDIDO.
                var nfceSituacaoIndefinida = this.Db.NFCE
                    .Where(r => r.PEDIDO == pedido.CODIGO && r.SITUACAONFCE == 8888)
                    .OrderByDescending(r => r.CODIGO)
                    .Select(r => new { r.SERIE, r.NUMERO })
                    .FirstOrDefault();

                if (nfceSituacaoIndefinida != null)
                {
                    tipoNotaSituacaoIndefinida = "NFC-e";
                    serieNotaSituacaoIndefinida = nfceSituacaoIndefinida.SERIE;
                    numeroNotaSituacaoIndefinida = nfceSituacaoIndefinida.NUMERO;
                }
            }

            // This warning is added as a validation message, so it blocks emission just like any
            // other failure until that note's status is resolved.
            if (tipoNotaSituacaoIndefinida != null)
                mensagens.Add($"Atenção: este pedido possui uma {tipoNotaSituacaoIndefinida} com situação indefinida " +
                              $"(série {serieNotaSituacaoIndefinida}, nº {numeroNotaSituacaoIndefinida}) aguardando retorno da SEFAZ. " +
                              $"Atualize o status dessa nota (Resolver / Atualizar Status) antes de emitir uma nova nota fiscal, para evitar duplicidade.");

            // Two separate amount rules: the item total must not be zero, and the final amount
            // from ValorFinal must be positive. An order can fail both.
            if (Helper.ToDecimal(pedido.VALORTOTALITENS) == 0)
                mensagens.Add("O valor total dos itens é igual a zero.");

            var totalPago = pedido.ValorFinal;

            if (totalPago <= 0)
                mensagens.Add($"O total a pagar do pedido não permite a emissão da nota fiscal: {totalPago.ConverterComCasasDecimais(2, false)}");

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        ExecutionResponse ValidarDestinatario(PEDIDOS pedido)
        {
            ExecutionResponse resultado;
            var mensagens = new List<string>();

            {
                // An order with no client contact fails here; for NF-e that makes the recipient
                // check fail.
                if (!pedido.CODIGOCONTATOCLIENTE.HasValue)
                {
                    mensagens.Add($"O pedido {pedido.CODIGO} não possui cliente cadastrado!");
                }
                else
                {
                    var cliente = this.Db.CONTATOS.Find(pedido.CODIGOCONTATOCLIENTE);
                    ClienteService clienteService = new ClienteService(Logger, this.Db);
                    // The document type comes from ClienteService; the contact is loaded only to
                    // put the client's name in the message, and the null-conditional access leaves
                    // the name empty when the contact is not found.
                    var documento = clienteService.ObterDocumentoCliente(pedido.CODIGOCONTATOCLIENTE.Value);

                    if (documento.TipoDocumento == TiposDocumentoDestinatario.Nenhum)
                        mensagens.Add("Tipo de documento do cliente " + cliente?.NOME + " inválido! Por favor, verifique se os documentos e endereço do cliente estão preenchidos corretamente!");
                }


            }

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        /// <summary>
        /// Valida Pagamento
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        ExecutionResponse ValidarPagamento(PAGAMENTOS item)
        {
            ExecutionResponse resultado;

            var mensagens = new List<string>();

            {
                // Only payment forms with fiscal code 3 or 4 must have an OPERADORACARTAO1; other
                // forms always pass.
                if (item.FORMASPAGAMENTO.CODIGOFISCAL == 3 || item.FORMASPAGAMENTO.CODIGOFISCAL == 4)
                {
                    if (item.OPERADORACARTAO1 == null)
                    {
                        string mensagemPagamento = string.Format(Consumer.Resources.Services.ValidadorNotaFiscalServiceRes.PagamentoCartaoSemOperadora,
                                                                Helper.ToDecimal(item.VALOR).ToString("n2"),
                                                                item.FORMASPAGAMENTO.DESCRICAO);

                        mensagens.Add(mensagemPagamento);
                    }
                }
            }

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        ExecutionResponse ValidarPagamentos(IEnumerable<PAGAMENTOS> pagamentos)
        {
            ExecutionResponse resultado;
            var mensagens = new List<string>();

            // Like the product loop: one line per failing payment, identified by its value with
            // two decimals, since payments have no other label here.
            foreach (var item in pagamentos)
            {
                resultado = ValidarPagamento(item);

                if (!resultado.Success)
                {
                    var mensagem = resultado.ErrorMessages.Concatenar(SEPARADOR);

                    if (!String.IsNullOrEmpty((mensagem)))
                    {
                        var itemValidacao = new ValidacaoItem()
                        {
                            Area = "Pagamento",
                            Identificador = item.VALOR.ConverterComCasasDecimais(2),
                            Mensagem = mensagem
                        };

                        mensagens.Add(itemValidacao.ToString());
                    }
                }
            }

            if (mensagens.Count == 0)
                resultado = new ExecutionResponse();
            else
                resultado = new ExecutionResponse(false, "Existem validações")
                {
                    ErrorMessages = mensagens
                };

            return resultado;
        }

        IExecutionResponse ValidarItemGorjetaInterno(int codigoPedido)
        {
            IExecutionResponse resultado;
            // Reads without tracking only non-deleted order items of type code 8 that point to a
            // product detail, and collects those detail codes.
            var codigos = this.Db.ITENSPEDIDO.AsNoTracking()
                .Where(r => r.CODIGOPEDIDO == codigoPedido && r.DATADELETE == null && r.CODIGOITEMPEDIDOTIPO == 8 && r.CODIGOPRODUTODETALHE != null)
                .Select(r => r.CODIGOPRODUTODETALHE.Value)
                .ToList();

            // If the helper reports any duplicated detail code, emission is blocked with one
            // message in ErrorMessage instead of a list.
            var duplicados = GorjetaDuplicidade.ListarDetalhesDuplicados(codigos);

            if (duplicados.Count > 0)
            {
                Logger?.WriteInfo($"Pedido {codigoPedido}: {codigos.Count} item(ns) de gorjeta, duplicidade nos detalhes {string.Join(SEPARADOR, duplicados)} - emissão barrada.");
                resultado = new ExecutionResponse(false, string.Format(PedidoServiceRes.PedidoComItemGorjetaDuplicado, codigoPedido));
            }
            else
                resultado = new ExecutionResponse();

            return resultado;
        }

        /// <summary>
        /// Valida pedido para emissão de NFCe/ NFE
        /// </summary>
        /// <param name="codigoPedido"></param>
        /// <param name="modeloDoc">Modelo de Documento Fiscal</param>
        /// <returns></returns>
        public IExecutionResponse ValidarEmissao(int codigoPedido, ModelosDocumentoFiscal modeloDoc)
        {
            IExecutionResponse resultado;
            var mensagens = new List<string>();
            ValidacaoItem itemMensagem;

            try
            {
                // A missing order is thrown as a ResponseException so the catch below logs it and
                // returns its response unchanged.
                var ped = this.Db.PEDIDOS.Where(r => r.CODIGO == codigoPedido).FirstOrDefault();

                if (ped == null)
                    throw new ResponseException($"Pedido {codigoPedido} não encontrado.");

                // Order messages are folded into one "Pedido" line, unlike the products, which
                // already come back one line per product.
                resultado = ValidarPedido(ped, modelo);

                if (!resultado.Success)
                {
                    var mensagem = resultado.ErrorMessages.Concatenar(SEPARADOR);

                    if (!String.IsNullOrEmpty((mensagem)))
                    {
                        itemMensagem = new ValidacaoItem("Pedido", mensagem);
                        mensagens.Add(itemMensagem.ToString());
                    }
                }

                // The products checked are those chosen by SelecionarProdutosNotaFiscalValidacao
                // for this order, with default parameters, so the ICMS and PIS/COFINS checks
                // apply.
                var pedSvc = new PedidoComumService(null, this.Db);
                var produtos = pedSvc.SelecionarProdutosNotaFiscalValidacao(ped.CODIGO);

                resultado = ValidarProdutosInterno(produtos);

                if (!resultado.Success)
                    mensagens.AddRange(resultado.ErrorMessages);

                // This check comes back as a single ErrorMessage and is added as one line.
                resultado = pedSvc.ValidarPagamentoFiscal(codigoPedido);

                if (!resultado.Success)
                    mensagens.Add(resultado.ErrorMessage);

                // FORMASPAGAMENTO is included because ValidarPagamento reads CODIGOFISCAL and
                // DESCRICAO from it; deleted payments are left out.
                var pagamentos = this.Db.PAGAMENTOS.Include(r => r.FORMASPAGAMENTO).Where(r => r.CODIGOPEDIDO == ped.CODIGO && r.DATADELETE == null).ToList();

                resultado = ValidarPagamentos(pagamentos);

                if (!resultado.Success)
                    mensagens.AddRange(resultado.ErrorMessages);

                resultado = ValidarItemGorjetaInterno(ped.CODIGO);

                if (!resultado.Success)
                    mensagens.Add(resultado.ErrorMessage);

                // The recipient is checked only for the NF-e model named by the caller.
                if (modeloDoc == ModelosDocumentoFiscal.NFe)
                {
                    resultado = ValidarDestinatario(ped);

                    if (!resultado.Success)
                    {
                        var mensagem = resultado.ErrorMessages.Concatenar(SEPARADOR);

                        if (!String.IsNullOrEmpty((mensagem)))
                        {
                            itemMensagem = new ValidacaoItem("Destinatário", mensagem);
                            mensagens.Add(itemMensagem.ToString());
                        }
                    }
                }

                // Every check above runs before this point, so the final response lists all order,
                // product, payment, gratuity and recipient problems together under one summary
                // naming the order.
                if (mensagens.Count == 0)
                    resultado = new ExecutionResponse();
                else
                    resultado = new ExecutionResponse(false, $"Pedido {codigoPedido} não passou pelo processo de validação para emissão de nota fiscal.")
                    {
                        ErrorMessages = mensagens
                    };
            }
            catch (ResponseException soa)
            {
                Logger?.WriteResponse(soa.Response);
                resultado = soa.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resultado = new ExecutionResponse(ex);
            }

            return resultado;
        }

        /// <summary>
        /// Valida os detalhes de produtos de uma reclassificação
        /// </summary>
        /// <param name="codReclassificacao">Código da reclassificação.</param>
        /// <returns></returns>
        public IExecutionResponse ValidarReclassificacao(int codReclassificacao)
        {
            IExecutionResponse resultado;
            try
            {
                // Collects the product detail codes of the note items linked to this
                // reclassification through NFINFO.CODPRODUTONFRECLAS.
                var codigosProdutoDetalhe = this.Db.NFITEM.Where(r => r.NFINFO.CODPRODUTONFRECLAS == codReclassificacao).Select(r => r.CODPRDUTODETALHE).ToList();
                // With the three tax flags off, only the basic product checks run: fiscal-note
                // flag, name, unit, NCM and transparency rate.
                var validacaoItem = new ValidacaoProdutoParam()
                {
                    ValidarIcms = false,
                    ValidarPis = false,
                    ValidarCofins = false
                };
                resultado = ValidarProdutosDetalheInterno(codigosProdutoDetalhe, validacaoItem);
            }
            catch (Exception ex)
            {
                resultado = new ExecutionResponse(ex);
            }

            return resultado;
        }
    }
}
