/*
 * Template item status: ok, warning, pending or error. Ok is the default value.
 */
namespace Consumer.Services.Meta.Templates
{
    public enum SituacaoItemTemplate
    {
        Ok,
        Aviso,
        Pendente,
        Erro
    }
}
