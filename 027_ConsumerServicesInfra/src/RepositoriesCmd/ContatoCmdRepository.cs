/*
 * Runs contact lookups against the database: each public method either builds a command with
 * ContatoQuery and maps the rows with ContatoMap through the inherited ExecutarSelectInterno, or
 * returns an empty result without touching the database when the search key is blank.
 */
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class ContatoCmdRepository : CmdRepositoryModel, IContatoCmdRepository, IRepository
    {
        public ContatoCmdRepository(IDbConnection connection) : base(connection) { }

        public int? SelecionarProximoCodigo(int codAtual, string tipo)
        {
            ISqlCmd sqlCmd = ContatoQuery.CreateSelecaoProximoCodigo(codAtual, tipo);
            // FirstOrDefault on a sequence of int? gives null when the query returns no row, so
            // callers must treat null as "no next code".
            return ExecutarSelectInterno(sqlCmd, ContatoMap.MapProximoCodigo)
                .FirstOrDefault();
        }

        public IEnumerable<ClienteListagemItem> ListarClientes(ListagemClienteParam param)
        {
            var sqlCmd = ContatoQuery.CreateListagemClientes02(param);
            return ExecutarSelectInterno(sqlCmd, ContatoMap.MapClienteListagem);
        }

        public IEnumerable<int> ListarCodigosPorCnpjCpf(string cnpjCpf, int codigoDesconsiderar)
        {
            // Only null or empty skips the query here; a whitespace-only value still reaches the
            // database.
            if (string.IsNullOrEmpty(cnpjCpf)) return Enumerable.Empty<int>();

            var sqlCmd = ContatoQuery.CreateBuscaCodigosPorCnpjCpf(cnpjCpf, codigoDesconsiderar);
            return ExecutarSelectInterno(sqlCmd, ContatoMap.MapCodigo);
        }

        public IEnumerable<int> ListarCodigosPorTelefonePrincipal(string telefone, int codigoDesconsiderar)
        {
            // Sem dígitos não há casamento possível: short-circuita sem ir ao banco.
            var digitos = new string((telefone ?? "").Where(char.IsDigit).ToArray());
            if (string.IsNullOrEmpty(digitos)) return Enumerable.Empty<int>();

            // The digit check only decides whether to query; the original telefone string,
            // formatting included, is what goes into the command.
            var sqlCmd = ContatoQuery.CreateBuscaCodigosPorTelefonePrincipal(telefone, codigoDesconsiderar);
            return ExecutarSelectInterno(sqlCmd, ContatoMap.MapCodigo);
        }

        public IEnumerable<int> ListarCodigosPorEmail(string email, int codigoDesconsiderar)
        {
            // Unlike the CPF/CNPJ lookup, a whitespace-only email is also rejected without a
            // query.
            if (string.IsNullOrWhiteSpace(email)) return Enumerable.Empty<int>();

            var sqlCmd = ContatoQuery.CreateBuscaCodigosPorEmail(email, codigoDesconsiderar);
            return ExecutarSelectInterno(sqlCmd, ContatoMap.MapCodigo);
        }
    }
}
