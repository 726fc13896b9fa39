/*
 * Declares CRM segment operations (listing, key-value listing, selecting, saving and deleting) and
 * the same kind of operations on configuration entries that belong to a segment. Segment codes are
 * short and configuration codes are int, so the two overload families of SelecionarConfig are told
 * apart by parameter types.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Segmentos;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Crm
{
    public interface ICrmSegmentoService
    {
        ListResponse<SegmentoModel> Listar();
        ListResponse<KeyValuePair<short, string>> ListarChaveValor();
        SingleResponse<SegmentoDto> Selecionar(short codSegmento);
        SingleResponse<short?> Salvar(SegmentoDto dto);
        IExecutionResponse Excluir(short codSegmento);

        ListResponse<SegmentoConfigModel> ListarConfig(short codSegmento);
        SingleResponse<SegmentoConfigDto> SelecionarConfig(int codSegmentoConfig);
        SingleResponse<SegmentoConfigDto> SelecionarConfig(short codSegmento, string nomeParametro);
        /// <summary>
        /// This overload also lets the caller pass the filter operator used when matching
        /// nomeParametro.
        /// </summary>
        SingleResponse<SegmentoConfigDto> SelecionarConfig(short codSegmento, string nomeParametro, Abstractions.Data.Filters.FilterOperators filerOp);
        SingleResponse<int?> SalvarConfig(SegmentoConfigDto dto);
        IExecutionResponse ExcluirConfig(int codSegmentoConfig);
    }
}
