/*
 * Sets database-side default values for columns of many domain entities by calling EF Core's
 * HasDefaultValue one property at a time. The single extension method only takes effect when run
 * while the model is being built. Each call marks its property as generated on add, so migrations
 * emit a column default and EF leaves the column out of an INSERT when the entity still holds the
 * CLR default, then reads back the stored value. Entity<T>() returns the same builder for a type
 * on every call, so the repeated calls for one entity add to a single configuration and their
 * order has no effect.
 */
namespace ComandaApp.Infrastructure.Persistence.Extensions
{
    using ComandaApp.Domain.Entities;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Internal and static, so it is reachable only inside the infrastructure assembly and holds
    /// nothing but the extension method.
    /// </summary>
    internal static class ConfigureDefaultValues
    {
        /// <summary>
        /// Must run before the model is finalized. A second call sets the same defaults again and
        /// leaves the model as it was.
        /// </summary>
        public static void ConfigureDefault(this ModelBuilder modelBuilder)
        {
            // EF compares the property with its CLR default to decide whether to send it. A
            // Contact whose BlockSaleAfterLimit was never assigned is inserted without that column
            // and comes back with 'S'.
            modelBuilder.Entity<Contact>()
                .Property(c => c.BlockSaleAfterLimit)
                .HasDefaultValue('S');

            modelBuilder.Entity<Contact>()
                .Property(c => c.Archived)
                .HasDefaultValue('N');

            // The zero defaults for CreditLimit and CurrentBalance equal the CLR default of a
            // non-nullable decimal. Inserts through EF store zero either way, so these defaults
            // mainly affect rows written by other means.
            modelBuilder.Entity<Contact>()
                .Property(c => c.CreditLimit)
                .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<Contact>()
                .Property(c => c.CurrentBalance)
                .HasDefaultValue(decimal.Zero);

            // The literal's type must match the property's CLR type, or EF rejects the default
            // during model validation. That is why this int literal stands bare while other
            // columns use (short) casts.
            modelBuilder.Entity<Contact>()
                .Property(c => c.CollaboratorCommission)
                .HasDefaultValue(10);

            modelBuilder.Entity<Contact>()
                .Property(c => c.IcmsReductionLowersInvoiceValue)
                .HasDefaultValue((short)0);

            // Null is the CLR default for string. A Contact saved with TaxId null is inserted
            // without the column and receives the column default instead of null, and IdNumber
            // below behaves the same way.
            modelBuilder.Entity<Contact>()
                .Property(c => c.TaxId)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<Contact>()
                .Property(c => c.IdNumber)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<User>()
                .Property(u => u.Active)
                .HasDefaultValue('S');

            // RememberPassword is defaulted through a short cast, while Active uses a char
            // literal. The two User flags therefore have different CLR types.
            modelBuilder.Entity<User>()
                .Property(u => u.RememberPassword)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<User>()
                .Property(u => u.Username)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<User>()
                .Property(u => u.Type)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<User>()
                .Property(u => u.Password)
                .HasDefaultValue(string.Empty);

            // Zero defaults on the short flags of Product match the CLR default, so they do not
            // change what EF writes for a new Product.
            modelBuilder.Entity<Product>()
                .Property(p => p.UseNfce)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Product>()
                .Property(p => p.UseIcmsConfig)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Product>()
                .Property(p => p.Customizable)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Product>()
                .Property(p => p.Order)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Product>()
                .Property(p => p.BySizeOrWeight)
                .HasDefaultValue('N');

            // A text default, not a number. A Product inserted with CustomCode null is stored with
            // the string "0", while any non-null value set in code is written as given.
            modelBuilder.Entity<Product>()
                .Property(p => p.CustomCode)
                .HasDefaultValue("0");

            modelBuilder.Entity<Product>()
                .Property(p => p.ServiceTaxExempt)
                .HasDefaultValue('N');

            modelBuilder.Entity<Product>()
                .Property(p => p.MobileCommand)
                .HasDefaultValue('S');

            modelBuilder.Entity<Product>()
                .Property(p => p.DigitalMenu)
                .HasDefaultValue('S');

            modelBuilder.Entity<Product>()
                .Property(p => p.OnlineMenu)
                .HasDefaultValue('S');

            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.StockControlled)
                .HasDefaultValue((short)0);

