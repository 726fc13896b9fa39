using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperNotificacao
    {
        /// <summary>
        /// Copies the new notification onto the entity by property name; the service sets
        /// INSERIDAEM afterwards.
        /// </summary>
        public static void Map(this NovaNotificacaoInfo source, NOTIFICACAO dest)
        {
            source.CopyPropertiesTo(dest);
        }

        public static NotificacaoInfo Map(this NOTIFICACAO source)
        {
            return source.MapObject<NotificacaoInfo>();
        }
    }
}
