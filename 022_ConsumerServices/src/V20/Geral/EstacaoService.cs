/*
 * Reads and registers station (ESTACAO) rows through the Options.Unit.Estacao repository, turning
 * entities into EstacaoModel or key-value pairs with the Map and MapKV extensions. The listing
 * methods leave out rows with DATADELETE set and order by NOME. Names go through FormatarNome
 * before lookup, so SelecionarOuCadastrar saves new stations in lower case, and it and
 * SelecionarAtual match names regardless of case. SelecionarAtual uses the machine's DNS host name
 * as the station name. Failures are written to the Logger when one is set and are returned inside
 * the response.
 */
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.EstacaoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Services.V20.Geral.Mappers;
using Consumer.Common.Db;
using System.Net;
using Consumer.Resources.Services;

namespace Consumer.Services.V20.Geral
{
    public class EstacaoService : ServiceUnit, IEstacaoService
    {
        /// <summary>
        /// Lower-cases with the current culture. A null name throws here, and in
        /// SelecionarOuCadastrar this call sits before the try, so that exception reaches the
        /// caller.
        /// </summary>
        private string FormatarNome(string nomeEstacao)
        {
            return nomeEstacao.ToLower();
        }

        public SingleResponse<EstacaoModel> Selecionar(short codigo)
        {
            try
            {
                // A missing key is turned into DBKeyNotFoundException, built from the code's text,
                // so it is reported separately from other select failures.
                var entity = Options.Unit.Estacao.Find(codigo) ?? throw new DBKeyNotFoundException(codigo.ToString());

                return new SingleResponse<EstacaoModel>(entity.Map());
            }
            catch (DBKeyNotFoundException ex)
            {
                // A missing key is logged as a plain error line, and the caller receives the
                // exception's own message.
                Logger?.WriteError(ex.Message);

                return new SingleResponse<EstacaoModel>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                // For any other failure, the caller gets only the generic ErroAoSelecionar text,
                // while the details go to the log.
                return new SingleResponse<EstacaoModel>(false, PadraoRes.ErroAoSelecionar);
            }
        }

        public ListResponse<EstacaoModel> Listar()
        {
            try
            {
                var parametros = new EFSelectParam<ESTACAO>
                {
                    Filter = r => r.DATADELETE == null,
                    Order = r => r.OrderBy(s => s.NOME)
                };

                var entities = Options.Unit.Estacao.Select(parametros);

                var listEstacao = new List<EstacaoModel>();
                EstacaoModel EstacaoModel;

                foreach (var estacao in entities)
                {
                    EstacaoModel = estacao.Map();
                    listEstacao.Add(EstacaoModel);
                }

                return new ListResponse<EstacaoModel>(listEstacao);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToListResponse<EstacaoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ListResponse<EstacaoModel>(ex);
            }
        }

        public ListResponse<KeyValuePair<short, string>> ListarChaveValor()
        {
            try
            {
                // Uses the same filter and order as Listar, but each row is mapped by MapKV to a
                // pair with a short key and a string value.
                var parametros = new EFSelectParam<ESTACAO>
                {
                    Filter = r => r.DATADELETE == null,
                    Order = r => r.OrderBy(s => s.NOME)
                };
                var entities = Options.Unit.Estacao.Select(parametros);
                var listEstacao = new List<KeyValuePair<short, string>>();
                KeyValuePair<short, string> estacaoModel;
                foreach (var estacao in entities)
                {
                    estacaoModel = estacao.MapKV();
                    listEstacao.Add(estacaoModel);
                }
                return new ListResponse<KeyValuePair<short, string>>(listEstacao);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<KeyValuePair<short, string>>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<short, string>>(ex);
            }
        }

        public SingleResponse<short?> SelecionarOuCadastrar(string nomeEstacao)
        {
            SingleResponse<short?> response = null;

            var nome = FormatarNome(nomeEstacao);

            try
            {
                short codigo;

                // Unlike Listar, this filter does not skip rows with DATADELETE set, so a deleted
                // station with the same name is returned instead of being created again.
                var param = new EFSelectParam<ESTACAO>
                {
                    Filter = r => r.NOME.ToLower() == nome
                };

                var entity = Options.Unit.Estacao.FindFirst(param);

                // Example: "PC-Loja" becomes "pc-loja". If a row named "PC-LOJA" exists, it
                // matches and its CODIGO is returned. Otherwise a row with NOME "pc-loja" and
                // DATAINSERT set to the local time is added, and the code returned by Add is used.
                if (entity == null)
                {
                    entity = new ESTACAO
                    {
                        NOME = nome,
                        DATAINSERT = DateTime.Now
                    };

                    codigo = Options.Unit.Estacao.Add(entity);
                }
                else
                {
                    codigo = entity.CODIGO;
                }

                response = new SingleResponse<short?>(codigo);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                // Any failure, including a failure to insert, is reported with the generic
                // ErroAoSalvar text instead of the exception.
                response = new SingleResponse<short?>(false, PadraoRes.ErroAoSalvar);
            }

            return response;
        }
        public SingleResponse<EstacaoModel> SelecionarAtual()
        {
            try
            {
                // The station name is the host name of the machine running this code, lower-cased
                // the same way stored names are written.
                var nome = FormatarNome(Dns.GetHostName());

                EstacaoModel estacaoModel = null;

                // This match compares the host name lower-cased against the lower-cased stored
                // name, as SelecionarOuCadastrar does, so a host name with capitals finds the row
                // registered for it.
                var param = new EFFilterParam<ESTACAO>
                {
                    Filter = r => r.NOME.ToLower() == nome
                };

                var estacaoEntity = Options.Unit.Estacao.FindFirst(param);
                if (estacaoEntity != null)
                {
                    estacaoModel = estacaoEntity.Map();
                }

                // When no row matches, this is still a success response, with a null model.
                return new SingleResponse<EstacaoModel>(estacaoModel);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<EstacaoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<EstacaoModel>(ex);
            }
        }
    }
}
