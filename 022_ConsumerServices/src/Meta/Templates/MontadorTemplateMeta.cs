/*
 * Turns a creation-screen draft into a Meta template creation request that uses named parameters.
 * Montar is the single entry point and adds components in a fixed order: image header, body,
 * footer, then buttons. It needs the header_handle from an earlier sample upload whenever the
 * draft includes an image. Body example values come from the campaign variable catalogue. For the
 * menu-link variable, the draft's own link replaces the catalogue sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using MetaCloud.Api.Models.Request;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Monta o payload de criação do template na Meta a partir do rascunho da
    /// tela. Variáveis viram nomeadas ({{primeironome}}) com exemplo por nome;
    /// o header_handle entra no exemplo do cabeçalho; e o botão do cupom vira
    /// copy code com o código de exemplo cadastrado.
    /// </summary>
    public static class MontadorTemplateMeta
    {
        public const string TextoBotaoCardapio = "Peça pelo nosso cardápio";

        public static CreateTemplateRequest Montar(RascunhoTemplateMeta rascunho, string headerHandle)
        {
            // The handle is checked before anything is built, so an image draft without a handle
            // fails with ArgumentException instead of producing a header whose example is empty.
            if (rascunho.IncluirImagem && string.IsNullOrEmpty(headerHandle))
            {
                throw new ArgumentException("Template com imagem exige o header_handle do upload da amostra.", nameof(headerHandle));
            }

            CreateTemplateRequest request = new CreateTemplateRequest
            {
                Name = rascunho.NomeTecnico,
                Language = "pt_BR",
                Category = "MARKETING",
                ParameterFormat = "NAMED"
            };

            if (rascunho.IncluirImagem)
            {
                request.Components.Add(MontarCabecalhoImagem(headerHandle));
            }

            // The body is always added. MontarCorpo calls Trim on Corpo, so a null body throws
            // NullReferenceException.
            request.Components.Add(MontarCorpo(rascunho));

            // A blank or whitespace-only footer is left out instead of being sent as an empty
            // FOOTER.
            if (!string.IsNullOrWhiteSpace(rascunho.Rodape))
            {
                request.Components.Add(new CreateTemplateComponent
                {
                    Type = "FOOTER",
                    Text = rascunho.Rodape.Trim()
                });
            }

            // BUTTONS is added only when at least one button was chosen, and the coupon button
            // comes before the menu button.
            List<CreateTemplateButton> botoes = MontarBotoes(rascunho);
            if (botoes.Count > 0)
            {
                request.Components.Add(new CreateTemplateComponent
                {
                    Type = "BUTTONS",
                    Buttons = botoes
                });
            }

            return request;
        }

        /// <summary>
        /// format IMAGE com o exemplo do cabeçalho (o header_handle da amostra).
        /// </summary>
        private static CreateTemplateComponent MontarCabecalhoImagem(string headerHandle)
        {
            return new CreateTemplateComponent
            {
                Type = "HEADER",
                Format = "IMAGE",
                Example = new CreateTemplateExample
                {
                    HeaderHandle = new List<string> { headerHandle }
                }
            };
        }

        private static CreateTemplateComponent MontarCorpo(RascunhoTemplateMeta rascunho)
        {
            string texto = rascunho.Corpo.Trim();
            // Each variable name is kept once, so a body such as "Oi {{primeironome}},
            // {{primeironome}}" yields a single example entry.
            List<NamedParameterExample> exemplos = VariavelTemplateMeta.Encontrar(texto)
                .Select(o => o.Nome)
                .Distinct()
                .Select(nome => new NamedParameterExample
                {
                    ParamName = nome,
                    Example = AmostraDaVariavel(nome, rascunho.LinkCardapio)
                })
                .ToList();

            // With no variables, Example stays null rather than holding an empty list.
            return new CreateTemplateComponent
            {
                Type = "BODY",
                Text = texto,
                Example = exemplos.Count == 0 ? null : new CreateTemplateExample { BodyTextNamedParams = exemplos }
            };
        }

        private static string AmostraDaVariavel(string nomeMeta, string linkCardapio)
        {
            CampanhaVariavel variavel = CampanhaVariaveis.BuscarPorNomeMeta(nomeMeta);
            // Only the menu-link variable, paired with a non-blank link, takes the draft's real
            // URL. Any other variable takes the catalogue sample. An unknown name, or one with a
            // null sample, falls back to the name itself, so {{xyz}} gets the example "xyz".
            if (variavel != null && variavel.EhLinkCardapio && !string.IsNullOrWhiteSpace(linkCardapio))
            {
                return linkCardapio;
            }
            return variavel?.Exemplo ?? nomeMeta;
        }

        private static List<CreateTemplateButton> MontarBotoes(RascunhoTemplateMeta rascunho)
        {
            List<CreateTemplateButton> botoes = new List<CreateTemplateButton>();

            if (rascunho.IncluirBotaoCupom)
            {
                // The code is trimmed and upper-cased, so " volta10 " becomes "VOLTA10". A null
                // CodigoCupomExemplo with the coupon flag on throws NullReferenceException.
                botoes.Add(new CreateTemplateButton
                {
                    Type = "COPY_CODE",
                    Example = rascunho.CodigoCupomExemplo.Trim().ToUpperInvariant()
                });
            }

            if (rascunho.IncluirBotaoCardapio)
            {
                // The button label is the fixed TextoBotaoCardapio, and the URL is LinkCardapio
                // exactly as stored in the draft.
                botoes.Add(new CreateTemplateButton
                {
                    Type = "URL",
                    Text = TextoBotaoCardapio,
                    Url = rascunho.LinkCardapio
                });
            }

            return botoes;
        }
    }
}
