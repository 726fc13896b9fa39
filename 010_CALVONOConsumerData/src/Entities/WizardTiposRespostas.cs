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
    }
}
