/*
 * Converts between the CONFIGICMS entity and ConfigIcmsDto in both directions as extension
 * methods: one returns a new DTO, the other writes a DTO's values into an entity the caller
 * supplies.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.ConfigIcmsModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Fiscal
{
    public static class MapperConfigIcms
    {
        public static ConfigIcmsDto Map(this CONFIGICMS source)
        {
            return source.MapObject<ConfigIcmsDto>();
        }

        public static void Map(this ConfigIcmsDto source, CONFIGICMS dest)
        {
            // Writes into the caller's dest rather than returning a new object, so an entity that
            // is already loaded can be updated in place.
            source.CopyPropertiesTo(dest);
        }
    }
}
