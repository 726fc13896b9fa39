/*
 * Keeps fiscal invoice XML records in the NFXML table and runs them as a work queue: rows are
 * saved, read in batches while unprocessed, have their failures counted, and are stamped as
 * processed once handled. Salvar deduplicates by file name through a generation-record lookup. It
 * reuses a pending row or returns an already processed one, and it recovers when a concurrent
 * insert breaks the unique key. PROCESSADOEM and the attempt counter NUMEROTENTATIVA are the
 * shared state. RegistrarFalha raises the counter until a row drops out of ListarNaoProcessados,
 * and Reiniciar or ReativarFalhas clear it so the row is picked up again. Each public method
 * catches exceptions and returns a failure response.
 */
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.Common.Db;
using Consumer.Common.RetryPattern;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Services.V20.Geral.Mappers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Consumer.Resources.Services;
using CYSAREX.Componente.Fiscal;
using Consumer.Abstractions.RetryPattern;
using Consumer.Db.Firebird.EF;


namespace Consumer.Services.V20.Fiscal
{
    /// <summary>
    /// Options (unit of work and command unit) and Logger are not declared here, so they come from
    /// ServiceUnit; every data access below goes through them.
    /// </summary>
    public class NFXmlService : ServiceUnit, INFXmlService
    {
        /// <summary>
        /// A missing key is logged as a plain error and returned as a failure carrying the code as
        /// its message; any other exception is wrapped whole in the response.
        /// </summary>
        public SingleResponse<NFXml> Selecionar(long codigo)
        {
            try
            {
                var modelo = Options.Unit.NFXml.Find(codigo);
                if (modelo == null)
                {
                    // Thrown only to reach the dedicated catch below, so an absent row is reported
                    // as a business failure rather than as an exception response.
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                return new SingleResponse<NFXml>(MapperNFXml.MapNFXml(modelo));
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<NFXml>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<NFXml>(ex);
            }
        }

        /// <summary>
        /// Retorna os XMLs ainda não processados (pendentes), ordenados do mais antigo para o mais recente.
        /// </summary>
        public ListResponse<NFXml> ListarNaoProcessados(int quantidade)
        {
            try
            {
                // A row is pending while it has no processed timestamp and fewer than
                // ConstantesFiscal.NumeroTentativasXml failures. With a limit of 3, a row with 2
                // failures is returned and a row with 3 is not. Take caps the batch at quantidade
                // rows, in ascending code order.
                var filtro = new EFSelectParam<NFXML>
                {
                    Filter = r => r.PROCESSADOEM == null && (r.NUMEROTENTATIVA == null || r.NUMEROTENTATIVA < ConstantesFiscal.NumeroTentativasXml),
                    Order = r => r.OrderBy(s => s.CODIGO),
                    Take = quantidade
                };

                IEnumerable<NFXML> dadosModelo = Options.Unit.NFXml.Select(filtro);
                List<NFXml> lstNFXml = new List<NFXml>();
                foreach (NFXML modelo in dadosModelo)
                {
                    NFXml infoNFXml = MapperNFXml.MapNFXml(modelo);
                    lstNFXml.Add(infoNFXml);
                }

                return new ListResponse<NFXml>(lstNFXml);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<NFXml>(false, "Ocorreu um erro ao realizar a consulta.");
            }
        }

        /// <summary>
        /// Returns processed rows up to the cutoff that also have SITUACAONF equal to 1, newest
        /// codes first. Rows with a null PROCESSADOEM never match the comparison, and the condition
        /// is the same one Excluir requires, so every row returned here may be deleted.
        /// </summary>
        public ListResponse<NFXmlInfo> ListarProcessados(int quantidade, DateTime processadoAte)
        {
            try
            {
                var filtro = new EFSelectParam<NFXML>
                {
                    Filter = r => r.PROCESSADOEM <= processadoAte && r.SITUACAONF == 1,
                    Order = r => r.OrderByDescending(s => s.CODIGO),
                    Take = quantidade
                };

                var lstRetorno = Options.Unit.NFXml.Select(filtro).Select(r => MapperNFXml.MapNFXmlInfo(r))
                    .ToList();

                return new ListResponse<NFXmlInfo>(lstRetorno);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<NFXmlInfo>(false, "Ocorreu um erro ao realizar a consulta.");
            }
        }

        /// <summary>
        /// Name of the unique constraint, looked for in exception messages to tell a duplicate
        /// insert apart from other database errors.
        /// </summary>
        private const string NOME_CHAVE_UNICA = "UN_NFXML";

        /// <summary>
        /// Walks the whole InnerException chain, because the constraint name may appear only on a
        /// wrapped inner exception. The match ignores case, and a null Message yields a null
        /// comparison, which counts as no match.
        /// </summary>
        private static bool EhViolacaoChaveUnica(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e.Message?.IndexOf(NOME_CHAVE_UNICA, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// There are three ways to pick the row. A nonzero Codigo loads that row. A zero Codigo
        /// looks up the file name: no match creates a new entity, and a processed match returns its
        /// code without writing anything. A pending match is reused and its content is overwritten.
        /// </summary>
        public SingleResponse<long?> Salvar(NFXml modelo)
        {
            try
            {
                long codigo;
                NFXML modelo2Salvar;

                if (modelo.Codigo != 0) {
                    modelo2Salvar = Options.Unit.NFXml.Find(modelo.Codigo);
                } else {
                    NFXmlRegistroGeracao registro = Options.CmdUnit.NFXmlCmd.SelecionarRegistroGeracao(modelo.NomeArquivo);
                    if (registro == null)
                    {
                        modelo2Salvar = new NFXML();
                    }
                    else
                    {
                        if (registro.ProcessadoEm != null)
                        {
                            Logger?.WriteAlert($"XML já gravado ({registro.Codigo}), novo registro descartado: {registro.NomeArquivo}");
                            return new SingleResponse<long?>(registro.Codigo);
                        }

                        modelo2Salvar = Options.Unit.NFXml.Find(registro.Codigo);
                        if (modelo2Salvar == null)
                        {
                            throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, registro.Codigo));
                        }

                        // Clearing the counter and last attempt puts a reused row back into the
                        // ListarNaoProcessados batch, even if it had already reached the attempt
                        // limit.
                        modelo2Salvar.NUMEROTENTATIVA = null;
                        modelo2Salvar.ULTIMATENTATIVAEM = null;
                        // Uses the database server clock, and passes the text through
                        // LadoEsquerdo(255) like the other observation writes that take caller
                        // text.
                        modelo2Salvar.OBSERVACAO = $"Conteúdo substituído em {Options.Unit.Db.ObterDataHoraServidor()}".LadoEsquerdo(255);
                    }
                }

                // Only these six fields come from the caller. The code, timestamps and attempt
                // fields keep their stored values, or the ones set above.
                modelo2Salvar.CODIGOESTACAO = modelo.CodigoEstacao;
                modelo2Salvar.CODIGOPEDIDO = modelo.CodigoPedido;
                modelo2Salvar.SITUACAONF = modelo.SituacaoNF;
                modelo2Salvar.MODELODOCUMENTOFISCAL = modelo.ModeloDocumentoFiscal;
                modelo2Salvar.NOMEARQUIVO = modelo.NomeArquivo;
                modelo2Salvar.CONTEUDOARQUIVO = modelo.ConteudoArquivo;

                // CODIGO is 0 only for a new entity, so INSERIDOEM is set once on insert and kept
                // on later updates. RetornarCaminhoArquivo builds the directory from that date, so
                // a rewritten file stays in the same place.
                if (modelo2Salvar.CODIGO == 0)
                {
                    modelo2Salvar.INSERIDOEM = Options.Unit.Db.ObterDataHoraServidor();
                    codigo = Options.Unit.NFXml.Add(modelo2Salvar);
                }
                else
                {
                    codigo = modelo2Salvar.CODIGO;
                    Options.Unit.NFXml.Modify(modelo2Salvar);
                }

                // Reads the row back after the write; if it cannot be found, the
                // RuleValidationException ends up as an exception response from the generic catch.
                modelo2Salvar = Options.Unit.NFXml.Find(codigo);
                if (modelo2Salvar == null)
                {
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codigo));
                }

                return new SingleResponse<long?>(codigo);
            }
            catch (Exception ex) when (EhViolacaoChaveUnica(ex))
            {
                //Descarta as inclusões pendentes no contexto; do contrário todas as inclusões subsequentes no mesmo contexto
                //seriam rejeitadas (falso positivo de duplicidade para XMLs distintos).
                Options.Unit.DetachPendingInserts();

                // After a unique-key violation, looks up the file name again. If another writer
                // stored the same file meanwhile, its code is returned as success. If no row with
                // a nonzero code exists, the original exception is reported.
                NFXmlRegistroGeracao registro = Options.CmdUnit.NFXmlCmd.SelecionarRegistroGeracao(modelo.NomeArquivo);
                if (registro == null || registro.Codigo == 0)
                {
                    Logger?.WriteException(ex);
                    return new SingleResponse<long?>(ex);
                }

                Logger?.WriteAlert($"XML registrado em paralelo ({registro.Codigo}): {registro.NomeArquivo}");
                return new SingleResponse<long?>(registro.Codigo);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<long?>(ex);
            }
        }

