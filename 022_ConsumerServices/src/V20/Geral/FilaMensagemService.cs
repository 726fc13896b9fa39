using Consumer.Abstractions.Data.V2.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Services.V20.Geral.Mappers;
using Consumer.Resources.Services;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using System.Data.Entity.Core;
using System.Data;
using Consumer.Utils.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Logging;
using Consumer.Resources.Services.Geral;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Serviço responsável por gerenciar a fila de mensagens (inserções, pesquisas, exclusões, etc.).
    /// </summary>
    public class FilaMensagemService : ServiceUnit, ServiceAbstractions.Services.Geral.IFilaMensagemService, ILoggable
    {
        /// <summary>
        /// Cria uma nova entidade de mensagem, inicializada com ID, timestamp e número de retiradas.
        /// </summary>
        private CALVONO.Consumer.Data.Entities.FILAMENSAGEM CriarMensagem()
        {
            // The ID is a new GUID in string form. INSERIDAEM uses the local machine clock, while
            // expiration uses ObterDataHora from the database, so the two timestamps can come from
            // different clocks.
            return new CALVONO.Consumer.Data.Entities.FILAMENSAGEM()
            {
                ID = System.Guid.NewGuid().ToString(),
                INSERIDAEM = DateTime.Now,
                NUMERORETIRADA = 0
            };
        }

        /// <summary>
        /// Insere internamente uma mensagem na fila, validando o DTO e realizando 
        /// a gravação com nova tentativa em intervalo fixo em caso de erro.
        /// </summary>
        private void InserirMensagemInternal(NovaMensagemDto dto)
        {
            // The DTO is validated before the entity is built, and the mapped entity is validated
            // again afterwards. Either check throws ResponseException, which the public callers
            // turn into a failed response.
            dto.GetValidationResponse().ThrowWhenFalse();
            // CriarMensagem sets ID, INSERIDAEM and NUMERORETIRADA before Mapper.Map runs, so
            // these values stay in place unless the mapping overwrites them.
            var dbreg = CriarMensagem();
            Mapper.Map(dto, dbreg);
            dbreg.GetValidationResponse().ThrowWhenFalse();

            // With two attempts and five seconds between them, a persistent failure costs at least
            // five seconds before the exception reaches the caller.
            var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
            var detection = this.CriarDeteccaoRetry();
            var executor = new Common.RetryPattern.RetryExecutor(this.Logger);

            executor.Execute(strategy, detection, () =>
            {
                // If the first attempt already added the entity before it failed, the retry adds
                // the same dbreg, with the same ID, a second time.
                this.Options.Unit.FilaMensagem.Add(dbreg);

            }, this.CriarOnRetryGravacao());

        }

        /// <summary>
        /// Insere uma nova mensagem com informações básicas e retorna uma resposta de execução.
        /// </summary>
        /// <param name="dto">DTO com informações da mensagem a ser inserida (tag, nome, conteúdo, etc.)</param>
        /// <returns>
        /// Resposta de execução indicando sucesso ou falha na inserção.
        /// </returns>
        public IExecutionResponse InserirMensagem(NovaMensagemDto dto)
        {
            try
            {
                this.InserirMensagemInternal(dto);

                return new ExecutionResponse(true, FilaMensagemServiceRes.MensagemSalvaComSucesso);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteException(ex);
                return ex.Response;
            }
            catch (DataException ex)
            {
                // captura erros específicos relacionados ao banco de dados
                this.Logger?.WriteException(ex);
                return DbErrorHandler.HandleException(ex);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Insere uma nova mensagem preenchendo os campos básicos e serializando o objeto informado.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto que será serializado e armazenado na mensagem.</typeparam>
        /// <param name="tag">Etiqueta que classifica a mensagem (utilizada para filtrar por tipo).</param>
        /// <param name="nome">Nome da fila ou categoria da mensagem.</param>
        /// <param name="elto">Objeto que será convertido (JSON) e armazenado na mensagem.</param>
        /// <returns>Uma resposta de execução indicando sucesso ou descrevendo a falha ocorrida.</returns>
        public IExecutionResponse InserirMensagem<T>(string tag, string nome, T elto)
        {
            IExecutionResponse resp;
            try
            {
                var dto = new NovaMensagemDto
                {
                    Tag = tag,
                    Nome = nome,
                    Mensagem = Newtonsoft.Json.JsonConvert.SerializeObject(elto),

                };

                this.InserirMensagemInternal(dto);

                resp = new ExecutionResponse(true, FilaMensagemServiceRes.MensagemSalvaComSucesso);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteException(ex);
                resp = ex.Response;
            }
            catch (DataException ex)
            {
                // captura erros específicos relacionados ao banco de dados
                this.Logger?.WriteException(ex);
                resp = DbErrorHandler.HandleException(ex);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex);
            }

            return resp;
        }
        /// <summary>
        /// Cria a expressão de filtro LINQ correspondente ao FiltroTipoMensagem fornecido.
        /// Aplica condições como TAG, período de inserção e estado da expiração.
        /// </summary>
        private Expression<Func<CALVONO.Consumer.Data.Entities.FILAMENSAGEM, bool>> CriarParametrosPesquisaInternal(Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels.FiltroTipoMensagem filtro)
        {
            Expression<Func<CALVONO.Consumer.Data.Entities.FILAMENSAGEM, bool>> filtros = null;

            if (filtro.Periodo.Inicio.HasValue)
            {
                // Each optional condition is combined with And onto a filter that starts as null,
                // so a filter with no conditions set comes back null and matches everything once
                // it is combined into the outer query.
                filtros = filtros.And(r => r.INSERIDAEM >= filtro.Periodo.Inicio.Value);
            }

            if (filtro.Periodo.Termino.HasValue)
            {
                filtros = filtros.And(r => r.INSERIDAEM <= filtro.Periodo.Termino.Value);
            }

            if (filtro.Tag != null)
            {
                filtros = filtros.And(r => r.TAG == filtro.Tag);
            }

            if (filtro.Filas != null)
            {
                // When Filas is an empty, non-null array, this filter matches nothing. Compare
                // CriarFiltroFila, which treats an empty list as having no queue filter.
                filtros = filtros.And(r => filtro.Filas.Contains(r.NOME));
            }

            // Here expiration is tested only by whether EXPIRAEM is null. ContarMensagens, by
            // contrast, compares EXPIRAEM with the database time, so the same TiposExpiracao value
            // can select different records in the two methods.
            if (filtro.Expiracao == ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Ativas)
            {
                filtros = filtros.And(r => r.EXPIRAEM == null);
            }
            else if (filtro.Expiracao == ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Inativas)
            {
                filtros = filtros.And(r => r.EXPIRAEM != null);
            }

            return filtros;
        }

        /// <summary>
        /// Realiza uma pesquisa de mensagens na fila utilizando os parâmetros fornecidos e
        /// retorna uma resposta de lista contendo as informações das mensagens encontradas.
        /// </summary>
        /// <param name="param">Parâmetros de pesquisa que incluem os filtros e o período a ser consultado.</param>
        /// <returns>
        /// Uma resposta contendo uma lista de informações de mensagens que correspondem aos critérios da pesquisa.
        /// </returns>
        public ListResponse<MensagemInfo> Pesquisar(PesquisaPeriodoParam param)
        {
            ListResponse<MensagemInfo> resp;
            try
            {
                var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detection = this.CriarDeteccaoRetry();
                var executor = new Common.RetryPattern.RetryExecutor(this.Logger);

                // The whole query and mapping run inside the retry delegate, so a failure during
                // mapping also causes the query to be repeated, up to two attempts with five
                // seconds between them.
                resp = executor.Execute(strategy, detection, () =>
                {
                    EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM> w = new EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                    {
                        Order = r => r.OrderBy(s => s.INSERIDAEM),
                    };

                    // If Filtros is empty, no filter is set and the query returns every record,
                    // ordered by INSERIDAEM.
                    foreach (var filtro in param.Filtros)
                    {
                        var c = this.CriarParametrosPesquisaInternal(filtro);
                        // Each FiltroTipoMensagem in Filtros is combined with Or, so a record is
                        // returned when it matches any one of the filters. Within a single filter,
                        // its conditions are combined with And.
                        w.Filter = w.Filter.Or(c);
                    }

                    // seleciona os registros de acordo com os filtros
                    var dbrecs = this.Options.Unit.FilaMensagem.Select(w);

                    dbrecs = dbrecs ?? new List<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>();

                    var tempList = new List<MensagemInfo>();

                    foreach (var dbrec in dbrecs)
                    {
                        var elto = Mapper.Map(dbrec);
                        tempList.Add(elto);
                    }

                    return new ListResponse<MensagemInfo>(tempList);
                });
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToListResponse<MensagemInfo>();
            }
            catch (EntityCommandExecutionException ex)
            {
                // captura erros na execução do comando na base de dados
                this.Logger?.WriteException(ex);
                resp = new ListResponse<MensagemInfo>(ex);
            }
            catch (DataException ex)
            {
                // captura erros específicos relacionados ao banco de dados
                this.Logger?.WriteException(ex);
                resp = new ListResponse<MensagemInfo>(ex);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ListResponse<MensagemInfo>(ex);
            }
            return resp;
        }

        /// <summary>
        /// Pesquisa mensagens na fila que atendem aos critérios informados na estrutura <see cref="PesquisaFilaParam"/>,
        /// filtrando pela TAG e pelas filas especificadas.
        /// </summary>
        /// <param name="param">Parâmetro com filtros de tag, filas e período.</param>
        /// <returns>
        /// Uma resposta com a lista de <see cref="MensagemInfo"/> que atendem ao filtro; caso ocorra erro, retorna uma lista de erro.
        /// </returns>
        public ListResponse<MensagemInfo> PesquisarFila(PesquisaFilaParam param)
        {
            ListResponse<MensagemInfo> resp;
            try
            {
                EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM> w = new EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Order = r => r.OrderBy(s => s.INSERIDAEM),
                    Filter = r => r.TAG == param.Tag && param.Filas.Contains(r.NOME) && r.INSERIDAEM >= param.Periodo.Inicio
                };

                // When Termino is null, the period is open-ended, with no upper bound on
                // INSERIDAEM.
                if (param.Periodo.Termino != null)
                {
                    w.Filter = w.Filter.And(r => r.INSERIDAEM <= param.Periodo.Termino);
                }

                if (param.Expiracao == ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Ativas)
                {
                    w.Filter = w.Filter.And(r => r.EXPIRAEM == null);
                }
                else if (param.Expiracao == ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Inativas)
                {
                    w.Filter = w.Filter.And(r => r.EXPIRAEM != null);
                }

                var dbrecs = this.Options.Unit.FilaMensagem.Select(w);

                // Select may return null, so the result is normalized to an empty list and the
                // caller always gets a list.
                dbrecs = dbrecs ?? new List<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>();

                var tempList = new List<MensagemInfo>();

                foreach (var dbrec in dbrecs)
                {
                    var elto = Mapper.Map(dbrec);
                    tempList.Add(elto);
                }

                resp = new ListResponse<MensagemInfo>(tempList);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToListResponse<MensagemInfo>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ListResponse<MensagemInfo>(ex);
            }
            return resp;
        }

        /// <summary>
        /// Lista as mensagens na fila que atendem aos requisitos do parâmetro <see cref="ListagemFilaParam"/>,
        /// aplicando filtros opcionais de tag e trecho de mensagem, retornando uma lista ordenada por data de inserção (mais recentes primeiro).
        /// </summary>
        /// <param name="param">Parâmetros contendo tag e trecho de mensagem para filtro.</param>
        /// <returns>
        /// Uma resposta contendo uma lista de <see cref="MensagemFila"/> que correspondem ao critério,
        /// ou uma lista de erro caso ocorra alguma problema na operação.
        /// </returns>
        public ListResponse<MensagemFila> ListarFila(ListagemFilaParam param)
        {
            ListResponse<MensagemFila> resp;
            try
            {
                EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM> w = new EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Order = r => r.OrderByDescending(s => s.INSERIDAEM)
                };

                // When Tag is empty, no filter is set, and the Mensagem condition below is
                // combined onto a null filter.
                if (!string.IsNullOrEmpty(param.Tag))
                {
                    w.Filter = r => r.TAG == param.Tag;
                }

                if (!string.IsNullOrEmpty(param.Mensagem))
                {
                    // Contains becomes a LIKE-style substring search on the database side, ordered
                    // with the newest messages first.
                    w.Filter = w.Filter.And(r => r.MENSAGEM.Contains(param.Mensagem));
                }

                // The records are projected straight to MensagemFila through Mapper.MapFila, with
                // no retry.
                resp = new ListResponse<MensagemFila>(this.Options.Unit.FilaMensagem.Select<MensagemFila>(w, Mapper.MapFila));
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToListResponse<MensagemFila>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ListResponse<MensagemFila>(ex);
            }
            return resp;
        }

        /// <summary>
        /// Seleciona a primeira mensagem disponível na fila que corresponde à etiqueta especificada.
        /// </summary>
        /// <param name="tag">A etiqueta (tag) usada para filtrar a mensagem na fila.</param>
        /// <returns>
        /// Uma resposta contendo a informação da mensagem correspondente (<see cref="MensagemInfo"/>), 
        /// ou um erro caso ocorra alguma exceção durante a seleção.
        /// </returns>
        public SingleResponse<MensagemInfo> SelecionarPrimeira(string tag)
        {
            SingleResponse<MensagemInfo> resp;
            try
            {
                EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM> w = new EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Order = r => r.OrderBy(s => s.INSERIDAEM),
                    Filter = r => r.TAG == tag && r.EXPIRAEM == null,
                };
                var rec = this.Options.Unit.FilaMensagem.FindFirst(w);

                MensagemInfo elto = null;

                if (rec != null)
                {
                    elto = Mapper.Map(rec);
                }

                resp = new SingleResponse<MensagemInfo>(elto);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<MensagemInfo>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new SingleResponse<MensagemInfo>(ex);
            }
            return resp;
        }

        /// <summary>
        /// Verifica se existe alguma mensagem na fila que corresponda aos filtros informados.
        /// </summary>
        /// <param name="tag">Tag que deve corresponder ao campo TAG da mensagem.</param>
        /// <param name="nome">Nome da fila que deve corresponder ao campo NOME da mensagem.</param>
        /// <returns>
        /// Uma <see cref="SingleResponse{Boolean}"/> com true caso exista ao menos uma mensagem 
        /// cujo TAG e NOME correspondam aos filtros informados; caso contrário, false.
        /// Em caso de exceção, retorna uma resposta com o erro correspondente.
        /// </returns>
        public SingleResponse<bool?> VerificarExistencia(string tag, string nome)
        {
            SingleResponse<bool?> resp;
            try
            {
                EFFilterParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM> w = new EFFilterParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Filter = r => r.TAG == tag && r.NOME == nome && r.EXPIRAEM == null
                };
                var exist = this.Options.Unit.FilaMensagem.Exists(w);
                resp = new SingleResponse<bool?>(exist);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<bool?>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new SingleResponse<bool?>(ex);
            }

            return resp;
        }

        /// <summary>
        /// Conta quantos registros existem na fila com a tag e nome informados e sem expiração definida.
        /// </summary>
        /// <param name="tag">A TAG a ser pesquisada.</param>
        /// <param name="nome">O nome da fila a ser pesquisada.</param>
        /// <returns>Uma <see cref="SingleResponse{T}"/> contendo o número de registros encontrados.</returns>
        public SingleResponse<int?> ContarExistencia(string tag, string nome)
        {
            SingleResponse<int?> resp;
            try
            {
                EFFilterParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM> w = new EFFilterParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Filter = r => r.TAG == tag && r.NOME == nome && r.EXPIRAEM == null
                };

                var qtd = this.Options.Unit.FilaMensagem.Count(w);

                resp = new SingleResponse<int?>(qtd);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new SingleResponse<int?>(ex);
            }

            return resp;
        }
        
        /// <summary>
        /// Cria a expressão de filtro para a fila, considerando a tag e a lista de filas informadas.
        /// Caso não seja informado nenhum nome de fila, o filtro será aplicado apenas pela tag.
        /// </summary>
        private Expression<Func<CALVONO.Consumer.Data.Entities.FILAMENSAGEM, bool>> CriarFiltroFila(string tag, string[] filas)
        {
            // A null tag compares as TAG == null, so it selects records that have no tag rather
            // than ignoring the tag.
            Expression<Func<CALVONO.Consumer.Data.Entities.FILAMENSAGEM, bool>> filter = r => r.TAG == tag;

            // A null or empty filas means there is no queue filter. This differs from
            // PesquisarFila, where an empty list matches nothing.
            if (filas != null && filas.Length > 0)
            {
                filter = filter.And(r => filas.Contains(r.NOME));
            }

            return filter;
        }

        /// <summary>
        /// Conta quantas mensagens existem na fila, considerando a tag, a lista de filas e o estado da mensagem (normal ou expirada).
        /// Caso a lista de filas seja nula ou vazia, o filtro será feito apenas pela tag e pelo estado das expirações.
        /// </summary>
        /// <param name="tag">A tag que identifica o grupo de mensagens dentro da fila.</param>
        /// <param name="filas">A lista de nomes de filas (opcional).</param>
        /// <param name="expiracao">Estado da mensagem: normal, apenas expiradas ou ignorar o estado da expiração.</param>
        /// <returns>Uma resposta contendo o número de registros encontrados.</returns>
        public SingleResponse<int?> ContarMensagens(string tag, string[] filas, Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao expiracao)
        {
            SingleResponse<int?> resp;
            try
            {
                var w = new EFFilterParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Filter = CriarFiltroFila(tag, filas),
                };

                // Todas adds no condition. The other values compare against the database time, so
                // the result does not depend on the local clock.
                if (expiracao != ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Todos)
                {
                    var agora = this.Options.CmdUnit.DbCmd.ObterDataHora();

                    if (expiracao == ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Ativas)
                    {
                        // A message whose EXPIRAEM lies in the future still counts as not expired.
                        // Only dates before now are treated as expired.
                        w.Filter = w.Filter.And(r => r.EXPIRAEM == null || r.EXPIRAEM >= agora);
                    }
                    else if (expiracao == ServiceAbstractions.Services.Geral.FilaMensagemModels.TiposExpiracao.Inativas)
                    {
                        w.Filter = w.Filter.And(r => r.EXPIRAEM < agora);
                    }
                }

                var qtd = this.Options.Unit.FilaMensagem.Count(w);

                resp = new SingleResponse<int?>(qtd);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                resp = ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new SingleResponse<int?>(ex);
            }

            return resp;
        }
        /// <summary>
        /// Gera o conteúdo padrão de log para uma mensagem da fila de mensagens.
        /// O conteúdo inclui a origem, a TAG, nome da fila, data de inserção, mensagem,
        /// data de expiração, número de retiradas e uma observação.
        /// </summary>
        /// <param name="origem">Identificação da origem da operação.</param>
        /// <param name="dbreg">O registro de banco de dados da mensagem na fila.</param>
        /// <returns>Uma string formatada com os detalhes da mensagem para registro no log.</returns>
        private static string CriarConteudoLogInternal(string origem, CALVONO.Consumer.Data.Entities.FILAMENSAGEM dbreg)
        {
            // EXPIRAEM and the observation are wrapped in quotes, so an empty value shows up as ''
            // in the log instead of disappearing.
            string conteudo = $"{origem}: {dbreg.TAG} - {dbreg.NOME} - {dbreg.INSERIDAEM} - '{dbreg.MENSAGEM}' - '{dbreg.EXPIRAEM}' - {dbreg.NUMERORETIRADA} - '{dbreg.OBSERVACAO}'";
            return conteudo;
        }

        /// <summary>
        /// Exclui uma mensagem da fila com base no ID informado.
        /// Utiliza nova tentativa em intervalo fixo em caso de erro na operação.
        /// </summary>
        /// <param name="id">Identificador único da mensagem na fila.</param>
        /// <param name="origem">Mensagem identificando a origem em geral que chamou o método para exclusão.</param>
        /// <returns>Retorna ExecutionResponse indicando se a exclusão foi bem-sucedida ou não.</returns>
        public IExecutionResponse Excluir(string id, string origem)
        {
            IExecutionResponse resp;
            try
            {
                var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
                var errorStrategy = this.CriarDeteccaoRetry();

                resp = new Common.RetryPattern.RetryExecutor(this.Logger).Execute(strategy, errorStrategy, () =>
                {
                    // The lookup runs inside the retry. If the record vanishes between attempts,
                    // the retry raises DBKeyNotFoundException instead of removing it again.
                    var dbreg = this.Options.Unit.FilaMensagem.Find(id);
                    if (dbreg == null)
                    {
                        DBKeyNotFoundException.Throw<string>(@"FilaMensagem", id);
                    }

                    // The content is logged before removal, so a record that was deleted can be
                    // reconstructed from the log.
                    string conteudoLog = CriarConteudoLogInternal(origem, dbreg);
                    this.Logger?.WriteInfo(conteudoLog);

                    this.Options.Unit.FilaMensagem.Remove(id);

                    return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
                }, this.CriarOnRetryGravacao());
            }
            catch (DBKeyNotFoundException ex)
            {
                this.Logger?.WriteError(ex.Message);
                resp = new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex, PadraoRes.ErroAoExcluir);
            }

            return resp;
        }
    

        /// <summary>
        /// Limpa (exclui) registros na fila correspondentes à tag e, opcionalmente, filtrando as filas e expirando só as vencidas.
        /// Armazena conteúdo em log antes de excluir e retorna resposta com contagem de falhas.
        /// </summary>
        /// <param name="tag">Tag dos registros a limpar.</param>
        /// <param name="filas">Vetor de nomes de fila (ou null caso não use filtro por fila).</param>
        /// <param name="somenteExpiradas">Se true, limpa apenas registros expirados.</param>
        public IExecutionResponse LimparFila(string tag, string[] filas, bool somenteExpiradas)
        {
            IExecutionResponse resp;
            int nrErros = 0;

            try
            {
                var w = new EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>()
                {
                    Filter = this.CriarFiltroFila(tag, filas),
                };

                if (somenteExpiradas)
                {
                    var agora = this.Options.CmdUnit.DbCmd.ObterDataHora();
                    // With somenteExpiradas set, only EXPIRAEM strictly earlier than the database
                    // time is removed. Null EXPIRAEM never matches this comparison.
                    w.Filter = w.Filter.And(r => r.EXPIRAEM < agora);
                }

                // The candidates are read once, before any deletion. Records inserted afterwards
                // are not included in this cleanup.
                var regs = this.Options.Unit.FilaMensagem.Select(w) ?? new List<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>();

                var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detection = this.CriarDeteccaoRetry();
                var executor = new Common.RetryPattern.RetryExecutor(this.Logger);

                // ToList materializes the list before removal begins, so deleting entries does not
                // change the sequence being iterated.
                foreach (var dbreg in regs.ToList())
                {
                    try
                    {
                        var info = CriarConteudoLogInternal("LimparFila", dbreg);
                        this.Logger?.WriteInfo(info);

                        executor.Execute(strategy, detection, () =>
                        {
                            this.Options.Unit.FilaMensagem.Remove(dbreg.ID);
                        }, this.CriarOnRetryGravacao());
                    }
                    catch (Exception ex)
                    {
                        // Captura se for erro ao excluir mesmo apos tentativa de retry para que continue o processamento e prossiga com a
                        // exclusao dos demais registros da lista de expirados.
                        this.Logger?.WriteException(ex);
                        // A failure on one record, even after the retry, is counted and the loop
                        // moves on. The response then reports failure along with the number of
                        // errors.
                        nrErros++;
                    }
                }

                // An empty selection also counts as success, since no error was recorded.
                if (nrErros == 0)
                {
                    resp = new ExecutionResponse(true, FilaMensagemServiceRes.LimpezaRealizadaComSucesso);
                }
                else
                {
                    resp = new ExecutionResponse(false, string.Format(FilaMensagemServiceRes.OcorreramErrosExclusaoDuranteLimpeza, nrErros));
                }
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex, PadraoRes.ErroAoExcluir);
            }

            return resp;
        }

        /// <summary>
        /// Ajusta o número de retiradas de um registro na fila, dependendo do parâmetro qtd,
        /// e reseta os campos de expiração e observação.
        /// </summary>
        /// <param name="id">Identificador do registro na fila.</param>
        /// <param name="qtd">Se informado, soma ao número de retiradas (mínimo zero); se null, zera o número de retiradas.</param>
        private void AjustarRetirada(string id, int? qtd)
        {
            var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
            var detection = this.CriarDeteccaoRetry();

            new Common.RetryPattern.RetryExecutor(this.Logger).Execute(strategy, detection, () =>
            {
                var dbreg = this.Options.Unit.FilaMensagem.Find(id);
                if (dbreg == null)
                {
                    DBKeyNotFoundException.Throw<string>(@"FilaMensagem", id);
                }

                // A non-null qtd is added to the current count and clamped at zero. For example, 3
                // plus -5 gives -2, which becomes 0. A null qtd always resets the count to 0.
                var nrRetiradas = dbreg.NUMERORETIRADA;
                if (qtd != null)
                {
                    nrRetiradas += qtd.Value;
                    if (nrRetiradas < 0)
                    {
                        nrRetiradas = 0;
                    }
                }
                else
                {
                    nrRetiradas = 0;
                }

                dbreg.NUMERORETIRADA = nrRetiradas;
                // Every adjustment also clears EXPIRAEM and OBSERVACAO, which takes the record out
                // of the expired state.
                dbreg.EXPIRAEM = null;
                dbreg.OBSERVACAO = null;

                this.Options.Unit.FilaMensagem.Modify(dbreg);

            }, this.CriarOnRetryGravacao());
        }

        /// <summary>
        /// Reinicia um registro na fila retirando-o do estado expirado (zera expiração e contagem de 
        /// retiradas) e retorna resposta indicando sucesso.
        /// </summary>
        /// <param name="id">Identificador da mensagem na fila.</param>
        public IExecutionResponse Reiniciar(string id)
        {
            try
            {
                this.AjustarRetirada(id, null);

                // An ExecutionResponse with no arguments is used here as the success result, the
                // same as in Expirar.
                return new ExecutionResponse();
            }
            catch (DBKeyNotFoundException ex)
            {
                this.Logger?.WriteError(ex.Message);
                return new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Expira um registro da fila, marcando a expiração e armazenando observação (limitada a 255 caracteres)
        /// e retorna resposta de execução com sucesso ou erro.
        /// </summary>
        /// <param name="id">Identificador do registro na fila.</param>
        /// <param name="observacao">Texto opcional que detalha a observação no momento da expiração.</param>
        public IExecutionResponse Expirar(string id, string observacao)
        {
            IExecutionResponse resp;
            try
            {
                var strategy = new Common.RetryPattern.FixedStrategy(2, TimeSpan.FromSeconds(5));
                var detection = this.CriarDeteccaoRetry();

                resp = new Common.RetryPattern.RetryExecutor(this.Logger).Execute(strategy, detection, () =>
                 {
                     var dbreg = this.Options.Unit.FilaMensagem.Find(id);
                     if (dbreg == null)
                     {
                         DBKeyNotFoundException.Throw<string>(@"FilaMensagem", id);
                     }

                     // The expiration uses the database clock, which keeps it consistent with the
                     // comparisons in ContarMensagens and LimparFila.
                     dbreg.EXPIRAEM = this.Options.CmdUnit.DbCmd.ObterDataHora();

                     // A null observacao leaves OBSERVACAO unchanged, while an empty string
                     // replaces an empty one and appends "()" to an existing one.
                     if (observacao != null)
                     {
                         if (!string.IsNullOrEmpty(dbreg.OBSERVACAO))
                         {
                             // The new text is appended in parentheses to the existing one and cut
                             // to 255 characters, so the newest observations are the first to be
                             // lost. For example, 250 existing characters plus "(erro)" keeps only
                             // "(erro" (5 characters).
                             dbreg.OBSERVACAO = StringExtensions.LadoEsquerdo(dbreg.OBSERVACAO + "(" + observacao + ")", 255);
                         }
                         else
                         {
                             dbreg.OBSERVACAO = StringExtensions.LadoEsquerdo(observacao, 255);
                         }
                     }

                     this.Options.Unit.FilaMensagem.Modify(dbreg);

                     return new ExecutionResponse();
                 }, this.CriarOnRetryGravacao());
            }
            catch (DBKeyNotFoundException ex)
            {
                this.Logger?.WriteError(ex.Message);
                resp = new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
            return resp;
        }

        /// <summary>
        /// Seleciona os dados resumidos da fila com base na tag, nas filas e no máximo de retiradas informados.
        /// Retorna uma lista de resumos encapsulada em ListResponse.
        /// </summary>
        /// <param name="param">Parâmetros com tag da fila, filas envolvidas e máximo de retiradas.</param>
        public ListResponse<Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd.ResumoFila> SelecionarResumos(Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels.SelecaoResumoParam param)
        {
            try
            {
                // The summary comes from the command repository, not the EF unit, and has no
                // retry. Filtering by Tag, Filas and MaxRetiradas happens there.
                var tempList = this.Options.CmdUnit.FilaMensagem.SelecionarResumos(param.Tag, param.Filas, param.MaxRetiradas);
                return new ListResponse<Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd.ResumoFila>(tempList);
            }
            catch (ResponseException ex)
            {
                // captura erros de validação ou resposta do processamento interno
                this.Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd.ResumoFila>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ListResponse<Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd.ResumoFila>(ex);
            }
        }
    }
}
