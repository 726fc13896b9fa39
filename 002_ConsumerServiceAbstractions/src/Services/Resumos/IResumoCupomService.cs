using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Resumos
{
    public interface IResumoCupomService
    {
        /// <summary>
        /// Gathers everything the bill receipt prints for one order.
        /// </summary>
        SingleResponse<ResumoContaInfo> CriarResumoConta(int codPedido, ResumoContaParam param);

        /// <summary>
        /// Checks a gathered summary before it is printed.
        /// </summary>
        IExecutionResponse ValidarResumoConta(ResumoContaInfo resumo);
    }
}
