/*
 * Queries and updates orders, their items, passwords, digital menu orders and deliveries through
 * one injected EF Core context. Reads use AsNoTracking, so returned entities are detached
 * snapshots. "Open" means both CloseDate and DeleteDate are null. Most writes use
 * ExecuteUpdateAsync, which sends a set-based UPDATE straight to the database without the change
 * tracker or SaveChanges. UpdateOrderValues is the exception: it clears the tracker, attaches the
 * passed order and saves.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComandaApp.Infrastructure.Repositories.Orders
{
    public class OrderRepository : IReadOnlyOrderRepository
    {
        /// <summary>
        /// Shared by every method; ExecuteUpdateAsync calls run immediately and ignore any pending
        /// tracked changes on this context.
        /// </summary>
        private readonly ConsumerDbContext _dbContext;

        public OrderRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<Order> GetOpenOrderByTableNumberAsync(int tableNumber, CancellationToken cancellationToken)
        {
            // Matches the parameter against Number, not TableNumber, and yields null when no open
            // order has that number.
            return await _dbContext.Orders.AsNoTracking().FirstOrDefaultAsync(o => o.Number == tableNumber && o.CloseDate == null && o.DeleteDate == null, cancellationToken);
        }

        public async Task<Order> GetOrderByNumberAsync(int number)
        {
            // AsSplitQuery loads each include with its own SQL query, so the Payments collection
            // does not multiply the joined rows; null is returned if no open order has the number.
            return await _dbContext.Orders
                                    .AsNoTracking()
                                    .Include(c => c.ClientContact)
                                    .Include(c => c.CreatorUser)
                                    .ThenInclude(u => u.Contact)
                                    .Include(c => c.Collaborator)
                                    .Include(o => o.OrderOrigin)
                                    .Include(u => u.Delivery)
                                    .Include(u => u.Payments)
                                    .Include(dm => dm.DigitalMenuOrder)
                                    .AsSplitQuery()
                                    .FirstOrDefaultAsync(o => o.Number == number && o.CloseDate == null && o.DeleteDate == null);
        }


        public async Task<Order> GetOrderByIdAsync(int idOrder, bool includes = true)
        {
            // Unlike the lookup by number, closed and deleted orders are still returned here.
            IQueryable<Order> orders = _dbContext.Orders.AsNoTracking().Where(x => x.Id == idOrder);

            // With includes false only the order row is loaded and navigation properties stay
            // unset.
            if (includes)
            {
                orders = orders.Include(c => c.ClientContact)
                               .Include(c => c.CreatorUser)
                               .ThenInclude(u => u.Contact)
                               .Include(c => c.Collaborator)
                               .Include(o => o.OrderOrigin)
                               .Include(u => u.Delivery)
                               .Include(u => u.Payments)
                               .Include(dm => dm.DigitalMenuOrder)
                               .AsSplitQuery();
            }

            return await orders.FirstOrDefaultAsync();
        }

        public async Task<int> GetOrderPasswordCountAsync(int password)
        {
            // Counts open orders holding this password; a result of 0 means no open order uses it.
            return await _dbContext.Orders.CountAsync(o => o.Password == password && o.CloseDate == null && o.DeleteDate == null);
        }

        public async Task UpdateOrderValues(Order order)
        {
            // Detaches every tracked entity so Update can attach this instance without clashing
            // with an already tracked entity of the same key; any unsaved changes pending on the
            // context are discarded as well.
            _dbContext.ChangeTracker.Clear();

            // Marks the order as modified so every column is written, not only the changed ones.
            _dbContext.Orders.Update(order);

            await _dbContext.SaveChangesAsync();
        }

        public async Task<OrderPassword> GetOrderPasswordAsync()
        {
            // FirstAsync throws InvalidOperationException when the table has no rows; only the
            // first row is ever read.
            return await _dbContext.OrderPasswords.AsNoTracking().FirstAsync();
        }

        public async Task UpdateDateDeleteOrder(int orderId, DateTime serverDateTime)
        {
            // Validar si tiene items aun activos para no eliminar la orden
            int countItems = await _dbContext.OrderItems.AsNoTracking().Where(x => x.ParentId == null && !x.DeleteDate.HasValue && x.OrderId == orderId && Math.Round((x.Quantity ?? 0) - x.CanceledQuantity, 2) > 0).CountAsync();

            if (countItems == 0)
            {
                // Soft delete: stamps DeleteDate and sets the Eliminado status without removing
                // the row.
                await _dbContext.Orders.Where(o => o.Id == orderId).ExecuteUpdateAsync(s => s.SetProperty(p => p.DeleteDate, serverDateTime).SetProperty(os => os.OrderStatus, (short)OrderStatus.Eliminado));
            }
        }

        public async Task<List<OrderItem>> ListRecentsItems(int quantityitems, int userContactId)
        {
            // Returns the collaborator's newest items first, at most quantityitems of them,
            // skipping items whose order or product detail is deleted. Children and grandchildren
            // come with their products; Take applies after the descending sort.
            return await _dbContext.OrderItems
                            .AsNoTracking()
                            .Where(x => x.DeleteDate == null && x.Order.DeleteDate == null &&
                                        x.ProductDetail.DeleteDate == null && x.CollaboratorId == userContactId)
                            .Include(x => x.Order)
                            .Include(x => x.ProductDetail.Product)
                            .Include(x => x.ChildItems)
                            .ThenInclude(c => c.ProductDetail.Product)
                            .Include(x => x.ChildItems)
                            .ThenInclude(c => c.ChildItems)
                            .ThenInclude(cc => cc.ProductDetail.Product)
                            .AsSplitQuery()
                            .OrderByDescending(x => x.RegistrationDateTime)
                            .Take(quantityitems)
                            .ToListAsync();
        }

        public async Task UpdateOrderFiscalDocumentAsync(int orderId, string? documentNumber, short? documentType)
        {
            // Both fiscal fields are overwritten; passing null clears them.
            await _dbContext.Orders.Where(o => o.Id == orderId).ExecuteUpdateAsync(s => s.SetProperty(p => p.InvoiceNumber, documentNumber).SetProperty(os => os.InvoiceType, documentType));
        }

        /// <summary>
        /// When validateCurrentTag is true, the guarded update only matches an order whose tag is
        /// null or whitespace, so a tag already filled keeps that update from writing; when false,
        /// the filter always matches. The result tuple carries the affected row count and a tag
        /// value.
        /// </summary>
        public async Task UpdateOrderTagAsync(int orderId, string? newTag, bool validateCurrentTag = false)
        {
            // Verificar si ya se actualizo el tag en otra sesion
            (int rowsAffected, string updateTag) updateTag = await _dbContext.Orders.Where(o => o.Id == orderId && (validateCurrentTag ? string.IsNullOrWhiteSpace(o.Tag) : true))
                                                                                    .ExecuteUpdateWithReturnValueAsync(v => new { Tag = v.SetProperty(p => p.Tag, newTag) }, r => r.Tag);

            // Validar si el tag no pudo ser actualizado porque el tag fue llenado de otra sesion
            if (updateTag.rowsAffected == 0)
            {
                // Runs when the guarded update changed no rows, writing back the value returned by
                // the tagged update (the value it writes, newTag).
                await _dbContext.Orders.Where(o => o.Id == orderId).ExecuteUpdateAsync(s => s.SetProperty(p => p.Tag, updateTag.updateTag));
            }
        }

        public async Task UpdateOrderCloseDateAsync(int orderId, DateTime closeDate)
        {
            // Actualizar orden a cerrada
            int rowsAffected = await _dbContext.Orders.Where(o => o.Id == orderId && o.CloseDate == null)
                                 .ExecuteUpdateAsync(s => s.SetProperty(p => p.CloseDate, closeDate)
                                                           .SetProperty(os => os.OrderStatus, (short)OrderStatus.Cerrada));

            // Si affecto filas validar si la orden tiene DMOrder y cambiar el estado a finalizado
            if (rowsAffected > 0)
            {
                // Runs only when the close actually changed a row, so repeated close calls leave
                // the close date and digital menu statuses untouched; every digital menu order of
                // the order is set to Finalizado.
                await _dbContext.DigitalMenuOrders.Where(d => d.OrderId == orderId).ExecuteUpdateAsync(s => s.SetProperty(p => p.Status, (short)DigitalMenuOrderStatus.Finalizado));
            }
        }

        public async Task UpdateOrderTableNumberAsync(int orderId, short? tableNumber)
        {
            // A null table number clears the column.
            await _dbContext.Orders.Where(o => o.Id == orderId).ExecuteUpdateAsync(s => s.SetProperty(p => p.TableNumber, tableNumber));
        }


        public async Task UpdateOrderFeesAndDiscountAsync(Order order)
        {
            // Writes the four fee and discount columns and the order total, so other values on the passed order are ignored.
            await _dbContext.Orders.Where(o => o.Id == order.Id)
                                   .ExecuteUpdateAsync(s => s.SetProperty(p => p.ServiceTaxPercentage, order.ServiceTaxPercentage)
                                                             .SetProperty(os => os.ServiceFeeTotal, order.ServiceFeeTotal)
                                                             .SetProperty(os => os.DiscountPercentage, order.DiscountPercentage)
                                                             .SetProperty(os => os.DiscountTotal, order.DiscountTotal)
                                                             .SetProperty(os => os.TotalValue, order.TotalValue));
        }

        public async Task<List<Order>> GetOpenOrdersByTableNumberAsync(int tableNumber, int excludeOrderId)
        {
            // Filters on TableNumber, unlike GetOpenOrderByTableNumberAsync, which matches Number;
            // creator users and their contacts are loaded and results are sorted by Number.
            return await _dbContext.Orders
                .AsNoTracking()
                .Include(o => o.CreatorUser)
                .ThenInclude(u => u.Contact)
                .Where(o => o.TableNumber == tableNumber && o.Id != excludeOrderId && o.CloseDate == null && o.DeleteDate == null)
                .OrderBy(o => o.Number)
                .ToListAsync();
        }
    
        /// <summary>
        /// A result of 0 means the number is free to assign.
        /// </summary>
        public async Task<int> CheckAvailabilityTableOrCommandsAsync(int number)
        {
            // Open orders already holding this table or command number.
            return await _dbContext.Orders.CountAsync(o => o.Number == number && o.CloseDate == null && o.DeleteDate == null);
        }

        public async Task<OrderCalculationResponseDto> GetOrderCalculationAsync(int orderId)
        {
            // Projects only the calculation fields in SQL, with null fee and discount totals
            // turned into 0; callers receive null when no order has the id, because the
            // null-forgiving operator changes nothing at run time.
            return (await _dbContext.Orders
                .AsNoTracking()
                .Where(o => o.Id == orderId)
                .Select(o => new OrderCalculationResponseDto
                {
                    ServiceTaxPercentage = o.ServiceTaxPercentage,
                    ServiceFeeTotal = o.ServiceFeeTotal ?? 0,
                    DeliveryAmount = o.DeliveryAmount,
                    DiscountTotal = o.DiscountTotal ?? 0,
                    ItemsTotal = o.ItemsTotal,
                    DiscountPercentage = o.DiscountPercentage
                })
                .FirstOrDefaultAsync())!;
        }

        public async Task UpdateNewOrderPropertiesDataAsync(int orderId, UpdateNewOrderPropertiesRequestDto updateProperties)
        {
            // Writes six columns from the request; the request's ServiceTotal is stored in
            // ServiceFeeTotal.
            await _dbContext.Orders.Where(o => o.Id == orderId)
                                   .ExecuteUpdateAsync(s => s.SetProperty(p => p.PeopleQuantity, updateProperties.PeopleQuantity)
                                                             .SetProperty(p => p.Observation, updateProperties.Observation)
                                                             .SetProperty(p => p.ItemsTotal, updateProperties.ItemsTotal)
                                                             .SetProperty(p => p.ServiceFeeTotal, updateProperties.ServiceTotal)
                                                             .SetProperty(p => p.DiscountTotal, updateProperties.DiscountTotal)
                                                             .SetProperty(p => p.TotalValue, updateProperties.TotalValue));
        }

        public async Task UpdateCurrentPassword(OrderPassword orderPassword)
        {
            // Finds the password row by InitialNumber and writes only CurrentNumber.
            await _dbContext.OrderPasswords.Where(p => p.InitialNumber == orderPassword.InitialNumber)
                                           .ExecuteUpdateAsync(s => s.SetProperty(p => p.CurrentNumber, orderPassword.CurrentNumber));
        }

        public async Task UpdateDeliveryStatusAsync(int orderId, string status)
        {
            // Sets the status on every delivery linked to the order; no rows change if it has
            // none.
            await _dbContext.Deliveries.Where(d => d.OrderId == orderId).ExecuteUpdateAsync(s => s.SetProperty(p => p.Status, status));
        }
    }
}
