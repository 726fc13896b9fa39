/*
 * Assigns an automatic order password number to a request that arrives without one, using the
 * stored OrderPassword settings record. A number is generated only when the record's Use flag is
 * 'S' and its Modules contain the letter for the order type. The search starts just after
 * CurrentNumber, or at InitialNumber, and moves up until no existing order uses the candidate. The
 * chosen number is written to both the request and the settings record, which is saved at once.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers
{
    /// <summary>
    /// Helper especializado para geração de senhas de ordem
    /// </summary>
    public class PasswordHelper(IUnitOfWork unitOfWork, IReadOnlyOrderRepository orderRepository)
    {
        #region Fields

        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Gera senha automática se necessário
        /// </summary>
        public async Task GeneratePasswordIfNeededAsync(CreateOrUpdateOrderRequestDto requestDto)
        {
            // Se já tem senha, não precisa gerar
            if (requestDto.Password != null)
                return;

            var orderPassword = await _orderRepository.GetOrderPasswordAsync();

            // A missing settings record or any Use value other than 'S' leaves the request without
            // a password.
            if (orderPassword?.Use == 'S' && ShouldGeneratePassword(requestDto.OrderType, orderPassword))
            {
                int password = await GenerateAvailablePasswordAsync(orderPassword);

                requestDto.Password = password;
                // Storing the chosen number as CurrentNumber makes the next call start from the
                // number after it.
                orderPassword.CurrentNumber = password;

                await _unitOfWork.UpdateAsync(orderPassword);
                await _unitOfWork.SaveChangesAsync();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Gera próxima senha disponível verificando conflitos
        /// </summary>
        private async Task<int> GenerateAvailablePasswordAsync(Entities.OrderPassword orderPassword)
        {
            // Example: CurrentNumber 41 makes 42 the first candidate; if 42 and 43 are taken, 44
            // is returned. Without a CurrentNumber the search starts at InitialNumber itself.
            int password = orderPassword.CurrentNumber.HasValue ? orderPassword.CurrentNumber.Value + 1 : orderPassword.InitialNumber;

            bool passwordAvailable = false;
            // The loop runs one count query per candidate and stops only when a candidate has no
            // matching orders.
            while (!passwordAvailable)
            {
                passwordAvailable = await CheckPasswordAsync(password);
                if (!passwordAvailable)
                {
                    password++;
                }
            }

            return password;
        }

        /// <summary>
        /// Verifica se uma senha está disponível no banco
        /// </summary>
        private async Task<bool> CheckPasswordAsync(int password)
        {
            var passwordIsAvailable = await _orderRepository.GetOrderPasswordCountAsync(password);
            // A candidate is free only when the repository count is exactly zero.
            return passwordIsAvailable == 0;
        }

        /// <summary>
        /// Determina se deve gerar senha baseada no tipo da Order
        /// </summary>
        private static bool ShouldGeneratePassword(OrderTypes orderType, Entities.OrderPassword orderPassword)
        {
            // The letters C, B, D and M enable passwords for cashier, desk, delivery and
            // table/command orders; any other order type never gets one.
            return orderType switch
            {
                OrderTypes.Cashier => orderPassword.Modules.Contains('C'),
                OrderTypes.Desk => orderPassword.Modules.Contains('B'),
                OrderTypes.Delivery => orderPassword.Modules.Contains('D'),
                OrderTypes.TableAndCommands => orderPassword.Modules.Contains('M'),
                _ => false
            };
        }

        #endregion Private Methods
    }
}
