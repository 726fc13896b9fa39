/*
 * Maps a CONFIGESTACAO entity to a ParametroEstacaoValor through the generic MapObject extension,
 * with no field handled by hand.
 */
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Configuracoes.Mappers;

public static class MapperConfigEstacao
{
    public static ParametroEstacaoValor MapParametroEstacaoValor(this CONFIGESTACAO source)
    {
        return source.MapObject<ParametroEstacaoValor>();
    }
}
