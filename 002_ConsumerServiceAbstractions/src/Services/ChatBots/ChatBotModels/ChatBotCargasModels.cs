/*
 * Defines the WhatsApp chat bot's menu actions and a set of bot operating modes, both with
 * explicit numeric values; each action carries its display label in a Description attribute.
 */
using System.ComponentModel;

namespace Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels
{
    public enum WhatsAppChatBotActionType
    {
        [Description("Menu Principal")]
        ActionList = 0,
        [Description("Fazer Pedido Online 📝")]
        OrderFoodOnline = 1,
        [Description("Acessar Cardápio 📒")]
        AccessMenu = 2,
        [Description("Horário de Funcionamento 🕛")]
        BusinessHours = 3,
        [Description("Ver Endereço 🌎")]
        Address = 4,
        [Description("Acessar Meus Pedidos 🛍\uFE0F")]
        MyOrders = 5,
        [Description("Falar com Atendente 🗣\uFE0F")]
        TalkWithAttendant = 6
    }
    public enum CargasWhatsAppBot
    {
        BotDesativado = 0,
        BotComGpt = 1,
        BotSemGpt = 2,
        BotSemGpt30Pedidos = 3,
        BotApenasNotificacao = 4
    }
}
