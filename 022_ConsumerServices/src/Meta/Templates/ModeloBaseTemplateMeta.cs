using System.Collections.Generic;

namespace Consumer.Services.Meta.Templates
{
    /// <summary>
    /// Modelo base sugerido na criação do template. São pontos de partida para
    /// pequenos comerciantes.
    /// </summary>
    public sealed class ModeloBaseTemplateMeta
    {
        public string Titulo { get; set; }
        public string Descricao { get; set; }
        public string NomeSugerido { get; set; }
        public string Corpo { get; set; }
        public string Rodape { get; set; }
        /// <summary>
        /// ComImagem, ComCupom and ComBotaoCardapio default to false, so a model that leaves them
        /// out of its initializer has no image and no buttons, as "Mensagem simples" does.
        /// </summary>
        public bool ComImagem { get; set; }
        public bool ComCupom { get; set; }
        public bool ComBotaoCardapio { get; set; }
        /// <summary>
        /// Only the model with ComCupom set, "Cupom de desconto", fills this; the other three leave
        /// it null.
        /// </summary>
        public string CodigoCupomExemplo { get; set; }

        /// <summary>Exibido no ComboBox da tela de criação.</summary>
        public override string ToString() => Titulo;

        public static IReadOnlyList<ModeloBaseTemplateMeta> Todos { get; } = new List<ModeloBaseTemplateMeta>
        {
            new ModeloBaseTemplateMeta
            {
                // No entry sets Rodape, so every model starts with no footer.
                Titulo = "Cupom de desconto",
                Descricao = "Imagem, botão de copiar o cupom e botão do cardápio.",
                NomeSugerido = "Cupom de desconto",
                Corpo = "Oi {{primeironome}}! Preparamos um presente para você: 10% OFF no seu próximo pedido. " +
                        "Toque em Copiar código e use o cupom no cardápio.",
                ComImagem = true,
                ComCupom = true,
                ComBotaoCardapio = true,
                CodigoCupomExemplo = "VOLTA10"
            },
            new ModeloBaseTemplateMeta
            {
                Titulo = "Oferta com foto",
                Descricao = "Imagem do produto e botão do cardápio.",
                NomeSugerido = "Oferta com foto",
                Corpo = "Oi {{primeironome}}! Hoje tem oferta especial no {{produtopreferido}}. Aproveite antes que acabe.",
                ComImagem = true,
                ComBotaoCardapio = true
            },
            new ModeloBaseTemplateMeta
            {
                Titulo = "Promoção com cardápio",
                Descricao = "Só texto, com botão do cardápio.",
                NomeSugerido = "Promoção com cardápio",
                Corpo = "Olá, {{primeironome}}! Hoje é dia de pedir o seu {{produtopreferido}} com um preço especial. " +
                        "Peça pelo nosso cardápio e aproveite!",
                ComBotaoCardapio = true
            },
            new ModeloBaseTemplateMeta
            {
                Titulo = "Mensagem simples",
                Descricao = "Só texto, sem imagem nem botões.",
                NomeSugerido = "Sentimos sua falta",
                Corpo = "Oi {{primeironome}}, sentimos sua falta! Que tal pedir o seu {{produtopreferido}} hoje? " +
                        "Estamos esperando por você."
            }
        }.AsReadOnly();
    }
}
