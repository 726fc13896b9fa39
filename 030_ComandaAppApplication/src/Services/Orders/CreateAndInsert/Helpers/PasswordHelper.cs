using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Orders;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers
{
    /// <summary>
    /// Helper responsável por gerenciar senhas de pedido (geração, verificação de disponibilidade, etc).
    /// </summary>
    public class PasswordHelper
    {
        private readonly IReadOnlyOrderRepository _orderRepository;

        public PasswordHelper(IReadOnlyOrderRepository orderRepository)
        {
            _orderRepository = orderRepository;
        }

        /// <summary>
        /// Gera senha se configurado para o tipo de pedido, verificando disponibilidade contra senhas existentes.
        /// </summary>
        /// <param name="orderType">Tipo do pedido</param>
        /// <param name="orderPassword">Configuração de senha</param>
        /// <returns>Senha gerada ou null</returns>
        public async Task<int?> GeneratePasswordIfNeededAsync(OrderTypes orderType, OrderPassword? orderPassword)
        {
            // Returns null when the setting is missing, not enabled with 'S', or the order type's
            // module letter is absent; the short-circuit guarantees orderPassword is non-null
            // below.
            if (orderPassword?.Use != 'S' || !ShouldGeneratePassword(orderType, orderPassword))
                return null;

            int password = await GenerateAvailablePasswordAsync(orderPassword);

            // Mutates the passed setting in memory so the next call continues from this number;
            // persisting it is left to the caller.
            orderPassword.CurrentNumber = password;

            return password;
        }

        /// <summary>
        /// Gera próxima senha disponível verificando contra senhas existentes
        /// </summary>
        private async Task<int> GenerateAvailablePasswordAsync(OrderPassword orderPassword)
        {
            // Starts one past the last issued number, or at InitialNumber when none was issued
            // yet; there is no wrap-around or upper bound.
            int password = orderPassword.CurrentNumber.HasValue
                ? orderPassword.CurrentNumber.Value + 1
                : orderPassword.InitialNumber;

            // Skips numbers already used by existing orders, e.g. CurrentNumber 41 with 42 and 43
            // taken yields 44; each step is one repository query.
            while (!await CheckPasswordAsync(password))
            {
                password++;
            }

            return password;
        }

        /// <summary>
        /// Verifica se a senha está disponível (não existe no repositório)
        /// </summary>
        private async Task<bool> CheckPasswordAsync(int password)
        {
            int countPassword = await _orderRepository.GetOrderPasswordCountAsync(password);
            return countPassword == 0;
        }

        /// <summary>
        /// Verifica se deve gerar senha para o tipo de pedido
        /// </summary>
        private static bool ShouldGeneratePassword(OrderTypes orderType, OrderPassword orderPassword)
        {
            // Module codes are single letters, C, B, D and M; any other order type never gets a
            // password.
            return orderType switch
            {
                OrderTypes.Cashier => orderPassword.Modules.Contains('C'),
                OrderTypes.Desk => orderPassword.Modules.Contains('B'),
                OrderTypes.Delivery => orderPassword.Modules.Contains('D'),
                OrderTypes.TableAndCommands => orderPassword.Modules.Contains('M'),
                _ => false
            };
        }
    }
}
