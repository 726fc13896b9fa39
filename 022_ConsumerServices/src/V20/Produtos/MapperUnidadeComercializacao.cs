/*
 * Converts a commercialization-unit entity into its DTO through the generic MapObject conversion,
 * with nothing adjusted afterwards.
 */
using Consumer.ServiceAbstractions.Services.Produtos.UnidadeComercializacao;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperUnidadeComercializacao
    {
        public static UnidadeComercializacaoDto Map(this UNIDADECOMERCIALIZACAO source) =>
            source.MapObject<UnidadeComercializacaoDto>();
    }
}
