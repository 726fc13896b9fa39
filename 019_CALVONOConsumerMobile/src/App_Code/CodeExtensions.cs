using System.Linq;
using Consumer.CommonObjects.Responses;

namespace CALVONO.Consumer.Mobile.App_Code
{
    public static class CodeExtensions
    {
        /// <summary>
        ///     Cria ou Altera a string pronta para exibir na tela
        /// </summary>
        public static string CreateMessageToView(this IExecutionResponse self, string title)
        {
            // The first error message wins over both the title and the response message.
            string mensagem = self.ErrorMessages.FirstOrDefault();
            if (!string.IsNullOrEmpty(mensagem))
                return mensagem;
            // An empty title is still used as-is; only null falls back to self.Message.
            mensagem = title != null ? title : self.Message;
            return mensagem;
        }
    }
}
