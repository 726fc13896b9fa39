/*
 * Converts between the CONTATOS entity and the contact models. Entities go to info or detail
 * models through MapObject, and models go back onto entities through CopyPropertiesTo. The DTO
 * paths then set fields the copy does not decide, such as the code, the insert date, DATADELETE
 * and a default for ARQUIVARFIADO.
 */
using System;
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using ContatoEntity = CALVONO.Consumer.Data.Entities.CONTATOS;

namespace Consumer.Services.V20.Credenciais.Mappers
{
    public static class MapperContato
    {
        
        public static ContatoInfo Map(this ContatoEntity source)
        {
            return source.MapObject<ContatoInfo>();  
        }
        
        public static void Map(this ContatoInfo source, ContatoEntity dest)
        {
            source.CopyPropertiesTo(dest);
        }
        
        public static ContatoDetalheModel MapToDetalhe(this ContatoEntity source)
        {
            return source.MapObject<ContatoDetalheModel>();  
        }

        public static ContatoEntity MapToEntity(this ContatoDto source)
        {
            var entity = new ContatoEntity();
            source.CopyPropertiesTo(entity);
            // CODIGO is reset to 0 whatever the DTO held, and DATAINSERT gets today's date with no
            // time part.
            entity.CODIGO = 0;
            entity.DATAINSERT = DateTime.Today;
            // An empty or null ARQUIVARFIADO after the copy defaults to OpcoesSN.Nao, while a
            // value that came from the DTO is kept.
            if (string.IsNullOrEmpty(entity.ARQUIVARFIADO))
            {
                entity.ARQUIVARFIADO = OpcoesSN.Nao;
            }
            return entity;
        }

        public static void ApplyTo(this ContatoDto source, ContatoEntity dest)
        {
            source.CopyPropertiesTo(dest);
            // Applying a DTO to an existing entity always clears DATADELETE. Unlike MapToEntity,
            // it neither resets CODIGO nor sets DATAINSERT.
            dest.DATADELETE = null;
            if (string.IsNullOrEmpty(dest.ARQUIVARFIADO))
            {
                dest.ARQUIVARFIADO = OpcoesSN.Nao;
            }
        }
    }
}
