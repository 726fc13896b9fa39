/*
 * Adds one query listing term rows for a payment method code; the int parameter matches the int
 * key of the payment method repository.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for FORMAPAGAMENTOPRAZO keyed by int.
    /// </summary>
    public interface IFormaPagamentoPrazoRepository : ICrudRepository<FORMAPAGAMENTOPRAZO, int>
    {
        IEnumerable<FORMAPAGAMENTOPRAZO> ListarAtivasPorForma(int codFormaPagamento);
    }
}
