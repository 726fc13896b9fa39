/*
 * Builds the sync record for a size type, parsing its stored GUID string with Guid.Parse, which
 * throws on a malformed value.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.V20.Produtos.Mappers
{
    public static class MapperSizeTypeSync
    {
        public static SizeTypeSyncInfo MapToSizeTypeSyncInfo(this PRODUTOPERSONALIZADO source)
        {
            return new SizeTypeSyncInfo
            {
                Guid = Guid.Parse(source.CODIGOGUID),
                Codigo = source.CODIGO,
                Nome = source.DESCRICAO
            };
        }
    }
}