        /// <summary>
        /// Marca o registro como processado.
        /// </summary>
        public IExecutionResponse MarcarComoProcessado(long codigo)
        {
            try
            {
                // Each attempt runs the whole lambda again, so the row is reloaded before it is
                // changed. Which errors cause another attempt is decided by
                // EFFbErrorDetectionStrategy, and the fixed strategy is built with 2 and a
                // 5-second interval.
                var retryStrategy = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errosSerAvaliados = new EFFbErrorDetectionStrategy();

                return new RetryExecutor(Logger).Execute(retryStrategy, errosSerAvaliados, () =>
                {
                    NFXML modelo = Options.Unit.NFXml.Find(codigo);

                    if (modelo == null)
                    {
                        throw new DBKeyNotFoundException(codigo.ToString());
                    }

                    // Timestamp from the database server, as with INSERIDOEM and
                    // ULTIMATENTATIVAEM, so every stored time in this table comes from the same
                    // clock. A set PROCESSADOEM removes the row from the pending filter.
                    modelo.PROCESSADOEM = Options.Unit.Db.ObterDataHoraServidor();
                    Options.Unit.NFXml.Modify(modelo);

                    return new ExecutionResponse();
                });
            }
            catch (DBKeyNotFoundException ex)
            {
                // Reached when the key-not-found exception leaves the retry executor, and kept
                // apart from the generic catch so it reports the code instead of the general error
                // message.
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex, MensagensGeraisRes.ErroRealizarOperacao);
            }
        }

        /// <summary>
        /// Marca o registro como processado.
        /// </summary>
        public IExecutionResponse MarcarComoProcessado(long codigo, string observacao)
        {
            try
            {
                var retryStrategy = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errosSerAvaliados = new EFFbErrorDetectionStrategy();

                // Same retry setup as the overload above, but it also stores the caller's
                // observation. Its generic catch returns the exception without the general error
                // message.
                return new RetryExecutor(Logger).Execute(retryStrategy, errosSerAvaliados, () =>
                {
                    NFXML modelo = Options.Unit.NFXml.Find(codigo);

                    if (modelo == null)
                    {
                        throw new DBKeyNotFoundException(codigo.ToString());
                    }

                    modelo.PROCESSADOEM = Options.Unit.Db.ObterDataHoraServidor();
                    // observacao is used without a null check, so a null value takes the generic
                    // catch.
                    modelo.OBSERVACAO = observacao.LadoEsquerdo(255);
                    Options.Unit.NFXml.Modify(modelo);

                    return new ExecutionResponse();
                });
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Reinicia as tentativas de envio do XML.
        /// </summary>
        public IExecutionResponse Reiniciar(long codigo)
        {
            try
            {
                var retryStrategy = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errosSerAvaliados = new EFFbErrorDetectionStrategy();

                return new RetryExecutor(Logger).Execute(retryStrategy, errosSerAvaliados, () =>
                {
                    NFXML modelo = Options.Unit.NFXml.Find(codigo);

                    if (modelo == null)
                    {
                        throw new DBKeyNotFoundException(codigo.ToString());
                    }

                    // Clearing the processed stamp and both attempt fields makes the row pending
                    // again with a full set of attempts, whatever state it was in.
                    modelo.PROCESSADOEM = null;
                    modelo.ULTIMATENTATIVAEM = null;
                    modelo.NUMEROTENTATIVA = null;
                    // The observation text uses the local machine clock, unlike the stored
                    // timestamps, which come from the database server.
                    modelo.OBSERVACAO = $"Reiniciado em {DateTime.Now}";
                    Options.Unit.NFXml.Modify(modelo);

                    return new ExecutionResponse();
                });
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex, MensagensGeraisRes.ErroRealizarOperacao);
            }
        }

        /// <summary>
        /// Returns the new attempt count so the caller can see how close the row is to the limit. A
        /// null counter becomes 1, and 1 becomes 2. Once the count reaches
        /// ConstantesFiscal.NumeroTentativasXml, the row leaves ListarNaoProcessados and is counted
        /// by ContarFalhas.
        /// </summary>
        public SingleResponse<short?> RegistrarFalha(long codigo, string observacao)
        {
            try
            {
                var retryStrategy = new FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errosSerAvaliados = new EFFbErrorDetectionStrategy();

                return new RetryExecutor(Logger).Execute(retryStrategy, errosSerAvaliados, () =>
                {
                    NFXML modelo = Options.Unit.NFXml.Find(codigo);

                    if (modelo == null)
                    {
                        throw new DBKeyNotFoundException(codigo.ToString());
                    }

                    modelo.ULTIMATENTATIVAEM = Options.Unit.Db.ObterDataHoraServidor();

                    if (modelo.NUMEROTENTATIVA == null)
                    {
                        modelo.NUMEROTENTATIVA = 1;
                    }
                    else
                    {
                        // The cast is needed because adding an int to a short? gives an int?.
                        modelo.NUMEROTENTATIVA = (short?)(modelo.NUMEROTENTATIVA + 1);
                    }
                    modelo.OBSERVACAO = observacao.LadoEsquerdo(255);

                    Options.Unit.NFXml.Modify(modelo);

                    return new SingleResponse<short?>(modelo.NUMEROTENTATIVA);
                });
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<short?>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(ex);
            }
        }

        /// <summary>
        /// Reinicia os registros com falha, que já haviam excedido o máximo de tentativas.
        /// </summary>
        public IExecutionResponse ReativarFalhas()
        {
            try
            {
                // Has no Take, so every unprocessed row at or above the limit is loaded and
                // changed.
                var filtro = new EFSelectParam<NFXML>
                {
                    Filter = r => r.PROCESSADOEM == null && r.NUMEROTENTATIVA >= ConstantesFiscal.NumeroTentativasXml,
                    Order = r => r.OrderByDescending(s => s.CODIGO)
                };

                IEnumerable<NFXML> modeloNFXMLs = Options.Unit.NFXml.Select(filtro);
                foreach (NFXML modelo in modeloNFXMLs)
                {
                    modelo.OBSERVACAO = "ReativarFalhas";
                    // Only the counter is cleared; ULTIMATENTATIVAEM keeps the time of the last
                    // failure. Each row is modified and logged on its own.
                    modelo.NUMEROTENTATIVA = null;
                    Options.Unit.NFXml.Modify(modelo);
                    Logger?.WriteAlert($"Registro {modelo.CODIGO} reiniciado.");
                }

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(false, MensagensGeraisRes.ErroRealizarOperacao);
            }
        }

        /// <summary>
        /// Exclui o XML da NF-e do banco de dados.
        /// </summary>
        public IExecutionResponse Excluir(long codigo)
        {
            try
            {
                // Both checks throw so that each reaches its own catch and comes back as a failure
                // carrying the reason as its message.
                NFXML modelo = Options.Unit.NFXml.Find(codigo);
                if (modelo == null)
                {
                    throw new DBKeyNotFoundException(codigo.ToString());
                }

                // Matches the ListarProcessados filter: a pending row, or one whose SITUACAONF is
                // not 1, is refused.
                if (modelo.PROCESSADOEM == null || modelo.SITUACAONF != 1)
                {
                    throw new RuleValidationException($"Apenas XMLs processados podem ser excluídos: {modelo.CODIGO}");
                }

                Options.Unit.NFXml.Remove(codigo);
                Logger?.WriteAlert($"XML de NF excluído: {modelo.CODIGO} - {modelo.NOMEARQUIVO}");

                return new ExecutionResponse();
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(false, ex.Message);
            }
            catch (RuleValidationException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public SingleResponse<int?> ContarFalhas()
        {
            try
            {
                // Counts every row at or above the limit, including processed ones. This can
                // differ from the set ReativarFalhas resets, which excludes processed rows.
                var filtro = new EFFilterParam<NFXML>
                {
                    Filter = r => r.NUMEROTENTATIVA >= ConstantesFiscal.NumeroTentativasXml
                };

                return new SingleResponse<int?>(Options.Unit.NFXml.Count(filtro));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(false, "Ocorreu um erro ao realizar a consulta.");
            }
        }

        /// <summary>
        /// Retorna o sufixo do arquivo autorizado conforme o modelo do documento (55 = NF-e; demais = NFC-e).
        /// </summary>
        private static string RetornarSufixoAutorizacao(short modeloDocumentoFiscal)
        {
            return modeloDocumentoFiscal == 55
                ? TiposExtensaoXmlNF.AutorizadaNFe
                : TiposExtensaoXmlNF.AutorizadaNFCe;
        }

        /// <summary>
        /// Busca os registros de geração do XML cujo nome comece pela chave informada seguida do sufixo de autorização.
        /// </summary>
        public ListResponse<NFXmlRegistroGeracao> ListarRegistrosGeracao(IEnumerable<ChaveDocumentoFiscal> chaves)
        {
            try
            {
                // A null sequence becomes empty, and keys that are blank or only whitespace are
                // skipped. Each remaining key is trimmed and given the suffix for its model, so a
                // key with model 55 becomes the trimmed key followed by
                // TiposExtensaoXmlNF.AutorizadaNFe.
                var prefixos = (chaves ?? Enumerable.Empty<ChaveDocumentoFiscal>())
                    .Where(r => !string.IsNullOrWhiteSpace(r.ChaveAcesso))
                    .Select(r => r.ChaveAcesso.Trim() + RetornarSufixoAutorizacao(r.ModeloDocumentoFiscal))
                    .ToList();

                // The prefix list is passed as built, even when it is empty.
                IEnumerable<NFXmlRegistroGeracao> registros = Options.CmdUnit.NFXmlCmd.ListarRegistroGeracaoPorPrefixo(prefixos);

                return new ListResponse<NFXmlRegistroGeracao>(registros.ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<NFXmlRegistroGeracao>(false, "Erro ao consultar os registros de geração dos XMLs.");
            }
        }

        /// <summary>
        /// Monta o caminho do arquivo XML (diretório + nome) a partir do registro informado.
        /// </summary>
        public SingleResponse<string> RetornarCaminhoArquivo(INFXml item, string diretorioBase)
        {
            try
            {
                // An unknown station throws inside the try, so it falls into the generic catch and
                // returns the general error message, not the station code.
                var estacao = Options.Unit.Estacao.Find(item.CodigoEstacao);
                if (estacao == null)
                {
                    throw new DBKeyNotFoundException(item.CodigoEstacao);
                }

                // The station name, base directory and document model (55 gives NFe, any other
                // value NFCe) feed the generator, which uses the file name and insertion date to
                // pick the directory.
                var generator = new FiscalPartialPathGenerator(Logger)
                {
                    DiretorioBase = diretorioBase,
                    NomeEstacao = estacao.NOME,
                    Modelo = item.ModeloDocumentoFiscal == 55
                        ? CALVONO.Common.Fiscal.ModelosDocumentoFiscal.NFe
                        : CALVONO.Common.Fiscal.ModelosDocumentoFiscal.NFCe
                };

                string diretorioParcial = generator.GeneratePartialPath(item.NomeArquivo, item.InseridoEm);

                // The directory returned by the generator does not include the file name, so the
                // file name is appended here.
                return new SingleResponse<string>(Path.Combine(diretorioParcial, item.NomeArquivo));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<string>(false, MensagensGeraisRes.ErroRealizarOperacao);
            }
        }
    }
}
