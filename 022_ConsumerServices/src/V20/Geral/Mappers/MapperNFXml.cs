/*
 * Turns an NFXML entity into either an NFXml or an NFXmlInfo model. Both use the same MapObject
 * call, and only the target type differs.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperNFXml
    {
        public static NFXml MapNFXml(this NFXML source)
        {
            return source.MapObject<NFXml>();
        }

        public static NFXmlInfo MapNFXmlInfo(this NFXML source)
        {
            // What NFXmlInfo receives depends only on MapObject and on the shape of that type.
            return source.MapObject<NFXmlInfo>();
        }
    }
}
