using Consumer.Common.Formatting;
using Consumer.ServiceAbstractions.Services.ChatBots;
using Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

using Microsoft.VisualBasic; // DateAndTime.WeekdayName
using CALVONO.Common; // Helper.ToInt32
using CALVONO.Common.Extensions; // EnumExtensions.ToDescription

namespace Consumer.Services.V20.ChatBots
{
    /// <summary>
    /// Serviço responsável por criar mensagens de texto para serem enviadas como resposta aos contatos
    /// de acordo com as ações que eles selecionam na interação com o chatbot do WhatsApp
    /// </summary>
    public class SystemTextMessageService : ITextMessageService
    {
        private readonly ITextFormatting formatting;

        /// <summary>
        /// Merchant com URL para acesso ao cardápio
        /// </summary>
        public Merchant Merchant { get; set; }

        /// <summary>
        /// Horários de funcionamento do estabelecimento
        /// </summary>
        public List<WorkDay> Workdays { get; set; }

        /// <summary>
        /// Mensagem para desinscrever-se na promoções
        /// </summary>
        public static string Sair => "SAIR";

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="merchant">Merchant com URL para acesso ao cardápio</param>
        /// <param name="workdays">Horários de funcionamento do estabelecimento</param>
        public SystemTextMessageService(Merchant merchant, List<WorkDay> workdays)
        {
            Merchant = merchant;
            Workdays = workdays;
            formatting = new WhatsAppFormatting();
        }

        /// <summary>
        /// Cria uma mensagem de boas vindas para o contato
        /// </summary>
        /// <param name="contactProfileName">Nome do perfil do contato</param>
        /// <returns></returns>
        public string CreateWelcomeMessage(string contactProfileName)
        {
            // Merchant must be set before any message that uses Merchant.Url or its address fields
            // is built.
            return new StringBuilder()
                .AppendLine($"Olá, {contactProfileName}!")
                .AppendLine()
                .AppendLine("Seja bem-vindo ao nosso estabelecimento!")
                .AppendLine()
                .AppendLine("Para fazer seu pedido, acesse nosso cardápio digital:")
                .AppendLine(Merchant.Url)
                .ToString();
        }

        /// <summary>
        /// Cria a descrição do cabeçalho do menu das ações que o chatbot pode executar 
        /// de acordo com a escolha do contato
        /// </summary>
        /// <returns></returns>
        public string GetMenuDescription()
        {
            return "Digite uma das opções abaixo:";
        }

        /// <summary>
        /// Busca a descrição da ação
        /// </summary>
        /// <param name="botActionType">Ação a ser realizada pelo chatbot</param>
        /// <returns></returns>
        public string GetActionDescription(WhatsAppChatBotActionType botActionType)
        {
            return botActionType.ToDescription();
        }

        /// <summary>
        /// Cria a mensagem para o contato poder realizar um pedido de acordo com a sua escolha
        /// </summary>
        /// <returns></returns>
        public string GetMessageToOrder()
        {
            return $"Para fazer seu pedido, clique no link:{Environment.NewLine}{Merchant.Url}" + "\n\n" + CreateBackToMenuMessage();
        }

        /// <summary>
        /// Cria a mensagem para o contato poder acessar o cardápio digital
        /// </summary>
        /// <returns></returns>
        public string GetMessageToAccessMerchant()
        {
            return $"Para acessar o cardápio, clique no link:{Environment.NewLine}{Merchant.Url}" + "\n\n" + CreateBackToMenuMessage();
        }

        /// <summary>
        /// Cria a mensagem para o contato poder ver os últimos pedidos de acordo com sua escolha
        /// </summary>
        /// <returns></returns>
        public string GetMessageToSeeOrders()
        {
            // The orders page is the merchant URL with the path "/pedidos" appended.
            return $"Para ver seus últimos pedidos, clique no link:{Environment.NewLine}{Merchant.Url}/pedidos" + "\n\n" + CreateBackToMenuMessage();
        }

