/*
 * Lists the keys for text settings that IConfiguracaoTextoService saves, reads and deletes; values
 * are implicit from zero, so inserting a member shifts the numbers of later ones.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels
{
    public enum ConfiguracoesTexto
    {
        MeldaniaAuthID,
        ConsumerAuthCredentials,
        ConsumerAuthAccessToken,
        ConsumerAuthRefreshToken,
        MetaAccessToken,
        MetaWabaId,
        MetaPhoneNumberId,
        ChatBotInstrucoesPersonalizadas
    }
}
