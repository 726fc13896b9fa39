using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Maps the message queue (FILAMENSAGEM) to and from its models, by property name.
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Copies the new message's fields onto the entity; ID, INSERIDAEM and NUMERORETIRADA set by
        /// the service have no counterpart in the DTO and stay as they are.
        /// </summary>
        public static void Map(NovaMensagemDto source, FILAMENSAGEM dest)
        {
            source.CopyPropertiesTo(dest);
        }

        public static MensagemInfo Map(FILAMENSAGEM source)
        {
            return source.MapObject<MensagemInfo>();
        }

        public static MensagemFila MapFila(FILAMENSAGEM source)
        {
            return source.MapObject<MensagemFila>();
        }
    }
}