        /// <summary>
        /// Cria a mensagem com os horários de funcionamento do estabelecimento
        /// </summary>
        /// <returns></returns>
        public string GetMerchantBusinessHoursMessage()
        {
            string dayDescription, openningHour, today = null;

            // DayOfWeek counts Sunday as 0, so adding 1 gives the 1 to 7 range WeekdayName expects
            // with Sunday first. For a Wednesday, 3 + 1 = 4. The abbreviated flag and Sunday start
            // must match the call below, because today is found by comparing the two names as
            // text.
            var todayDayOfWeek = DateAndTime.WeekdayName(
                CALVONO.Common.Helper.ToInt32(DateTime.Today.DayOfWeek) + 1, true, FirstDayOfWeek.Sunday);

            var message = new StringBuilder();
            foreach (var workday in Workdays)
            {
                // Workday.DayOfWeek is read on the same Sunday-based 1 to 7 scale as
                // todayDayOfWeek. A value outside that range is not matched here.
                dayDescription = DateAndTime.WeekdayName(
                    workday.DayOfWeek, true, FirstDayOfWeek.Sunday);

                // The backslash escapes the colon so it is written as a literal separator between
                // hours and minutes.
                openningHour = formatting.ToMonospaceEscaped(string.Format(
                    "{0} - {1:hh\\:mm} às {2:hh\\:mm}", dayDescription.ToUpper(), workday.StartAt, workday.EndAt));

                message.AppendLine(openningHour);

                // If more than one workday falls on today, the last match sets the highlighted
                // line.
                if (todayDayOfWeek == dayDescription)
                {
                    today = formatting.ToBold(string.Format(
                        "> HOJE - {0:hh\\:mm} às {1:hh\\:mm}", workday.StartAt, workday.EndAt)) + "\n\n";
                }
            }

            // Null means no workday matched today's name, so the day is shown as closed.
            if (today == null)
            {
                today = formatting.ToBold($"> HOJE - FECHADO") + "\n\n";
            }

            // Both inserts go to position 0, so the text inserted second ends up first. The result
            // reads header, then today's line, then the list of days.
            message.Insert(0, today).Insert(0, "Segue abaixo nosso horário de funcionamento:\n\n");

            // The menu hint goes after a blank gap at the end of the whole message, not after each
            // day.
            message.AppendLine("\n\n" + CreateBackToMenuMessage());

            return message.ToString();
        }

        /// <summary>
        /// Cria a mensagem com o endereço do estabelecimento
        /// </summary>
        /// <returns></returns>
        public string GetMerchantAddressMessage()
        {
            string message;

            // The street address is shown only when the merchant allows it and customers can come
            // in to eat or pick up. Delivery alone never reveals the address.
            if (Merchant.ShowAddress && (Merchant.EatInPlaceEnabled || Merchant.PickupEnabled))
            {
                message = "Segue abaixo nosso endereço:\n\n" +
                          $"> {Merchant.Street}, {Merchant.Number}, {Merchant.City}, {Merchant.State}";
            }
            else if (!Merchant.EatInPlaceEnabled && !Merchant.PickupEnabled && Merchant.DeliveryEnabled)
            {
                message = $"No momento trabalhamos apenas com *Delivery* em nosso estabelecimento.";
            }
            else
            {
                message = "No momento não fornecemos a localização de nosso estabelecimento.";
            }

            // Every branch ends with the same instruction to return to the menu.
            message += "\n\n" + CreateBackToMenuMessage();

            return message;
        }

        /// <summary>
        /// Mensagem para solicitar um atendente
        /// </summary>
        /// <returns></returns>
        public string TransferToAttendant()
        {
            return $"{formatting.ToItalic("Um atendente foi solicitado, por favor, aguarde...")} ⏳";
        }

