/*
 * Reads campaign figures, each method building a CrmQuery command and mapping rows with the
 * matching CrmMap function. Single-value lookups keep only the first row, and list lookups return
 * every mapped row.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Queries.CrmQuery;
using static Consumer.Services.Infra.RepositoriesCmd.Mapping.CrmMap;
using Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd;
using System;
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using CALVONO.Common;
using CampanhaAbstraction = Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class CrmCmdRepository : CmdRepositoryModel, ICrmCmdRepository
    {
        public CrmCmdRepository(IDbConnection connection) : base(connection) { }

        /// <summary>
        /// Returns the first mapped row, or the type's default when the query returns nothing; any
        /// extra rows are ignored.
        /// </summary>
        public ResumoCampanha SelecionarResumoCampanha(int codCampanha)
        {
            var sqlCmd = CreateSelecaoResumoCampanha(codCampanha);
            var data = ExecutarSelectInterno<ResumoCampanha>(sqlCmd, MapToResumoCampanha);
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Only the interval's Inicio and Termino reach the query builder, which decides how the
        /// bounds are applied.
        /// </summary>
        public InfoCampanhaEnvio SelecionarInfoCampanhaEnvio(Intervalo<DateTime> periodo)
        {
            var sqlCmd = CreateSelecaoInfoCampanhaEnvio(periodo.Inicio, periodo.Termino);
            var data = ExecutarSelectInterno(sqlCmd, MapToCampanhaEnvio);
            return data.FirstOrDefault();
        }

        /// <summary>
        /// Works like the send lookup: the same two interval bounds, and the first row or the
        /// default.
        /// </summary>
        public InfoCampanhaPedido SelecionarInfoCampanhaPedido(Intervalo<DateTime> periodo)
        {
            var sqlCmd = CreateSelecaoInfoCampanhaPedido(periodo.Inicio, periodo.Termino);
            var data = ExecutarSelectInterno(sqlCmd, MapToCampanhaPedido);
            return data.FirstOrDefault();
        }

        /// <summary>
        /// diasValidade is a byte, so the value passed to the query can only range from 0 to 255.
        /// </summary>
        public IEnumerable<InfoConversaoData> SelecionarConversaoPeriodo(DateTime inicioEm, byte diasValidade)
        {
            var sqlCmd = CreateSelecaoInfoCampanhaData(inicioEm, diasValidade);
            return ExecutarSelectInterno(sqlCmd, MapToCampanhaData);
        }

        /// <summary>
        /// Each row becomes an int/string pair; statusCampanha goes to the query builder unchanged.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> SelecionarCampanhaCliente(int codCliente, short[] statusCampanha)
        {
            var sqlCmd = CreateSelecaoCampanhaCliente(codCliente, statusCampanha);
            return ExecutarSelectInterno(sqlCmd, MapToCampanhaKV);
        }
    }
}
