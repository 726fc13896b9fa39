/*
 * Connects queue request objects to FILASINCRONIZACAO rows, and rows to MensagemInfo, through
 * generic property-copying helpers.
 */
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Geral.Mappers;

public static class MapperFilaSincronizacao
{
    public static void Map(this RegistroBase source, FILASINCRONIZACAO dest)
    {
        // FilaSincronizacaoService then sets CODIGOORIGEM, DADOSALTERACAO, CRIADOEM and OPERACAO,
        // replacing whatever this copied.
        source.CopyPropertiesTo(dest);
    }

    public static MensagemInfo MapToMensagemInfo(this FILASINCRONIZACAO source)
    {
        return source.MapObject<MensagemInfo>();
    }
}
