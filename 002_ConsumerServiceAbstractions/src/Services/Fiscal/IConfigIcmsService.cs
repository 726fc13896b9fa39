/*
 * Declares ICMS configuration operations. CriarPadrao returns a dto without a response wrapper,
 * and CopiarConfiguracaoProduto takes a product code and a base dto. Others check name
 * availability, validate, save and delete. ListarAvisosAliquotasIbsCbs returns warning strings for
 * a reference year. Selecionar takes an int code, while Excluir and VerificarNomeDisponivel take
 * short codes.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal.ConfigIcmsModels;

namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    public interface IConfigIcmsService
    {
        ConfigIcmsDto CriarPadrao();
        SingleResponse<ConfigIcmsDto> CopiarConfiguracaoProduto(int codProduto, ConfigIcmsDto configBase);
        SingleResponse<ConfigIcmsDto> Selecionar(int codigo);
        SingleResponse<ConfigIcmsDto> SelecionarProduto(int codProduto);
        SingleResponse<bool> VerificarNomeDisponivel(string nome, short codigo);
        SingleResponse<int?> Salvar(ConfigIcmsDto dto);
        IExecutionResponse Validar(ConfigIcmsDto dto);
        ListResponse<string> ListarAvisosAliquotasIbsCbs(ConfigIcmsDto dto, int anoReferencia);
        IExecutionResponse Excluir(short codigo);
    }
}
