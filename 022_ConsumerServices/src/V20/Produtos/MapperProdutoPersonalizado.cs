/*
 * Converts between the stored custom-product entity and its service models: reading maps the
 * entity generically, while writing copies only the description onto an existing entity.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperProdutoPersonalizado
    {
        public static ProdutoPersonalizadoInfo Map(this PRODUTOPERSONALIZADO source)
        {
            return source.MapObject<ProdutoPersonalizadoInfo>();
        }

        public static void Map(this ProdutoPersonalizadoDto source, PRODUTOPERSONALIZADO dest)
        {
            // Only the description is written, so every other field of the target entity keeps its
            // current value.
            dest.DESCRICAO = source.Descricao;
        }
    }
}
