/*
 * Maps an ETIQUETAS row to a CategoriaViewModel.
 */
using Consumer.ServiceAbstractions.Services.Produtos.CategoriaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public static class Mapper
    {
        /// <summary>
        /// MapObject copies the matching members first, then Nome is set from DESCRICAO.
        /// </summary>
        public static CategoriaViewModel Map(this ETIQUETAS source)
        {
            var model = source.MapObject<CategoriaViewModel>();

            model.Nome = source.DESCRICAO;

            return model;
        }
    }
}
