/*
 * Converts combo items and their options between entities and DTOs. Entity-to-DTO methods start
 * from a generic MapObject copy, then set Excluido from whether DATADELETE holds a date.
 * DTO-to-entity methods overwrite only the listed fields of an existing entity, leaving its key
 * and other columns untouched.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperCombo
    {
        public static ComboItemDto Map(this COMBOITEM source)
        {
            ComboItemDto dest = source.MapObject<ComboItemDto>();

            dest.Excluido = source.DATADELETE.HasValue;

            return dest;
        }

        public static void Map(this ComboItemDto source, COMBOITEM dest)
        {
            dest.CODIGOGUID = source.CodigoGuid;
            dest.NOME = source.Nome;
            dest.OBRIGATORIO = source.Obrigatorio;
        }

        public static ComboItemOpcaoDto Map(this COMBOITEMOPCAO source)
        {
            ComboItemOpcaoDto dest = source.MapObject<ComboItemOpcaoDto>();

            dest.Excluido = source.DATADELETE.HasValue;
            // Needs the PRODUTODETALHE navigation loaded; if it is null this throws
            // NullReferenceException.
            dest.NomeProdutoDetalheExtendido = source.PRODUTODETALHE.NomeExtendido;

            return dest;
        }

        public static void Map(this ComboItemOpcaoDto source, COMBOITEMOPCAO dest)
        {
            dest.CODIGOPRODUTODETALHE = source.CodigoProdutoDetalhe;
            dest.QUANTIDADE = source.Quantidade;
            dest.PRECONOCOMBO = source.PrecoNoCombo;
            dest.CODIGOGUID = source.CodigoGuid;
        }
    }
}
