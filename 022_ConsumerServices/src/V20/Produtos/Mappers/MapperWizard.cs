/*
 * Converts WIZARD rows, which attach a question to a product detail, into models for listing,
 * linking and copying questions. It also copies an edited model back onto an existing entity.
 */
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos.Mappers
{
    public static class MapperWizard
    {
        public static AssistenteModel Map(this WIZARD source)
        {
            var obj = source.MapObject<AssistenteModel>();
            obj.CodigoPergunta = source.CODIGOWIZARDPERGUNTA;
            return obj;
        }

        /// <summary>
        /// CopyPropertiesTo writes the model's values onto the entity passed in, so the caller
        /// keeps ownership of that tracked entity.
        /// </summary>
        public static void Map(this AssistenteModel source, WIZARD dest)
        {
            source.CopyPropertiesTo(dest);
        }

        public static VinculoPerguntaModel MapToVinculoModel(this WIZARD source)
        {
            var obj = new VinculoPerguntaModel();
            obj.CodigoWizard = source.CODIGO;
            obj.CodigoProdutoDetalhe = source.CODIGOPRODUTODETALHE;
            obj.NomeProduto = source.PRODUTODETALHEWIZARD.PRODUTODETALHE.NomeExtendidoTamanho;
            return obj;
        }

        /// <summary>
        /// The description, type and option text come from the question summary built by
        /// MapToListaModel in MapperWizardPergunta.
        /// </summary>
        public static PerguntaVinculadaModel MapToVinculadaModel(this WIZARD source)
        {
            var pergunta = source.WIZARDPERGUNTAS.MapToListaModel();

            var obj = new PerguntaVinculadaModel();
            obj.CodigoProdutoDetalhe = source.CODIGOPRODUTODETALHE;
            obj.CodigoWizard = source.CODIGO;
            obj.CodigoPergunta = source.CODIGOWIZARDPERGUNTA;
            obj.Ordem = source.ORDEM;
            obj.Descricao = pergunta.Descricao;
            obj.CodigoTipo = pergunta.CodigoTipo;
            obj.Opcoes = pergunta.Opcoes;
            return obj;
        }

        public static PerguntaCopiaItemModel MapToCopiaItemModel(this WIZARD source)
        {
            var obj = new PerguntaCopiaItemModel();
            obj.CodigoPergunta = source.CODIGOWIZARDPERGUNTA;
            obj.Descricao = source.WIZARDPERGUNTAS.DESCRICAO;
            return obj;
        }

        /// <summary>
        /// Disponivel turns false as soon as the detail has a DATADELETE.
        /// </summary>
        public static TamanhoCopiaModel MapToTamanhoCopiaModel(this PRODUTODETALHE source)
        {
            var obj = new TamanhoCopiaModel();
            obj.CodigoProdutoDetalhe = source.CODIGO;
            obj.Tamanho = source.TamanhoComSigla;
            obj.Disponivel = !source.DATADELETE.HasValue;
            return obj;
        }
    }
}
