/*
 * Maps wizard questions between entities, models and the registration DTO. MapToListaModel
 * summarises a question: its first active option decides whether the options are observations or
 * products, and then the text of the matching active options is joined.
 */
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos.Mappers
{
    public static class MapperWizardPergunta
    {
        public static PerguntaModel Map(this WIZARDPERGUNTAS source)
        {
            var obj = source.MapObject<PerguntaModel>();
            obj.Cor = source.ColorName;
            return obj;
        }

        public static void Map(this PerguntaModel source, WIZARDPERGUNTAS dest)
        {
            source.CopyPropertiesTo(dest);
        }

        /// <summary>
        /// The description is trimmed, and a null description stays null. Only these five fields
        /// are written.
        /// </summary>
        public static void Map(this PerguntaCadastroDto source, WIZARDPERGUNTAS dest)
        {
            dest.DESCRICAO = source.Descricao?.Trim();
            dest.QTDRESPOSTASMIN = source.QtdRespostasMin;
            dest.QTDRESPOSTASMAX = source.QtdRespostasMax;
            dest.QTDITENSMIN = source.QtdItensMin;
            dest.QTDITENSMAX = source.QtdItensMax;
        }

        public static PerguntaListaModel MapToListaModel(this WIZARDPERGUNTAS source)
        {
            // The active option with the lowest CODIGO decides what kind of options the question
            // holds.
            var primeiraOpcao = source.WIZARDOPCOES.Where(w => !w.DATADELETE.HasValue).OrderBy(o => o.CODIGO).FirstOrDefault();

            // Null when there are no active options. 0 when the first option has no product
            // detail, meaning it is an observation. Otherwise it is the product type code of that
            // option's product.
            int? codigoTipoOpcao = primeiraOpcao == null ? (int?)null : (primeiraOpcao.CODIGOPRODUTODETALHE == null ? 0 : primeiraOpcao.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO);

            // Verificar aqui se as opções são de produtos ou de observações
            string opcoes = null;
            // Only options of the same kind as the first are listed, ordered by CODIGO and joined
            // with ", ", so observations "A" and "B" give "A, B". With no active options, Opcoes
            // stays null.
            if (codigoTipoOpcao == 0)
            {
                opcoes = string.Join(", ", source.WIZARDOPCOES.Where(w => !w.DATADELETE.HasValue && !w.CODIGOPRODUTODETALHE.HasValue).OrderBy(o => o.CODIGO).Select(s => s.OBSERVACAO));
            }
            else if (codigoTipoOpcao > 0)
            {
                opcoes = string.Join(", ", source.WIZARDOPCOES.Where(w => !w.DATADELETE.HasValue && w.CODIGOPRODUTODETALHE.HasValue).OrderBy(o => o.CODIGO).Select(s => s.PRODUTODETALHE.NomeExtendidoTamanho));
            }

            var obj = new PerguntaListaModel();
            obj.Codigo = source.CODIGO;
            obj.Descricao = source.DESCRICAO;
            obj.CodigoTipo = codigoTipoOpcao;
            obj.Opcoes = opcoes;

            return obj;
        }

    }
}
