using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Monta a visão da campanha inteira antes de enviar o template para a Meta:
    /// itens da análise do texto, imagem de cabeçalho, botão do cupom e
    /// cardápio configurado.
    /// </summary>
    public static class ValidadorCampanhaTemplateMeta
    {
        public const string ElementoImagem = "Cabeçalho com imagem";
        public const string ElementoCupom = "Botão copiar código";

        public static IReadOnlyList<ItemAnaliseTemplate> Validar(AnaliseTemplateMeta analise, ArquivoImagemCabecalho imagem,
                                                                 string codigoCupom, bool cardapioConfigurado)
        {
            // The items are copied, so analise.Itens is left unchanged. Extra checks are appended
            // after the text analysis items, in the order image, coupon, menu.
            List<ItemAnaliseTemplate> itens = new List<ItemAnaliseTemplate>(analise.Itens);

            if (analise.ExigeImagemCabecalho)
            {
                itens.Add(ImagemCabecalhoMeta.Avaliar(imagem, ElementoImagem));
            }

            if (analise.ExigeCupom)
            {
                itens.Add(CupomTemplateMeta.Avaliar(codigoCupom, ElementoCupom));
            }

            // Using the menu link without a configured menu is an Erro, so PermiteContinuar blocks
            // the campaign.
            if (analise.UsaLinkCardapio && !cardapioConfigurado)
            {
                itens.Add(ItemAnaliseTemplate.Erro("{{linkcardapio}}",
                    "Configure o cardápio MeldaNia: sem ele a campanha não pode ser criada."));
            }

            return itens;
        }
    }
}
