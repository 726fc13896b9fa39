/*
 * Turns ESTACAO rows into EstacaoModel through the generic MapObject helper, or into a code/name
 * pair.
 */
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Geral.EstacaoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperEstacao
    {
        public static EstacaoModel Map(this ESTACAO source)
        {
            return source.MapObject<EstacaoModel>();
        }

        public static KeyValuePair<short, string> MapKV(this ESTACAO source)
        {
            // Keys the pair by the short CODIGO with NOME as its value.
            var dest = new KeyValuePair<short, string>(source.CODIGO, source.NOME);
            return dest;
        }
    }
}
