/*
 * Configures the Entity Framework Core model's relationships between the domain entities. For each
 * link it names the navigation on both sides, or leaves the principal side without one, and it
 * sets the foreign key property, whether the link is optional and, where given, a Restrict delete
 * rule. It also declares composite primary keys for link and ordered child entities, a plain key
 * for LocalConfig, and two SQL Server computed columns on OrderItem. Everything runs inside one
 * extension method that keeps no state of its own. The settings only take effect when that method
 * is called during model building, and they shape the schema that migrations generate.
 */
using ComandaApp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Persistence.Extensions;

/// <summary>
/// Internal static holder, so the extension method is visible only inside this assembly.
/// </summary>
internal static class ConfigureRelationships
{
  /// <summary>
  /// Applies every relationship mapping to the given builder. It has to run while the model is
  /// being built, because a finished model can't be changed.
  /// </summary>
  public static void Relationships(this ModelBuilder modelBuilder)
  {
    // IsRequired(false) makes the link optional, so a contact may be saved with no ClientOriginId.
    // By EF Core convention, deleting a tracked origin sets the foreign key of its tracked
    // contacts to null instead of deleting them.
    modelBuilder.Entity<Contact>()
        .HasOne(c => c.ClientOrigin)
        .WithMany(co => co.Contacts)
        .HasForeignKey(c => c.ClientOriginId)
        .IsRequired(false);

    // Same optional pattern as the origin link. Contacts and addresses both point at delivery
    // fees, each through its own collection on the fee.
    modelBuilder.Entity<Contact>()
        .HasOne(c => c.DeliveryFee)
        .WithMany(df => df.Contacts)
        .HasForeignKey(c => c.DeliveryFeeId)
        .IsRequired(false);

    // Also optional, so a contact with no recipient document type is valid.
    modelBuilder.Entity<Contact>()
        .HasOne(c => c.RecipientDocumentType)
        .WithMany(rdt => rdt.Contacts)
        .HasForeignKey(c => c.RecipientDocumentTypeId)
        .IsRequired(false);

    // There is no IsRequired call, so optionality follows the nullability of ContactId. If that
    // property is non-nullable, the link is required and, by convention, deleting a contact
    // cascades to its addresses.
    modelBuilder.Entity<Address>()
        .HasOne(a => a.Contact)
        .WithMany(c => c.Addresses)
        .HasForeignKey(a => a.ContactId);

    // An address carries its own delivery fee link, separate from the contact's, and may have
    // none.
    modelBuilder.Entity<Address>()
        .HasOne(a => a.DeliveryFee)
        .WithMany(df => df.Addresses)
        .HasForeignKey(a => a.DeliveryFeeId)
        .IsRequired(false);

    // The pair is the whole key, so one contact can be linked to a given function only once.
    // Inserting the same pair again fails on the primary key.
    modelBuilder.Entity<ContactFunction>()
        .HasKey(cf => new { cf.ContactId, cf.FunctionId });

    // Each half of the key is also a foreign key, which makes ContactFunction the link table
    // between contacts and functions.
    modelBuilder.Entity<ContactFunction>()
        .HasOne(cf => cf.Contact)
        .WithMany(c => c.Functions)
        .HasForeignKey(cf => cf.ContactId);

    // Second side of the link table; Function reaches its contacts through ContactFunctions.
    modelBuilder.Entity<ContactFunction>()
        .HasOne(cf => cf.Function)
        .WithMany(f => f.ContactFunctions)
        .HasForeignKey(cf => cf.FunctionId);

    // Same composite-key link-table shape as ContactFunction, here joining contacts and tags.
    modelBuilder.Entity<ContactTag>()
        .HasKey(ct => new { ct.ContactId, ct.TagId });

    // Contact exposes its tag links as Tags, which hold ContactTag rows rather than tags
    // themselves.
    modelBuilder.Entity<ContactTag>()
        .HasOne(ct => ct.Contact)
        .WithMany(c => c.Tags)
        .HasForeignKey(ct => ct.ContactId);


    // Tag.ContactTags is the inverse collection; removing a link means deleting the ContactTag
    // row.
    modelBuilder.Entity<ContactTag>()
        .HasOne(ct => ct.Tag)
        .WithMany(t => t.ContactTags)
        .HasForeignKey(ct => ct.TagId);


    //Tabelas de Operacionalidade de usuário

    modelBuilder.Entity<User>()
        .HasOne(u => u.Contact)
        .WithMany(c => c.Users)
        .HasForeignKey(u => u.ContactId);


    // Access relates users to permissions through two ordinary foreign keys, not through a
    // composite key like the link tables above.
    modelBuilder.Entity<Access>()
        .HasOne(a => a.User)
        .WithMany(u => u.Accesses)
        .HasForeignKey(a => a.UserId);

    // Second foreign key of Access; like the first, its optionality follows its property's
    // nullability.
    modelBuilder.Entity<Access>()
        .HasOne(a => a.Permission)
        .WithMany(p => p.Accesses)
        .HasForeignKey(a => a.PermissionId);

    // HasForeignKey on Deliveryman.Id makes the primary key double as the foreign key. A
    // deliveryman row therefore shares its contact's id, and a contact has at most one
    // deliveryman.
    modelBuilder.Entity<Deliveryman>()
        .HasOne(d => d.Contact)
        .WithOne(c => c.Deliveryman)
        .HasForeignKey<Deliveryman>(d => d.Id);

    // One delivery fee owns many zip code range rows, reached through ZipCodeRanges.
    modelBuilder.Entity<DeliveryFeeZipCode>()
        .HasOne(dfz => dfz.DeliveryFee)
        .WithMany(df => df.ZipCodeRanges)
        .HasForeignKey(dfz => dfz.DeliveryFeeId);

    // The key is the fee plus Order. For fee 5, rows may have Order 1, 2 and 3, but never two rows
    // with Order 2.
    modelBuilder.Entity<DeliveryFeePolygon>()
        .HasKey(dfp => new { dfp.DeliveryFeeId, dfp.Order });

    // DeliveryFeeId is both part of the key and the foreign key, so every polygon row must
    // reference an existing fee.
    modelBuilder.Entity<DeliveryFeePolygon>()
        .HasOne(dfp => dfp.DeliveryFee)
        .WithMany(df => df.Polygons)
        .HasForeignKey(dfp => dfp.DeliveryFeeId);

    // The Tag link on Product follows the nullability of TagId, unlike the optional kitchen, type
    // and indicator links below.
    modelBuilder.Entity<Product>()
            .HasOne(p => p.Tag)
            .WithMany(t => t.Products)
            .HasForeignKey(p => p.TagId);

    // Optional, so a product need not be assigned a kitchen.
    modelBuilder.Entity<Product>()
        .HasOne(p => p.Kitchen)
        .WithMany(k => k.Products)
        .HasForeignKey(p => p.KitchenId)
        .IsRequired(false);

    // Optional product type.
    modelBuilder.Entity<Product>()
        .HasOne(p => p.ProductType)
        .WithMany(pt => pt.Products)
        .HasForeignKey(p => p.ProductTypeId)
        .IsRequired(false);

    // Optional production indicator.
    modelBuilder.Entity<Product>()
        .HasOne(p => p.ProductionIndicator)
        .WithMany(pi => pi.Products)
        .HasForeignKey(p => p.ProductionIndicatorId)
        .IsRequired(false);

    // The commercial unit link has no IsRequired call, so it is required exactly when
    // CommercialUnitId is non-nullable.
    modelBuilder.Entity<Product>()
        .HasOne(p => p.CommercialUnit)
        .WithMany(cu => cu.Products)
        .HasForeignKey(p => p.CommercialUnitId);

    // A product holds many detail rows. ProductDetail is the target of most of the sheet, combo,
    // promotion, coupon and campaign links below.
    modelBuilder.Entity<ProductDetail>()
        .HasOne(pd => pd.Product)
        .WithMany(p => p.ProductDetails)
        .HasForeignKey(pd => pd.ProductId);

    // Optional size; a detail without a size keeps ProductSizeId null.
    modelBuilder.Entity<ProductDetail>()
        .HasOne(pd => pd.ProductSize)
        .WithMany(ps => ps.ProductDetails)
        .HasForeignKey(pd => pd.ProductSizeId)
        .IsRequired(false);

    // Restrict stops the database from cascading deletes. Deleting a detail that a sheet still
    // references as its main detail fails instead of removing the sheet.
    modelBuilder.Entity<ProductSheet>()
        .HasOne(ps => ps.ProductDetail)
        .WithMany(pd => pd.ProductSheetsAsMain)
        .HasForeignKey(ps => ps.ProductDetailCode)
        .OnDelete(DeleteBehavior.Restrict);

    // This is ProductSheet's second foreign key into detail rows. Keeping both links on Restrict
    // also avoids SQL Server rejecting a table that has two cascade paths from one table.
    modelBuilder.Entity<ProductSheet>()
        .HasOne(ps => ps.ProductDetailItem)
        .WithMany(pd => pd.ProductSheetsAsItem)
        .HasForeignKey(ps => ps.ProductDetailItemCode)
        .OnDelete(DeleteBehavior.Restrict);

    // Complement links belong to a product detail and are listed in ProductDetailComplements.
    modelBuilder.Entity<ProductDetailComplement>()
        .HasOne(pdc => pdc.ProductDetail)
        .WithMany(pd => pd.ProductDetailComplements)
        .HasForeignKey(pdc => pdc.ProductDetailId);

    // WithMany() with no argument gives the complement side no collection for this link, so the
    // link can only be navigated from ProductDetailComplement.
    modelBuilder.Entity<ProductDetailComplement>()
        .HasOne(pdc => pdc.Complement)
        .WithMany()
        .HasForeignKey(pdc => pdc.ComplementId);

    // A customized product owns its sizes through ProductSizes.
    modelBuilder.Entity<ProductSize>()
        .HasOne(ps => ps.CustomizedProduct)
        .WithMany(cp => cp.ProductSizes)
        .HasForeignKey(ps => ps.CustomizedProductId);

    // Composite key, so each tag and observation pair is stored once.
    modelBuilder.Entity<TagObservation>()
        .HasKey(to => new { to.TagId, to.ObservationId });

    // On Tag these link rows appear as Observations, which hold TagObservation rows.
    modelBuilder.Entity<TagObservation>()
        .HasOne(to => to.Tag)
        .WithMany(ob => ob.Observations)
        .HasForeignKey(to => to.TagId);

    // Observation reaches its tags through TagObservations.
    modelBuilder.Entity<TagObservation>()
        .HasOne(to => to.Observation)
        .WithMany(o => o.TagObservations)
        .HasForeignKey(to => to.ObservationId);

    // Composite key of tag and complement; a duplicate pair fails on insert.
    modelBuilder.Entity<TagComplement>()
        .HasKey(tc => new { tc.TagId, tc.ComplementId });

    // On Tag these link rows appear as Complements.
    modelBuilder.Entity<TagComplement>()
        .HasOne(tc => tc.Tag)
        .WithMany(t => t.Complements)
        .HasForeignKey(tc => tc.TagId);

    // On the complement side, the inverse collection for this link is ProductDetailComplements.
    modelBuilder.Entity<TagComplement>()
        .HasOne(tc => tc.Complement)
        .WithMany(c => c.ProductDetailComplements)
        .HasForeignKey(tc => tc.ComplementId);

    // One-to-one with no inverse navigation. EF Core puts a unique index on ProductDetailId, so a
    // detail has at most one ProductDetailWizard row.
    modelBuilder.Entity<ProductDetailWizard>()
        .HasOne(pdw => pdw.ProductDetail)
        .WithOne()
        .HasForeignKey<ProductDetailWizard>(pdw => pdw.ProductDetailId);

    // Order -> Contact (Client)
    modelBuilder.Entity<Order>()
        .HasOne(o => o.ClientContact)
        .WithMany()
        .HasForeignKey(o => o.ClientContactId)
        .IsRequired(false);

    // Order -> Contact (Credit Contact)
    modelBuilder.Entity<Order>()
        .HasOne(o => o.CreditContact)
        .WithMany()
        .HasForeignKey(o => o.CreditContactId)
        .IsRequired(false);

    // Order -> Contact (Collaborator)
    modelBuilder.Entity<Order>()
        .HasOne(o => o.Collaborator)
        .WithMany()
        .HasForeignKey(o => o.CollaboratorId)
        .IsRequired(false);

    // Order -> Coupon
    modelBuilder.Entity<Order>()
        .HasOne(o => o.Coupon)
        .WithMany(c => c.Orders)
        .HasForeignKey(o => o.CouponId)
        .IsRequired(false);

    // Order -> OrderOrigin
    modelBuilder.Entity<Order>()
        .HasOne(o => o.OrderOrigin)
        .WithMany(oo => oo.Orders)
        .HasForeignKey(o => o.OriginOrderId);

    // Order -> User (Creator)
    modelBuilder.Entity<Order>()
        .HasOne(o => o.CreatorUser)
        .WithMany()
        .HasForeignKey(o => o.CreatorUserId)
        .IsRequired(false);

    // OrderTable -> Order
    modelBuilder.Entity<OrderTable>()
        .HasKey(ot => new { ot.OrderId, ot.Number });

    // OrderId is both the first key column and the foreign key, so an order lists each table
    // Number once. For example, order 10 can hold tables 3 and 4, but not table 3 twice.
    modelBuilder.Entity<OrderTable>()
        .HasOne(ot => ot.Order)
        .WithMany(o => o.OrderTables)
        .HasForeignKey(ot => ot.OrderId);

    // OrderItemSheet -> OrderItem
    modelBuilder.Entity<OrderItemSheet>()
        .HasOne(ois => ois.OrderItem)
        .WithMany(oi => oi.OrderItemSheets)
        .HasForeignKey(ois => ois.OrderItemCode)
        .OnDelete(DeleteBehavior.Restrict);

    // OrderItemSheet -> ProductDetail
    modelBuilder.Entity<OrderItemSheet>()
        .HasOne(ois => ois.ProductDetail)
        .WithMany(pd => pd.OrderItemSheets)
        .HasForeignKey(ois => ois.ProductDetailCode)
        .OnDelete(DeleteBehavior.Restrict);

    // OrderItemSheet -> Contact (Collaborator)
    modelBuilder.Entity<OrderItemSheet>()
        .HasOne(ois => ois.Collaborator)
        .WithMany(c => c.OrderItemSheets)
        .HasForeignKey(ois => ois.CollaboratorCode)
        .OnDelete(DeleteBehavior.Restrict);

    // Delivery -> Order
    modelBuilder.Entity<Delivery>()
        .HasOne(d => d.Order)
        .WithOne(o => o.Delivery)
        .HasForeignKey<Delivery>(d => d.OrderId);

    // Delivery -> Contact
    modelBuilder.Entity<Delivery>()
        .HasOne(d => d.Contact)
        .WithMany()
        .HasForeignKey(d => d.ContactId)
        .IsRequired(false);

    // Delivery -> DeliveryType
    modelBuilder.Entity<Delivery>()
        .HasOne(d => d.DeliveryType)
        .WithMany(dt => dt.Deliveries)
        .HasForeignKey(d => d.DeliveryTypeId)
        .IsRequired(false);

    // Delivery -> DeliveryFee
    modelBuilder.Entity<Delivery>()
        .HasOne(d => d.DeliveryFee)
        .WithMany()
        .HasForeignKey(d => d.DeliveryFeeId)
        .IsRequired(false);


    // Delivery -> Address (Order Address)
    modelBuilder.Entity<Delivery>()
        .HasOne(d => d.OrderAddress)
        .WithMany()
        .HasForeignKey(d => d.AddressId)
        .IsRequired(false);

    // DigitalMenuOrder -> Order
    modelBuilder.Entity<DigitalMenuOrder>()
        .HasOne(dmo => dmo.Order)
        .WithOne(o => o.DigitalMenuOrder)
        .HasForeignKey<DigitalMenuOrder>(dmo => dmo.OrderId);


    // OrderDeliveryGroup -> Order
    modelBuilder.Entity<OrderDeliveryGroup>()
        .HasOne(odg => odg.Order)
        .WithOne(o => o.DeliveryGroup)
        .HasForeignKey<OrderDeliveryGroup>(odg => odg.OrderId);

    // OrderDeliveryGroup -> DeliveryGroup
    modelBuilder.Entity<OrderDeliveryGroup>()
        .HasOne(odg => odg.DeliveryGroup)
        .WithMany(dg => dg.OrderDeliveryGroups)
        .HasForeignKey(odg => odg.DeliveryGroupId);

    // Optional order link, so an item row may exist with a null OrderId.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.Order)
        .WithMany(o => o.OrderItems)
        .HasForeignKey(oi => oi.OrderId)
        .IsRequired(false);



    // The database computes this column; EF Core never writes it and reads it back after each
    // insert or update. Registered at 12:00 and delivered at 12:35 gives 35. A delivery time of
    // 11:50, or none yet, makes iif yield null, so the result is null rather than negative.
    // datediff counts minute boundaries crossed, so 12:00:59 to 12:01:00 already counts as 1.
    modelBuilder.Entity<OrderItem>()
        .Property(e => e.DeliveryTimeMinutes)
        .HasComputedColumnSql("(datediff(minute, DATAHORACADASTRO, iif(DATAHORACADASTRO <= DATAHORAENTREGUE, DATAHORAENTREGUE, null)))")
        .ValueGeneratedOnAddOrUpdate();

    // Same formula applied to the produced time: registered at 12:00 and produced at 12:18 gives
    // 18, and a missing or earlier produced time gives null. The SQL uses raw column names, so
    // renaming those columns means editing both strings.
    modelBuilder.Entity<OrderItem>()
        .Property(e => e.ProductionTimeMinutes)   
        .HasComputedColumnSql("(datediff(minute, DATAHORACADASTRO, iif(DATAHORACADASTRO <= DATAHORAPRODUZIDO, DATAHORAPRODUZIDO, null)))")
        .ValueGeneratedOnAddOrUpdate();

    // No inverse collection, so this link can't be navigated from the collaborator side.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.Collaborator)
        .WithMany()
        .HasForeignKey(oi => oi.CollaboratorId)
        .IsRequired(false);

    // Optional payment; an item can exist without being tied to a payment.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.Payment)
        .WithMany(p => p.OrderItems)
        .HasForeignKey(oi => oi.PaymentId)
        .IsRequired(false);

    // Optional product detail, with no inverse collection on the detail side.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.ProductDetail)
        .WithMany()
        .HasForeignKey(oi => oi.ProductDetailId)
        .IsRequired(false);

    // Self-reference: top-level items keep ParentId null, and child items are listed in
    // ChildItems. HasConstraintName gives the database foreign key this fixed name instead of a
    // generated one, and migrations keep that name.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.Parent)
        .WithMany(oi => oi.ChildItems)
        .HasForeignKey(oi => oi.ParentId)
        .IsRequired(false)
        .HasConstraintName("FK_ITENSPEDIDO_ITEMPAI");

    // Optional item type.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.OrderItemType)
        .WithMany(oit => oit.OrderItems)
        .HasForeignKey(oi => oi.OrderItemTypeId)
        .IsRequired(false);

    // One of several optional links from OrderItem to collaborators. Each uses its own key
    // property, and none has an inverse collection.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.ProducingCollaborator)
        .WithMany()
        .HasForeignKey(oi => oi.ProducingCollaboratorId)
        .IsRequired(false);

    // Delivering collaborator, configured the same way as the producing one.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.DeliveringCollaborator)
        .WithMany()
        .HasForeignKey(oi => oi.DeliveringCollaboratorId)
        .IsRequired(false);


    // Second link from OrderItem to its own type, with no inverse collection and its own fixed
    // constraint name. It is configured separately from Parent so the two self-references stay
    // distinct relationships.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.OriginItem)
        .WithMany()
        .HasForeignKey(oi => oi.OriginItemId)
        .IsRequired(false)
        .HasConstraintName("FK_ITENSPEDIDO_ITEMORIGEM");

    // Follows the nullability of OrderOriginId. Order's own origin link uses a differently named
    // key, OriginOrderId.
    modelBuilder.Entity<OrderItem>()
        .HasOne(oi => oi.OrderOrigin)
        .WithMany(oo => oo.OrderItems)
        .HasForeignKey(oi => oi.OrderOriginId);

    // OrderItemFiscal -> OrderItem (one-to-one)
    modelBuilder.Entity<OrderItemFiscal>()
        .HasOne(oif => oif.OrderItem)
        .WithOne(oi => oi.Fiscal)
        .HasForeignKey<OrderItemFiscal>(oif => oif.Id);

    // OrderItemWizardOption -> OrderItem (one-to-one)
    modelBuilder.Entity<OrderItemWizardOption>()
        .HasOne(oiwo => oiwo.OrderItem)
        .WithOne(oi => oi.WizardOption)
        .HasForeignKey<OrderItemWizardOption>(oiwo => oiwo.OrderItemId);

    // OrderItemWizardOption -> WizardOption
    modelBuilder.Entity<OrderItemWizardOption>()
        .HasOne(oiwo => oiwo.WizardOption)
        .WithMany(wo => wo.OrderItemWizardOptions)
        .HasForeignKey(oiwo => oiwo.WizardOptionId);

    // OrderItemPromotion -> Promotion
    modelBuilder.Entity<OrderItemPromotion>()
        .HasKey(oip => new { oip.PromotionId, oip.OrderItemId });

    // The key declared just above is the promotion and item pair, so a promotion links to a given
    // item once.
    modelBuilder.Entity<OrderItemPromotion>()
        .HasOne(oip => oip.Promotion)
        .WithMany(p => p.OrderItemPromotions)
        .HasForeignKey(oip => oip.PromotionId);

    // OrderItem lists these link rows as Promotions.
    modelBuilder.Entity<OrderItemPromotion>()
        .HasOne(oip => oip.OrderItem)
        .WithMany(oi => oi.Promotions)
        .HasForeignKey(oip => oip.OrderItemId);

    //OrderItemTransfer 
    modelBuilder.Entity<OrderItemTransfer>()
        .HasOne(oit => oit.OriginOrder)
        .WithMany()
        .HasForeignKey(oit => oit.OriginOrderId);

    // A transfer has two links to orders, origin and destination, neither with an inverse
    // collection, so each is configured on its own key property.
    modelBuilder.Entity<OrderItemTransfer>()
        .HasOne(oit => oit.DestinationOrder)
        .WithMany()
        .HasForeignKey(oit => oit.DestinationOrderId);

    // An item keeps its transfer rows in Transfers.
    modelBuilder.Entity<OrderItemTransfer>()
        .HasOne(oit => oit.OrderItem)
        .WithMany(oi => oi.Transfers)
        .HasForeignKey(oit => oit.OrderItemId);

    // Optional order; a payment may exist without one.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.Order)
        .WithMany(o => o.Payments)
        .HasForeignKey(p => p.OrderId)
        .IsRequired(false);

    // Optional payment method.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.PaymentMethod)
        .WithMany(pm => pm.Payments)
        .HasForeignKey(p => p.PaymentMethodId)
        .IsRequired(false);

    // Optional contact, with no inverse collection.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.Contact)
        .WithMany()
        .HasForeignKey(p => p.ContactId)
        .IsRequired(false);

    // Optional cash register; a register's payments are listed in CashRegister.Payments.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.CashRegister)
        .WithMany(cr => cr.Payments)
        .HasForeignKey(p => p.CashRegisterId)
        .IsRequired(false);

    // Optional current account link.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.CurrentAccount)
        .WithMany(ca => ca.Payments)
        .HasForeignKey(p => p.CurrentAccountId)
        .IsRequired(false);

    // Optional card operator.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.CardOperator)
        .WithMany(co => co.Payments)
        .HasForeignKey(p => p.CardOperatorId)
        .IsRequired(false);

    // This is the only Payment link here without IsRequired(false), so it follows the nullability
    // of AccountCategoryId.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.AccountCategory)
        .WithMany(ac => ac.Payments)
        .HasForeignKey(p => p.AccountCategoryId);

    // Optional point of sale.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.Pos)
        .WithMany(pos => pos.Payments)
        .HasForeignKey(p => p.PosId)
        .IsRequired(false);


    // Optional station.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.Station)
        .WithMany(s => s.Payments)
        .HasForeignKey(p => p.StationId)
        .IsRequired(false);

    // Optional card credential.
    modelBuilder.Entity<Payment>()
        .HasOne(p => p.CardCredential)
        .WithMany(cc => cc.Payments)
        .HasForeignKey(p => p.CardCredentialId)
        .IsRequired(false);

    // Expected payments belong to an order. This is the only expected-payment link without
    // IsRequired(false).
    modelBuilder.Entity<ExpectedPayment>()
        .HasOne(ep => ep.Order)
        .WithMany(o => o.ExpectedPayments)
        .HasForeignKey(ep => ep.OrderId);

    // Optional payment method.
    modelBuilder.Entity<ExpectedPayment>()
        .HasOne(ep => ep.PaymentMethod)
        .WithMany(pm => pm.ExpectedPayments)
        .HasForeignKey(ep => ep.PaymentMethodId)
        .IsRequired(false);

    // Optional link to a Payment row, with no inverse collection.
    modelBuilder.Entity<ExpectedPayment>()
        .HasOne(ep => ep.Payment)
        .WithMany()
        .HasForeignKey(ep => ep.PaymentId)
        .IsRequired(false);

    // Optional user, with no inverse collection.
    modelBuilder.Entity<ExpectedPayment>()
        .HasOne(ep => ep.User)
        .WithMany()
        .HasForeignKey(ep => ep.UserId)
        .IsRequired(false);

    // Optional card operator.
    modelBuilder.Entity<ExpectedPayment>()
        .HasOne(ep => ep.CardOperator)
        .WithMany(co => co.ExpectedPayments)
        .HasForeignKey(ep => ep.CardOperatorId)
        .IsRequired(false);

    // Optional card credential.
    modelBuilder.Entity<ExpectedPayment>()
        .HasOne(ep => ep.CardCredential)
        .WithMany(cc => cc.ExpectedPayments)
        .HasForeignKey(ep => ep.CardCredentialId)
        .IsRequired(false);

    // The key is the method and operator pair, so each payment method has at most one term row per
    // card operator.
    modelBuilder.Entity<PaymentMethodTerm>()
        .HasKey(pmt => new { pmt.PaymentMethodId, pmt.CardOperatorId });

    // PaymentMethod lists these rows as PaymentTerms.
    modelBuilder.Entity<PaymentMethodTerm>()
        .HasOne(pmt => pmt.PaymentMethod)
        .WithMany(pm => pm.PaymentTerms)
        .HasForeignKey(pmt => pmt.PaymentMethodId);

    // CardOperator lists the same rows, also as PaymentTerms.
    modelBuilder.Entity<PaymentMethodTerm>()
        .HasOne(pmt => pmt.CardOperator)
        .WithMany(co => co.PaymentTerms)
        .HasForeignKey(pmt => pmt.CardOperatorId);

    // Point of sale to card credential, following the nullability of CardCredentialId.
    modelBuilder.Entity<Pos>()
        .HasOne(p => p.CardCredential)
        .WithMany(cc => cc.PointOfSales)
        .HasForeignKey(p => p.CardCredentialId);

    // Order link with no inverse collection on the order side.
    modelBuilder.Entity<FiscalPaymentRequest>()
        .HasOne(fpr => fpr.Order)
        .WithMany()
        .HasForeignKey(fpr => fpr.OrderId);

    // Point-of-sale link, listed on the Pos side as FiscalPaymentRequests.
    modelBuilder.Entity<FiscalPaymentRequest>()
        .HasOne(fpr => fpr.Pos)
        .WithMany(p => p.FiscalPaymentRequests)
        .HasForeignKey(fpr => fpr.PosId);

    // Optional payment means.
    modelBuilder.Entity<FiscalPaymentRequest>()
        .HasOne(fpr => fpr.PaymentMeans)
        .WithMany(pm => pm.FiscalPaymentRequests)
        .HasForeignKey(fpr => fpr.PaymentMeansId)
        .IsRequired(false);

    // Invoice series belong to a station and are listed in Station.InvoiceSeries.
    modelBuilder.Entity<InvoiceSeries>()
        .HasOne(ins => ins.Station)
        .WithMany(s => s.InvoiceSeries)
        .HasForeignKey(ins => ins.StationId);

    // Cash register to user, with no inverse collection.
    modelBuilder.Entity<CashRegister>()
        .HasOne(cr => cr.User)
        .WithMany()
        .HasForeignKey(cr => cr.UserId);

    // Operations belong to a cash register and are listed in its Operations collection.
    modelBuilder.Entity<CashRegisterOperation>()
        .HasOne(cro => cro.CashRegister)
        .WithMany(cr => cr.Operations)
        .HasForeignKey(cro => cro.CashRegisterId);

    // Payment method with no inverse collection; it follows the nullability of PaymentMethodId.
    modelBuilder.Entity<CashRegisterOperation>()
        .HasOne(cro => cro.PaymentMethod)
        .WithMany()
        .HasForeignKey(cro => cro.PaymentMethodId);



    // Optional accounts payable link.
    modelBuilder.Entity<CashRegisterOperation>()
        .HasOne(cro => cro.AccountsPayable)
        .WithMany(ap => ap.CashRegisterOperations)
        .HasForeignKey(cro => cro.AccountsPayableId)
        .IsRequired(false);

    // AccountsPayable to category, following the nullability of AccountCategoryId.
    modelBuilder.Entity<AccountsPayable>()
        .HasOne(ap => ap.AccountCategory)
        .WithMany(ac => ac.AccountsPayable)
        .HasForeignKey(ap => ap.AccountCategoryId);

    // Optional supplier.
    modelBuilder.Entity<AccountsPayable>()
        .HasOne(ap => ap.Supplier)
        .WithMany(s => s.AccountsPayable)
        .HasForeignKey(ap => ap.SupplierId)
        .IsRequired(false);

    // Optional bank account.
    modelBuilder.Entity<AccountsPayable>()
        .HasOne(ap => ap.BankAccount)
        .WithMany(ba => ba.AccountsPayable)
        .HasForeignKey(ap => ap.BankAccountId)
        .IsRequired(false);

    // AccountCategory -> AccountCategory (parent-child self-reference)
    modelBuilder.Entity<AccountCategory>()
        .HasOne(ac => ac.ParentCategory)
        .WithMany(ac => ac.ChildCategories)
        .HasForeignKey(ac => ac.ParentId)
        .IsRequired(false);

    // AccountCategory -> DreGroup
    modelBuilder.Entity<AccountCategory>()
        .HasOne(ac => ac.DreGroup)
        .WithMany(dg => dg.AccountCategories)
        .HasForeignKey(ac => ac.DreGroupId)
        .IsRequired(false);

    // Client link with no inverse collection.
    modelBuilder.Entity<CurrentAccount>()
        .HasOne(ca => ca.Client)
        .WithMany()
        .HasForeignKey(ca => ca.ClientId);

    // Optional order.
    modelBuilder.Entity<CurrentAccount>()
        .HasOne(ca => ca.Order)
        .WithMany()
        .HasForeignKey(ca => ca.OrderId)
        .IsRequired(false);

    // Optional payment, listed on Payment as CurrentAccounts. This is separate from the earlier
    // Payment.CurrentAccount link, which runs in the other direction.
    modelBuilder.Entity<CurrentAccount>()
        .HasOne(ca => ca.Payment)
        .WithMany(p => p.CurrentAccounts)
        .HasForeignKey(ca => ca.PaymentId)
        .IsRequired(false);

    // Optional user.
    modelBuilder.Entity<CurrentAccount>()
        .HasOne(ca => ca.User)
        .WithMany()
        .HasForeignKey(ca => ca.UserId)
        .IsRequired(false);

    // Optional ReversedAccount link with no inverse collection; ReversedAccountId may be null.
    modelBuilder.Entity<CurrentAccount>()
        .HasOne(ca => ca.ReversedAccount)
        .WithMany()
        .HasForeignKey(ca => ca.ReversedAccountId)
        .IsRequired(false);

    // Schedules belong to a promotion.
    modelBuilder.Entity<PromotionSchedule>()
        .HasOne(ps => ps.Promotion)
        .WithMany(p => p.PromotionSchedules)
        .HasForeignKey(ps => ps.PromotionId);

    // Promotion lists its detail rows as ProductDetails.
    modelBuilder.Entity<PromotionProductDetail>()
        .HasOne(ppd => ppd.Promotion)
        .WithMany(p => p.ProductDetails)
        .HasForeignKey(ppd => ppd.PromotionId);

    // The detail side has no collection for this link.
    modelBuilder.Entity<PromotionProductDetail>()
        .HasOne(ppd => ppd.ProductDetail)
        .WithMany()
        .HasForeignKey(ppd => ppd.ProductDetailId);

    // Schedules belong to a coupon.
    modelBuilder.Entity<CouponSchedule>()
        .HasOne(cs => cs.Coupon)
        .WithMany(c => c.Schedules)
        .HasForeignKey(cs => cs.CouponId);

    // Coupon lists its detail rows as ProductDetails.
    modelBuilder.Entity<CouponProductDetail>()
        .HasOne(cpd => cpd.Coupon)
        .WithMany(c => c.ProductDetails)
        .HasForeignKey(cpd => cpd.CouponId);

    // The detail side has no collection for this link.
    modelBuilder.Entity<CouponProductDetail>()
        .HasOne(cpd => cpd.ProductDetail)
        .WithMany()
        .HasForeignKey(cpd => cpd.ProductDetailId);

    // Partial payments belong to an order item.
    modelBuilder.Entity<PartialPayment>()
        .HasOne(pp => pp.OrderItem)
        .WithMany(oi => oi.PartialPayments)
        .HasForeignKey(pp => pp.OrderItemId);

    // Optional payment link.
    modelBuilder.Entity<PartialPayment>()
        .HasOne(pp => pp.Payment)
        .WithMany(p => p.PartialPayments)
        .HasForeignKey(pp => pp.PaymentId)
        .IsRequired(false);

    // StockMovement -> ProductDetail
    modelBuilder.Entity<StockMovement>()
        .HasOne(sm => sm.ProductDetail)
        .WithMany()
        .HasForeignKey(sm => sm.ProductDetailId);

    // StockMovement -> OrderItem
    modelBuilder.Entity<StockMovement>()
        .HasOne(sm => sm.OrderItem)
        .WithMany(oi => oi.StockMovements)
        .HasForeignKey(sm => sm.OrderItemId)
        .IsRequired(false);

    // StockMovement -> User
    modelBuilder.Entity<StockMovement>()
        .HasOne(sm => sm.User)
        .WithMany()
        .HasForeignKey(sm => sm.UserId)
        .IsRequired(false);

    // StockMovement -> StockMovement (reversal self-reference)
    modelBuilder.Entity<StockMovement>()
        .HasOne(sm => sm.ReversalMovement)
        .WithMany(sm => sm.ReversedMovements)
        .HasForeignKey(sm => sm.ReversalMovementId)
        .IsRequired(false);

    // Wizard -> ProductDetailWizard
    modelBuilder.Entity<Wizard>()
        .HasOne(w => w.ProductDetailWizard)
        .WithMany(pdw => pdw.Wizards)
        .HasForeignKey(w => w.ProductDetailId);

    // Wizard -> WizardQuestion
    modelBuilder.Entity<Wizard>()
        .HasOne(w => w.WizardQuestion)
        .WithMany(wq => wq.Wizards)
        .HasForeignKey(w => w.WizardQuestionId);

    // WizardOption -> WizardQuestion
    modelBuilder.Entity<WizardOption>()
        .HasOne(wo => wo.WizardQuestion)
        .WithMany(wq => wq.WizardOptions)
        .HasForeignKey(wo => wo.WizardQuestionId);

    // WizardOption -> ProductDetail
    modelBuilder.Entity<WizardOption>()
        .HasOne(wo => wo.ProductDetail)
        .WithMany()
        .HasForeignKey(wo => wo.ProductDetailId)
        .IsRequired(false);

    // LocalConfig -> Kitchen
    modelBuilder.Entity<LocalConfig>()
        .HasKey(lc => lc.MachineId);

    // The key set just above is MachineId, not a convention-found key; the kitchen link is
    // optional.
    modelBuilder.Entity<LocalConfig>()
        .HasOne(lc => lc.Kitchen)
        .WithMany(k => k.LocalConfigs)
        .HasForeignKey(lc => lc.KitchenId)
        .IsRequired(false);

    // ConfigNfce -> TaxRegime
    modelBuilder.Entity<ConfigNfce>()
        .HasOne(c => c.TaxRegime)
        .WithMany(tr => tr.ConfigNfces)
        .HasForeignKey(c => c.TaxRegimeId);

    // ConfigNfce -> CardCredential
    modelBuilder.Entity<ConfigNfce>()
        .HasOne(c => c.CardCredential)
        .WithMany(cc => cc.ConfigNfces)
        .HasForeignKey(c => c.CardCredentialId)
        .IsRequired(false);

    // ConfigNfce -> Product (optional relationship)
    modelBuilder.Entity<ConfigNfce>()
        .HasOne(c => c.TipProduct)
        .WithMany()
        .HasForeignKey(c => c.TipProductId)
        .IsRequired(false);

    // Second optional ConfigNfce link with no inverse collection, like TipProduct. Each uses its
    // own key property, so the two links stay separate.
    modelBuilder.Entity<ConfigNfce>()
        .HasOne(c => c.ExcessTipProduct)
        .WithMany()
        .HasForeignKey(c => c.ExcessTipProductId)
        .IsRequired(false);

    // ConfigNfce -> SatVersion
    modelBuilder.Entity<ConfigNfce>()
        .HasOne(c => c.SatVersion)
        .WithMany(sv => sv.ConfigNfces)
        .HasForeignKey(c => c.SatVersionId)
        .IsRequired(false);

    // CampaignContact -> Campaign
    modelBuilder.Entity<CampaignContact>()
        .HasOne(cc => cc.Campaign)
        .WithMany(c => c.CampaignContacts)
        .HasForeignKey(cc => cc.CampaignId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignContact -> Contact
    modelBuilder.Entity<CampaignContact>()
        .HasOne(cc => cc.Contact)
        .WithMany()
        .HasForeignKey(cc => cc.ContactId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignPurchaseItem -> Campaign
    modelBuilder.Entity<CampaignPurchaseItem>()
        .HasOne(cpi => cpi.Campaign)
        .WithMany(c => c.PurchaseItems)
        .HasForeignKey(cpi => cpi.CampaignId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignPurchaseItem -> ProductDetail
    modelBuilder.Entity<CampaignPurchaseItem>()
        .HasOne(cpi => cpi.ProductDetail)
        .WithMany()
        .HasForeignKey(cpi => cpi.ProductDetailId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignExchangeItem -> Campaign
    modelBuilder.Entity<CampaignExchangeItem>()
        .HasOne(cei => cei.Campaign)
        .WithMany(c => c.ExchangeItems)
        .HasForeignKey(cei => cei.CampaignId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignExchangeItem -> ProductDetail
    modelBuilder.Entity<CampaignExchangeItem>()
        .HasOne(cei => cei.ProductDetail)
        .WithMany()
        .HasForeignKey(cei => cei.ProductDetailId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignStatement -> CampaignContact
    modelBuilder.Entity<CampaignStatement>()
        .HasOne(cs => cs.CampaignContact)
        .WithMany(cc => cc.CampaignStatements)
        .HasForeignKey(cs => cs.CampaignContactId)
        .OnDelete(DeleteBehavior.Restrict);

    // CampaignStatement -> OrderItem
    modelBuilder.Entity<CampaignStatement>()
        .HasOne(cs => cs.OrderItem)
        .WithMany()
        .HasForeignKey(cs => cs.OrderItemId)
        .IsRequired(false);

    // CampaignStatement -> Order
    modelBuilder.Entity<CampaignStatement>()
        .HasOne(cs => cs.Order)
        .WithMany()
        .HasForeignKey(cs => cs.OrderId)
        .IsRequired(false);

    // CrmCampaign -> CrmCampaignType
    modelBuilder.Entity<CrmCampaign>()
        .HasOne(cc => cc.CrmCampaignType)
        .WithMany(cct => cct.CrmCampaigns)
        .HasForeignKey(cc => cc.CrmCampaignTypeId)
        .OnDelete(DeleteBehavior.Restrict);

    // CrmCampaign -> CrmCampaignStatus
    modelBuilder.Entity<CrmCampaign>()
        .HasOne(cc => cc.CrmCampaignStatus)
        .WithMany(ccs => ccs.CrmCampaigns)
        .HasForeignKey(cc => cc.CrmCampaignStatusId)
        .OnDelete(DeleteBehavior.Restrict);

    // CrmCampaign -> SendingChannel
    modelBuilder.Entity<CrmCampaign>()
        .HasOne(cc => cc.SendingChannel)
        .WithMany(sc => sc.CrmCampaigns)
        .HasForeignKey(cc => cc.SendingChannelId)
        .OnDelete(DeleteBehavior.Restrict);

    // CrmCampaign -> CrmSegment
    modelBuilder.Entity<CrmCampaign>()
        .HasOne(cc => cc.CrmSegment)
        .WithMany(cs => cs.CrmCampaigns)
        .HasForeignKey(cc => cc.CrmSegmentId)
        .IsRequired(false);

    // CrmCampaign -> Schedule
    modelBuilder.Entity<CrmCampaign>()
        .HasOne(cc => cc.Schedule)
        .WithMany(s => s.CrmCampaigns)
        .HasForeignKey(cc => cc.ScheduleId)
        .IsRequired(false);

    // CrmCampaignClient -> CrmCampaign
    modelBuilder.Entity<CrmCampaignClient>()
        .HasOne(ccc => ccc.CrmCampaign)
        .WithMany(cc => cc.CrmCampaignClients)
        .HasForeignKey(ccc => ccc.CrmCampaignId)
        .OnDelete(DeleteBehavior.Restrict);

    // CrmCampaignClient -> Contact
    modelBuilder.Entity<CrmCampaignClient>()
        .HasOne(ccc => ccc.Client)
        .WithMany()
        .HasForeignKey(ccc => ccc.ClientId)
        .OnDelete(DeleteBehavior.Restrict);

    // CrmCampaignSending -> CrmCampaign
    modelBuilder.Entity<CrmCampaignSending>()
        .HasOne(ccs => ccs.CrmCampaign)
        .WithMany(cc => cc.CrmCampaignSendings)
        .HasForeignKey(ccs => ccs.CrmCampaignId)
        .OnDelete(DeleteBehavior.Restrict);

    // ComboItem -> ProductDetail
    modelBuilder.Entity<ComboItem>()
        .HasOne(ci => ci.ProductDetail)
        .WithMany(pd => pd.ComboItems)
        .HasForeignKey(ci => ci.ProductDetailId)
        .OnDelete(DeleteBehavior.Restrict);

    // The key is the combo item and detail pair, so a detail is offered at most once per combo
    // item. Both foreign keys below use Restrict, so deleting a combo item or detail that still
    // has options fails.
    modelBuilder.Entity<ComboItemOption>()
        .HasKey(cio => new { cio.ComboItemId, cio.ProductDetailId });

    // ComboItemOption -> ComboItem
    modelBuilder.Entity<ComboItemOption>()
        .HasOne(cio => cio.ComboItem)
        .WithMany(ci => ci.ComboItemOptions)
        .HasForeignKey(cio => cio.ComboItemId)
        .OnDelete(DeleteBehavior.Restrict);

    // ComboItemOption -> ProductDetail
    modelBuilder.Entity<ComboItemOption>()
        .HasOne(cio => cio.ProductDetail)
        .WithMany(pd => pd.ComboItemOptions)
        .HasForeignKey(cio => cio.ProductDetailId)
        .OnDelete(DeleteBehavior.Restrict);
  }
}
