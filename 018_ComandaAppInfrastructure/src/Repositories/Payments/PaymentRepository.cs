/*
 * Reads payments, payment methods, payment terms, card operators and POS records through the
 * Entity Framework context, and saves one payment update. Rows with a DeleteDate are treated as
 * removed and are skipped by most queries. All reads use AsNoTracking, so the entities they return
 * are detached from the context. GetCardOperatorByCodeOrNameAsync chains the id lookup and the
 * brand lookup into a single fallback search.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Payments;
public class PaymentRepository : IReadOnlyPaymentRepository{
    private readonly ConsumerDbContext _dbContext;
    
    public PaymentRepository(ConsumerDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<decimal> GetTotalPaymentsByOrderIdAsync(int orderId)
    {
        // Adds up the Value of the order's payments that are not deleted, counting a null Value as
        // 0. When no rows match, the result is 0.
        return await _dbContext.Payments
            .AsNoTracking()
            .Where(p => p.OrderId == orderId && p.DeleteDate == null)
            .SumAsync(p => p.Value ?? 0);
    }

    public async Task<decimal> GetTotalByOrderIdAsync(int orderId) {
        // Loads the order's current-account rows into memory and nets the credits against the
        // debits. Unlike the payment sums, this query has no DeleteDate filter.
        List<CurrentAccount> currentAccounts = await _dbContext.CurrentAccounts.AsNoTracking().Where(ca => ca.OrderId == orderId).ToListAsync();
        decimal totalCredits = currentAccounts.Sum(ca => ca.Credit??0);
        decimal totalDebic = currentAccounts.Sum(ca => ca.Debit??0);
        // Debit totals are stored as positive numbers, so they are negated before being added. For
        // example, credits of 50 and debits of 20 give 50 + (-20) = 30. A debit total that is
        // already negative is added unchanged.
        if(totalDebic > 0){
            totalDebic *=-1;
        }
        return totalCredits + totalDebic;
    }

    public async Task<decimal> GetTotalPaymentsByCashRegisterIdAsync(int cashRegisterId)
    {
        return await _dbContext.Payments
            .AsNoTracking()
            .Where(p => p.CashRegisterId == cashRegisterId && p.DeleteDate == null)
            .SumAsync(p => p.Value ?? 0);
    }

    public async Task<List<Payment>> GetPaymentMethod(int orderId)
    {
        return await _dbContext.Payments
            .AsNoTracking()
            .Where(p => p.OrderId == orderId && p.DeleteDate == null)
            .Include(x => x.PaymentMethod)
            .Include(x => x.CardOperator)
            .ToListAsync();
    }
    
    public async Task<List<PaymentMethod>> GetPaymentMethodsAsync()
    {
        // Only payment methods whose ids are in this fixed set are returned. They must also be
        // active and not deleted.
        var paymentsFilter = new[] { 1, 3, 4, 10, 11, 18, 21 };
        
        return await _dbContext.PaymentMethods
            .AsNoTracking()
            .Where(pm => pm.Active == 1 && pm.DeleteDate == null && paymentsFilter.Contains(pm.Id))
            .OrderBy(pm => pm.Description)
            .ToListAsync();
    }
    
    public async Task<List<PaymentMethodTerm>> GetPaymentMethodTermsAsync()
    {
        // The second Where runs after the Include. It drops any term whose card operator has been
        // deleted, even when the term itself is still live.
        return await _dbContext.PaymentMethodTerms
            .AsNoTracking()
            .Where(pmt => pmt.DeleteDate == null)
            .Include(pmt => pmt.CardOperator)
            .Where(pmt => pmt.CardOperator.DeleteDate == null)
            .ToListAsync();
    }

    public async Task<PaymentMethodTerm?> GetPaymentMethodTermAsync(int paymentMethodId, int cardOperatorId)
    {
        return await _dbContext.PaymentMethodTerms
            .AsNoTracking()
            .Include(pmt => pmt.CardOperator)
            .FirstOrDefaultAsync(pmt => pmt.PaymentMethodId == paymentMethodId 
                && pmt.CardOperatorId == cardOperatorId 
                && pmt.DeleteDate == null);
    }

    public async Task<List<Payment>> GetPaymentsByOrderIdAsync(int orderId)
    {
        // AsSplitQuery loads each included navigation in its own SQL query instead of one wide
        // join. Results come back ordered by payment id.
        return await _dbContext.Payments
            .AsNoTracking()
            .Where(p => p.OrderId == orderId && p.DeleteDate == null)
            .AsSplitQuery()
            .Include(p => p.PaymentMethod)
            .Include(p => p.CashRegister)
            .ThenInclude(cr => cr.User)
            .ThenInclude(c => c.Contact)
            .Include(p => p.CardOperator)
            .Include(p => p.Pos)
            .OrderBy(p => p.Id)
            .ToListAsync();
    }

    public async Task<List<Payment>> GetPaymentsByCashRegisterIdAsync(int cashRegisterId)
    {
        return await _dbContext.Payments
            .AsNoTracking()
            .Where(p => p.CashRegisterId == cashRegisterId && p.DeleteDate == null)
            .Include(p => p.PaymentMethod)
            .Include(p => p.Order)
            .OrderBy(p => p.Id)
            .ToListAsync();
    }

    public async Task<CardOperator?> GetCardOperatorByIdAsync(int cardOperatorId)
    {
        return await _dbContext.CardOperators
            .AsNoTracking()
            .FirstOrDefaultAsync(co => co.Id == cardOperatorId && co.DeleteDate == null);
    }

    public async Task<CardOperator?> GetCardOperatorByNameAsync(string cardBrand) 
    {
        // A null, empty or blank brand returns null without querying the database.
        if (string.IsNullOrWhiteSpace(cardBrand))
            return null;

        // A numeric brand such as "12" is treated as an operator id. If no live operator has that
        // id, the method returns null and does not try a name match.
        if (int.TryParse(cardBrand, out int operatorCode)) {
            return await _dbContext.CardOperators
                .AsNoTracking()
                .FirstOrDefaultAsync(co => co.Id == operatorCode && co.DeleteDate == null);
        }
        
        // Matches case-insensitively on the start of the name, so "vis" matches "VISA". With no
        // ordering, which matching row comes back is not fixed.
        return await _dbContext.CardOperators
            .AsNoTracking()
            .FirstOrDefaultAsync(co => (co.Name.ToUpper().StartsWith(cardBrand.ToUpper())) && co.DeleteDate == null);
    }

    public async Task<List<Pos>> GetLinkedPosAsync(int? posId) 
    {
        // Every POS row is loaded, and the filtering is then done in memory. When posId is given,
        // at most the rows with that id survive, and only if they are link-aware and not deleted.
        var listPos = await _dbContext.Pos.AsNoTracking().ToListAsync();
        if (posId.HasValue) {
            return listPos.Where(p => p.Id == posId && p.CnpjLinkAware == 1 && p.DeleteDate == null)
                                .OrderBy(p => p.Name).ToList();
        }else {
            return listPos.Where(p => p.CnpjLinkAware == 1 && p.DeleteDate == null).OrderBy(p => p.Name).ToList();
        }
    }

    public async Task<Payment?> GetPaymentByIdAsync(int paymentId)
    {
        // This lookup does not filter on DeleteDate, so a deleted payment can still be returned.
        return await _dbContext.Payments
            .AsNoTracking()
            .Include(p => p.PaymentMethod)
            .Include(p => p.CashRegister)
            .FirstOrDefaultAsync(p => p.Id == paymentId);
    }
    public async Task UpdatePaymentAsync(Payment payment)
    {
        // Update attaches the entity and marks every property as modified. This is needed because
        // the reads return detached entities, such as the result of GetPaymentByIdAsync.
        // SaveChangesAsync then writes the changes at once.
        _dbContext.Payments.Update(payment);
        await _dbContext.SaveChangesAsync();
    }

    public async Task<List<CardOperator>> GetActiveCardOperatorsAsync()
    {
        return await _dbContext.CardOperators
            .AsNoTracking()
            .Where(co => co.DeleteDate == null)
            .OrderBy(co => co.Name)
            .ToListAsync();
    }

    public async Task<List<CardOperator>> GetActiveCardOperatorsByPaymentMethodAsync(int paymentMethodId)
    {
        // Keeps only live operators that have at least one live payment term for the given method.
        return await _dbContext.CardOperators
            .AsNoTracking()
            .Where(co => co.DeleteDate == null &&
                         co.PaymentTerms.Any(t => t.PaymentMethodId == paymentMethodId && t.DeleteDate == null))
            .OrderBy(co => co.Name)
            .ToListAsync();
    }

    public async Task<bool> CardOperatorExistsAsync(int cardOperatorId)
    {
        return await _dbContext.CardOperators.AnyAsync(co => co.Id == cardOperatorId && co.DeleteDate == null);
    }

    public async Task<CardOperator?> GetCardOperatorByCodeOrNameAsync(int? cardOperatorId, string cardBrand)
    {
        // The id lookup is tried first. The brand lookup runs when no id is given or when the id
        // finds no live operator.
        if (cardOperatorId.HasValue)
        {
            var byId = await GetCardOperatorByIdAsync(cardOperatorId.Value);
            if (byId != null)
                return byId;
        }
        return await GetCardOperatorByNameAsync(cardBrand);
    }
}
