using System;
using System.Linq;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;

namespace Consumer.Services.V20.Promocoes
{
    public static class Mapper
    {
        public static PromocaoAtiva Map(PROMOCAOPRODUTODETALHE source)
        {
            return new PromocaoAtiva
            {
                Codigo = source.CODIGOPROMOCAO,
                TipoPromo = MapTipo(source.TIPO),
                ValorQtdPromocional = source.VALORQTDPROMOCIONAL
            };
        }

        /// <summary>
        /// The promotion itself carries no type; it is read from its first live product detail,
        /// and the caller sets the promotional quantity.
        /// </summary>
        public static PromocaoAtiva Map(PROMOCAO source)
        {
            return new PromocaoAtiva
            {
                Codigo = source.CODIGO,
                TipoPromo = MapTipo(source.PROMOCAOPRODUTODETALHE?.FirstOrDefault(r => r.DATADELETE == null)?.TIPO)
            };
        }

        public static ProdutoPromocaoVigente MapProdutoPromocaoVigente(PROMOCAOPRODUTODETALHE source)
        {
            return new ProdutoPromocaoVigente
            {
                CodigoProdutoDetalhe = source.CODIGOPRODUTODETALHE,
                CodigoPromocao = source.CODIGOPROMOCAO,
                TipoPromo = MapTipo(source.TIPO),
                ValorQtdPromocional = source.VALORQTDPROMOCIONAL
            };
        }

        /// <summary>
        /// TIPO holds the type's description ("Desconto", "Item Grátis"…); the name is accepted too.
        /// </summary>
        private static TiposPromocao MapTipo(string tipo)
        {
            var valores = Enum.GetValues(typeof(TiposPromocao)).Cast<TiposPromocao>();
            return valores.FirstOrDefault(t => string.Equals(t.GetDescription(), tipo, StringComparison.OrdinalIgnoreCase)
                                            || string.Equals(t.ToString(), tipo, StringComparison.OrdinalIgnoreCase));
        }
    }
}
