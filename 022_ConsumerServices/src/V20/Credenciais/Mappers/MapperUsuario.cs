/*
 * Converts USUARIOS entities into user view models through MapObject and then fills the name from
 * the linked contact. It also copies a view model back onto an entity through CopyPropertiesTo.
 */
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Credenciais.Mappers
{
    public static class MapperUsuario
    {
        public static UsuarioViewModel Map(this USUARIOS source)
        {
            var mapped = source.MapObject<UsuarioViewModel>();
            // A user with no CONTATOS gets an empty Nome rather than null, and CodigoContato is
            // then set directly from CODIGOCONTATO.
            mapped.Nome = source.CONTATOS?.NOME??"";
            mapped.CodigoContato = source.CODIGOCONTATO;
            return mapped;
        }
        
        public static void Map(this UsuarioViewModel source, USUARIOS dest)
        {
            source.CopyPropertiesTo(dest);
        }
        
        public static UsuarioInfoViewModel MapToUsuarioInfoViewModel(this USUARIOS source)
        {
            var mapped = source.MapObject<UsuarioInfoViewModel>();
            // Uses the same empty-name fallback, but CodigoContato is not set explicitly in this
            // model.
            mapped.Nome = source.CONTATOS?.NOME??"";
            
            return mapped;
        }
        
    }
}
