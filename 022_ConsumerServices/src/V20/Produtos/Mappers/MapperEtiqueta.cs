/*
 * Copies label data from the DTO into the entity, and from the entity into the model or its code.
 */
using Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels;

namespace Consumer.Services.V20.Produtos.Mappers
{
    public static class MapperEtiqueta
    {
        /// <summary>
        /// Writes code, description and type into an existing entity and leaves ORDEM untouched, so
        /// the stored order is kept.
        /// </summary>
        public static void Map(this EtiquetaDto source, CALVONO.Consumer.Data.Entities.ETIQUETAS dest)
        {
            dest.CODIGO = source.Codigo;
            dest.DESCRICAO = source.Descricao;
            dest.TIPO = source.Tipo;
        }

        public static EtiquetaModel MapToModel(this CALVONO.Consumer.Data.Entities.ETIQUETAS source)
        {
            var obj = new EtiquetaModel();
            obj.Codigo = source.CODIGO;
            obj.Descricao = source.DESCRICAO;
            obj.Tipo = source.TIPO;
            obj.Ordem = source.ORDEM;
            return obj;
        }

        /// <summary>
        /// Projection used when only the label codes are needed.
        /// </summary>
        public static int MapToCodigo(this CALVONO.Consumer.Data.Entities.ETIQUETAS source)
        {
            return source.CODIGO;
        }
    }
}
