/*
 * Looks up products and their variants and saves products, variants, stock, pause state and recipe
 * lines (PRODUTOFICHA). Most saves follow one pattern: find or create the row, clone it before
 * changes when it exists, validate, Add and read back or Modify, then queue an inclusion,
 * alteration or exclusion when RegrasSincronizacaoCatalogo allows publishing the product type.
 * AtualizarPrecoCustoFichaTecnica uses ListarCodigoVinculosFicha to find the variants whose recipe
 * uses a given variant and recomputes their cost from the recipe lines. Every public method
 * catches its exceptions and returns them inside a response object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;


namespace Consumer.Services.V20.Produtos
{
    partial class ProdutoService
    {
        #region Pesquisa

        /// <summary>
        /// Maps a product code to its sale variant code through SelecionarPorProdutoVenda and
        /// throws RuleValidationException with the NaoLocalizado message when none is found.
        /// </summary>
        int ObterCodidoDetalheInternal(int codProduto)
        {                       
            var det = Options.Unit.ProdutoDetalhe.SelecionarPorProdutoVenda(codProduto);

            if (det == null)
                throw new CommonObjects.RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codProduto));

            return det.CODIGO;
        }


        /// <summary>
        /// A product with no sale variant comes back as an error response, not as an exception.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<int?> ObterCodigoProdutoDetalhe(int codProduto)
        {
            try
            {
                
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(ObterCodidoDetalheInternal(codProduto));
            }
            catch (ResponseException exc)
            { 
                Logger?.WriteResponse(exc.Response);
                return exc.Response.ToSingleResponse<int?>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(exc);
            }
        }

        /// <summary>
        /// With apenasAtivos only variants without DATADELETE are listed; otherwise the filter
        /// stays unset and deleted variants are included.
        /// </summary>
        public Consumer.CommonObjects.Responses.ListResponse<ProdutoVendaDto> ListarDetalhe(bool apenasAtivos)
        {
            try
            {
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();

                if (apenasAtivos)
                    param.Filter = (r) => r.DATADELETE == null;

                var sel = Options.Unit.ProdutoDetalhe.Select(param);

                List<ProdutoVendaDto> lista = new List<ProdutoVendaDto>();
                ProdutoVendaDto elto;

                // The lambda reuses the outer elto variable; each mapped DTO is added before the
                // next one replaces it.
                sel.ForEach(r =>
                {
                    elto = MapperProdutoDetalhe.Map(r);

                    lista.Add(elto);
                });

                return new Consumer.CommonObjects.Responses.ListResponse<ProdutoVendaDto>(lista);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                return exc.Response.ToListResponse<ProdutoVendaDto>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.ListResponse<ProdutoVendaDto>(exc);
            }
        }

        /// <summary>
        /// A missing product throws KeyNotFoundException, which the generic catch turns into an
        /// error response.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<ProdutoVendaDto> Selecionar(int codProduto)
        {
            try
            {
                var reg = Options.Unit.Produto.Find(codProduto);

                if (reg == null)
                    throw new KeyNotFoundException();

                return new Consumer.CommonObjects.Responses.SingleResponse<ProdutoVendaDto>(MapperProduto.Map(reg));
            }
            catch (ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                return exc.Response.ToSingleResponse<ProdutoVendaDto>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<ProdutoVendaDto>(exc);
            }
        }

        /// <summary>
        /// With apenasAtivos only products not discontinued are listed; Excluir marks products
        /// discontinued, so they drop out as well.
        /// </summary>
        public Consumer.CommonObjects.Responses.ListResponse<ProdutoVendaDto> Listar(bool apenasAtivos)
        {
            try
            {
                var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTOS>();

                if (apenasAtivos)
                    param.Filter = (r) => r.DESCONTINUADO == OpcoesSN.Nao;

                var sel = Options.Unit.Produto.Select(param);

                var lista = new List<ProdutoVendaDto>();
                ProdutoVendaDto elto;

                foreach (var r in sel)
                {
                    elto = MapperProduto.Map(r);

                    lista.Add(elto);
                }

                return new Consumer.CommonObjects.Responses.ListResponse<ProdutoVendaDto>(lista);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                return exc.Response.ToListResponse<ProdutoVendaDto>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.ListResponse<ProdutoVendaDto>(exc);
            }
        }

        /// <summary>
        /// Returns the variant codes of the configured tip products, main tip first and excess tip
        /// second. An inactive tip configuration gives an empty list and an unset product code is
        /// skipped; a configured product without a sale variant makes the whole call fail with the
        /// NaoLocalizado message.
        /// </summary>
        public ListResponse<int> RetornarCodigoDetalheGorjeta()
        {
            try
            {
                int? codProd;
                var lista = new List<int>();

                var config = ConfiguracaoFlyweight.GetGorjetaConfig(false);

                if (config.Ativo)
                {
                    if (config.CodigoProdutoGorjeta != null)
                    {
                        codProd = ObterCodidoDetalheInternal(config.CodigoProdutoGorjeta.Value);

                        if (codProd == null)
                            throw new CommonObjects.RuleValidationException(String.Format(PadraoRes.NaoLocalizado, config.CodigoProdutoGorjeta.Value));

                        lista.Add(codProd.Value);
                    }

                    if (config.CodigoProdutoGorjetaExcedente != null)
                    {
                        codProd = ObterCodidoDetalheInternal(config.CodigoProdutoGorjetaExcedente.Value);

                        if (codProd == null)
                            throw new CommonObjects.RuleValidationException(String.Format(PadraoRes.NaoLocalizado, config.CodigoProdutoGorjetaExcedente.Value));

                        lista.Add(codProd.Value);
                    }
                }

                return new ListResponse<int>(lista);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                return exc.Response.ToListResponse<int>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new ListResponse<int>(exc);
            }
        }

        #endregion

        #region Salvar
        /// <summary>
        /// Sets the stock level of one variant, null included, and returns ErroAoSalvar when Modify
        /// reports no changed rows. The clone taken before the change lets the queued alteration
        /// hold the old and new values.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse AtualizarSaldo(int codProdutoDetalhe, decimal? novaQtd)
        {
            try
            {
                var reg = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe);

                if (reg == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codProdutoDetalhe);

                var clone = reg.ClonarPropriedadesSimples();

                reg.ESTOQUEATUAL = novaQtd;

                if (Options.Unit.ProdutoDetalhe.Modify(reg) == 0)
                    return new Consumer.CommonObjects.Responses.ExecutionResponse(false, PadraoRes.ErroAoSalvar);

                // The queue step runs only when the product navigation is loaded and its type may
                // be published; a null PRODUTOS skips it instead of failing.
                if (reg.PRODUTOS != null && RegrasSincronizacaoCatalogo.PermitePublicarProduto(reg.PRODUTOS.CODIGOPRODUTOTIPO))
                {
                    var exec = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarAlteracao(codProdutoDetalhe, new RegistroAlteracao<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>(TabelasCatalogoOnline.ProdutoDetalhe, reg.CODIGOGUID, clone, reg));
                    if (!exec.Success)
                        Logger?.WriteResponse(exec);
                }

                return new Consumer.CommonObjects.Responses.ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToExecutionResponse();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.ExecutionResponse(exc);
            }
        }

        /// <summary>
        /// Pauses or resumes a variant: ativo clears DATAPAUSADO, otherwise it is set to the server
        /// time, so pausing an already paused variant moves its pause time forward.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse AlterarStatusVenda(int codProdutoDetalhe, bool ativo)
        {
            try
            {
                var reg = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe);

                if (reg == null)
                    throw new RuleValidationException(String.Format(PadraoRes.NaoLocalizado, codProdutoDetalhe));

                var clone = reg.ClonarPropriedadesSimples();
                var momento = Options.Unit.Db.ObterDataHoraServidor();

                reg.DATAPAUSADO = ativo ? (DateTime?)null : momento;

                if (Options.Unit.ProdutoDetalhe.Modify(reg) == 0)
                    return new Consumer.CommonObjects.Responses.ExecutionResponse(false, PadraoRes.ErroAoSalvar);

                if (reg.PRODUTOS != null && RegrasSincronizacaoCatalogo.PermitePublicarProduto(reg.PRODUTOS.CODIGOPRODUTOTIPO))
                {
                    var exec = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarAlteracao(codProdutoDetalhe, new RegistroAlteracao<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>(TabelasCatalogoOnline.ProdutoDetalhe, reg.CODIGOGUID, clone, reg, momento));

                    if (!exec.Success)
                        Logger?.WriteResponse(exec);
                }

                return new Consumer.CommonObjects.Responses.ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToExecutionResponse();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.ExecutionResponse(exc);
            }
        }

        /// <summary>
        /// Inserts or updates a product from param.Produto and returns its code. A Codigo of 0
        /// means insert; any other code must exist or DBKeyNotFoundException is thrown. Only
        /// updates are queued, with the clone as old values; a new product adds no queue record
        /// here, and execResp then still holds the validation result that already passed.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<int?> Salvar(ServiceAbstractions.Services.Produtos.ProdutoModels.SalvarParam param)
        {
            bool isInsert = false;
            CALVONO.Consumer.Data.Entities.PRODUTOS entidade, clone = null;
            try
            {
                var momento = param.Momento ?? Options.Unit.Db.ObterDataHoraServidor();

                if (param.Produto.Codigo != 0)
                {
                    entidade = Options.Unit.Produto.Find(param.Produto.Codigo);

                    if (entidade == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(param.Produto.Codigo);

                    clone = entidade.ClonarPropriedadesSimples();
                }
                else
                {
                    entidade = new CALVONO.Consumer.Data.Entities.PRODUTOS();
                    isInsert = true;
                }

                entidade.CODIGOPRODUTOTIPO = (int)param.Produto.TipoProduto;
                entidade.PERSONALIZAVEL = param.Produto.Personalizavel;
                entidade.DESCONTINUADO = param.Produto.Descontinuado ? OpcoesSN.Sim : OpcoesSN.Nao;
                entidade.NOME = param.Produto.Nome;
                entidade.CODIGOPERSONALIZADO = param.Produto.CodigoPersonalizado;

                // A null or empty custom code is stored as 0.
                if (entidade.CODIGOPERSONALIZADO == null || entidade.CODIGOPERSONALIZADO == "")
                {
                    entidade.CODIGOPERSONALIZADO = "0";
                }

                entidade.CODIGOETIQUETA = param.Produto.CodigoEtiqueta;

                // The unit code wins over the acronym; an acronym that matches no unit leaves
                // CODIGOUNIDADECOMERCIAL as it was, which for a new product is its default.
                if (param.Produto.CodigoUnidadeMedida != null)
                    entidade.CODIGOUNIDADECOMERCIAL = param.Produto.CodigoUnidadeMedida;
                else if (param.Produto.SiglaUnidadeMedida != null)
                {
                    var und = Options.Unit.UnidadeComercializacao.SelecionarSigla(param.Produto.SiglaUnidadeMedida);

                    if (und != null)
                        entidade.CODIGOUNIDADECOMERCIAL = und.CODIGO;
                }

                // Sold by kilo only when the acronym equals UnidadesComercializacao.Quilo; a
                // product given only a unit code is set to Nao whatever that unit is.
                entidade.ITEMPORKG = (param.Produto.SiglaUnidadeMedida == UnidadesComercializacao.Quilo) ? OpcoesSN.Sim : OpcoesSN.Nao;

                entidade.PRECOCUSTO = 0M;
                entidade.PRECOVENDA = 0M; // nao atualiza mais na tabela PRODUTO

                entidade.ISENTOTAXASERVICO = param.Produto.IsentoTaxaServico ? OpcoesSN.Sim : OpcoesSN.Nao; //isencao taxa servico

                entidade.ITEMCOZINHA = param.Produto.ItemCozinha ? OpcoesSN.Sim : OpcoesSN.Nao;
                entidade.CODIGOCOZINHA = param.Produto.CodigoCozinha;

                entidade.ESTOQUECONTROLADO = param.Produto.EstoqueControlado ? OpcoesSN.Sim : OpcoesSN.Nao;

                entidade.DESCRICAO = param.Produto.Descricao;
                entidade.MODOPREPARO = param.Produto.ModoPreparo;
                entidade.UTILIZANFCE = (short)(param.Produto.UtilizaNFCe ? 1 : 0);

                entidade.NCM = param.Produto.Ncm;
                entidade.CEST = param.Produto.Cest;
                entidade.ALIQUOTATRANSPARENCIA = param.Produto.AliquotaTransparencia;
                entidade.CODBENEFISCAL = param.Produto.CodBeneficioFiscal;
                entidade.CODCREDPRESUMIDO = param.Produto.CodCreditoPresumido;
                entidade.PERCREDPRESUMIDO = param.Produto.PerCreditoPresumido;
                entidade.CODINDICADORPRODUCAO = param.Produto.CodigoIndicadorProducao;
                entidade.USACONFIGICMS = CALVONO.Common.Helper.ToInt16(param.Produto.UsaConfigIcms);
                // The ICMS config code is kept only while UsaConfigIcms is on; turning it off
                // clears the stored code.
                entidade.CONFIGICMS = param.Produto.UsaConfigIcms ? param.Produto.CodigoConfigIcms : null;

                entidade.SITUACAOTRIBUTARIAPIS = param.Produto.CodigoSituacaoTributariaPis;
                entidade.TIPOALIQUOTAPIS = param.Produto.TipoAliquotaPis;
                entidade.ALIQUOTAPIS = param.Produto.AliquotaPis;

                entidade.SITUACAOTRIBUTARIACOFINS = param.Produto.CodigoSituacaoTributariaCofins;
                entidade.TIPOALIQUOTACOFINS = param.Produto.TipoAliquotaCofins;
                entidade.ALIQUOTACOFINS = param.Produto.AliquotaCofins;

                entidade.EXTIPI = param.Produto.ExTipi;


                var execResp = entidade.GetValidationResponse();

                execResp.ThrowWhenFalse();

                int codigoProduto = entidade.CODIGO;

                // A new product is read back after Add so the code below works on the stored row.
                if (isInsert)
                {
                    codigoProduto = Options.Unit.Produto.Add(entidade);
                    entidade = Options.Unit.Produto.Find(codigoProduto);

                    if (entidade == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(codigoProduto);
                }
                else
                    Options.Unit.Produto.Modify(entidade);

                if (RegrasSincronizacaoCatalogo.PermitePublicarProduto(entidade.CODIGOPRODUTOTIPO))
                {
                    var svc = SrvFactory.CriarFilaSincronizacaoService(Options);

                    if (clone != null)
                        execResp = svc.RegistrarAlteracao(codigoProduto, new RegistroAlteracao<CALVONO.Consumer.Data.Entities.PRODUTOS>(TabelasCatalogoOnline.Produto, entidade.CODIGOGUID, clone, entidade, momento));

                    if (execResp != null && !execResp.Success)
                        Logger?.WriteResponse(execResp);
                }


                return new CommonObjects.Responses.SingleResponse<int?>(codigoProduto);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToSingleResponse<int?>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(exc);
            }
        }

        /// <summary>
        /// Inserts or updates a variant of product codProduto and returns its code. Negative prices
        /// are raised to 0 while a null cost stays null, since null &lt; 0 is false: a cost of
        /// -3.00 is stored as 0.00. Pausado sets DATAPAUSADO to this call's moment on every save,
        /// so re-saving a paused variant refreshes its pause time.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<int?> SalvarDetalhe(int codProduto, SalvarDetalheParam param)
        {
            try
            {
                var momento = param.Momento ?? Options.Unit.Db.ObterDataHoraServidor();
                decimal? precCusto = param.Detalhe.PrecoCusto;
                decimal precVenda = param.Detalhe.PrecoVenda;
                CALVONO.Consumer.Data.Entities.PRODUTODETALHE entidade, clone = null;

                if (precCusto < 0) precCusto = 0;

                if (precVenda < 0) precVenda = 0;

                // A Codigo of 0 creates the row; otherwise the stored row is loaded, cloned for
                // the alteration record and stamped with DATAUPDATE.
                if (param.Detalhe.Codigo == 0)
                {
                    entidade = new CALVONO.Consumer.Data.Entities.PRODUTODETALHE() {
                        DATAINSERT = momento
                    };

                    if (entidade.CODIGOPRODUTO == 0)
                        entidade.CODIGOPRODUTO = codProduto;
                }
                else
                {
                    entidade = Options.Unit.ProdutoDetalhe.Find(param.Detalhe.Codigo);

                    clone = entidade.ClonarPropriedadesSimples();

                    entidade.DATAUPDATE = momento;                    
                }

                entidade.PRECOCUSTO = precCusto;
                entidade.PRECOVENDA = precVenda;
                entidade.CODIGOBARRA = param.Detalhe.CodigoBarra;
                entidade.ESTOQUECONTROLADO = param.Detalhe.EstoqueControlado;
                entidade.ESTOQUEMINIMO = param.Detalhe.EstoqueMinimo;
                entidade.ESTOQUEATUAL = param.Detalhe.EstoqueAtual;
                entidade.COMANDAMOBILE = param.Detalhe.ComandaMobile;
                entidade.CARDAPIODIGITAL = param.Detalhe.CardapioDigital;
                entidade.MELDANIA = param.Detalhe.Meldania;
                entidade.DESKTOP = param.Detalhe.Desktop;
                entidade.DATAPAUSADO = param.Detalhe.Pausado ? momento : (DateTime?)null;
                entidade.CODIGOPRODUTOTAMANHO = param.Detalhe.CodigoProdutoTamanho;

                var execResp = entidade.GetValidationResponse();

                execResp.ThrowWhenFalse();

                int codigoProdutoDetalhe = entidade.CODIGO;

                if (entidade.CODIGO == 0)
                {
                    codigoProdutoDetalhe = Options.Unit.ProdutoDetalhe.Add(entidade);
                    entidade = Options.Unit.ProdutoDetalhe.Find(codigoProdutoDetalhe);

                    if (entidade == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(codigoProdutoDetalhe);
                }
                else
                    Options.Unit.ProdutoDetalhe.Modify(entidade);

                
                
                // The queue step needs the product navigation and a publishable type; a cloned row
                // is queued as an alteration and a new one as an inclusion.
                if(entidade.PRODUTOS != null && RegrasSincronizacaoCatalogo.PermitePublicarProduto(entidade.PRODUTOS.CODIGOPRODUTOTIPO))
                {
                    var svc = SrvFactory.CriarFilaSincronizacaoService(Options);

                    if (clone != null)
                        execResp = svc.RegistrarAlteracao(codigoProdutoDetalhe, new RegistroAlteracao<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>(TabelasCatalogoOnline.ProdutoDetalhe, entidade.CODIGOGUID, clone, entidade, momento));
                    else
                        execResp = svc.RegistrarInclusao(codigoProdutoDetalhe, new RegistroInclusao<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>(TabelasCatalogoOnline.ProdutoDetalhe, entidade.CODIGOGUID, entidade, momento));

                    if (!execResp.Success)
                        Logger?.WriteResponse(execResp);
                }

                return new CommonObjects.Responses.SingleResponse<int?>(codigoProdutoDetalhe);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToSingleResponse<int?>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(exc);
            }
        }

        /// <summary>
        /// Adds or updates recipe lines of variant codProdutoDetalhe. Each line is first built as a
        /// new entity and validated; for a Codigo of 0 that entity is added, otherwise the stored
        /// line is loaded and only its quantity and promotional price change, so the ingredient of
        /// an existing line is kept. A missing line throws KeyNotFoundException and ends the loop.
        /// Recipe lines are not queued for sync.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse SalvarFichas(int codProdutoDetalhe, List<ProdutoFichaDto> lista)
        {
            try
            {
                CALVONO.Consumer.Data.Entities.PRODUTOFICHA entidade;

                foreach (var f in lista)
                {
                    entidade = new CALVONO.Consumer.Data.Entities.PRODUTOFICHA() {CODIGOPRODUTODETALHE = codProdutoDetalhe,
                                                                             CODIGOPRODUTODETALHEITEM = f.CodigoProdutoDetalhe,
                                                                             QUANTIDADE = f.Quantidade, PRECOPROMO = f.PrecoPromocional};

                    entidade.GetValidationResponse().ThrowWhenFalse();

                    if (f.Codigo == 0)
                        Options.Unit.ProdutoFicha.Add(entidade);
                    else
                    {
                        entidade = Options.Unit.ProdutoFicha.Find(f.Codigo);

                        if (entidade == null)
                            throw new KeyNotFoundException();

                        entidade.QUANTIDADE = f.Quantidade;
                        entidade.PRECOPROMO = f.PrecoPromocional;

                        Options.Unit.ProdutoFicha.Modify(entidade);
                    }
                }

                return new Consumer.CommonObjects.Responses.ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToExecutionResponse();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.ExecutionResponse(exc);
            }
        }

        /// <summary>
        /// Removes one recipe line by its code without any sync record.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse RemoverFicha(int codProdutoFicha)
        {
            try
            {
                Options.Unit.ProdutoFicha.Remove(codProdutoFicha);

                return new Consumer.CommonObjects.Responses.ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToExecutionResponse();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.ExecutionResponse(exc);
            }
        }

        /// <summary>
        /// Returns the codes of variants whose recipe lists codProdutoDetalhe as an ingredient,
        /// keeping lines whose PRODUTODETALHE is not deleted and has no size or a size that is not
        /// deleted. A variant using the ingredient on two lines appears twice.
        /// </summary>
        IEnumerable<int> ListarCodigoVinculosFicha(int codProdutoDetalhe)
        {
            var param = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTOFICHA>();
                
            param.Filter = (r) => r.CODIGOPRODUTODETALHEITEM == codProdutoDetalhe && r.PRODUTODETALHE.DATADELETE == null && (r.PRODUTODETALHE.CODIGOPRODUTOTAMANHO == null || r.PRODUTODETALHE.PRODUTOTAMANHO.DATADELETE == null);

            System.Collections.Generic.IEnumerable<CALVONO.Consumer.Data.Entities.PRODUTOFICHA> lstFichaProd = Options.Unit.ProdutoFicha.Select(param); 

            var lista = new List<int>();

            foreach (var ficha in lstFichaProd)
            {
                lista.Add(ficha.CODIGOPRODUTODETALHE);
            }

            return lista;
        }

        /// <summary>
        /// Recomputes the cost of each variant whose recipe uses codProdutoDetalhe and returns how
        /// many costs changed. A missing ingredient throws KeyNotFoundException; when the
        /// ingredient's product type code is not 2, 0 is returned without any work.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<int?> AtualizarPrecoCustoFichaTecnica(int codProdutoDetalhe)
        {
            try
            {
                int cnt = 0;
                var produto = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe);
                if (produto == null)
                    throw new KeyNotFoundException();

                if (produto.PRODUTOS.CODIGOPRODUTOTIPO != 2)
                    return new Consumer.CommonObjects.Responses.SingleResponse<int?>(0);
                CALVONO.Consumer.Data.Entities.PRODUTODETALHE clone;
                var momento = Options.Unit.Db.ObterDataHoraServidor();

                decimal? precoCusto = null;

                // produto is reused for each recipe owner; a variant listed twice is recomputed
                // twice, but the second pass finds the cost unchanged and is not counted.
                foreach (var codPai in ListarCodigoVinculosFicha(codProdutoDetalhe))
                {
                    produto = Options.Unit.ProdutoDetalhe.Find(codPai);

                    // The cost is the sum of quantity times the ingredient's cost, with nulls
                    // counted as 0: lines of 2 × 3.50 and 1 × 1.25 give 8.25.
                    precoCusto = produto.ITENSDAFICHA.Sum(f => (f.QUANTIDADE.GetValueOrDefault() * f.PRODUTODETALHEITEM.PRECOCUSTO.GetValueOrDefault()));

                    // Only a changed cost is saved and queued, so cnt counts actual changes; the
                    // clone is taken before PRECOCUSTO is overwritten so the alteration record
                    // keeps the old cost.
                    if (precoCusto != produto.PRECOCUSTO)
                    {              
                        clone = produto.ClonarPropriedadesSimples();

                        produto.PRECOCUSTO = precoCusto;
                        produto.DATAUPDATE = momento;                        
                        
                        // Saved without its loaded recipe lines, which the context may already track.
                        Options.Unit.ProdutoDetalhe.Modify(produto.ClonarPropriedadesSimples());

                        var execResp = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarAlteracao<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>(codPai, new RegistroAlteracao<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>(TabelasCatalogoOnline.ProdutoDetalhe, produto.CODIGOGUID, clone, produto, momento));
                        if (!execResp.Success)
                            Logger?.WriteResponse(execResp);

                        cnt++;
                    }
                }

                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(cnt);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToSingleResponse<int?>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(exc);
            }
        }

        /// <summary>
        /// Marks a product as deleted without removing it: the name gets the * Excluído * prefix,
        /// passed through LadoEsquerdo(100), and the product becomes discontinued, so lists
        /// filtered on DESCONTINUADO skip it. No sync record is queued, and calling it again adds
        /// the prefix again.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse Excluir(int codProduto)
        {
            try
            {
                var produto = Options.Unit.Produto.Find(codProduto);

                if (produto == null)
                    throw new KeyNotFoundException();

                produto.NOME = ("* Excluído * " + produto.NOME).LadoEsquerdo(100);
                produto.DESCONTINUADO = OpcoesSN.Sim;

                Options.Unit.Produto.Modify(produto);

                return new Consumer.CommonObjects.Responses.ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToSingleResponse<int?>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(exc);
            }
        }

        /// <summary>
        /// Soft-deletes a variant with the caller's moment and queues an exclusion without the
        /// product-type check the other variant saves make; a failed queue call is only logged.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse ExcluirDetalhe(int codProdutoDetalhe, DateTime momento)
        {
            try
            {
                var det = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe);

                if (det == null)
                    throw new KeyNotFoundException();

                det.DATADELETE = momento;

                Options.Unit.ProdutoDetalhe.Modify(det);

                var exec = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarExclusao(codProdutoDetalhe, new RegistroBase(TabelasCatalogoOnline.ProdutoDetalhe, det.CODIGOGUID, momento));

                if (!exec.Success)
                    Logger?.WriteResponse(exec);

                return new Consumer.CommonObjects.Responses.ExecutionResponse();
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);
                return exc.Response.ToSingleResponse<int?>();
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                return new Consumer.CommonObjects.Responses.SingleResponse<int?>(exc);
            }
        }
        #endregion
    }
}
