using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.CupomModels;

namespace Consumer.ServiceAbstractions.Services.Cupons
{
    /// <summary>
    /// Contract for discount coupons, their schedules and display schedules; coupon code 0 means a
    /// coupon not yet saved.
    /// </summary>
    public interface ICupomService
    {
        /// <summary>
        /// Carrega as informações do Cupom com base no código informado
        /// </summary>
        /// <param name="codCupom"></param>
        /// <returns></returns>
        SingleResponse<CupomModel> Selecionar(int codCupom);

        /// <summary>
        /// Carrega as informações da Agenda do cupom com base no código informado
        /// </summary>
        /// <param name="codCupom"></param>
        /// <returns></returns>
        ListResponse<CupomAgendaModel> ListarAgenda(int codCupom);

        /// <summary>
        /// Carrega as informações da Agenda de Exibição do cupom com base no código informado
        /// </summary>
        /// <param name="codCupom"></param>
        /// <returns></returns>
        ListResponse<CupomAgendaExibicaoModel> ListarAgendaExibicao(int codCupom);

        /// <summary>
        /// Valida se um nome de cupom é válido
        /// </summary>
        /// <param name="codCupom">Código do cupom sendo validado, caso seja novo insira 0.</param>
        /// <param name="nome">Nome do cupom que esta sendo validado</param>
        /// <param name="origem">Origem do cupom</param>
        /// <returns></returns>
        SingleResponse<bool> ValidarNome(int codCupom, string nome, string origem);

        /// <summary>
        /// Salva os dados do cupom
        /// <para>
        /// Obs.: Caso código do cupom for 0 será realizado um insert, caso seja > 0 será realizado um update!
        /// </para>
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SingleResponse<CupomModel> Salvar(CupomModel dto);

        /// <summary>
        /// Salva os dados da agenda do cupom
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SingleResponse<CupomAgendaModel> SalvarAgenda(CupomAgendaModel dto);

        /// <summary>
        /// Exclui os dados do cupom
        /// </summary>
        /// <param name="codCupom"></param>
        /// <returns></returns>
        IExecutionResponse Excluir(int codCupom);

        /// <summary>
        /// Exclui os dados da agenda do cupom
        /// </summary>
        /// <param name="codCupomAgenda"></param>
        /// <returns></returns>
        IExecutionResponse ExcluirAgenda(int codCupomAgenda);
    }
}
