using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// Contact queries for navigation, lightweight listings and the lookups used to merge customer
    /// records.
    /// </summary>
    public interface IContatoCmdRepository : IRepository
    {
        /// <summary>
        /// Localiza o proximo código cadastrado  (nawgação / índice de mesas)
        /// </summary>
        /// <param name="codAtual">Código de referência</param>
        /// <param name="tipo">TIPOCONTATO</param>
        int? SelecionarProximoCodigo(int codAtual, string tipo);

        /// <summary>
        /// Lista os clientes para uso inicial em componentes, não é preenchida a coleção de cadastros, recurso
        /// para manter o resultado pequeno.
        /// <para>NÃO USE PARA AS TELAS E/OU ATUALIZAÇÕES/AÇÕES NOS CADASTROS!</para>
        /// </summary>
        /// <param name="param">Parametros com os filtros a serem utilizados</param>
        IEnumerable<ClienteListagemItem> ListarClientes(ListagemClienteParam param);

        /// <summary>
        /// Listar os codigos para unificacao do cliente
        /// </summary>
        /// <param name="cnpjCpf">Parametro de pesquisa</param>
        /// <param name="codigoDesconsiderar">Código a ser desconsiderado (já existe no xml deve ser localizada apenas novos cadastros)</param>
        IEnumerable<int> ListarCodigosPorCnpjCpf(string cnpjCpf, int codigoDesconsiderar);

        /// <summary>
        /// Listar os codigos para unificacao do cliente
        /// </summary>
        /// <param name="telefone">Parametro de pesquisa</param>
        /// <param name="codigoDesconsiderar">Código a ser desconsiderado (já existe no xml deve ser localizada apenas novos cadastros)</param>
        IEnumerable<int> ListarCodigosPorTelefonePrincipal(string telefone, int codigoDesconsiderar);

        /// <summary>
        /// Listar os codigos para unificacao do cliente
        /// </summary>
        /// <param name="email">Parametro de pesquisa</param>
        /// <param name="codigoDesconsiderar">Código a ser desconsiderado (já existe no xml deve ser localizada apenas novos cadastros)</param>
        IEnumerable<int> ListarCodigosPorEmail(string email, int codigoDesconsiderar);
    }
}
