/*
 * Declares the database indexes for the domain entities on an Entity Framework Core model, so that
 * migrations and database creation emit them with the tables. One extension method on ModelBuilder
 * makes one HasIndex call per index, grouped by entity. Each call adds an index to the model while
 * it is being built, so it works only during model configuration. Most indexes are plain
 * single-column ones on foreign keys, dates and flags; a few are unique or composite, and only the
 * message-queue ones carry explicit database names. Any edit here changes the model snapshot and
 * needs a new migration to reach the database.
 */
using Microsoft.EntityFrameworkCore;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Infrastructure.Persistence.Extensions;

/// <summary>
/// Internal, so only this assembly can call the extension, and it holds no state.
/// </summary>
internal static class ConfigureIndices
{
    /// <summary>
    /// Must run while the model is being configured, typically from the context's model-building
    /// hook. Entity&lt;T&gt;() registers T as an entity if it isn't one already, so every type
    /// listed here ends up in the model.
    /// </summary>
    public static void Indices(this ModelBuilder modelBuilder)
    {
        // Without IsUnique an index is non-unique. Entity Framework names it by convention from
        // the table and column(s), e.g. IX_<table>_MainPhone, so renaming a property or table also
        // renames the index in the next migration.
        modelBuilder.Entity<Contact>().HasIndex(c => c.MainPhone);
        modelBuilder.Entity<Contact>().HasIndex(c => c.DeleteDate);
        modelBuilder.Entity<Contact>().HasIndex(c => c.ClientOriginId);
        modelBuilder.Entity<Contact>().HasIndex(c => c.TaxId);

        modelBuilder.Entity<Address>().HasIndex(a => a.ContactId);
        modelBuilder.Entity<Address>().HasIndex(a => a.DeliveryFeeId);
        modelBuilder.Entity<Address>().HasIndex(a => a.ZipCode);

        modelBuilder.Entity<DeliveryFeeZipCode>().HasIndex(d => d.InitialZipCode);
        modelBuilder.Entity<DeliveryFeeZipCode>().HasIndex(d => d.DeliveryFeeId);

        // Unique, so the database rejects a second user with the same Username. The conflict
        // surfaces as an exception when changes are saved, not when the entity is added to the
        // context.
        modelBuilder.Entity<User>().HasIndex(u => u.Username).IsUnique();
        modelBuilder.Entity<User>().HasIndex(u => u.ContactId);

        modelBuilder.Entity<Access>().HasIndex(a => a.UserId);
        modelBuilder.Entity<Access>().HasIndex(a => a.PermissionId);
        // Composite unique index, so a user may hold a given permission at most once. The columns
        // follow the anonymous type's member order, UserId then PermissionId. The member names
        // only label the properties and don't rename any columns.
        modelBuilder.Entity<Access>().HasIndex(a => new { UserId = a.UserId, PermissionId = a.PermissionId }).IsUnique();

        modelBuilder.Entity<Product>().HasIndex(p => p.Name);
        modelBuilder.Entity<Product>().HasIndex(p => p.TagId);
        modelBuilder.Entity<Product>().HasIndex(p => p.CustomCode);
        modelBuilder.Entity<Product>().HasIndex(p => p.Discontinued);
        modelBuilder.Entity<Product>().HasIndex(p => p.StockControlled);

        modelBuilder.Entity<ProductDetail>().HasIndex(pd => pd.ProductId);
        modelBuilder.Entity<ProductDetail>().HasIndex(pd => pd.DeleteDate);
        modelBuilder.Entity<ProductDetail>().HasIndex(pd => pd.MobileCommand);
        modelBuilder.Entity<ProductDetail>().HasIndex(pd => pd.DigitalMenu);
        modelBuilder.Entity<ProductDetail>().HasIndex(pd => pd.Barcode);

        // Number is indexed without IsUnique, so the database itself allows two orders with the
        // same Number.
        modelBuilder.Entity<Order>().HasIndex(o => o.Number);
        modelBuilder.Entity<Order>().HasIndex(o => o.OpeningDate);
        modelBuilder.Entity<Order>().HasIndex(o => o.CloseDate);
        modelBuilder.Entity<Order>().HasIndex(o => o.DeleteDate);
        modelBuilder.Entity<Order>().HasIndex(o => o.ClientContactId);
        modelBuilder.Entity<Order>().HasIndex(o => o.CreatorUserId);
        modelBuilder.Entity<Order>().HasIndex(o => o.Tag);

        modelBuilder.Entity<OrderItem>().HasIndex(oi => oi.OrderId);
        modelBuilder.Entity<OrderItem>().HasIndex(oi => oi.ProductDetailId);
        modelBuilder.Entity<OrderItem>().HasIndex(oi => oi.DeleteDate);
        modelBuilder.Entity<OrderItem>().HasIndex(oi => oi.ParentId);

        modelBuilder.Entity<Delivery>().HasIndex(d => d.ContactId);
        modelBuilder.Entity<Delivery>().HasIndex(d => d.DeliveryTypeId);
        modelBuilder.Entity<Delivery>().HasIndex(d => d.Status);

        modelBuilder.Entity<Payment>().HasIndex(p => p.OrderId);
        modelBuilder.Entity<Payment>().HasIndex(p => p.PaymentMethodId);
        modelBuilder.Entity<Payment>().HasIndex(p => p.CashRegisterId);
        modelBuilder.Entity<Payment>().HasIndex(p => p.PaymentDate);
        modelBuilder.Entity<Payment>().HasIndex(p => p.DeleteDate);

        modelBuilder.Entity<ExpectedPayment>().HasIndex(ep => ep.OrderId);
        modelBuilder.Entity<ExpectedPayment>().HasIndex(ep => ep.PaymentMethodId);
        modelBuilder.Entity<ExpectedPayment>().HasIndex(ep => ep.PaymentId);

        modelBuilder.Entity<CashRegister>().HasIndex(cr => cr.OpeningDate);
        modelBuilder.Entity<CashRegister>().HasIndex(cr => cr.ClosingDate);
        modelBuilder.Entity<CashRegister>().HasIndex(cr => cr.UserId);

        modelBuilder.Entity<CashRegisterOperation>().HasIndex(cro => cro.CashRegisterId);
        modelBuilder.Entity<CashRegisterOperation>().HasIndex(cro => cro.OperationDate);
        modelBuilder.Entity<CashRegisterOperation>().HasIndex(cro => cro.PaymentMethodId);

        modelBuilder.Entity<AccountsPayable>().HasIndex(ap => ap.DueDate);
        modelBuilder.Entity<AccountsPayable>().HasIndex(ap => ap.PaymentDate);
        modelBuilder.Entity<AccountsPayable>().HasIndex(ap => ap.AccountCategoryId);
        modelBuilder.Entity<AccountsPayable>().HasIndex(ap => ap.SupplierId);

        modelBuilder.Entity<CurrentAccount>().HasIndex(ca => ca.ClientId);
        modelBuilder.Entity<CurrentAccount>().HasIndex(ca => ca.OrderId);
        modelBuilder.Entity<CurrentAccount>().HasIndex(ca => ca.DateTime);
        modelBuilder.Entity<CurrentAccount>().HasIndex(ca => ca.PaymentId);

        modelBuilder.Entity<Promotion>().HasIndex(p => p.DeleteDate);
        modelBuilder.Entity<Promotion>().HasIndex(p => p.Status);
        modelBuilder.Entity<Promotion>().HasIndex(p => p.MobileCommand);
        modelBuilder.Entity<Promotion>().HasIndex(p => p.DigitalMenu);

        modelBuilder.Entity<Coupon>().HasIndex(c => c.Name);
        modelBuilder.Entity<Coupon>().HasIndex(c => c.ValidityStart);
        modelBuilder.Entity<Coupon>().HasIndex(c => c.ValidityEnd);
        modelBuilder.Entity<Coupon>().HasIndex(c => c.Active);
        modelBuilder.Entity<Coupon>().HasIndex(c => c.Origin);

        modelBuilder.Entity<StockMovement>().HasIndex(sm => sm.ProductDetailId);
        modelBuilder.Entity<StockMovement>().HasIndex(sm => sm.OrderItemId);
        modelBuilder.Entity<StockMovement>().HasIndex(sm => sm.UserId);
        modelBuilder.Entity<StockMovement>().HasIndex(sm => sm.InsertDate);
        modelBuilder.Entity<StockMovement>().HasIndex(sm => sm.Type);

        modelBuilder.Entity<ConfigNfce>().HasIndex(c => c.TaxRegimeId);
        modelBuilder.Entity<ConfigNfce>().HasIndex(c => c.CardCredentialId);
        modelBuilder.Entity<ConfigNfce>().HasIndex(c => c.TipProductId);
        modelBuilder.Entity<ConfigNfce>().HasIndex(c => c.ExcessTipProductId);
        modelBuilder.Entity<ConfigNfce>().HasIndex(c => c.SatVersionId);

        // HasDatabaseName fixes the index name, so it stays the same even if the entity, table or
        // property is renamed. Changing one of these strings renames the index in the next
        // migration.
        modelBuilder.Entity<MessageQueue>().HasIndex(m => m.InsertedInto)
            .HasDatabaseName("IX_FILAMENSAGEM_INSERIDAEM");
        modelBuilder.Entity<MessageQueue>().HasIndex(m => m.ExpireIn)
            .HasDatabaseName("IX_FILAMENSAGEM_EXPIRAEM");
        modelBuilder.Entity<MessageQueue>().HasIndex(m => m.TicketNumber)
            .HasDatabaseName("IX_FILAMENSAGEM_NUMERORETIRADA");
        modelBuilder.Entity<MessageQueue>().HasIndex(m => m.Tag)
            .HasDatabaseName("IX_FILAMENSAGEM_TAG");
        modelBuilder.Entity<MessageQueue>().HasIndex(m => m.Name)
            .HasDatabaseName("IX_FILAMENSAGEM_NOME");
        // Column order matters here. This index serves filters on Tag alone, or Tag plus a range
        // or sort on InsertedInto, e.g. WHERE Tag = x ORDER BY InsertedInto. It does not serve
        // filters on InsertedInto alone; the single-column InsertedInto index above covers those.
        modelBuilder.Entity<MessageQueue>().HasIndex(m => new { m.Tag, m.InsertedInto })
            .HasDatabaseName("IX_FILAMENSAGEM_TAG_INSERIDAEM");
        // Same ordering rule with ExpireIn leading. It fits an equality or range on ExpireIn, with
        // InsertedInto as the secondary key for ordering rows that share an ExpireIn value.
        modelBuilder.Entity<MessageQueue>().HasIndex(m => new { m.ExpireIn, m.InsertedInto })
            .HasDatabaseName("IX_FILAMENSAGEM_EXPIRAEM_INSERIDAEM");

        modelBuilder.Entity<Campaign>().HasIndex(c => c.Name);
        modelBuilder.Entity<Campaign>().HasIndex(c => c.Type);
        modelBuilder.Entity<Campaign>().HasIndex(c => c.Status);
        modelBuilder.Entity<Campaign>().HasIndex(c => c.DeleteDate);

        modelBuilder.Entity<CampaignContact>().HasIndex(cc => cc.CampaignId);
        modelBuilder.Entity<CampaignContact>().HasIndex(cc => cc.ContactId);
        modelBuilder.Entity<CampaignContact>().HasIndex(cc => cc.DeleteDate);
        // Unique per pair, so a contact joins a campaign once. DeleteDate is not part of the key,
        // so a row whose DeleteDate is set still holds its pair. Inserting the same campaign and
        // contact again fails while that row exists.
        modelBuilder.Entity<CampaignContact>().HasIndex(cc => new { CampaignId = cc.CampaignId, ContactId = cc.ContactId }).IsUnique();

        modelBuilder.Entity<CampaignStatement>().HasIndex(cs => cs.CampaignContactId);
        modelBuilder.Entity<CampaignStatement>().HasIndex(cs => cs.OrderItemId);
        modelBuilder.Entity<CampaignStatement>().HasIndex(cs => cs.OrderId);
        modelBuilder.Entity<CampaignStatement>().HasIndex(cs => cs.InsertDate);
        modelBuilder.Entity<CampaignStatement>().HasIndex(cs => cs.DeleteDate);

        modelBuilder.Entity<CampaignPurchaseItem>().HasIndex(cpi => cpi.CampaignId);
        modelBuilder.Entity<CampaignPurchaseItem>().HasIndex(cpi => cpi.ProductDetailId);

        modelBuilder.Entity<CampaignExchangeItem>().HasIndex(cei => cei.CampaignId);
        modelBuilder.Entity<CampaignExchangeItem>().HasIndex(cei => cei.ProductDetailId);

        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.Name);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.CrmCampaignTypeId);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.CrmCampaignStatusId);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.SendingChannelId);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.CrmSegmentId);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.ScheduleId);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.StartedAt);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.EndedAt);
        modelBuilder.Entity<CrmCampaign>().HasIndex(cc => cc.DeletedAt);

        modelBuilder.Entity<CrmCampaignClient>().HasIndex(ccc => ccc.CrmCampaignId);
        modelBuilder.Entity<CrmCampaignClient>().HasIndex(ccc => ccc.ClientId);
        modelBuilder.Entity<CrmCampaignClient>().HasIndex(ccc => ccc.SentAt);
        modelBuilder.Entity<CrmCampaignClient>().HasIndex(ccc => ccc.DeletedAt);
        // Same rule for CRM campaigns: one row per campaign and client. A row with DeletedAt set
        // still blocks a new row for that pair.
        modelBuilder.Entity<CrmCampaignClient>().HasIndex(ccc => new { CrmCampaignId = ccc.CrmCampaignId, ClientId = ccc.ClientId }).IsUnique();

        modelBuilder.Entity<CrmCampaignSending>().HasIndex(ccs => ccs.CrmCampaignId);
        modelBuilder.Entity<CrmCampaignSending>().HasIndex(ccs => ccs.ClientId);
        modelBuilder.Entity<CrmCampaignSending>().HasIndex(ccs => ccs.SentAt);

        modelBuilder.Entity<ComboItem>().HasIndex(ci => ci.ProductDetailId);
        modelBuilder.Entity<ComboItem>().HasIndex(ci => ci.DeleteDate);
        modelBuilder.Entity<ComboItem>().HasIndex(ci => ci.CodeGuid);

        // The order of HasIndex calls doesn't affect the model, so a new entity's indexes can be
        // added anywhere in this method. Declaring the same property set twice on one entity
        // configures the same index rather than creating a second one.
        modelBuilder.Entity<ComboItemOption>().HasIndex(cio => cio.ComboItemId);
        modelBuilder.Entity<ComboItemOption>().HasIndex(cio => cio.ProductDetailId);
        modelBuilder.Entity<ComboItemOption>().HasIndex(cio => cio.DeleteDate);
    }
}
