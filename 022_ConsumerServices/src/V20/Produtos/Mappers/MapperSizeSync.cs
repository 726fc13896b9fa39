/*
 * Builds the sync record for a product size. The stored GUID strings are parsed with Guid.Parse,
 * which throws FormatException on a malformed value.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.V20.Produtos.Mappers
{
    public static class MapperSizeSync
    {
        public static SizeSyncInfo MapToSizeSyncInfo(this PRODUTOTAMANHO source)
        {
            // Sigla keeps at most its first three characters, so "ABCDE" becomes "ABC"; a null,
            // empty or shorter value is passed through unchanged.
            return new SizeSyncInfo
            {
                Guid = Guid.Parse(source.CODIGOGUID),
                Codigo = source.CODIGO,
                Nome = source.DESCRICAO,
                Sigla = string.IsNullOrEmpty(source.SIGLA) || source.SIGLA.Length <= 3 ? source.SIGLA : source.SIGLA.Substring(0, 3),
                TipoTamanhoGuid = Guid.Parse(source.PRODUTOPERSONALIZADO.CODIGOGUID),
                QtdMaximaPartes = source.QTDMAXIMAPARTES,
            };
        }
    }
}
