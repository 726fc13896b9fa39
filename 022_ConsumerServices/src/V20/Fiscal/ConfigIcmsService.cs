/*
 * Reads, writes, validates and deletes ICMS configuration records through the
 * Options.Unit.ConfigIcms repository. Each method returns its result wrapped in a response object
 * instead of throwing. Data moves between ConfigIcmsDto and the CONFIGICMS entity through
 * MapperConfigIcms, and GetValidationResponse checks both sides before anything is stored. A
 * ResponseException is turned into a response that carries its content; any other exception is
 * logged and wrapped. Tax-rule checks are handed to the fiscal validator built by SrvCreator, and
 * only Excluir prepares and disconnects Options itself and runs inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Fiscal;
using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.ConfigIcmsModels;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.Resources.Services;

namespace Consumer.Services.V20.Fiscal
{
    /// <summary>
    /// Implementação da interface <see cref="Consumer.ServiceAbstractions.Services.Fiscal.IConfigIcmsService"/>.
    /// Expõe métodos para gravar na base de dados, informações relacionadas as configurações ICMS.
    /// </summary>
    public class ConfigIcmsService : ServiceUnit, IConfigIcmsService
    {
        /// <summary>
        /// Builds an unsaved DTO with fixed defaults. The GUID name gives each call a distinct
        /// name, and SituacaoTributaria depends only on the fiscal config's Regime: "00" for
        /// RegimeNormal and "102" for any other regime.
        /// </summary>
        public ConfigIcmsDto CriarPadrao()
        {
            var fiscalConfig = ConfiguracaoFlyweight.GetFiscalConfig();
            return new ConfigIcmsDto()
            {
                Nome = Guid.NewGuid().ToString(),
                OrigemMercadoria = 0,
                Cfop = 5101,
                SituacaoTributaria = fiscalConfig.Regime == RegimesTributarios.RegimeNormal ? "00" : "102"
            };
        }

        /// <summary>
        /// Overwrites the tax fields of configBase with the ones stored for codProduto and returns
        /// that same object, so the caller's DTO is changed in place. Fields not copied below, such
        /// as Nome and Codigo, keep their earlier values.
        /// </summary>
        public SingleResponse<ConfigIcmsDto> CopiarConfiguracaoProduto(int codProduto, ConfigIcmsDto configBase)
        {
            SingleResponse<ConfigIcmsDto> response;
            try
            {
                var dtoConfig = configBase;
                // FindFirst takes the first record whose CODIGOPRODUTO matches, so the product
                // must already have a stored configuration.
                var configProduto = Options.Unit.ConfigIcms.FindFirst(new EFFilterParam<CONFIGICMS>
                {
                    Filter = r => r.CODIGOPRODUTO == codProduto
                });

                if (configProduto == null)
                {
                    // This is not a ResponseException, so it reaches the general catch and yields
                    // an error response rather than a default configuration.
                    throw new KeyNotFoundException();
                }

                if (dtoConfig == null)
                {
                    // With no base given, the copy starts from CriarPadrao, so the result carries
                    // a fresh GUID name and the default SituacaoTributaria until it is overwritten
                    // below.
                    dtoConfig = CriarPadrao();
                }

                // Each field is copied one by one. A column added to CONFIGICMS is left out of the
                // copy unless a line is added here.
                dtoConfig.Cfop = configProduto.CFOP;
                dtoConfig.OrigemMercadoria = configProduto.ORIGEMMERCADORIA;
                dtoConfig.SituacaoTributaria = configProduto.SITUACAOTRIBUTARIA;
                dtoConfig.CodigoModalidadeBCIcms = configProduto.CODIGOMODALIDADEBCICMS;
                dtoConfig.PercentualReducaoBCIcms = configProduto.PERCENTUALREDUCAOBCICMS;
                dtoConfig.AliquotaIcms = configProduto.ALIQUOTAICMS;
                dtoConfig.PercFcp = configProduto.PERCFCP;
                dtoConfig.CodigoModalidadeBCIcmsST = configProduto.CODIGOMODALIDADEBCICMSST;
                dtoConfig.PercMvaST = configProduto.PERCMVAST;
                dtoConfig.PercReduBCIcmsST = configProduto.PERCREDUBCICMSST;
                dtoConfig.AliquotaIcmsST = configProduto.ALIQUOTAICMSST;
                dtoConfig.PercFcpST = configProduto.PERCFCPST;
                dtoConfig.ValBCIcmsSTRet = configProduto.VALBCICMSSTRET;
                dtoConfig.AliquotaSupConsumidor = configProduto.ALIQUOTASUPCONSUMIDOR;
                dtoConfig.ValIcmsProprioSub = configProduto.VALICMSPROPRIOSUB;
                dtoConfig.ValIcmsSTRet = configProduto.VALICMSSTRET;
                dtoConfig.ValBCFcpSTRet = configProduto.VALBCFCPSTRET;
                dtoConfig.PercFcpSTRet = configProduto.PERCFCPSTRET;
                dtoConfig.ValFcpSTRet = configProduto.VALFCPSTRET;
                dtoConfig.CodigoMotivoIcmsDesnonerado = configProduto.CODIGOMOTIVOICMSDESNONERADO;
                dtoConfig.PercIcmsDeson = configProduto.PERCICMSDESON;
                dtoConfig.IcmsDesonDiminuiValorNF = configProduto.ICMSDESONDIMINUIVALORNF;
                dtoConfig.PercCreditoSN = configProduto.PERCCREDITOSN;
                dtoConfig.PercReduBCEfet = configProduto.PERCREDUBCEFET;

                // Fields ending in Is form a separate group and are copied the same way.
                dtoConfig.SituacaoTributariaIs = configProduto.SITUACAOTRIBUTARIAIS;
                dtoConfig.ClassificacaoTribIs = configProduto.CLASSIFICACAOTRIBIS;
                dtoConfig.AliquotaIs = configProduto.ALIQUOTAIS;
                dtoConfig.AliquotaEspecIs = configProduto.ALIQUOTAESPECIS;
                dtoConfig.UnidadeTributavelIs = configProduto.UNIDADETRIBUTAVELIS;

                // IBS and CBS fields come next, with separate UF and municipal rate, reduction and
                // effective-rate values for IBS.
                dtoConfig.SituacaoTributariaIbsCbs = configProduto.SITUACAOTRIBUTARIAIBSCBS;
                dtoConfig.ClassificacaoTribIbsCbs = configProduto.CLASSIFICACAOTRIBIBSCBS;
                dtoConfig.AliquotaIbsUF = configProduto.ALIQUOTAIBSUF;
                dtoConfig.PercRedAliqIbsUF = configProduto.PERCREDALIQIBSUF;
                dtoConfig.AliqEfetIbsUF = configProduto.ALIQEFETIBSUF;
                dtoConfig.AliquotaIbsMun = configProduto.ALIQUOTAIBSMUN;
                dtoConfig.PercRedAliqIbsMun = configProduto.PERCREDALIQIBSMUN;
                dtoConfig.AliqEfetIbsMun = configProduto.ALIQEFETIBSMUN;
                dtoConfig.AliquotaCbs = configProduto.ALIQUOTACBS;
                dtoConfig.PercRedAliqCbs = configProduto.PERCREDALIQCBS;
                dtoConfig.AliqEfetCbs = configProduto.ALIQEFETCBS;

                response = new SingleResponse<ConfigIcmsDto>(dtoConfig);
            }
            catch (ResponseException ex)
            {
                // A ResponseException raised while reading passes its own response through
                // unchanged; it is logged as an exception here, not as a response.
                Logger?.WriteException(ex);

                response = ex.Response.ToSingleResponse<ConfigIcmsDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<ConfigIcmsDto>(ex);
            }
            return response;
        }

        /// <summary>
        /// Salvar uma configuração de ICMS
        /// </summary>
        /// <param name="dto">A configuração</param>
        /// <returns>Retorna se foi possível o salvamento</returns>
        public SingleResponse<int?> Salvar(ConfigIcmsDto dto)
        {
            SingleResponse<int?> response;
            try
            {
                // A new record (Codigo 0) linked to a product gets a product-based name unless its
                // name already starts with "Prod" (ordinal, so case-sensitive). For example,
                // CodigoProduto 42 with Nome "Icms A" becomes "Prod: 42", while "Produto 42" is
                // kept.
                if (dto.Codigo == 0 && dto.CodigoProduto.HasValue)
                {
                    if (string.IsNullOrEmpty(dto.Nome) || !dto.Nome.StartsWith("Prod", StringComparison.Ordinal))
                    {
                        dto.Nome = $"Prod: {dto.CodigoProduto}";
                    }
                }

                // Runs after the name fix so that the generated name is the one validated. A
                // failed check throws, and the exception becomes the returned response.
                dto.GetValidationResponse().ThrowWhenFalse();

                CONFIGICMS map;

                if (dto.Codigo != 0)
                {
                    // An existing record is loaded so the mapping updates it. A code with no
                    // record yields the NaoLocalizado message instead of an insert.
                    map = Options.Unit.ConfigIcms.Find(dto.Codigo);
                    if (map == null)
                    {
                        throw new ResponseException(string.Format(PadraoRes.NaoLocalizado, dto.Codigo));
                    }
                }
                else
                {
                    map = new CONFIGICMS();
                }

                // After the DTO is copied onto the entity, the entity is validated on its own, so
                // a record can pass the DTO checks and still be refused.
                MapperConfigIcms.Map(dto, map);

                map.GetValidationResponse().ThrowWhenFalse();

                // Insert or update is chosen from map.CODIGO as it stands after mapping. Add
                // supplies the generated code for a new record; an update returns the code already
                // on the entity.
                int codigoMap = map.CODIGO;
                if (map.CODIGO == 0)
                {
                    codigoMap = Options.Unit.ConfigIcms.Add(map);
                }
                else
                {
                    Options.Unit.ConfigIcms.Modify(map);
                }

                response = new SingleResponse<int?>(codigoMap);
            }
            catch (ResponseException ex)
            {
                // A ResponseException is logged through its response rather than as an exception.
                Logger?.WriteResponse(ex.Response);

                response = ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                // Any other error, including a null dto failing at the first property read,
                // becomes an error response.
                response = new SingleResponse<int?>(ex);
            }
            return response;
        }

        /// <summary>
        /// Consultar configurações da tabela config ICMS
        /// </summary>
        /// <param name="codigo">Código da configuração de ICMS</param>
        /// <returns>Configurações encontradas</returns>
        public SingleResponse<ConfigIcmsDto> Selecionar(int codigo)
        {
            SingleResponse<ConfigIcmsDto> response;
            try
            {
                // An unknown code is not treated as an error: the response is built from a null
                // DTO, so callers must check Model.
                var configICMS = Options.Unit.ConfigIcms.FindFirst(new EFFilterParam<CONFIGICMS>
                {
                    Filter = r => r.CODIGO == codigo
                });

                ConfigIcmsDto dto = null;
                if (configICMS != null)
                {
                    dto = MapperConfigIcms.Map(configICMS);
                }

                response = new SingleResponse<ConfigIcmsDto>(dto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);

                response = ex.Response.ToSingleResponse<ConfigIcmsDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<ConfigIcmsDto>(ex);
            }
            return response;
        }

        /// <summary>
        /// Verifica se o nome informado está disponível para uso.
        /// </summary>
        /// <remarks>
        /// Quando o cadastro está em edição, o registro em uso será excluído do processo de comparação com o nome informado (desde que sejam diferentes).
        /// Para novos cadastros, pass. zero (0) para o parâmetro 'codigo'.
        /// </remarks>
        /// <param name="nome">O nome a ser validado</param>
        /// <param name="codigo">O código do cadastro em edição (se houver)</param>
        /// <returns>True se o nome está disponível, False se já existe em outro registro</returns>
        public SingleResponse<bool> VerificarNomeDisponivel(string nome, short codigo)
        {
            try
            {
                // Both sides are trimmed and upper-cased, so names that differ only in case or
                // surrounding spaces collide. A null name is compared as the empty string.
                var nomenormalizado = (nome ?? "").Trim().ToUpper();
                return new SingleResponse<bool>()
                {
                    Model = !Options.Unit.ConfigIcms.Exists(new EFFilterParam<CONFIGICMS>
                    {
                        Filter = r => r.NOME.Trim().ToUpper() == nomenormalizado && r.CODIGO != codigo
                    })
                };
            }
            catch (Exception ex)
            {
                // Every failure here, ResponseException included, is logged as an exception and
                // wrapped the same way.
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Consulta as configurações de ICMS de um produto
        /// </summary>
        /// <param name="codProduto">Código do Produto</param>
        /// <returns>Retorna as configurações de ICMS</returns>
        public SingleResponse<ConfigIcmsDto> SelecionarProduto(int codProduto)
        {
            SingleResponse<ConfigIcmsDto> response;
            try
            {
                // Works like Selecionar but matches on CODIGOPRODUTO. If several records share the
                // product, only the first one FindFirst returns is used; no match gives a null
                // model.
                var configICMS = Options.Unit.ConfigIcms.FindFirst(new EFFilterParam<CONFIGICMS>
                {
                    Filter = r => r.CODIGOPRODUTO == codProduto
                });

                ConfigIcmsDto dto = null;
                if (configICMS != null)
                {
                    dto = MapperConfigIcms.Map(configICMS);
                }

                response = new SingleResponse<ConfigIcmsDto>(dto);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);

                response = ex.Response.ToSingleResponse<ConfigIcmsDto>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<ConfigIcmsDto>(ex);
            }
            return response;
        }

        /// <summary>
        /// Checks a DTO without saving it. The DTO is validated first, then the mapped entity goes
        /// to the fiscal validator, whose response is returned as is.
        /// </summary>
        public IExecutionResponse Validar(ConfigIcmsDto dto)
        {
            IExecutionResponse response;
            try
            {
                dto.GetValidationResponse().ThrowWhenFalse();

                // A new entity is used, so no stored record is loaded or modified by this check.
                CONFIGICMS map = new CONFIGICMS();

                MapperConfigIcms.Map(dto, map);

                response = SrvCreator.CriarValidadorFiscalService().ValidarConfigIcms(map);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                // Failures are returned as SingleResponse<int?>, the same error shape Salvar uses.
                response = ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new SingleResponse<int?>(ex);
            }
            return response;
        }

        /// <summary>
        /// Returns warning texts from the fiscal validator about IBS/CBS rates for anoReferencia.
        /// The DTO is mapped without being validated first.
        /// </summary>
        public ListResponse<string> ListarAvisosAliquotasIbsCbs(ConfigIcmsDto dto, int anoReferencia)
        {
            ListResponse<string> response;
            try
            {
                var config = new CONFIGICMS();

                MapperConfigIcms.Map(dto, config);

                var executionResponse = SrvCreator.CriarValidadorFiscalService().ListarAvisosAliquotasIbsCbs(config, anoReferencia);

                // A failed validator response is turned into an exception so that the catch below
                // builds the list response from it.
                executionResponse.ThrowWhenFalse();

                response = new ListResponse<string>(executionResponse.Model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                response = ex.Response.ToListResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new ListResponse<string>(ex);
            }
            return response;
        }

        /// <summary>
        /// Exclui a configuração de ICMS.
        /// </summary>
        /// <param name="id">Código do registro a ser excluído.</param>
        /// <returns>Retorna sucesso.</returns>
        public IExecutionResponse Excluir(short id)
        {
            IExecutionResponse response = null;
            string transaction = null;
            try
            {
                // Prepares Options for this call; the Disconnect in finally runs on every path,
                // refusal and error included.
                Options.Prepare();

                // Deletion is blocked only by products that point at this id and have
                // USACONFIGICMS equal to 1. The count is placed into the refusal message.
                var count = Options.Unit.Produto.Count(new EFFilterParam<PRODUTOS>
                {
                    Filter = r => r.CONFIGICMS == id && r.USACONFIGICMS == 1
                });

                if (count > 0)
                {
                    // A refusal never starts a transaction, so finally only disconnects.
                    response = new ExecutionResponse(false, string.Format(ProdutoServiceRes.ImpossivelExcluirConfigIcmsEmUso, count));
                }
                else
                {
                    // DesvincularConfigIcmsSemUso runs before Remove, and both run inside this one
                    // transaction, so finally commits or rolls back both together.
                    transaction = Options.Unit.StartTransaction();

                    Options.Unit.Produto.DesvincularConfigIcmsSemUso(id);

                    Options.Unit.ConfigIcms.Remove(id);

                    response = new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
                }
            }
            catch (KeyNotFoundException)
            {
                // A KeyNotFoundException gets the same success result as a normal deletion.
                // Because Success is then true, a transaction that was already started is
                // committed in finally.
                response = new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex, PadraoRes.ErroAoExcluir);
            }
            finally
            {
                // Envolvendo a transação analisada..
                if (transaction != null)
                {
                    // The transaction is committed only when a response exists and reports
                    // success; the error catch produces a failed response, so that path rolls
                    // back.
                    if (response != null && response.Success)
                    {
                        Options.Unit.CommitTransaction(transaction);
                    }
                    else
                    {
                        Options.Unit.RollbackTransaction(transaction);
                    }
                }

                Options.Disconnect();
            }
            return response;
        }
    }
}
