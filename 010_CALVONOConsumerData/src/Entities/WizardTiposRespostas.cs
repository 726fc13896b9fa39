using CALVONO.Common;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Kinds of answer to a wizard question. NaoDefinido means no kind has been defined.
    /// </summary>
    public enum WizardTiposRespostas
    {
        Observacao = 0,

        Produto = 1,

        Complemento = 2,

        NaoDefinido = 3,

        // Kinds the question screens and services work out from the options.
        Aleatoria = 4,

        PizzaOuPratao = 5,

        Bebida = 6,

        Livre = 7,

        Multipla = 8,

        Ficha = 9,

        Fracionada = 10,

        // Names the order services use for the first three kinds.
        PorObservacao = Observacao,
        PorProdutoDetalhe = Produto,
        PorComplemento = Complemento,
    }
}