            // If Desktop is a non-nullable short, EF cannot tell an explicit 0 from an unset
            // value. A ProductDetail built with Desktop = 0 is inserted without the column and
            // reads back as 1. MobileCommand, DigitalMenu and OnlineMenu below follow the same
            // rule.
            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.Desktop)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.MobileCommand)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.DigitalMenu)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.OnlineMenu)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.Totem)
                .HasDefaultValue((short)0);

            // Under the same rule, a MaximumPartsQuantity of 0 left on a new ProductSize is stored
            // as 2.
            modelBuilder.Entity<ProductSize>()
                .Property(ps => ps.MaximumPartsQuantity)
                .HasDefaultValue((short)2);

            // Tag is defaulted with a string literal, not a char like the other Order flags, so
            // its property is a string.
            modelBuilder.Entity<Order>()
                .Property(o => o.Tag)
                .HasDefaultValue("D");

            modelBuilder.Entity<Order>()
                .Property(o => o.RequestedAccount)
                .HasDefaultValue('N');

            modelBuilder.Entity<Order>()
                .Property(o => o.RequestedPrinting)
                .HasDefaultValue('N');

            modelBuilder.Entity<Order>()
                .Property(o => o.DeliveryAmount)
                .HasDefaultValue(decimal.Zero);

            // PeopleQuantity, OriginOrderId and, further down, OrderItem.OrderOriginId and
            // Payment.AccountCategoryId all default to 1. A new row that still holds 0 in any of
            // them is stored with 1.
            modelBuilder.Entity<Order>()
                .Property(o => o.PeopleQuantity)
                .HasDefaultValue(1);

            modelBuilder.Entity<Order>()
                .Property(o => o.OriginOrderId)
                .HasDefaultValue(1);

            modelBuilder.Entity<Order>()
                .Property(o => o.ServiceFeeTotal)
                .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<Order>()
                .Property(o => o.IcmsExemptionLowersInvoiceValue)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.CostPrice)
                .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.Details)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.TableJunction)
                .HasDefaultValue('N');

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.PrintedConsumptionForm)
                .HasDefaultValue('N');

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.OrderOriginId)
                .HasDefaultValue(1);

            modelBuilder.Entity<Delivery>()
                .Property(d => d.Scheduled)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Delivery>()
                .Property(d => d.TaxId)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<Delivery>()
                .Property(d => d.IdNumber)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<Payment>()
                .Property(p => p.FeePercentage)
                .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<Payment>()
                .Property(p => p.AccountCategoryId)
                .HasDefaultValue(1);

            // A new PaymentMethod left with Active at 0 is stored with 1. FiscalCode and Online
            // default to zero and keep whatever EF would send.
            modelBuilder.Entity<PaymentMethod>()
                .Property(pm => pm.Active)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<PaymentMethod>()
                .Property(pm => pm.FiscalCode)
                .HasDefaultValue(0);

            modelBuilder.Entity<PaymentMethod>()
                .Property(pm => pm.Online)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<PaymentMethodTerm>()
                .Property(pmt => pmt.DaysTerm)
                .HasDefaultValue(0);

            modelBuilder.Entity<PaymentMethodTerm>()
                .Property(pmt => pmt.FeePercentage)
                .HasDefaultValue(decimal.Zero);

            // PaymentMethod.FiscalCode above takes an int default, while this FiscalCode takes a
            // short one. The two properties share a name but not a CLR type.
            modelBuilder.Entity<CardCredential>()
                .Property(cc => cc.FiscalCode)
                .HasDefaultValue((short)999);

            modelBuilder.Entity<Pos>()
                .Property(p => p.CnpjLinkAware)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Promotion>()
                .Property(p => p.Desktop)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<Promotion>()
                .Property(p => p.MobileCommand)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Promotion>()
                .Property(p => p.DigitalMenu)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Promotion>()
                .Property(p => p.OnlineMenu)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<Coupon>()
                .Property(c => c.Hidden)
                .HasDefaultValue((short)0);

            // Stored verbatim as the column default, so a Coupon inserted with ApplicationType
            // null gets exactly this text.
            modelBuilder.Entity<Coupon>()
                .Property(c => c.ApplicationType)
                .HasDefaultValue("Valor dos Itens");
            
            // FinalLineBreak takes an int literal, so a value of 0 on a new LocalConfig is
            // replaced by 2.
            modelBuilder.Entity<LocalConfig>()
                .Property(lc => lc.FinalLineBreak)
                .HasDefaultValue(2);

            modelBuilder.Entity<LocalConfig>()
                .Property(lc => lc.Font)
                .HasDefaultValue("Lucida Console");

            // BinaPort is a string defaulted like the other text columns, so null in code becomes
            // the column default.
            modelBuilder.Entity<LocalConfig>()
                .Property(lc => lc.BinaPort)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<LocalConfig>()
                .Property(lc => lc.AutoPrintKitchen)
                .HasDefaultValue('S');

            modelBuilder.Entity<LocalConfig>()
                .Property(lc => lc.UseNewReceipt)
                .HasDefaultValue('N');

            modelBuilder.Entity<LocalConfig>()
                .Property(lc => lc.TextOnly)
                .HasDefaultValue('N');

            modelBuilder.Entity<CurrentAccount>()
                .Property(ca => ca.Imported)
                .HasDefaultValue('N');

            // An Environment of 0 set in code counts as unset and is stored as 2. NfeEnvironment
            // below behaves the same, and FiscalDocumentModel, AutomaticTimezone and
            // AutomaticNfeIssue become 1.
            modelBuilder.Entity<ConfigNfce>()
                 .Property(c => c.Environment)
                 .HasDefaultValue((short)2);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.FiscalDocumentModel)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.EnableTipItem)
                .HasDefaultValue((short)0);

            // TipPercentageLimit takes an int literal, unlike the short flags around it, so a new
            // ConfigNfce holding 0 is stored with 10.
            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.TipPercentageLimit)
                .HasDefaultValue(10);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.AutomaticTimezone)
                .HasDefaultValue((short)1);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.UseNfe)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.NfeEnvironment)
                .HasDefaultValue((short)2);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.SaveCpfCnpjOrder)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.IssueNfeViaComponent)
                .HasDefaultValue((short)0);

            modelBuilder.Entity<ConfigNfce>()
                .Property(c => c.AutomaticNfeIssue)
                .HasDefaultValue((short)1);

            // The char default on CheckComplements follows the 'S'/'N' pattern of the other char
            // flags in this method.
            modelBuilder.Entity<Campaign>()
                .Property(c => c.CheckComplements)
                .HasDefaultValue('N');

            // The campaign balance columns default to zero, matching the decimal CLR default.
            modelBuilder.Entity<CampaignContact>()
               .Property(cc => cc.CurrentBalance)
               .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<CampaignStatement>()
               .Property(cs => cs.PreviousBalance)
               .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<CampaignStatement>()
               .Property(cs => cs.FinalBalance)
               .HasDefaultValue(decimal.Zero);

            modelBuilder.Entity<ComboItem>()
                .Property(ci => ci.Required)
                .HasDefaultValue((short)0);

            // CodeGuid is a string column, so its default is a fixed string rather than a
            // generated Guid. Every ComboItem inserted with CodeGuid null receives the same value.
            modelBuilder.Entity<ComboItem>()
                .Property(ci => ci.Name)
                .HasDefaultValue(string.Empty);

            modelBuilder.Entity<ComboItem>()
                .Property(ci => ci.CodeGuid)
                .HasDefaultValue(string.Empty);

            // ComboItemOption rows inserted with CodeGuid null likewise all share one identical
            // stored value.
            modelBuilder.Entity<ComboItemOption>()
                .Property(cio => cio.CodeGuid)
                .HasDefaultValue(string.Empty);
        }
    }
}
