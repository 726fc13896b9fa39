/*
 * Maps flag, code and state properties across the domain entities to fixed-length character
 * columns one, two or four characters wide. ConfigureChar is an extension on ModelBuilder, so it
 * only has effect when it is invoked on the builder while the model is being built. Each block on
 * its own selects an entity, picks one property, marks it fixed-length and gives it a width. The
 * blocks share nothing but the builder and touch distinct properties, so their order among
 * themselves does not matter. A later configuration of the same property elsewhere would replace
 * these settings.
 */
using ComandaApp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Persistence.Extensions;

/// <summary>
/// Being internal, it is visible only within its own assembly unless friend assemblies are
/// declared.
/// </summary>
internal static class ConfigureCharFields {
    /// <summary>
    /// Every block pairs IsFixedLength with HasMaxLength, because IsFixedLength alone sets no size.
    /// HasMaxLength(n) supplies the width, so the column holds exactly n characters. Without it the
    /// width falls to the provider default.
    /// </summary>
    public static void ConfigureChar(this ModelBuilder modelBuilder) {
        // Contact gets four such columns: three one-character fields and State at two characters.
        modelBuilder
            .Entity<Contact>()
            .Property(c => c.BlockSaleAfterLimit)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Contact>()
            .Property(c => c.Archived)
            .IsFixedLength()
            .HasMaxLength(1);
        // State here, like Address.State and Delivery.State below, is exactly two characters wide,
        // so any value written must fit in two characters.
        modelBuilder
            .Entity<Contact>()
            .Property(c => c.State)
            .IsFixedLength()
            .HasMaxLength(2);
        modelBuilder
            .Entity<Contact>()
            .Property(c => c.Gender)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<User>()
            .Property(u => u.Active)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Address>()
            .Property(a => a.State)
            .IsFixedLength()
            .HasMaxLength(2);
        // Product has the most fixed-length fields in this method, eleven, and all of them are one
        // character wide.
        modelBuilder
            .Entity<Product>()
            .Property(p => p.StockControlled)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.Discontinued)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.BySizeOrWeight)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.KitchenItem)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.ServiceTaxExempt)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.MobileCommand)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.DigitalMenu)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.OnlineMenu)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.RelevantScaleIndicator)
            .IsFixedLength()
            .HasMaxLength(1);
        // PisRateType and CofinsRateType are also single-character columns, so each stored value
        // must be one character.
        modelBuilder
            .Entity<Product>()
            .Property(p => p.PisRateType)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Product>()
            .Property(p => p.CofinsRateType)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Order>()
            .Property(o => o.RequestedAccount)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Order>()
            .Property(o => o.RequestedPrinting)
            .IsFixedLength()
            .HasMaxLength(1);
        // Tag is the only four-character column configured here; every other width is one or two.
        modelBuilder
            .Entity<Order>()
            .Property(o => o.Tag)
            .IsFixedLength()
            .HasMaxLength(4);
        modelBuilder
            .Entity<OrderItem>()
            .Property(oi => oi.Printed)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<OrderItem>()
            .Property(oi => oi.TableJunction)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<OrderItem>()
            .Property(oi => oi.PrintedConsumptionForm)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Delivery>()
            .Property(d => d.Status)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<Delivery>()
            .Property(d => d.State)
            .IsFixedLength()
            .HasMaxLength(2);
        modelBuilder
            .Entity<CurrentAccount>()
            .Property(ca => ca.Imported)
            .IsFixedLength()
            .HasMaxLength(1);
        // Payment.Prepaid and ExpectedPayment.Prepaid are mapped identically; changing one without
        // the other would give the two tables different column shapes for the same field.
        modelBuilder
            .Entity<Payment>()
            .Property(p => p.Prepaid)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<ExpectedPayment>()
            .Property(ep => ep.Prepaid)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<CardCredential>()
            .Property(cc => cc.System)
            .IsFixedLength()
            .HasMaxLength(1);
        // The Type properties of CashRegisterOperation, AccountCategory, BankAccount and
        // StockMovement each get a one-character column.
        modelBuilder
            .Entity<CashRegisterOperation>()
            .Property(cro => cro.Type)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<AccountCategory>()
            .Property(ac => ac.Type)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<BankAccount>()
            .Property(ba => ba.Type)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<StockMovement>()
            .Property(sm => sm.Type)
            .IsFixedLength()
            .HasMaxLength(1);
        // LocalConfig has four one-character settings configured in the blocks from here on.
        modelBuilder
            .Entity<LocalConfig>()
            .Property(lc => lc.CloseAfterPrinting)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<LocalConfig>()
            .Property(lc => lc.AutoPrintKitchen)
            .IsFixedLength()
            .HasMaxLength(1);
        modelBuilder
            .Entity<LocalConfig>()
            .Property(lc => lc.UseNewReceipt)
            .IsFixedLength()
            .HasMaxLength(1);
        
        modelBuilder
            .Entity<LocalConfig>()
            .Property(lc => lc.TextOnly)
            .IsFixedLength()
            .HasMaxLength(1);
        
        // Adding a new property means appending another block of the same shape, with the width
        // the column must hold.
        modelBuilder
            .Entity<Campaign>()
            .Property(c => c.CheckComplements)
            .IsFixedLength()
            .HasMaxLength(1);
    }
}