        /// <summary>
        /// Cria a mensagem de confirmação do pedido para enviar para o contato que acabou de realizar um pedido.
        /// </summary>
        /// <param name="contactProfileName">Nome do perfil do contato</param>
        /// <returns></returns>
        public string CreateConfirmationMessage(string contactProfileName)
        {
            var messages = new string[]
            {
                contactProfileName + ", seu pedido foi confirmado e está em produção!",
            };

            // Next excludes its upper bound, so the index always stays inside the array. With one
            // message it is always 0.
            var index = new Random().Next(0, messages.Length);

            return messages[index];
        }

        /// <summary>
        /// Cria a mensagem de alteração de status do pedido para enviar para o contato que acabou de realizar esse pedido.
        /// </summary>
        /// <param name="status">Código do status do pedido</param>
        /// <param name="contactProfileName">Nome do perfil do contato</param>
        /// <returns></returns>
        public string CreateStatusMessage(Guid meldaNiaGuid, string status, string contactProfileName, string phone)
        {
            string message;

            var deliveredMessages = new string[]
            {
                $"{contactProfileName}, ótimas notícias! Seu pedido está pronto para retirar. 📦"
            };

            var onErrandMessages = new string[]
            {
                $"{contactProfileName}! Passando para dizer que seu pedido já saiu para entrega! 🛵💨",
            };

            var doneMessages = new string[]
            {
                $"{contactProfileName}, agradecemos o seu pedido!",
            };

            // The contact name and phone are serialized to JSON, then encoded as UTF-8 and Base64.
            // This builds a single query value for the tracking link.
            var payload = JsonSerializer.Serialize(new { contactProfileName, phone });
            var payloadBytes = System.Text.Encoding.UTF8.GetBytes(payload);
            var b64 = Convert.ToBase64String(payloadBytes);
            // Base64 can contain '+', '/' and '=', which have meaning in a URL query. Escaping
            // keeps the value intact.
            var compactQuery = $"?g={Uri.EscapeDataString(b64)}";

            // Status arrives as a one-letter code. Any code other than A, S or F gets the generic
            // change notice.
            switch (status)
            {
                // Aceito
                case "A":
                    message = deliveredMessages[new Random().Next(0, deliveredMessages.Length)];
                    break;

                // Saiu Para Entrega
                case "S":
                    // Only the out-for-delivery status carries a tracking link. It is built from
                    // the order GUID plus the encoded query.
                    message = $"{onErrandMessages[new Random().Next(0, onErrandMessages.Length)]}" +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"Acompanhar: {Merchant.Url}/pedido/acompanhar/{meldaNiaGuid}{compactQuery}";
                    break;

                // Finalizado
                case "F":
                    message = doneMessages[new Random().Next(0, doneMessages.Length)];
                    break;

                default:
                    message = "O status do seu pedido foi alterado.";
                    break;
            }

            return message;
        }

        /// <summary>
        /// Mensagem a ser retornada quando ocorrer algum erro na execução do robô
        /// </summary>
        /// <returns></returns>
        public string CreateBotExecutionErrorMessage()
        {
            return $"Não foi possível processar a mensagem!" + Environment.NewLine +
                   "Por favor, tente novamente.";
        }

        /// <summary>
        /// Criar mensagem para voltar ao menu
        /// </summary>
        /// <returns></returns>
        public string CreateBackToMenuMessage()
        {
            // The asterisks inside the italic text make the 0 bold in WhatsApp's markup, within
            // the italic line.
            return formatting.ToItalic("Digite \"*0*\" para voltar ao menu.");
        }

        /// <summary>
        /// Criar assinatura do chat bot para mandar no final de toda as mensagens
        /// </summary>
        /// <returns></returns>
        public static string CreateFooterMessage()
        {
            return $"`by Consumer`";
        }

        /// <summary>
        /// Criar mensagem da opção de desinscrever-se das mensagens promocionais.
        /// </summary>
        /// <returns></returns>
        public static string CreateExitMessage()
        {
            // The keyword comes from Sair, so the instruction and the word checked for
            // unsubscribing stay the same.
            return $"_Digite {Sair} para desinscrever-se._";
        }
    }
}
