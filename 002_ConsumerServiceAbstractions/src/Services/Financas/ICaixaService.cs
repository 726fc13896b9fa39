using Consumer.CommonObjects.Responses;
using System.Threading.Tasks;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    /// <summary>
    /// Contract for the cash register: opening, closing, operations and movement history.
    /// </summary>
    public interface ICaixaService
    {
        /// <summary>
        /// Returns the code of the created operation within the given register.
        /// </summary>
        SingleResponse<int> CriarOperacao(int codCaixa, CriacaoOperacaoParam param);
        ListResponse<FornecedorItem> ListarFornecedores();

        /// <summary>
        /// Pesquisa o caixa aberto de um determinado usuário
        /// </summary>
        /// <param name="codUsuario">código do usuário</param>
        /// <returns>Código do caixa localizado</returns>
        SingleResponse<int?> PesquisarCaixaAberto(int codUsuario);

        /// <summary>
        /// Seleciona a operação do caixa
        /// </summary>
        /// <param name="codOperacao">Código da operação</param>
        /// <returns>Dto preenchido com a operação</returns>
        SingleResponse<CaixaOperacaoDto> PesquisaOperacaoCaixa(int codOperacao);

        /// <summary>
        /// Verifica se o usuário que esta sendo excluido está vinculado ao caixa
        /// </summary>
        /// <param name="value">Valor a ser excluido</param>
        /// <param name="codigoUsuario">Código do usuário</param>
        /// <returns>Mensagem de execução da consulta</returns>
        IExecutionResponse ValidarExclusaoUsuario(int value, int codigoUsuario);

        /// <summary>
        /// Carrega um caixa
        /// </summary>
        /// <param name="codCaixa">Código do caixa</param>
        /// <returns>Dados do caixa</returns>
        Task<CAIXA> SelecionarAsync(int codCaixa);

        /// <summary>
        /// Synchronous lookup returning a DTO, unlike SelecionarAsync which returns the entity.
        /// </summary>
        SingleResponse<CaixaDto> Selecionar(int codCaixa);
        SingleResponse<CaixaDto> SelecionarAberto(int codUsuario);

        IExecutionResponse Abrir(AberturaCaixaParam param);
        /// <summary>
        /// The informed final balance is optional and kept separate from the computed final
        /// balance.
        /// </summary>
        IExecutionResponse Fechar(int codCaixa, decimal saldoFinal, decimal? saldoFinalInformado = null);
        /// <summary>
        /// Count of orders still open, taken without a register code.
        /// </summary>
        SingleResponse<int> ContarPedidosAbertos();

        IExecutionResponse Alterar(int codCaixa, decimal saldoInicial, string observacao);

        ListResponse<MovimentacaoCaixaItem> ListarMovimentacao(int codCaixa);
        ListResponse<CaixaHistoricoItem> ListarHistorico(CaixaHistoricoFiltroParam filtro);
        ListResponse<UsuarioSimpleItem> ListarUsuarios();
        IExecutionResponse ExcluirOperacao(int codOperacao);
        /// <summary>
        /// Total discounts granted within one register.
        /// </summary>
        SingleResponse<decimal> SomarDescontosPorCaixa(int codCaixa);
    }
}
