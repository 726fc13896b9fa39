/*
 * Maps CANALENVIO rows to a model, to a DTO and to a short code/name pair. Map and MapDto hand the
 * field matching to the generic MapObject helper, so their results depend on that helper rather
 * than on fields listed here.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Crm.CanalEnvio;
using static CALVONO.Common.Extensions.StringExtensions;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Crm.Mappers
{
    public static class MapperCanalEnvio
    {
        public static CanalEnvioModel Map(this CANALENVIO source)
        {
            return source.MapObject<CanalEnvioModel>();
        }

        public static KeyValuePair<short, string> MapKV(this CANALENVIO source)
        {
            return new KeyValuePair<short, string>(source.CODIGO, source.NOME);
        }

        public static CanalEnvioDto MapDto(this CANALENVIO source)
        {
            return source.MapObject<CanalEnvioDto>();
        }
    }
}
