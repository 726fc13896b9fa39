/*
 * Reads and writes TEFCONFIG rows keyed by group name and parameter, skipping rows that have a
 * DATADELETE. Each PayGo station setting is one row whose parameter name joins the station code
 * and the field name. Gravar only stages changes on the context, and Salvar commits both station
 * fields with a single SaveChanges. Errors are logged and returned inside the response, not
 * thrown.
 */
using System;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Tef
{
    /// <summary>
    /// TEF settings kept in TEFCONFIG, one row per parameter of a group. The PayGo settings of a
    /// station are stored in the PayGo group under "Estacao{codigo}.{campo}".
    /// </summary>
    public class TefConfigService : ServiceContext
    {
        public TefConfigService() { }

        public TefConfigService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// For example, station 3 and field Diretorio give "Estacao3.Diretorio".
        /// </summary>
        static string ParametroEstacao(short codEstacao, string campo) => $"Estacao{codEstacao}.{campo}";

        string Ler(TefConfigGrupos grupo, string parametro)
        {
            // The group is stored under its enum member name, so renaming a member leaves its
            // existing rows unmatched.
            var nomeGrupo = grupo.ToString();
            return Db.TEFCONFIG.FirstOrDefault(r => r.GRUPO == nomeGrupo && r.PARAMETRO == parametro && r.DATADELETE == null)?.VALOR;
        }

        void Gravar(TefConfigGrupos grupo, string parametro, string valor)
        {
            var nomeGrupo = grupo.ToString();
            // Writes here update the live row in place, keeping one undeleted row per group and
            // parameter.
            var entity = Db.TEFCONFIG.FirstOrDefault(r => r.GRUPO == nomeGrupo && r.PARAMETRO == parametro && r.DATADELETE == null);
            if (entity == null)
            {
                Db.TEFCONFIG.Add(new TEFCONFIG { GRUPO = nomeGrupo, PARAMETRO = parametro, VALOR = valor, DATAINSERT = DateTime.Now });
            }
            else
            {
                entity.VALOR = valor;
                entity.DATAUPDATE = DateTime.Now;
            }
        }

        /// <summary>The station's PayGo settings; fields never saved come back null.</summary>
        public SingleResponse<ConfigTefPayGoEstacaoViewModel> RetornarConfigPayGoEstacao(short codEstacao)
        {
            try
            {
                // The nameof values match the ones Salvar writes, so a saved field reads back
                // under the same parameter.
                return new SingleResponse<ConfigTefPayGoEstacaoViewModel>(new ConfigTefPayGoEstacaoViewModel
                {
                    CodigoEstacao = codEstacao,
                    PontoCaptura = Ler(TefConfigGrupos.PayGo, ParametroEstacao(codEstacao, nameof(ConfigTefPayGoEstacaoViewModel.PontoCaptura))),
                    Diretorio = Ler(TefConfigGrupos.PayGo, ParametroEstacao(codEstacao, nameof(ConfigTefPayGoEstacaoViewModel.Diretorio))),
                });
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ConfigTefPayGoEstacaoViewModel>(ex);
            }
        }

        public IExecutionResponse Salvar(ConfigTefPayGoEstacaoViewModel model)
        {
            try
            {
                // A null field is stored as null, and RetornarConfigPayGoEstacao then reads it
                // back as null.
                Gravar(TefConfigGrupos.PayGo, ParametroEstacao(model.CodigoEstacao, nameof(model.PontoCaptura)), model.PontoCaptura);
                Gravar(TefConfigGrupos.PayGo, ParametroEstacao(model.CodigoEstacao, nameof(model.Diretorio)), model.Diretorio);
                // Nothing is persisted before this call, so a failure in either Gravar call saves
                // neither field.
                Db.SaveChanges();
                return new ExecutionResponse(true);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
