/*
 * Declares how the WhatsApp chat bot builds its message text: every method returns a ready string,
 * and merchant and work-day data come through two settable properties instead of per-call
 * arguments.
 */
using Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels;
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.ChatBots
{
    public interface ITextMessageService
    {
        Merchant Merchant { get; set; }
        List<WorkDay> Workdays { get; set; }



        string CreateWelcomeMessage(string contactProfileName);
        string GetMenuDescription();
        /// <summary>
        /// Takes one WhatsAppChatBotActionType; each member of that enum carries its label in a
        /// Description attribute.
        /// </summary>
        string GetActionDescription(WhatsAppChatBotActionType botActionType);
        string GetMerchantAddressMessage();
        string GetMerchantBusinessHoursMessage();
        string GetMessageToAccessMerchant();
        string GetMessageToOrder();
        string GetMessageToSeeOrders();
        string TransferToAttendant();
        string CreateConfirmationMessage(string contactProfileName);
        string CreateStatusMessage(Guid meldaNiaGuid, string status, string contactProfileName, string phone);
        string CreateBotExecutionErrorMessage();
    }
}
