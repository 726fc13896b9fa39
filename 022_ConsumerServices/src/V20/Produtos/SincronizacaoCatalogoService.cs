/*
 * Queues catalogue records for synchronisation with the online catalogue and keeps the settings
 * that decide whether publishing runs. For each of eight tables, a selector returns codes not yet
 * sent (ULTIMOENVIOEM null) and not deleted, and for child tables only those whose parent row has
 * already been sent. A matching enqueue method checks each code against the sync queue, loads the
 * row and registers an insert. EnfileirarSincronizacaoProdutoDependencias chains these for one
 * product, walking from the product to its details, sizes, custom products, combo items and
 * wizards, and queues each table with parents first. Publishing counts as enabled only while the
 * stored publication version is V2, and LimparSincronizacaoCatalogo sets it back to V1 and empties
 * the queue.
 */
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Produtos
{
    /// <summary>
    /// Options.Unit supplies the repositories used for reads and lookups, Options.CmdUnit the queue
    /// clean-up, and SrvFactory the configuration, log and queue services. Every use of Logger goes
    /// through the null-conditional operator, so each method still works when no logger is set.
    /// </summary>
    public class SincronizacaoCatalogoService : ServiceUnit, ISincronizacaoCatalogoService
    {
        #region Seleção de dependências

        /// <summary>
        /// Maps product detail codes to the codes of their live (DATADELETE null) combo items,
        /// ordered by CODIGO. An empty input returns an empty list at once and issues no query, so
        /// callers can chain these selectors without guarding each step.
        /// </summary>
        private IEnumerable<int> SelecionarCodigosComboItem(ICollection<int> codigosDetalhe)
        {
            if (!codigosDetalhe.Any()) return new List<int>();

            // Contains over the captured collection is translated into an IN filter on
            // CODIGOPRODUTODETALHE; it is the only link between detail and combo item here.
            var sel = new EFSelectParam<COMBOITEM>
            {
                Filter = r => codigosDetalhe.Contains(r.CODIGOPRODUTODETALHE) && r.DATADELETE == null,
                Order = r => r.OrderBy(e => e.CODIGO)
            };

            return Options.Unit.ComboItem.Select(sel, r => r.CODIGO);
        }

        /// <summary>
        /// Second level under the combo items: returns the live options of the given combo items,
        /// ordered by code. With no combo items it returns an empty list and the option table is
        /// not queried.
        /// </summary>
        private IEnumerable<int> SelecionarCodigosComboItemOpcao(ICollection<int> codigosComboItem)
        {
            if (!codigosComboItem.Any()) return new List<int>();

            var sel = new EFSelectParam<COMBOITEMOPCAO>
            {
                Filter = r => codigosComboItem.Contains(r.CODIGOCOMBOITEM) && r.DATADELETE == null,
                Order = r => r.OrderBy(e => e.CODIGO)
            };

            return Options.Unit.ComboItemOpcao.Select(sel, r => r.CODIGO);
        }

        /// <summary>
        /// Returns whole WIZARD rows rather than codes, because the caller needs two columns from
        /// each row: CODIGO for the wizards themselves and CODIGOWIZARDPERGUNTA to reach the
        /// options.
        /// </summary>
        private IEnumerable<WIZARD> SelecionarWizards(ICollection<int> codigosDetalhe)
        {
            if (!codigosDetalhe.Any()) return new List<WIZARD>();

            var sel = new EFSelectParam<WIZARD>
            {
                Filter = r => codigosDetalhe.Contains(r.CODIGOPRODUTODETALHE) && r.DATADELETE == null,
                Order = r => r.OrderBy(e => e.CODIGO)
            };

            return Options.Unit.Wizard.Select(sel);
        }

        /// <summary>
        /// Options are reached through wizard question codes, not wizard codes. For example, two
        /// wizards that share question 7 give the single question code 7, and every live option of
        /// question 7 is returned once.
        /// </summary>
        private IEnumerable<int> SelecionarCodigosWizardOpcao(ICollection<int> codigosPergunta)
        {
            if (!codigosPergunta.Any()) return new List<int>();

            var sel = new EFSelectParam<WIZARDOPCOES>
            {
                Filter = r => codigosPergunta.Contains(r.CODIGOWIZARDPERGUNTA) && r.DATADELETE == null,
                Order = r => r.OrderBy(e => e.CODIGO)
            };

            return Options.Unit.WizardOpcao.Select(sel, r => r.CODIGO);
        }

        /// <summary>
        /// Runs one table's enqueue step for the product and records the outcome on modelo. The
        /// enfileirar delegate is one of the public EnfileirarSincronizacao methods of this class,
        /// so the per-row checks and counting happen there; this helper only turns the response
        /// into a per-table result and a log line.
        /// </summary>
        private void Enfileirar(EnfileirarProdutoInfo modelo, string tabela, IEnumerable<int> codigos,
            System.Func<IEnumerable<int>, SingleResponse<int?>> enfileirar)
        {
            // An empty set makes no call, writes no log and records nothing on modelo for that
            // table, so a table that is absent from the result had nothing pending.
            if (!codigos.Any()) return;

            var resultado = enfileirar(codigos);

            // A failed response is logged and the table is marked as failed, but no exception is
            // raised, so the caller carries on with the next table. One failing table therefore
            // leaves the later ones still queued.
            if (!resultado.Success)
            {
                Logger?.WriteResponse(resultado);
                modelo.RegistrarFalha(tabela);

                return;
            }

            // A successful response with a null count is recorded as 0 enqueued records.
            var enfileirados = resultado.Model.GetValueOrDefault();
            modelo.RegistrarEnfileirados(tabela, enfileirados);

            Logger?.WriteInfo($"{tabela}: {enfileirados} registro(s) enfileirado(s) para o produto {modelo.CodigoProduto}.");
        }

        #endregion

        #region Produtos

        /// <inheritdoc/>
        public SingleResponse<EnfileirarProdutoInfo> EnfileirarSincronizacaoProdutoDependencias(int codProduto)
        {
            // Queues everything a single product needs in the catalogue. It checks that publishing
            // is enabled, that the product exists, has a publishable type, is not discontinued and
            // has at least one detail, and only then enqueues the eight tables in order. Any check
            // that fails throws and ends up in the catch blocks, which turn it into an
            // unsuccessful response.
            try
            {
                // VerificarHabilitada reports a failure of the check itself through Success and
                // the enabled state through Model. ThrowWhenFalse deals with the first case; the
                // next condition turns "not enabled" into a rule error carrying the explanatory
                // message.
                var habilitada = VerificarHabilitada();
                habilitada.ThrowWhenFalse();

                if (!habilitada.Model) throw new RuleValidationException(habilitada.Message);

                // A missing product throws DBKeyNotFoundException; it is not a rule exception, so
                // the general catch handles it and builds the response from the exception.
                var produto = Options.Unit.Produto.Find(codProduto);

                if (produto == null) throw new DBKeyNotFoundException(codProduto);

                if (!RegrasSincronizacaoCatalogo.PermitePublicarProduto(produto.CODIGOPRODUTOTIPO))
                    throw new RuleValidationException(Consumer.Resources.Services.SincronizacaoCatalogoServiceRes.TipoProdutoNaoPublicadoCatalogo);

                // Only a product whose DESCONTINUADO equals OpcoesSN.Nao passes; any other value,
                // the Sim value included, stops publishing.
                if (produto.DESCONTINUADO != OpcoesSN.Nao)
                    throw new RuleValidationException(Consumer.Resources.Services.SincronizacaoCatalogoServiceRes.ProdutoDescontinuadoNaoPublicadoCatalogo);

                // The result object collects per-table counts and failures through the Enfileirar
                // helper and is returned even when some tables failed.
                var resultado = new EnfileirarProdutoInfo { CodigoProduto = codProduto };
                var detalhes = Options.Unit.ProdutoDetalhe.ListarPorProduto(codProduto);
                var codigosDetalhe = detalhes.Select(r => r.CODIGO).ToList();

                // With no details there is nothing to attach sizes, combos or wizards to, so the
                // whole call fails as a rule violation instead of returning an empty result.
                if (!codigosDetalhe.Any())
                    throw new RuleValidationException(Consumer.Resources.Services.SincronizacaoCatalogoServiceRes.ProdutoSemItemAtivoParaPublicar);

                // Details without a size are skipped. Distinct matters because many details can
                // share one size; for example, details with sizes 4, 4 and 9 give [4, 9].
                var codigosProdutoTamanho = detalhes.Where(r => r.CODIGOPRODUTOTAMANHO.HasValue)
                    .Select(r => r.CODIGOPRODUTOTAMANHO.Value).Distinct().ToList();

                // Custom product codes are read through the loaded PRODUTOTAMANHO navigation, not
                // through CODIGOPRODUTOTAMANHO. A detail with a size code but a null navigation
                // adds its size above but no custom product here.
                var codigosProdutoPersonalizado = detalhes.Where(r => r.PRODUTOTAMANHO != null)
                    .Select(r => r.PRODUTOTAMANHO.CODIGOPRODUTOPERSONALIZADO).Distinct().ToList();

                // The combo item codes are needed twice: once for the combo item table itself and
                // once to reach the combo item options further down.
                var codigosComboItem = SelecionarCodigosComboItem(codigosDetalhe).ToList();
                var wizards = SelecionarWizards(codigosDetalhe).ToList();
                var codigosWizard = wizards.Select(r => r.CODIGO).ToList();
                // Several wizards may share a question, so the question codes are made distinct
                // before the options are looked up.
                var codigosWizardPergunta = wizards.Select(r => r.CODIGOWIZARDPERGUNTA).Distinct().ToList();

                // The category comes from the product's single CODIGOETIQUETA and is passed
                // through the repository's pending selection before it is queued.
                Enfileirar(resultado, TabelasCatalogoOnline.Categoria,
                    Options.Unit.Etiqueta.SelecionarPendentesSincronizacao(new[] { produto.CODIGOETIQUETA }), EnfileirarSincronizacaoCategoria);

                Enfileirar(resultado, TabelasCatalogoOnline.ProdutoPersonalizado,
                    Options.Unit.ProdutoPersonalizado.SelecionarPendentesSincronizacao(codigosProdutoPersonalizado), EnfileirarSincronizacaoProdutoPersonalizado);

                Enfileirar(resultado, TabelasCatalogoOnline.ProdutoTamanho,
                    Options.Unit.ProdutoTamanho.SelecionarPendentesSincronizacao(codigosProdutoTamanho), EnfileirarSincronizacaoProdutoTamanho);

                // The detail codes go straight to the enqueue method without a pending selection,
                // unlike the other tables. Codes that are already queued are still skipped inside
                // EnfileirarSincronizacaoProdutoDetalhe by its existence check.
                Enfileirar(resultado, TabelasCatalogoOnline.ProdutoDetalhe,
                    codigosDetalhe, EnfileirarSincronizacaoProdutoDetalhe);

                Enfileirar(resultado, TabelasCatalogoOnline.ComboItem,
                    Options.Unit.ComboItem.SelecionarPendentesSincronizacao(codigosComboItem), EnfileirarSincronizacaoComboItem);

                // The option codes are worked out from the combo item codes found above, before
                // the pending filter, so an option is still considered when its combo item itself
                // was not pending.
                Enfileirar(resultado, TabelasCatalogoOnline.ComboItemOpcao,
                    Options.Unit.ComboItemOpcao.SelecionarPendentesSincronizacao(SelecionarCodigosComboItemOpcao(codigosComboItem)), EnfileirarSincronizacaoComboItemOpcao);

                Enfileirar(resultado, TabelasCatalogoOnline.Wizard,
                    Options.Unit.Wizard.SelecionarPendentesSincronizacao(codigosWizard), EnfileirarSincronizacaoWizard);

                // Wizard options follow the same two-step path: question codes to live option
                // codes, then the repository's pending filter, then the enqueue.
                Enfileirar(resultado, TabelasCatalogoOnline.WizardOpcao,
                    Options.Unit.WizardOpcao.SelecionarPendentesSincronizacao(SelecionarCodigosWizardOpcao(codigosWizardPergunta)), EnfileirarSincronizacaoWizardOpcao);

                return new SingleResponse<EnfileirarProdutoInfo>(resultado);
            }
            catch (ResponseException exc)
            {
                // A ResponseException already carries a response, which is logged and passed on
                // with its original failure details.
                Logger?.WriteResponse(exc.Response);

                return exc.Response.ToSingleResponse<EnfileirarProdutoInfo>();
            }
            catch (RuleValidationException exc)
            {
                // Rule violations (publishing disabled, type or discontinued checks, no details)
                // are written as plain errors and returned as a failed response that carries the
                // rule's message.
                Logger?.WriteError(exc.Message);

                return new SingleResponse<EnfileirarProdutoInfo>(false, exc.Message);
            }
            catch (System.Exception exc)
            {
                // Any other exception, including the missing-key one, is logged with its stack and
                // wrapped into the response.
                Logger?.WriteException(exc);

                return new SingleResponse<EnfileirarProdutoInfo>(exc);
            }
        }

        #endregion

        #region Fila após alterações

        /// <summary>
        /// Calls the supplied reset delegate and returns how many rows it reports. A null count is
        /// treated as failure and thrown as a rule exception naming the table, so the caller stops
        /// at that table.
        /// </summary>
        private int ReiniciarEnvio(string tabela, System.Func<int?> reiniciar)
        {
            var reiniciados = reiniciar();

            if (!reiniciados.HasValue)
                throw new RuleValidationException($"Não foi possível reiniciar o último envio de {tabela}.");

            Logger?.WriteInfo($"{tabela}: {reiniciados} registro(s) devolvido(s) ao estado de não sincronizado.");

            return reiniciados.Value;
        }

        /// <summary>
        /// Writes a general log entry about resetting sends. Any failure, whether an unsuccessful
        /// response or an exception, is only written to Logger and never reaches the caller, so
        /// logging problems cannot undo a reset that has already happened.
        /// </summary>
        private void RegistrarReinicioEnvios(int reiniciados, string falha)
        {
            try
            {
                var descricao = $"Reinício do envio do catálogo online - {reiniciados} registro(s) devolvido(s) ao estado de não sincronizado";

                // The interruption reason is appended only when it has visible text; for example,
                // 12 resets with falha "timeout" produce "... 12 registro(s) ... - interrompido:
                // timeout".
                if (!string.IsNullOrWhiteSpace(falha))
                    descricao += $" - interrompido: {falha}";

                // CodigoOrigem is 0 because the entry refers to the catalogue as a whole, not to
                // one record.
                var modelo = new NovoLogParam
                {
                    Origem = LogSources.CatalogoOnline,
                    CodigoOrigem = 0,
                    Descricao = descricao
                };

                var resposta = SrvFactory.CriarLogGeralService().Criar(modelo);

                if (!resposta.Success) Logger?.WriteResponse(resposta);
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);
            }
        }

        /// <summary>
        /// Applies the supplied update to a set of codes and reports the outcome as an execution
        /// response without throwing. A null or empty set is a successful no-op, and the delegate
        /// is not called.
        /// </summary>
        private IExecutionResponse AtualizarEnvios(string tabela, IEnumerable<int> codigos, System.Func<IEnumerable<int>, int?> atualizar)
        {
            try
            {
                if (codigos != null && codigos.Any())
                {
                    var atualizados = atualizar(codigos);

                    // A null count from the delegate becomes a rule exception, which the catch
                    // below turns into a failed response naming the table.
                    if (!atualizados.HasValue)
                        throw new RuleValidationException($"Não foi possível atualizar o último envio de {tabela}.");

                    Logger?.WriteInfo($"{tabela}: registros atualizados: {atualizados}.");
                }

                return new ExecutionResponse();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);
                return new ExecutionResponse(exc);
            }
        }
        /// <summary>
        /// Single-code form of AtualizarEnvios: wraps the code in a one-element array so both paths
        /// share the same checks and logging.
        /// </summary>
        private IExecutionResponse AtualizarEnvio(string tabela, int codigo, System.Func<IEnumerable<int>, int?> atualizar)
        {
            return AtualizarEnvios(tabela, new[] { codigo }, atualizar);
        }

        #endregion

        #region Estado da publicação
        /// <summary>
        /// Normalises a moment before it is formatted: UTC values are converted to local time,
        /// while Local and Unspecified values are returned unchanged, so an Unspecified value is
        /// taken as local already. Both the check and the save below go through this, so the stored
        /// text and the compared text are produced the same way.
        /// </summary>
        private static System.DateTime FormatToLocal(System.DateTime momento)
        {
            return momento.Kind == System.DateTimeKind.Utc
                ? momento.ToLocalTime()
                : momento;
        }

        /// <inheritdoc/>
        public SingleResponse<bool> VerificarNecessidadeAtualizarInicio(System.DateTime momento)
        {
            try
            {
                // The stored start is compared as text, so the moment must be formatted exactly as
                // AtualizarInicioPublicacaoIncremental formats it before saving.
                var momentoStr = FormatToLocal(momento).ToStringUniversal(true);
                var atual = SrvFactory.CriarConfiguracaoService().Selecionar<string>(ParametrosEnum.MdInicioPublicacaoIncrementalEm);
                atual.ThrowWhenFalse();
                // The returned flag is true when the stored text differs from the given moment,
                // which means the start needs updating; equal text returns false.
                var inputWrongly = false;

                if (atual.Model != momentoStr) inputWrongly = true;

                return new SingleResponse<bool>(inputWrongly);
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);
                return new SingleResponse<bool>(exc);
            }
        }

        /// <inheritdoc/>
        public IExecutionResponse AtualizarInicioPublicacaoIncremental(System.DateTime momento)
        {
            try
            {
                // Formatting matches VerificarNecessidadeAtualizarInicio, so saving a moment and
                // then checking the same moment returns false.
                var momentoStr = FormatToLocal(momento).ToStringUniversal(true);

                SrvFactory.CriarConfiguracaoService().Salvar(ParametrosEnum.MdInicioPublicacaoIncrementalEm, momentoStr).ThrowWhenFalse();
                // The cached catalogue settings are cleared right after saving, as in
                // LimparSincronizacaoCatalogo, before anything else reads them in this flow.
                ConfiguracaoFlyweight.ClearCatalogoOnlineConfig();
                Logger?.WriteInfo("Início da publicação incremental: " + momentoStr + ".");

                return new ExecutionResponse();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);
                return new ExecutionResponse(exc);
            }
        }

        /// <inheritdoc/>
        public IExecutionResponse LimparSincronizacaoCatalogo(string origem)
        {
            try
            {
                // A blank origin is recorded as Siglas.NaoInformado so the log line always names a
                // source.
                var origemTxt = string.IsNullOrWhiteSpace(origem) ? Siglas.NaoInformado : origem;
                var configSrv = SrvFactory.CriarConfiguracaoService();

                // The database identifier is read only to label the log entry; an empty one is
                // shown as Siglas.NaoDefinido.
                var connect = ConfiguracaoFlyweight.GetConnectConfig(true);
                var dbGuid = string.IsNullOrEmpty(connect.DbGuid) ? Siglas.NaoDefinido : connect.DbGuid;

                // Setting the version to V1 turns publishing off, since VerificarHabilitada
                // enables it only for V2. The settings are reset before the queue is cleared, so
                // if clearing fails afterwards the catalogue is already disabled and the start
                // moment already blank.
                configSrv.Salvar(ParametrosEnum.MdVersaoPublicacao, VersoesPublicacaoMeldaNia.V1).ThrowWhenFalse();
                configSrv.Salvar(ParametrosEnum.MdInicioPublicacaoIncrementalEm, "").ThrowWhenFalse();
                // The cache is cleared so that the next GetCatalogoOnlineConfig call in
                // VerificarHabilitada does not go on reporting the old version.
                ConfiguracaoFlyweight.ClearCatalogoOnlineConfig();

                // A null count from Limpar means the queue could not be cleared, and the call fails.
                var removidos = Options.CmdUnit.FilaSincronizacao.Limpar();

                if (!removidos.HasValue)
                    throw new RuleValidationException("Não foi possível limpar a fila de sincronização.");
                Logger?.WriteInfo($"Foram removidos {removidos} registros da fila de sincronização.");

                var criarLogParam = new NovoLogParam
                {
                    Origem = LogSources.CatalogoOnline,
                    CodigoOrigem = 0,
                    Descricao = $"Limpeza da sincronização do catálogo online - {origemTxt} (base: {dbGuid}, registros na fila: {removidos})"
                };

                // Unlike RegistrarReinicioEnvios, a failure to write this log entry makes the
                // whole call fail, even though the settings and the queue have already been reset.
                SrvFactory.CriarLogGeralService().Criar(criarLogParam).ThrowWhenFalse();

                return new ExecutionResponse();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);
                return new ExecutionResponse(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<bool> VerificarHabilitada()
        {
            // Returns Success true whenever the settings could be read, with Model telling whether
            // publishing is on. For any version other than V2, Model is false and the message
            // names the version found, for example "(V1)". Only a read failure gives an
            // unsuccessful response.
            var ativo = false;
            string mensagemInativo = null;

            try
            {
                // The true argument is passed on every check, and it is the same value
                // LimparSincronizacaoCatalogo passes when reading the connection settings.
                var config = ConfiguracaoFlyweight.GetCatalogoOnlineConfig(true);

                if (config.VersaoPublicacao == VersoesPublicacaoMeldaNia.V2)
                {
                    ativo = true;
                }
                else
                {
                    mensagemInativo = $"A sincronização não está habilitada para esta versão ({config.VersaoPublicacao})";
                }

                return new SingleResponse<bool>(true, mensagemInativo, ativo);
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);
                return new SingleResponse<bool>(exc);
            }
        }
        #endregion

        #region Categoria

        /// <summary>
        /// The three message helpers build the alert texts used by every enqueue loop below, so all
        /// eight tables report skipped codes in the same wording.
        /// </summary>
        private static string CriarMensagemFalhaEnfileiramento(int codigo)
        {
            return $"Não foi possível enfileirar o código {codigo}";
        }

        private static string CriarMensagemFalhaVerificacaoExistente(int codigo)
        {
            return $"Ocorreu um problema na verificação de um item existente: {codigo}";
        }

        private static string CriarMensagemCodigoNaoEncontrado(int codigo)
        {
            return $"Código {codigo} não encontrado.";
        }

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoCategoria()
        {
            try
            {
                // Pending categories are labels whose TIPO is in the publishable list, that have
                // never been sent and are not deleted, ordered by code. Categories have no parent
                // table, so no sent-parent condition applies.
                var tiposCategoria = RegrasSincronizacaoCatalogo.TiposCategoriaPublicaveis;
                var sel = new EFSelectParam<ETIQUETAS>
                {
                    Filter = r => tiposCategoria.Contains(r.TIPO) && r.ULTIMOENVIOEM == null && r.DATADELETE == null,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                // The code is taken through the label mapper rather than a lambda, unlike the
                // other selectors.
                var codigos = Options.Unit.Etiqueta.Select(sel, Mappers.MapperEtiqueta.MapToCodigo);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoCategoria(IEnumerable<int> codigos)
        {
            // Queues the given label codes one at a time and returns how many were newly
            // registered. Each code can be skipped in four ways: the existence check fails, the
            // code is already queued as an insert, the row is missing, or its type is not
            // publishable. For example, [1, 2, 3] where 1 is queued, 2 is missing and 3 registers
            // returns 1. An exception part way through loses the count and returns an error
            // instead.
            try
            {
                var codigosQueueMarked = 0;
                // One queue service instance is created per call and shared by every iteration.
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.Categoria,
                            OperacoesSincronizacao.Insert);

                    // A failed existence check is only an alert; the code is skipped and the loop
                    // moves on, so one bad row cannot stop the batch.
                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    // A null Model is read as false, so the code goes on to be queued.
                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.Etiqueta.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    // The type is checked again after loading, because the caller may pass codes
                    // that did not come from the pending selector; unpublishable types are skipped
                    // without an alert.
                    if (!RegrasSincronizacaoCatalogo.PermitePublicarEtiqueta(encontrado.TIPO))
                        continue;

                    // The queue entry is registered with the row's code, the table name, the row's
                    // GUID and the loaded entity itself.
                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<ETIQUETAS>(TabelasCatalogoOnline.Categoria, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    // Only successful registrations are counted; skipped and failed codes are not.
                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region Produto Personalizado

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoProdutoPersonalizado()
        {
            try
            {
                // Custom products have no parent table, so the only conditions are never sent and
                // not deleted.
                var sel = new EFSelectParam<PRODUTOPERSONALIZADO>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.ProdutoPersonalizado.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoProdutoPersonalizado(IEnumerable<int> codigos)
        {
            // Same per-code flow as the category loop, without the type check: a failed existence
            // check, an existing queue entry, a missing row or a failed registration each skip the
            // code, and only registrations are counted.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.ProdutoPersonalizado,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.ProdutoPersonalizado.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<PRODUTOPERSONALIZADO>(TabelasCatalogoOnline.ProdutoPersonalizado, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region Produto Tamanho

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoProdutoTamanho()
        {
            try
            {
                // A size is pending only when its custom product has already been sent and is not
                // deleted, so sizes are never queued ahead of their parent.
                var sel = new EFSelectParam<PRODUTOTAMANHO>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null
                        && r.PRODUTOPERSONALIZADO.ULTIMOENVIOEM != null
                        && r.PRODUTOPERSONALIZADO.DATADELETE == null,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.ProdutoTamanho.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoProdutoTamanho(IEnumerable<int> codigos)
        {
            // Same per-code flow as the other enqueue loops, keyed on the size table. When codes
            // come from EnfileirarSincronizacaoProdutoDependencias, the custom product is queued
            // first in the same call.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.ProdutoTamanho,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.ProdutoTamanho.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<PRODUTOTAMANHO>(TabelasCatalogoOnline.ProdutoTamanho, encontrado.CODIGOGUID, encontrado));


                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region Produto Detalhe

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoProdutoDetalhe()
        {
            try
            {
                // A detail is pending when it is unsent, not deleted and its product is present,
                // not discontinued, has a type, and that type is not in the non-publishable list.
                // A product with a null type is left out rather than treated as publishable.
                var tiposProduto = RegrasSincronizacaoCatalogo.TiposProdutoNaoPublicaveis;
                var sel = new EFSelectParam<PRODUTODETALHE>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null
                        && r.PRODUTOS != null
                        && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao
                        && r.PRODUTOS.CODIGOPRODUTOTIPO != null
                        && tiposProduto.Contains(r.PRODUTOS.CODIGOPRODUTOTIPO.Value) == false,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.ProdutoDetalhe.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoProdutoDetalhe(IEnumerable<int> codigos)
        {
            // Same per-code flow as the other loops. This is the one table that
            // EnfileirarSincronizacaoProdutoDependencias feeds with every detail code, so the
            // existence check here is what keeps rows that are already queued from being
            // registered again.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.ProdutoDetalhe,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.ProdutoDetalhe.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<PRODUTODETALHE>(TabelasCatalogoOnline.ProdutoDetalhe, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region ComboItem

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoComboItem()
        {
            try
            {
                // A combo item is pending only when its product detail has already been sent and
                // is not deleted.
                var sel = new EFSelectParam<COMBOITEM>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null
                        && r.PRODUTODETALHE.ULTIMOENVIOEM != null
                        && r.PRODUTODETALHE.DATADELETE == null,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.ComboItem.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoComboItem(IEnumerable<int> codigos)
        {
            // Same per-code flow as the other loops, keyed on the combo item table.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.ComboItem,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.ComboItem.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<COMBOITEM>(TabelasCatalogoOnline.ComboItem, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region ComboItemOpcao

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoComboItemOpcao()
        {
            try
            {
                // A combo option needs two sent, live parents: its combo item and its product
                // detail. If either is unsent or deleted, the option is left out.
                var sel = new EFSelectParam<COMBOITEMOPCAO>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null
                        && r.COMBOITEM.ULTIMOENVIOEM != null && r.COMBOITEM.DATADELETE == null
                        && r.PRODUTODETALHE.ULTIMOENVIOEM != null && r.PRODUTODETALHE.DATADELETE == null,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.ComboItemOpcao.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoComboItemOpcao(IEnumerable<int> codigos)
        {
            // Same per-code flow as the other loops, keyed on the combo option table.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.ComboItemOpcao,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.ComboItemOpcao.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<COMBOITEMOPCAO>(TabelasCatalogoOnline.ComboItemOpcao, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region Wizard

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoWizard()
        {
            try
            {
                // The wizard's parent detail is reached through the PRODUTODETALHEWIZARD link, not
                // through a detail column on the wizard row itself.
                var sel = new EFSelectParam<WIZARD>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null
                        && r.PRODUTODETALHEWIZARD.PRODUTODETALHE.ULTIMOENVIOEM != null
                        && r.PRODUTODETALHEWIZARD.PRODUTODETALHE.DATADELETE == null,
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.Wizard.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoWizard(IEnumerable<int> codigos)
        {
            // Same per-code flow as the other loops, keyed on the wizard table.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.Wizard,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.Wizard.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<WIZARD>(TabelasCatalogoOnline.Wizard, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion

        #region Wizard Opcao

        /// <inheritdoc/>
        public ListResponse<int> SelecionarPendentesSincronizacaoWizardOpcao()
        {
            try
            {
                // An option always needs its question sent and live; the product detail is
                // optional. An option with a null CODIGOPRODUTODETALHE depends only on the
                // question, and one that has a detail also needs that detail sent and live.
                var sel = new EFSelectParam<WIZARDOPCOES>
                {
                    Filter = r => r.ULTIMOENVIOEM == null && r.DATADELETE == null
                        && r.WIZARDPERGUNTAS.ULTIMOENVIOEM != null
                        && r.WIZARDPERGUNTAS.DATADELETE == null
                        && (r.CODIGOPRODUTODETALHE == null || (
                            r.PRODUTODETALHE.ULTIMOENVIOEM != null && r.PRODUTODETALHE.DATADELETE == null)),
                    Order = r => r.OrderBy(e => e.CODIGO)
                };

                var codigos = Options.Unit.WizardOpcao.Select(sel, r => r.CODIGO);

                return new ListResponse<int>(codigos);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToListResponse<int>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new ListResponse<int>(exc);
            }
        }

        /// <inheritdoc/>
        public SingleResponse<int?> EnfileirarSincronizacaoWizardOpcao(IEnumerable<int> codigos)
        {
            // Same per-code flow as the other loops, keyed on the wizard option table; the
            // returned count covers only the options newly registered in this call.
            try
            {
                var codigosQueueMarked = 0;
                var service = SrvFactory.CriarFilaSincronizacaoService(Options);

                foreach (var codigo in codigos)
                {
                    var existente = service
                        .VerificarExistente(codigo,
                            TabelasCatalogoOnline.WizardOpcao,
                            OperacoesSincronizacao.Insert);

                    if (!existente.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaVerificacaoExistente(codigo));
                        continue;
                    }

                    if (existente.Model.GetValueOrDefault())
                        continue;

                    var encontrado = Options.Unit.WizardOpcao.Find(codigo);

                    if (encontrado == null)
                    {
                        Logger?.WriteAlert(CriarMensagemCodigoNaoEncontrado(codigo));
                        continue;
                    }

                    var resposta = service
                        .RegistrarInclusao(encontrado.CODIGO, new RegistroInclusao<WIZARDOPCOES>(TabelasCatalogoOnline.WizardOpcao, encontrado.CODIGOGUID, encontrado));

                    if (!resposta.Success)
                    {
                        Logger?.WriteAlert(CriarMensagemFalhaEnfileiramento(encontrado.CODIGO));
                        continue;
                    }

                    codigosQueueMarked++;
                }

                return new SingleResponse<int?>(codigosQueueMarked);
            }
            catch (ResponseException exc)
            {
                Logger?.WriteException(exc);

                return exc.Response.ToSingleResponse<int?>();
            }
            catch (System.Exception exc)
            {
                Logger?.WriteException(exc);

                return new SingleResponse<int?>(exc);
            }
        }

        #endregion
    }
}
