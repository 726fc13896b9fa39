using ComandaApp.Domain.Entities;


namespace ComandaApp.Application.Services.Base.Interfaces
{
    public interface ISystemValidatorService
    {
        /// <summary>
        ///     Valida se existe um caixa aberto com o processo transitório e comanda aberta
        /// </summary>
        Task CheckOrderAndCashierOpen(User user, int orderId);
    }
}
