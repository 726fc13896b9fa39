/*
 * Sets the decimal precision and scale that EF Core maps for the domain's quantity and money
 * properties. Stock levels, movement quantities and item quantities use 16 digits with 4 after the
 * point. Prices and totals use 18 digits with 2 after the point. These calls only shape the model,
 * so they affect the schema and migrations when run while the model is being built.
 */
using ComandaApp.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Persistence.Extensions
{
    static class ConfigurePrecision
    {
        /// <summary>
        /// Extension on ModelBuilder: each statement takes the builder for one entity and property
        /// and sets its precision. Repeated Entity&lt;T&gt;() calls for the same type configure the
        /// same entity, so the order of statements does not matter.
        /// </summary>
        public static void ConfigurePrecisions(this ModelBuilder modelBuilder){
            // Precision 16 with scale 4 leaves 12 digits before the point, so the largest value is
            // 999999999999.9999.
            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.CurrentStock)
                .HasPrecision(16, 4);
                
            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.MinimumStock)
                .HasPrecision(16, 4);

            // InitialQuantity, Quantity and FinalQuantity share one format, so all quantities
            // stored for a movement keep the same scale.
            modelBuilder.Entity<StockMovement>()
                .Property(sm => sm.InitialQuantity)
                .HasPrecision(16, 4);
                            
            modelBuilder.Entity<StockMovement>()
                .Property(sm => sm.Quantity)
                .HasPrecision(16, 4);

            modelBuilder.Entity<StockMovement>()
                .Property(sm => sm.FinalQuantity)
                .HasPrecision(16, 4);
            
            modelBuilder.Entity<ProductSheet>()
                .Property(ps => ps.Quantity)
                .HasPrecision(16, 4);
            
            // Item quantity keeps 4 decimals even though the item's money fields below use 2.
            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.Quantity)
                .HasPrecision(16, 4);

            // Configuração da precisão de Product
            modelBuilder.Entity<Product>()
                .Property(p => p.SalePrice)
                .HasPrecision(18, 2);

            // Precision 18 with scale 2 leaves 16 integer digits, up to 9999999999999999.99.
            modelBuilder.Entity<Product>()
                .Property(p => p.CostPrice)
                .HasPrecision(18, 2);

            // Configuração da precisão de ProductDetail
            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.SalePrice)
                .HasPrecision(18, 2);

            modelBuilder.Entity<ProductDetail>()
                .Property(pd => pd.CostPrice)
                .HasPrecision(18, 2);

            // Configuração da precisão de Order
            modelBuilder.Entity<Order>()
                .Property(o => o.ItemsTotal)
                .HasPrecision(18, 2);

            modelBuilder.Entity<Order>()
                .Property(o => o.ServiceFeeTotal)
                .HasPrecision(18, 2);

            modelBuilder.Entity<Order>()
                .Property(o => o.DiscountTotal)
                .HasPrecision(18, 2);

            modelBuilder.Entity<Order>()
                .Property(o => o.TotalValue)
                .HasPrecision(18, 2);

            // Configuração da precisão de OrderItem
            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.UnitValue)
                .HasPrecision(18, 2);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.ItemValue)
                .HasPrecision(18, 2);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.ComplementValue)
                .HasPrecision(18, 2);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.ChildValue)
                .HasPrecision(18, 2);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.TotalValue)
                .HasPrecision(18, 2);

            modelBuilder.Entity<OrderItem>()
                .Property(oi => oi.CostPrice)
                .HasPrecision(18, 2);

            modelBuilder.Entity<ComboItemOption>()
                .Property(cio => cio.Quantity)
                .HasPrecision(16, 4);

            // PriceInCombo uses the 16,4 quantity format rather than the 18,2 price format used
            // elsewhere.
            modelBuilder.Entity<ComboItemOption>()
                .Property(cio => cio.PriceInCombo)
                .HasPrecision(16, 4);


        }
    }
}
