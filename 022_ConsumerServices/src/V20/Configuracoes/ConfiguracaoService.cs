/*
 * Reads and writes the application's settings and assembles them into typed config models. Most
 * settings are text rows in a parameter table keyed by ParametrosEnum entries; others come from
 * single-row tables such as CONFIG, CONFIGNFCE, PEDIDOSENHA and CONFIGLOCAL. Each public method
 * opens its own unit through UnitUtils.Create, works only through that unit, turns failures into a
 * response object and calls Disconnect in its finally block. The Salvar overloads store values as
 * strings, and two private readers convert them back with Convert.ChangeType: one strict, one
 * returning a caller default. CriarParametros seeds the rows that SalvarInternal and the strict
 * reader need to exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core;
using System.Globalization;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.ChatBots;
using Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd;

namespace Consumer.Services.V20.Configuracoes
{
    /// <summary>
    /// No state is kept between calls: each public method uses the inherited Logger and DbSettings,
    /// builds a fresh unit, and every helper it calls shares that one unit. The strict reader
    /// throws for a missing parameter row, so one absent row fails a whole model. The overload that
    /// takes a default is used where a row may be missing or may hold text that does not parse.
    /// </summary>
    public class ConfiguracaoService : HubService, IConfiguracaoService
    {
        #region CriarParametros

        /// <summary>
        /// Inserts or updates the row for one parameter so it matches its ParametrosEnum
        /// definition. criar has three states: null means the row already matches and nothing is
        /// written, true means a new row is added, and false means an existing row was changed and
        /// must be modified. An existing row's VALOR is never overwritten when it already has
        /// content, so stored values survive repeated seeding.
        /// </summary>
        private void CriarParametroInternal(IUnitOptions options, ParametrosEnum config)
        {
            bool? criar = null;

            var configItem = options.Unit.Configuracao.SelecionarConfiguracao(config.Parametro);

            if (configItem != null)
            {
                // Group and description are copied from the definition whenever either one
                // differs; the value is not touched here.
                if (configItem.GRUPO != config.Grupo || configItem.DESCRICAO != config.Descricao)
                {
                    configItem.GRUPO = config.Grupo;
                    configItem.DESCRICAO = config.Descricao;

                    criar = false;
                }

                // Only a boolean-typed row with a null or empty value gets the default filled in;
                // empty rows of other types stay empty. Because && short-circuits, TIPO is read
                // only when VALOR is empty.
                if (string.IsNullOrEmpty(configItem.VALOR) && configItem.TIPO.ToLower() == "boolean")
                {
                    configItem.VALOR = config.ValorDefault;

                    criar = false;
                }
            }

            else if (configItem == null)
            {
                // No row exists yet, so one is built from the definition, with the definition's
                // default as its first value.
                configItem = new CONFIGURACAO();

                configItem.PARAMETRO = config.Parametro;
                configItem.GRUPO = config.Grupo;
                configItem.DESCRICAO = config.Descricao;
                configItem.VALOR = config.ValorDefault;
                // The stored type is the lowercased text of Tipo with any "System." removed. If
                // Tipo prints as "System.Boolean" this gives "boolean", the text that the boolean
                // check above compares against.
                configItem.TIPO = config.Tipo.ToString().Replace("System.", "").ToLower();
                // The insert time comes from the local clock. SalvarInternal instead takes its
                // update time through the database command layer.
                configItem.DATAINSERT = DateTime.Now;

                criar = true;
            }

            // Validation runs on every path, including when criar is still null. An existing row
            // that fails validation therefore makes seeding throw even when nothing would have
            // been written.
            configItem.GetValidationResponse().ThrowWhenFalse();

            // When criar is null it matches neither branch, so an unchanged row costs no write.
            if (criar == true)
                options.Unit.Configuracao.Add(configItem);

            else if (criar == false)
                options.Unit.Configuracao.Modify(configItem);
        }

        /// <summary>
        /// Walks every ParametrosEnum instance returned by Enumeration.GetAll and seeds or updates
        /// its row, all through one unit. The first parameter that fails stops the loop. Parameters
        /// before it have already been passed to Add or Modify, parameters after it are never
        /// visited, and the response carries the exception with a generic message.
        /// </summary>
        public IExecutionResponse CriarParametros()
        {
            // Holds the parameter being processed so the catch block can log which one failed. It
            // is still null if the failure happens before the loop starts, and the log then
            // receives null.
            ParametrosEnum param = null;

            // Declared outside the try so the finally block can reach it. It stays null when
            // UnitUtils.Create itself throws, which is why every method in this class calls
            // Disconnect through ?.
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                foreach (var item in Enumeration.GetAll<ParametrosEnum>())
                {
                    param = item;

                    this.CriarParametroInternal(options, item);
                }

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                // The exception is written first and the failing parameter's name right after it,
                // so the two log entries can be matched.
                Logger?.WriteException(ex);

                Logger?.WriteInfo(param?.Parametro);

                return new ExecutionResponse(ex, "Ocorreu um erro ao criar os parâmetros.");
            }
            finally
            {
                // Disconnect runs on success and on failure alike, because each call owns the unit
                // it created.
                options?.Disconnect();
            }
        }

        #endregion

        #region Salvar
        
        /// <summary>
        /// Overwrites the value of a parameter row that must already exist. Unlike
        /// CriarParametroInternal it never creates a row, so if CriarParametros has not seeded the
        /// parameter the call ends in DBKeyNotFoundException. The text is stored as given, with no
        /// conversion or type check beyond GetValidationResponse.
        /// </summary>
        private void SalvarInternal(IUnitOptions options, ParametrosEnum config, string valor)
        {
            var configItem = options.Unit.Configuracao.SelecionarConfiguracao(config.Parametro);

            if (configItem == null)
                throw new DBKeyNotFoundException(config.Parametro);

            configItem.VALOR = valor;
            // The update time is obtained through options.CmdUnit.DbCmd, not from DateTime.Now,
            // which CriarParametroInternal uses for DATAINSERT.
            configItem.DATAUPDATE = options.CmdUnit.DbCmd.ObterDataHora();

            configItem.GetValidationResponse().ThrowWhenFalse();

            options.Unit.Configuracao.Modify(configItem);
        }

        /// <summary>
        /// Stores the text as given. On any exception, including the DBKeyNotFoundException for a
        /// missing row, it logs the exception and returns PadraoRes.ErroAoSalvar.
        /// </summary>
        public IExecutionResponse Salvar(ParametrosEnum config, string valor)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                this.SalvarInternal(options, config, valor);

                // Success is reported only after SalvarInternal has returned without throwing.
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// bool.ToString gives "True" or "False". Convert.ChangeType turns that back into a bool on
        /// read, because bool parsing ignores case.
        /// </summary>
        public IExecutionResponse Salvar(ParametrosEnum config, bool valor)
        {
            IUnitOptions options = null;

            try
            {
                var valorStr = valor.ToString();

                options = UnitUtils.Create(Logger, DbSettings);

                this.SalvarInternal(options, config, valorStr);

                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// int.ToString uses the current culture, and the readers also parse with the current
        /// culture through Convert.ChangeType. A value written and read under the same culture
        /// round-trips: 15 is stored as "15" and read back as 15.
        /// </summary>
        public IExecutionResponse Salvar(ParametrosEnum config, int valor)
        {
            IUnitOptions options = null;

            try
            {
                var valorStr = valor.ToString();

                options = UnitUtils.Create(Logger, DbSettings);

                this.SalvarInternal(options, config, valorStr);

                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Same shape as the int overload, for 64-bit values. Int64 readers such as the fiscal
        /// consolidation counters accept the resulting text.
        /// </summary>
        public IExecutionResponse Salvar(ParametrosEnum config, long valor)
        {
            IUnitOptions options = null;

            try
            {
                var valorStr = valor.ToString();

                options = UnitUtils.Create(Logger, DbSettings);

                this.SalvarInternal(options, config, valorStr);

                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        #endregion

        #region RetornarConfiguracao
        
        /// <summary>
        /// Strict reader: loads the parameter entity through the repository and converts its VALOR
        /// to T. A missing row throws RuleValidationException with the formatted not-found message.
        /// A null VALOR becomes null for string but throws InvalidCastException for value types
        /// such as bool or int. Text that does not parse, such as an empty string read as int,
        /// throws FormatException, which reaches the last catch. Every catch only logs and
        /// rethrows, so the caller decides the response.
        /// </summary>
        private T RetornarConfiguracaoInternal<T>(IUnitOptions options, ParametrosEnum config)
        {
            // Declared before the try so the cast handler can log the raw text that failed to
            // convert.
            string valor = null;

            try
            {
                var configItem = options.Unit.Configuracao.SelecionarConfiguracao(config.Parametro);

                if (configItem == null)
                    throw new RuleValidationException(string.Format(ConfiguracaoServiceRes.XNaoLocalizado, config.Parametro));

                valor = configItem.VALOR;

                // Convert.ChangeType parses with the current thread culture. The same stored
                // decimal or date text can therefore give different values under cultures with
                // different separators.
                return (T)Convert.ChangeType(valor, typeof(T));
            }
            catch (RuleValidationException ex)
            {
                // For a missing row only the message is logged, not the stack trace.
                Logger?.WriteError(ex.Message);

                throw;
            }
            catch (InvalidCastException ex)
            {
                // Logs the parameter and its raw text, writing "nulo" when VALOR is null. For a
                // value-type T, a null VALOR is exactly what raises InvalidCastException.
                var log = string.Format("Parametro: {0} - Valor: '{1}'"
                    , config.Parametro, valor ?? "nulo");

                Logger?.WriteInfo(log);
                Logger?.WriteException(ex);

                throw;
            }
            catch (EntityException ex)
            {
                Logger?.WriteInfo(config.Parametro);
                Logger?.WriteException(ex);

                throw;
            }
            catch (DataException ex)
            {
                Logger?.WriteInfo(config.Parametro);
                Logger?.WriteException(ex);

                throw;
            }
            catch (Exception ex)
            {
                Logger?.WriteInfo(config.Parametro);
                Logger?.WriteException(ex);

                throw;
            }
        }
        
        /// <summary>
        /// Lenient reader: fetches only the text through CmdUnit.ConfiguracaoCmd.SelecionarValor
        /// instead of the entity, and returns defaultIfNull when that text is null or does not
        /// parse. Example with default 180: null, empty or "abc" gives 180, and "30" gives 30. For
        /// T = string no FormatException can happen, so an empty string comes back empty rather
        /// than as the default.
        /// </summary>
        private T RetornarConfiguracaoInternal<T>(IUnitOptions options, ParametrosEnum config, T defaultIfNull)
        {
            string valor = null;

            try
            {
                valor = options.CmdUnit.ConfiguracaoCmd.SelecionarValor(config.Parametro);

                // A null result returns the default straight away, without calling
                // Convert.ChangeType.
                if (valor == null)
                    return defaultIfNull;

                return (T)Convert.ChangeType(valor, typeof(T));
            }
            catch (FormatException ex)
            {
                var log = string.Format("Parametro: {0} - Valor: '{1}'"
                    , config.Parametro, valor ?? "nulo");

                Logger?.WriteInfo(log);
                Logger?.WriteException(ex);
                
                return defaultIfNull;
            }
            catch (InvalidCastException ex)
            {
                var log = string.Format("Parametro: {0} - Valor: '{1}'"
                    , config.Parametro, valor ?? "nulo");

                Logger?.WriteInfo(log);
                Logger?.WriteException(ex);

                throw;
            }
            catch (DataException ex)
            {
                Logger?.WriteInfo(config.Parametro);
                Logger?.WriteException(ex);

                throw;
            }
            catch (Exception ex)
            {
                Logger?.WriteInfo(config.Parametro);
                Logger?.WriteException(ex);

                throw;
            }
        }

        #endregion

        #region Selecionar

        /// <summary>
        /// Generic single-parameter read, where the caller chooses the type; it uses the strict
        /// reader, so the row must exist. A cast failure becomes a response naming the parameter,
        /// and database errors go through DbErrorHandler. Everything else, including a missing row
        /// and unparsable text, becomes a response carrying the exception; the strict reader has
        /// already logged each of these.
        /// </summary>
        public SingleResponse<T> Selecionar<T>(ParametrosEnum config)
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                T valor = RetornarConfiguracaoInternal<T>(unitOptions, config);

                return new SingleResponse<T>()
                {
                    Model = valor
                };
            }
            catch (InvalidCastException ex)
            {
                var msg = string.Format("Não foi possível obter o valor do parâmetro '{0}'", config.Parametro);

                return new SingleResponse<T>(ex, msg);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                // DbErrorHandler.HandleException turns the DataException into an execution
                // response, which is then converted to the typed single response.
                return DbErrorHandler.HandleException(ex).ToSingleResponse<T>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<T>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        /// <summary>
        /// Builds the system model from ConfigCmd.Selecionar, then adds two flags read leniently,
        /// so those two parameters may be absent: MostrarAvisoLimparBase defaults to false and
        /// ManipularNotificacoes to true. A missing system row or any other failure is logged and
        /// returned with one generic message; there is no separate branch for database errors.
        /// </summary>
        public SingleResponse<SistemaConfig> RetornarConfigSistema()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                SistemaConfig model = unitOptions.CmdUnit.ConfigCmd.Selecionar();

                // The not-found message is formatted with 0 as its argument, as in every other
                // single-row lookup in this class.
                if (model == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                model.MostrarAvisoLimparBase = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.MostrarAvisoLimparBase, false);
                model.ManipularNotificacoes = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ManipularNotificacoes, true);

                return new SingleResponse<SistemaConfig>(model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<SistemaConfig>(ex, "Não foi possível obter as configurações do Sistema");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #region AppEntregadorConfig

        /// <summary>
        /// All three values use the strict reader, so one missing parameter row fails the whole
        /// model. An EntityException from that reader is a DataException and goes through
        /// DbErrorHandler; a missing row is a RuleValidationException and lands in the generic
        /// catch.
        /// </summary>
        public SingleResponse<AppEntregadorConfig> RetornarConfigAppEntregador()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new AppEntregadorConfig()
                {
                    Ativo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.AppEntregadorAtivo),
                    ImprimirQRCode = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.AppEntregadorImprimirQRcode),
                    RestaurantId = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.AppEntregadorRestaurantId)
                };
                
                return new SingleResponse<AppEntregadorConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<AppEntregadorConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<AppEntregadorConfig>(ex, "Não foi possível obter as configurações do Consumer Entregador");
            }
            finally
            {
                unitOptions?.Disconnect();
            }

        }

        #endregion

        #region BackupConfig

        /// <summary>
        /// Combines three columns of the first CONFIG row with two token parameters read strictly.
        /// A token row whose VALOR is null still succeeds and leaves the token null, because
        /// converting null to string gives null.
        /// </summary>
        public SingleResponse<BackupConfig> RetornarConfigBackup()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                
                var configModel = unitOptions.Unit.Config.GetFirst();

                if (configModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                var model = new BackupConfig()
                {
                    Cnpj = configModel.CNPJ,
                    Versao = configModel.VERSAO,
                    PastaBackup = configModel.PASTABACKUP,
                    TokenDropBox = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.TokenDropBox),
                    GoogleRefreshToken = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.GmailRefreshToken)
                };

                return new SingleResponse<BackupConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<BackupConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<BackupConfig>(ex, "Não foi possível obter as configurações do APP Entregador");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region CatalogoOnlineConfig

        /// <summary>
        /// Both values are read leniently, so neither parameter row has to exist. With neither
        /// present, the model carries the version default and no start date.
        /// </summary>
        public SingleResponse<CatalogoOnlineConfig> RetornarConfigCatalogoOnline()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new CatalogoOnlineConfig();
                // A missing or malformed version falls back to VersoesPublicacaoMeldaNia.V1.
                model.VersaoPublicacao = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.MdVersaoPublicacao, VersoesPublicacaoMeldaNia.V1);
                
                // The start date is stored as text and parsed with InvariantCulture, unlike the
                // culture-dependent conversion in the readers. Empty or unparsable text leaves
                // InicioPublicacaoIncrementalEm at the model's default. So does DateTime.MinValue,
                // whose year is 1 and which fails the Year > 1 test.
                if (DateTime.TryParse(RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.MdInicioPublicacaoIncrementalEm, String.Empty),
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dataInicio) && dataInicio.Year > 1)
                    model.InicioPublicacaoIncrementalEm = dataInicio;

                return new SingleResponse<CatalogoOnlineConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<CatalogoOnlineConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<CatalogoOnlineConfig>(ex, "Não foi possível obter as configurações do Catálogo Online");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region ChatConfig

        /// <summary>
        /// One strict boolean read: a missing row or text that is not a boolean fails the response.
        /// </summary>
        public SingleResponse<ChatConfig> RetornarConfigChat()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new ChatConfig()
                {
                    Ativo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.MdHabilitarChat)
                };

                return new SingleResponse<ChatConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<ChatConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ChatConfig>(ex, "Não foi possível obter as configurações do Chat");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region ChatBotConfig

        /// <summary>
        /// Reads the chat bot settings strictly, one after another. The first missing or unparsable
        /// parameter aborts the rest, and the whole response reports failure.
        /// </summary>
        public SingleResponse<ChatBotConfig> RetornarConfigChatBot()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                
                var model = new ChatBotConfig()
                {
                    ChatGptAtivo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChatBotChatGptAtivo),
                    ChatGptToken = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChatBotChatGptToken),
                    ChatBotConectouWhatsWeb = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChatBotConectouWhatsWeb),
                    ChatGptModelo = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChatBotNomeAssistente),
                    PermiteEnviarInfoRestaurante = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChatBotEnviarInfoRestaurante),
                    PermiteEnviarInfoProdutos = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChatBotEnviarInfoProdutos),
                    PermiteEnviarPromptDefault = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChatBotEnviarInfoPrompt),
                    OpenAiFileId = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChatBotOpenAiFileId),
                    ProductTemplate = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChatBotProductTemplate)
                };

                // Funcionalidade is stored as an integer and applied only when it is zero or more.
                // A negative value such as -1 keeps whatever default ChatBotConfig gives the
                // property.
                var funcionalidade = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.ChatBotFuncionalidade);

                if (funcionalidade >= 0)
                    model.Funcionalidade = (FuncionalidadesChatBot)funcionalidade;

                // The audio settings are assigned after the Funcionalidade step but are still read
                // strictly, so their rows must exist as well.
                model.TranscreverAudio = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChatBotTranscreverAudio);
                model.ModeloTranscricaoAudio = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChatBotModeloTranscricaoAudio);
                model.RuntimeLibraryAudio = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChatBotRuntimeLibraryAudio);

                return new SingleResponse<ChatBotConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<ChatBotConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ChatBotConfig>(ex, "Não foi possível obter as configurações do Chat Bot");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region ConnectConfig
        
        /// <summary>
        /// Copies the first connect-config row into the model; no parameter rows are read. A
        /// missing row throws RuleValidationException, which falls to the generic catch.
        /// </summary>
        public SingleResponse<ConnectConfig> RetornarConfigConnect()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var configModel = unitOptions.Unit.ConnectConfig.GetFirst();

                if (configModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                var model = new ConnectConfig()
                {
                    DbGuid = configModel.DATABASEID,
                    VersaoBase = configModel.VERSAOBASE.ToByteOrNull(),
                    UltimaSincronizacaoEm = configModel.ULTIMASINCRONIZACAOCOMPLETA,
                    InicioSincronizacaoEm = configModel.SINCRONIZACAOINICIADAEM,
                    SolicitacaoExclusaoEm = configModel.SOLICITACAOEXCLUSAOEM
                };

                return new SingleResponse<ConnectConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<ConnectConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ConnectConfig>(ex, "Não foi possível obter as configurações do Connect");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region CrmConfig
        
        /// <summary>
        /// The integration type is read and parsed first, so a missing or unknown value fails the
        /// call before any other CRM parameter is read. The lenient reader is used where a row may
        /// be absent: UltimoClienteProcessado defaults to 0, and both last-check dates default to
        /// DateTime.Today, taken at the moment of the call.
        /// </summary>
        public SingleResponse<CrmConfig> RetornarConfigCrm()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new CrmConfig();

                var tipoIntegracaoStr = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.CrmWhatsAppTipoIntegracao);
                // Enum.Parse ignores case and also accepts the numeric form of a member. A null
                // string throws ArgumentNullException and an unknown name throws
                // ArgumentException; both end in the generic catch.
                var tipoIntegracao = (CrmWhatsAppTipoIntegracao)Enum.Parse(typeof(CrmWhatsAppTipoIntegracao), tipoIntegracaoStr, true);

                model.DiasCalculo = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CrmDiasCalculo);
                model.UltimoClienteProcessado = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CrmUltimoClienteProcessado, 0);
                // Falls back to today at midnight when the stored text is null or does not parse
                // under the current culture.
                model.UltimaVerificacaoAvaliacaoEm = RetornarConfiguracaoInternal<DateTime>(unitOptions, ParametrosEnum.CrmUltimaVerificacaoAvaliacaoEm, DateTime.Today);
                model.UltimaVerificacaoRecuperacaoEm = RetornarConfiguracaoInternal<DateTime>(unitOptions, ParametrosEnum.CrmUltimaVerificacaoRecuperacaoEm, DateTime.Today);
                model.LimiteDiarioMensagens = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CrmLimiteDiarioMensagens);
                model.IntervaloEntreEnviosEmMinutos = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CrmIntervaloEntreEnviosEmMinutos);
                model.WhatsAppTipoIntegracao = tipoIntegracao;
                
                return new SingleResponse<CrmConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<CrmConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<CrmConfig>(ex, "Não foi possível obter as configurações do CRM");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region CupomConfig

        /// <summary>
        /// Maps the first CONFIG row to the receipt model, adds three strict parameter reads, then
        /// loads the fiscal config on the same unit. Any failure, including database errors, is
        /// logged and returned with one generic message.
        /// </summary>
        public SingleResponse<CupomConfig> RetornarConfigCupom()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                

                var configModel = unitOptions.Unit.Config.GetFirst();

                if (configModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));
                
                var model = Mapper.MapCupom(configModel);

                model.ExibirEnderecoCupom = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ExibirEnderecoCupom);
                model.DivulgarMeldania = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.CupomDivulgarMeldania);
                model.EnderecoMeldania = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.EnderecoMeldania);

                // RetornarConfigFiscalInternal needs both a CONFIGNFCE row and a CONFIG row, so a
                // missing CONFIGNFCE row also fails the receipt config.
                var configFiscal = this.RetornarConfigFiscalInternal(unitOptions);

                // When fiscal is active and the state is Santa Catarina or the environment is
                // Homologacao, four receipt flags are forced on. These lines only ever set true,
                // so in every other case the values from MapCupom stay as they were.
                if (configFiscal.Ativo)
                {
                    if (configFiscal.UF == UFSiglasBr.SantaCatarina ||
                        configFiscal.Ambiente == CALVONO.Common.Fiscal.TiposAmbiente.Homologacao)
                    {
                        model.ExibeNaoValidoComoRecibo = true;
                        model.ExibeNaoComprovaPagamento = true;
                        model.ExibirCpfCliente = true;
                        model.ExibirCnpj = true;
                    }
                }

                return new SingleResponse<CupomConfig>(model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<CupomConfig>(ex, "Não foi possível obter as configurações do Cupom");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region EstabelecimentoConfig

        /// <summary>
        /// Maps the first CONFIG row. RuleValidationException cannot derive from ResponseException,
        /// because RetornarConfigImpressaoLocal catches both in that order and C# rejects a catch
        /// that an earlier one makes unreachable. A missing row therefore reaches the generic catch
        /// here, not the ResponseException one.
        /// </summary>
        public SingleResponse<EstabelecimentoConfig> RetornarConfigEstabelecimento()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var configModel = unitOptions.Unit.Config.GetFirst();

                if (configModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                return new SingleResponse<EstabelecimentoConfig>(Mapper.MapEstabelecimento(configModel));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<EstabelecimentoConfig>();
            }            
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<EstabelecimentoConfig>(ex, "Não foi possível obter as configurações do Endereço.");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region EstoqueConfig
        
        /// <summary>
        /// Two strict flags. NotificaEstoqueMinimo is fixed to false rather than read from a
        /// parameter. The generic catch does not log: failures inside the strict reader were logged
        /// there, and other failures are not logged at all.
        /// </summary>
        public SingleResponse<EstoqueConfig> RetornarConfigEstoque()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new EstoqueConfig()
                {
                    PermiteEstoqueNegativoInsumos = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.PermiteEstoqueNegativoInsumos),
                    PermiteEstoqueNegativoProdutos = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.PermiteEstoqueNegativoProdutos),
                    NotificaEstoqueMinimo = false
                };

                return new SingleResponse<EstoqueConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<EstoqueConfig>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<EstoqueConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion
        
        #region FiscalConfig

        /// <summary>
        /// Shared by RetornarConfigFiscal and RetornarConfigCupom and runs on the caller's unit, so
        /// it neither connects nor disconnects. The first CONFIGNFCE row and the first CONFIG row
        /// must both exist. The mapper receives the CONFIGNFCE row and only the UF from CONFIG.
        /// </summary>
        private FiscalConfig RetornarConfigFiscalInternal(IUnitOptions options)
        {
            CONFIGNFCE ce = options.Unit.ConfigNfce.GetFirst();

            if (ce == null)
                throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

            CONFIG c = options.Unit.Config.GetFirst();

            if (c == null)
                throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

            return Mapper.MapConfig(ce, c.UF);
        }

        public SingleResponse<FiscalConfig> RetornarConfigFiscal()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                // A missing row throws RuleValidationException, so it ends in the generic catch
                // with the fiscal message.
                return new SingleResponse<FiscalConfig>(this.RetornarConfigFiscalInternal(unitOptions));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<FiscalConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<FiscalConfig>(ex, "Não foi possível obter as configurações do Fiscal.");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region FiscalSyncConfig

        /// <summary>
        /// Reads the fiscal synchronisation counters and paths. UltimaEstacao is converted to
        /// Int16, so stored text above 32767 overflows and fails the response; the two
        /// consolidation counters are Int64. There is no DataException branch, so database errors
        /// get the generic fiscal-sync message.
        /// </summary>
        public SingleResponse<FiscalSyncConfig> RetornarConfigFiscalSync()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new FiscalSyncConfig();
                
                model.UltimaEstacao = RetornarConfiguracaoInternal<Int16>(unitOptions, ParametrosEnum.SincFiscalUltimaEstacao);
                model.DiretorioXml = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.SincFiscalDiretorioXml);
                model.UltimaNFCeConsolidada = RetornarConfiguracaoInternal<Int64>(unitOptions, ParametrosEnum.SincFiscalUltimaNFCeConsolidada);
                model.UltimaNFeConsolidada = RetornarConfiguracaoInternal<Int64>(unitOptions, ParametrosEnum.SincFiscalUltimaNFeConsolidada);
                // The start date defaults to today, and the retention period below to 180 days,
                // when their rows are missing or hold unparsable text.
                model.InicioGravacaoArquivoEm = RetornarConfiguracaoInternal<DateTime>(unitOptions, ParametrosEnum.SincFiscalInicioGravacaoArquivoEm, DateTime.Today);
                model.DiretorioXmlCompartilhado = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.SincFiscalDiretorioXmlCompartilhado);
                model.DiasRetencaoXml = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SincFiscalDiasRetencaoXml, 180);
                return new SingleResponse<FiscalSyncConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<FiscalSyncConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<FiscalSyncConfig>(ex, "Não foi possível obter as configurações da sincronização Fiscal.");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region GorjetaConfig
        
        /// <summary>
        /// Maps the tip settings from the first CONFIGNFCE row only; no parameter rows are read.
        /// </summary>
        public SingleResponse<GorjetaConfig> RetornarConfigGorjeta()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                
                var config = unitOptions.Unit.ConfigNfce.GetFirst();

                if (config == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                var model = Mapper.MapConfigGorjeta(config);

                return new SingleResponse<GorjetaConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<GorjetaConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<GorjetaConfig>(ex, "Não foi possível obter as configurações da Gorjeta.");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region ImpressaoConfig

        /// <summary>
        /// ResumirTotalItens holds a yes/no code and is true only when the text equals OpcoesSN.Sim
        /// exactly. Null, empty or any other text gives false, but a missing row still fails.
        /// </summary>
        public SingleResponse<ImpressaoConfig> RetornarConfigImpressao()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var response = new ImpressaoConfig()
                {
                    ResumirTotalItens = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ResumirTotalItens) == OpcoesSN.Sim
                };

                return new SingleResponse<ImpressaoConfig>(response);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<ImpressaoConfig>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<ImpressaoConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        /// <summary>
        /// Finds the CONFIGLOCAL row whose MAQUINAID equals the given id and attaches the logo from
        /// Aparencia.RetornaLogo, which the mapper never sees. A missing row has its own catch and
        /// comes back as a plain failure with the machine id in the message and no exception
        /// attached. Other exceptions get the generic printing message.
        /// </summary>
        public SingleResponse<ImpressaoLocalConfig> RetornarConfigImpressaoLocal(string maquinaID)
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var filter = new EFFilterParam<CONFIGLOCAL>();
                
                filter.Filter = r => r.MAQUINAID == maquinaID;

                var config = unitOptions.Unit.ConfigLocal.FindFirst(filter);

                if (config == null)
                    throw new RuleValidationException(string.Format("Configuração local da máquina '{0}' não localizada!", maquinaID));

                // The logo is loaded only after the local row was found, so an unknown machine
                // never triggers the logo query.
                byte[] logo = unitOptions.Unit.Aparencia.RetornaLogo();
                var configLocal = Mapper.MapConfigImpressaoLocal(config);
                configLocal.Logo = logo;
                
                return new SingleResponse<ImpressaoLocalConfig>(configLocal);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<ImpressaoLocalConfig>();
            }
            catch (RuleValidationException ex)
            {
                Logger?.WriteError(ex.Message);

                return new SingleResponse<ImpressaoLocalConfig>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ImpressaoLocalConfig>(ex, "Não foi possível obter as configurações da Impressão.");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region IntegracaoConfig

        /// <summary>
        /// Derives activation flags instead of reading them. Each delivery integration counts as
        /// active when one credential parameter holds non-empty text; the parameter is an access
        /// token, shop id, client secret or auth token, depending on the provider. The card code
        /// and version are read strictly, so those two rows must exist even when the integration is
        /// not used.
        /// </summary>
        public SingleResponse<IntegracaoConfig> RetornarConfigIntegracao()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new IntegracaoConfig();

                // Any non-empty card code counts as active and the text is not parsed.
                // RetornarConfigMeldaNia reads the same parameter as an int with default 0, so a
                // non-numeric code shows as active here and as 0 there.
                model.MeldaNiaAtivo = !String.IsNullOrEmpty(RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.MdCodigoCardapio));
                model.MeldaniaVersao = (Int16?)this.RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.MeldaniaVersao);

                string propParametro = "AccessToken";
                string valParametro = unitOptions.CmdUnit.DeliveryHub.SelecionarParametroConfig(Consumer.Common.PROVEDORESDH.MELDANIA, propParametro);

                model.DeliveryHubAtivo = !String.IsNullOrEmpty(valParametro);
                
                // Only the first custom integration is considered. When there is none,
                // DeliveryCustomProvider and DeliveryCustomAtivo keep the model's defaults.
                var primeiroProvedorCustomizadoParametrizado = unitOptions.CmdUnit.DeliveryHub.SelecionarPrimeiraIntegracao();

                if (primeiroProvedorCustomizadoParametrizado != null)
                {
                    model.DeliveryCustomProvider = primeiroProvedorCustomizadoParametrizado;

                    propParametro = "AccessToken";
                    valParametro = unitOptions.CmdUnit.DeliveryHub.SelecionarParametroConfig(primeiroProvedorCustomizadoParametrizado.Id, propParametro);

                    model.DeliveryCustomAtivo = !String.IsNullOrEmpty(valParametro);
                }

                propParametro = "AppShopId";
                valParametro = unitOptions.CmdUnit.DeliveryHub.SelecionarParametroConfig(Consumer.Common.PROVEDORESDH.DIDI, propParametro);

                model.DidiAtivo = !String.IsNullOrEmpty(valParametro);

                propParametro = "ClientSecret";
                valParametro = unitOptions.CmdUnit.DeliveryHub.SelecionarParametroConfig(Consumer.Common.PROVEDORESDH.OPENDELIVERY, propParametro);

                model.OpenDeliveryAtivo = !String.IsNullOrEmpty(valParametro);

                propParametro = "AuthToken";
                valParametro = unitOptions.CmdUnit.DeliveryHub.SelecionarParametroConfig(Consumer.Common.PROVEDORESDH.KEETA, propParametro);

                model.KeetaAtivo = !String.IsNullOrEmpty(valParametro);

                return new SingleResponse<IntegracaoConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<IntegracaoConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<IntegracaoConfig>(ex, "Não foi possível obter as configurações de Integração");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region IvaConfig

        /// <summary>
        /// IvaPercentual is converted to decimal under the current culture, so the separator in the
        /// stored text has to match the culture the service runs under.
        /// </summary>
        public SingleResponse<IvaConfig> RetornarConfigIva()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                
                var model = new IvaConfig();

                model.Ativo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.IvaHabilitado);
                model.Percentual = RetornarConfiguracaoInternal<decimal>(unitOptions, ParametrosEnum.IvaPercentual);

                return new SingleResponse<IvaConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<IvaConfig>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<IvaConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        /// <summary>
        /// Two strict string reads; a null VALOR comes back as null instead of failing.
        /// </summary>
        public SingleResponse<RegiaoConfig> RetornarConfigRegiao()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new RegiaoConfig();

                model.Formato = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.CulturaFormato);
                model.Interface = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.CulturaInterface);

                return new SingleResponse<RegiaoConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<RegiaoConfig>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<RegiaoConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        #endregion

        #region LicencaConfig

        /// <summary>
        /// A missing CONFIG row throws DBKeyNotFoundException here instead of
        /// RuleValidationException. The single catch neither logs nor adds a message, so every
        /// failure returns a response built from the exception alone.
        /// </summary>
        public SingleResponse<LicencaConfig> RetornarConfigLicenca()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var configModel = unitOptions.Unit.Config.GetFirst();

                if (configModel == null)
                    throw new DBKeyNotFoundException(string.Format(PadraoRes.NaoLocalizado, 0));

                var model = Mapper.MapLicenca(configModel);
                model.ChecarAtivacaoAssinaturaGratisXDias = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ChecarAtivacaoAssinaturaGratis15Dias);

                return new SingleResponse<LicencaConfig>(model);
            }
            catch (Exception ex)
            {
                return new SingleResponse<LicencaConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region MeldaNiaConfig

        /// <summary>
        /// The version and address are read strictly and the card code leniently with default 0, so
        /// only the card code row may be absent.
        /// </summary>
        public SingleResponse<MeldaNiaConfig> RetornarConfigMeldaNia()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new MeldaNiaConfig();

                model.MeldaniaVersao = (Int16?)RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.MeldaniaVersao);
                model.CodigoCardapio = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.MdCodigoCardapio, 0);
                model.Endereco = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.EnderecoMeldania);

                return new SingleResponse<MeldaNiaConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<MeldaNiaConfig>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<MeldaNiaConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region MonitorPreparoConfig

        /// <summary>
        /// One strict integer read; missing or non-numeric text fails the response.
        /// </summary>
        public SingleResponse<MonitorPreparoConfig> RetornarConfigMonitorPreparo()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new MonitorPreparoConfig();

                model.TempoVisibilidade = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.MonitorPreparoTempoVisibilidade);
                
                return new SingleResponse<MonitorPreparoConfig>(model);
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<MonitorPreparoConfig>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<MonitorPreparoConfig>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region PedidoConfig

        /// <summary>
        /// Chooses the print moment from three inputs, in this order of precedence: the version
        /// flag, the agruparSomenteProntos flag, then the configured value. Traces: (false,
        /// anything) gives "RepresarAteAgrupar"; (true, "RepresarAteAgrupar", true) gives
        /// "ImprimirImediato"; (true, "RepresarAteAgrupar", false) gives "RepresarAteAgrupar";
        /// (true, null or empty) gives "ImprimirImediato". A non-empty configured value is returned
        /// without any check.
        /// </summary>
        internal static string ResolverMomentoImpressao(
            bool versaoV2,
            string configurado,
            bool agruparSomenteProntos = false)
        {
            if (!versaoV2)
                return "RepresarAteAgrupar";

            if (agruparSomenteProntos)
                return "ImprimirImediato";

            if (!string.IsNullOrEmpty(configurado))
                return configurado;

            return "ImprimirImediato";
        }

        /// <summary>
        /// Builds the order model from the first CONFIG row, the blocked numbers, several
        /// parameters and the first PEDIDOSENHA row. The PEDIDOSENHA check comes after the
        /// parameter reads, so a missing ticket row fails only once those reads have run.
        /// </summary>
        public SingleResponse<PedidoConfig> RetornarConfigPedido()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var filter = new EFSelectOptions<CONFIG>(false);

                var configModel = unitOptions.Unit.Config.GetFirst(filter);

                if (configModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                var model = Mapper.MapPedido(configModel);

                // The blocked rows are selected with a default EFSelectParam and searched for each
                // candidate number in the loop below.
                var mesasBloqueadas = unitOptions.Unit.MesaComandaBloqueada.Select(new EFSelectParam<MESACOMANDABLOQUEADA>());                

                // A null NUMEROFICHAS counts as 0, so the loop runs zero times and
                // NumerosDisponiveis stays empty.
                var numFichas = configModel.NUMEROFICHAS.HasValue ? configModel.NUMEROFICHAS.Value : 0;

                model.NumerosDisponiveis = new List<int>();

                // Candidate numbers run from 1 to NUMEROFICHAS inclusive, skipping any that match
                // a blocked row. Example: NUMEROFICHAS 5 with blocked numbers 2 and 4 gives 1, 3,
                // 5.
                for (int i = 1; i <= numFichas ;i++)
                {
                    if (!mesasBloqueadas.Any(a => a.NUMERO == i))
                        model.NumerosDisponiveis.Add(i);
                }
                
                // True only when the stored text equals OpcoesSN.Sim exactly.
                model.ObrigatorioUsarWizard = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ObrigatorioUsarWizard) == OpcoesSN.Sim;
                model.SolicitarSenhaCardapioDigital = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.CardapioDigitalSolicitarSenha);
                model.HabilitarCapturaManualBalanca = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.HabilitarCapturaManualBalanca);
                model.VincularRespostasWizardItemPai = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.VincularRespostasWizardItemPai);

                PEDIDOSENHA senhaModel = unitOptions.Unit.PedidoSenha.GetFirst();

                if (senhaModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                model.UtilizaSenha = (senhaModel.UTILIZAR == OpcoesSN.Sim);
                model.ModulosSenha = senhaModel.MODULOS ?? "";

                // AutoImprimirContaNoDelivery gates both delivery flags, and
                // AutoImpressaoDeliveryApos picks one of them. "C" sets
                // ImprimeContaAposCozinhaDelivery, "A" sets ImprimeContaAposAtendimentoDelivery,
                // and any other text, lowercase included, sets neither. The two flags can never
                // both be true.
                var alteraEmProducaoAposImpressaoCozinhaDelivery = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.AutoImprimirContaNoDelivery);
                var retornoImpressaoCozinhaDelivery = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.AutoImpressaoDeliveryApos);

                model.ImprimeContaAposCozinhaDelivery = alteraEmProducaoAposImpressaoCozinhaDelivery && retornoImpressaoCozinhaDelivery == "C";
                model.ImprimeContaAposAtendimentoDelivery = alteraEmProducaoAposImpressaoCozinhaDelivery && retornoImpressaoCozinhaDelivery == "A";

                model.AlteraEmProducaoAposImpressao = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.AlterarEmProducaoAposImpressao);
                model.CobrarTaxaServicoPedidoBalcao = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.CobrarTaxaServicoPedidoBalcao);
                model.CancelarPedidoSemAbrirTela = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.CancelarPedidoSemAbrirTela);
                model.CodigoEntregadorPadraoDelivery = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CodigoEntregadorPadraoDelivery);

                return new SingleResponse<PedidoConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<PedidoConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<PedidoConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<PedidoConfig>(ex, "Não foi possível obter as configurações do Pedido");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #region PedidoSenhaConfig

        /// <summary>
        /// Reports the order-ticket settings from the first PEDIDOSENHA row. That row is required,
        /// while the CONFIGNFCE row is optional and only decides UtilizaNfce.
        /// </summary>
        public SingleResponse<PedidoSenhaConfig> RetornarConfigPedidoSenha()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var senhaModel = unitOptions.Unit.PedidoSenha.GetFirst();

                if (senhaModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                var configNfceModel = unitOptions.Unit.ConfigNfce.GetFirst();

                // UtilizaNfce is false when there is no CONFIGNFCE row, whereas
                // RetornarConfigFiscalInternal fails in that case.
                var model = new PedidoSenhaConfig()
                {
                    UtilizaSenha = (senhaModel.UTILIZAR == OpcoesSN.Sim),
                    NumeroInicial = senhaModel.NUMEROINICIAL,
                    NumeroAtual = senhaModel.NUMEROATUAL,
                    ModulosSenha = senhaModel.MODULOS ?? "",
                    Cupom = (senhaModel.CUPOM == OpcoesSN.Sim),
                    CupomNF = (senhaModel.CUPOMNF == OpcoesSN.Sim),
                    UtilizaNfce = configNfceModel != null && configNfceModel.UTILIZANFCE == (int)CALVONO.Common.Fiscal.TiposUtilizacaoNFCe.NFCe
                };

                // ModulosSenha is a string of module letters, tested case-sensitively. "CD" turns
                // on ModuloCaixa and ModuloDelivery and leaves the other two at their defaults. An
                // empty string skips the block and leaves all four at their defaults.
                if (model.ModulosSenha != "")
                {
                    model.ModuloCaixa = model.ModulosSenha.Contains("C");
                    model.ModuloBalcao = model.ModulosSenha.Contains("B");
                    model.ModuloDelivery = model.ModulosSenha.Contains("D");
                    model.ModuloMesasComandas = model.ModulosSenha.Contains("M");
                }

                return new SingleResponse<PedidoSenhaConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<PedidoSenhaConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<PedidoSenhaConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<PedidoSenhaConfig>(ex, "Não foi possível obter as configurações de Senha do Pedido");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        /// <summary>
        /// Converts the three bools to OpcoesSN codes and passes them, with NumeroInicial and the
        /// module letters, to one repository call. A null Modulos is stored as an empty string,
        /// which RetornarConfigPedidoSenha reads as no modules. A ResponseException returns its own
        /// response unchanged.
        /// </summary>
        public IExecutionResponse SalvarConfigPedidoSenha(SalvarPedidoSenhaParam param)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var utilizar = param.Utilizar ? OpcoesSN.Sim : OpcoesSN.Nao;
                var cupom = param.Cupom ? OpcoesSN.Sim : OpcoesSN.Nao;
                var cupomNF = param.CupomNF ? OpcoesSN.Sim : OpcoesSN.Nao;

                options.Unit.PedidoSenha.AtualizarConfiguracao(
                    utilizar, param.NumeroInicial, param.Modulos ?? "", cupom, cupomNF);

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response;
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ExecutionResponse(ex, "Não foi possível salvar as configurações de Senha do Pedido");
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Leaves resetting the current ticket number entirely to the repository, on a unit of its
        /// own; errors are mapped in the same way as in SalvarConfigPedidoSenha.
        /// </summary>
        public IExecutionResponse LimparNumeroPedidoSenha()
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                options.Unit.PedidoSenha.LimparNumeroAtual();

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response;
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ExecutionResponse(ex, "Não foi possível limpar o número atual do Pedido Senha");
            }
            finally
            {
                options?.Disconnect();
            }
        }

        #endregion

        #endregion

        #region ProdutoConfig

        public SingleResponse<ProdutoConfig> RetornarConfigProduto()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                // These checks only write a log line and do not stop execution. A null Unit or
                // Config still fails at the GetFirst call and ends in the generic catch, and the
                // log shows which one was null.
                if (unitOptions.Unit == null)
                    Logger?.WriteInfo("Unit null");
                else if (unitOptions.Unit.Config == null)
                    Logger?.WriteInfo("Unit.Config null");

                var configModel = unitOptions.Unit.Config.GetFirst();

                if (configModel == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, 0));

                // The three CONFIG columns hold yes/no codes where null counts as OpcoesSN.Nao, so
                // only an explicit Sim turns a flag on. The remaining values come from strict
                // parameter reads.
                var model = new ProdutoConfig()
                {
                    ImportarProduto = (configModel.IMPORTARPRODUTO ?? OpcoesSN.Nao) == OpcoesSN.Sim,
                    AtivaBuscaPersonalizadaProduto = (configModel.ATIVABUSCAPERSONALIZADAPRODUTO ?? OpcoesSN.Nao) == OpcoesSN.Sim,
                    CobrarPizzaValorMaior = (configModel.PIZZAVALORMAIOR ?? OpcoesSN.Nao) == OpcoesSN.Sim,
                    AtivarCodigoBarrasKg = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.AtivarCodigoBarrasKg),
                    CodigoBarrasKgDigito = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CodigoBarrasKgDigito),
                    CodigoBarrasKgQtdCaracProd = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.CodigoBarrasKgQtdCaracProd),
                    UtilizarCodigoBarrasEAN13 = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.UtilizarCodigoBarrasEAN13),
                    OrdenacaoCategorias = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.OrdenacaoCategorias),
                    OrdenacaoProdutos = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.OrdenacaoProdutos),
                    PermiteEstoqueNegativoProdutos = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.PermiteEstoqueNegativoProdutos),
                    AtualizarPrecoCustoProdutoBaseadoFichaTecnica = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.AtualizarPrecoCustoProdutoBaseadoFichaTecnica),
                };

                return new SingleResponse<ProdutoConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<ProdutoConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<ProdutoConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ProdutoConfig>(ex, "Não foi possível obter as configurações do Produto");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region PagamentoConfig
        
        /// <summary>
        /// Two strict boolean reads for the payment options; a missing row fails the response
        /// through the generic catch.
        /// </summary>
        public SingleResponse<PagamentoConfig> RetornarConfigPagamento()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new PagamentoConfig();

                model.HabilitaPagamentoPrevisto = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.HabilitaPrevisaoPagamentoDelivery);
                model.ExigirInfoPagtoCartaoPix = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.ExigirInfoPagtoCartaoPix);
                
                return new SingleResponse<PagamentoConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<PagamentoConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<PagamentoConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<PagamentoConfig>(ex, "Não foi possível obter as configurações de Pagamento");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        
        #endregion

        #region SmartDeliveryConfig

        /// <summary>
        /// Reads the smart-delivery settings strictly, then reads the version leniently. Only the
        /// exact lowercase text "v2" enables V2, and a missing row counts as "v1".
        /// </summary>
        public SingleResponse<SmartDeliveryConfig> RetornarConfigSmartDelivery()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                
                var model = new SmartDeliveryConfig();

                model.Ativo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.SdAtivo);
                model.TempoLimiteEmMinutos = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SdTempoLimiteEmMinutos);
                model.AutoAgrupamentoAposSelecionar = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SdAutoAgrupamentoAposSelecionar);
                model.TempoAtualizacaoEmSegundos = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SdTempoAtualizacaoEmSegundos);
                model.PinSizeSd = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.SdPinSize);
                model.GrupoSugerirPor = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.SdGrupoSugerirPor);
                model.GrupoDistanciaMaximaEmMetros = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SdGrupoDistanciaMaximaEmMetros);
                model.GrupoDistanciaUnificarEmMetros = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SdGrupoDistanciaUnificarEmMetros);
                model.GrupoQtdPedidosPadrao = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.SdGrupoQtdPedidosPadrao);

                model.VersaoV2 = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.SdVersaoAtiva, "v1") == "v2";

                {
                    // The V2-only parameters are read only when V2 is on, so a V1 install needs
                    // neither row. Under V1, configurado stays null and agruparTrava false;
                    // ResolverMomentoImpressao ignores both because non-V2 always gives
                    // "RepresarAteAgrupar".
                    string configurado = null;
                    bool agruparTrava = false;
                    if (model.VersaoV2)
                    {
                        // Both V2 reads are lenient: a missing print-moment row gives
                        // "ImprimirImediato" and a missing row for the agrupar flag gives false.
                        configurado = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.SdMomentoImpressao, "ImprimirImediato");
                        agruparTrava = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.SdAgruparSomenteProntos, false);
                    }
                    model.MomentoImpressao = ResolverMomentoImpressao(model.VersaoV2, configurado, agruparTrava);
                }

                return new SingleResponse<SmartDeliveryConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<SmartDeliveryConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<SmartDeliveryConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<SmartDeliveryConfig>(ex, "Não foi possível obter as configurações do Smart Delivery");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion

        #region MapaConfig
        
        /// <summary>
        /// One strict string read for the Google key; a null value comes back as null.
        /// </summary>
        public SingleResponse<MapaConfig> RetornarConfigMapa()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new MapaConfig();

                model.ChaveGoogle = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ChaveLocalGoogleMapsApi);

                return new SingleResponse<MapaConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<MapaConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<MapaConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<MapaConfig>(ex, "Não foi possível obter as configurações do Smart Delivery");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        #endregion

        #region TotemConfig
        
        /// <summary>
        /// Reads every kiosk setting strictly except three. NomeObrigatorio and TelefoneObrigatorio
        /// default to false and SolicitarDocumento to true when their rows are missing or
        /// unparsable. DocumentoObrigatorio stays strict, so its row must exist. Every failure,
        /// database errors included, shares one logged generic message.
        /// </summary>
        public SingleResponse<TotemConfig> RetornarConfigTotem()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new TotemConfig();

                model.TotemAtivo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemAtivo);
                model.TotemUsuario = RetornarConfiguracaoInternal<int>(unitOptions, ParametrosEnum.TotemUsuario);
                model.TotemCorDestaque = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.TotemCorDestaque);
                model.TotemTema = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.TotemTema);
                model.TotemBoasVindas = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.TotemBoasVindas);
                model.TotemModo = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.TotemModo);
                model.TotemComerAqui = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemComerAqui);
                model.TotemParaViagem = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemParaViagem);
                model.TotemImprimirFichasConsumacao = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemImprimirFichasConsumacao);
                model.TotemBandeirasSelecionadas = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.TotemBandeirasSelecionadas);
                model.TotemAtivarDebito = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemAtivarDebito);
                model.TotemAtivarCredito = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemAtivarCredito);
                model.TotemAtivarAlimentacao = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemAtivarAlimentacao);
                model.TotemAtivarRefeicao = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemAtivarRefeicao);
                model.TotemAtivarPix = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemAtivarPix);
                model.TotemSolicitarNome = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemSolicitarNome);
                model.TotemNomeObrigatorio = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemNomeObrigatorio, false);
                model.TotemSolicitarTelefone = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemSolicitarTelefone);
                model.TotemTelefoneObrigatorio = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemTelefoneObrigatorio, false);
                model.TotemSolicitarDocumento = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemSolicitarDocumento, true);
                model.TotemDocumentoObrigatorio = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemDocumentoObrigatorio);
                model.TotemExibirCategoriaPromo = RetornarConfiguracaoInternal<bool>(unitOptions, ParametrosEnum.TotemExibirCategoriaPromo);
                
                return new SingleResponse<TotemConfig>(model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                
                return new SingleResponse<TotemConfig>(ex, "Não foi possível obter as configurações do Totem");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        #endregion

        #region PixConfig
        
        /// <summary>
        /// Three strict string reads for the Pix settings; null values come back as null.
        /// </summary>
        public SingleResponse<PixConfig> RetornarConfigPix()
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var model = new PixConfig();

                model.TokenPixIugu = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.PixOnlineToken);
                model.ChavePixConsumer = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.ConsumerPayChavePix);
                model.PixOnlineProvedor = RetornarConfiguracaoInternal<string>(unitOptions, ParametrosEnum.PixOnlineProvedor);

                return new SingleResponse<PixConfig>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<PixConfig>();
            }
            catch (DataException ex)
            {
                Logger?.WriteException(ex);

                return DbErrorHandler.HandleException(ex).ToSingleResponse<PixConfig>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<PixConfig>(ex, "Não foi possível obter as configurações do pix");
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
        #endregion        
        #endregion
    }
}
