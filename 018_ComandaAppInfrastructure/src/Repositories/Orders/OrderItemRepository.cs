using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Domain.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ComandaApp.Infrastructure.Repositories.Orders
{
    /// <summary>
    /// Repositorio para operaciones de solo lectura con OrderItems
    /// </summary>
    public class OrderItemRepository : IReadOnlyOrderItemRepository
    {
        private readonly ConsumerDbContext _dbContext;
        private readonly ILogger<OrderItemRepository> _logger;

        /// <summary>
        /// Constructor del repositorio de items de orden
        /// </summary>
        /// <param name="dbContext">Contexto de Entity Framework</param>
        /// <param name="logger">Logger para registrar operaciones</param>
        public OrderItemRepository(ConsumerDbContext dbContext, ILogger<OrderItemRepository> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// Obtiene items de una orden para cálculo con su información de productos
        /// </summary> 
        /// <param name="orderId">Identificador de la orden</param>
        /// <returns>Lista de items con información para cálculo</returns>
        public async Task<List<OrderItem>> GetOrderItemsForCalculationAsync(int orderId)
        {
            var query = _dbContext.OrderItems
                .Where(i => i.OrderId == orderId);

            // Both flags are always true, so these two filters always apply.
            var onlyNotDeleted = true;
            if (onlyNotDeleted)
                query = query.Where(i => i.DeleteDate == null);

            // Items whose OrderItemTypeId is 8 are left out of the calculation set.
            var excludeDeleted = true;
            if (excludeDeleted)
                query = query.Where(i => i.OrderItemTypeId != (int)OrderItemTypes.Service);

            // The split query loads each include with its own SQL, so the item rows are not
            // repeated for every joined relation. The parent's product is loaded too, so a child
            // item can reach it without another query.
            query = query
                .AsNoTracking()
                .AsSplitQuery()
                .Include(i => i.ProductDetail)
                    .ThenInclude(pd => pd.Product)
                .Include(i => i.Parent)
                    .ThenInclude(pd => pd.ProductDetail)
                    .ThenInclude(pd => pd.Product);

            // Ordering by Id keeps the items in the order they were inserted, so the calculation
            // sees them in the same order on every call.
            return await query
                .OrderBy(i => i.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Obtiene todos los items de una orden específica
        /// </summary>
        /// <param name="orderId">Identificador de la orden</param>
        /// <returns>Lista de todos los items de la orden</returns>
        public async Task<List<OrderItem>> GetOrderItemsByOrderIdAsync(int orderId)
        {
            // This load includes every relation the callers may read. Deleted items are excluded,
            // but items of type 8 are kept, unlike the calculation query.
            return await _dbContext.OrderItems
                .AsNoTracking()
                .AsSplitQuery()
                .Where(i => i.OrderId == orderId && i.DeleteDate == null)
                .Include(i => i.ProductDetail)
                    .ThenInclude(pd => pd.Product)
                .Include(i => i.Collaborator)
                .Include(i => i.Parent)
                .Include(i => i.WizardOption)
                .Include(i => i.Promotions)
                .Include(i => i.Payment)
                .OrderBy(i => i.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Verifica si una orden tiene itens que deben imprimir en cozinha
        /// </summary>
        /// <param name="orderId">Identificador de la orden</param>
        /// <returns>True si hay itens pendientes de impresión en cozinha</returns>
        public async Task<bool> HasPendingKitchenPrintingAsync(int orderId)
        {
            // An item counts only when every condition holds: not deleted, Printed equal to 'N',
            // and a product of type 1 or 5 whose KitchenItem is 'S'. AnyAsync stops at the first
            // match and does not load any rows.
            return await _dbContext.OrderItems
                .AsNoTracking()
                .Where(i => i.OrderId == orderId 
                    && i.DeleteDate == null
                    && i.Printed == YesNoOptions.No
                    && i.ProductDetail != null
                    && i.ProductDetail.Product != null
                    && (i.ProductDetail.Product.ProductTypeId == (int)ProductTypes.Product || i.ProductDetail.Product.ProductTypeId == (int)ProductTypes.ProductBySize)
                    && i.ProductDetail.Product.KitchenItem == YesNoOptions.Yes)
                .AnyAsync();
        }

        /// <summary>
        /// Obtiene items de orden para el formulario de consumo
        /// </summary>
        /// <param name="orderId">Identificador de la orden</param>
        /// <returns>Lista de items para consumo</returns>
        public async Task<List<OrderItem>> GetOrderItemsForConsumptionFormAsync(int orderId)
        {
            // Tag is loaded through the product so the consumption form can show it without lazy
            // loading.
            return await _dbContext.OrderItems
                .AsNoTracking()
                .AsSplitQuery()
                .Where(i => i.OrderId == orderId 
                    && i.DeleteDate == null)
                .Include(i => i.ProductDetail)
                    .ThenInclude(pd => pd.Product)
                        .ThenInclude(p => p.Tag)
                .Include(i => i.Parent)
                .OrderBy(i => i.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Busca items principales de la orden con el mismo detalle de producto para promociones
        /// </summary>
        /// <param name="orderId">Identificador de la orden</param>
        /// <param name="productDetailId">Identificador del detalle de producto</param>
        /// <returns>Lista de items aplicables para la promoción</returns>
        public async Task<List<OrderItem>> GetOrderItemsForPromotionAsync(int orderId, int productDetailId)
        {
            // This query does not use AsNoTracking, so the returned items are tracked by the
            // context and changes to them can be saved through it. Only top-level items are
            // returned, because rows with a ParentId belong to a parent item.
            return await _dbContext.OrderItems
                .Where(oi => oi.OrderId == orderId 
                    && oi.ProductDetailId == productDetailId 
                    && oi.ParentId == null
                    && oi.DeleteDate == null)
                .ToListAsync();
        }

        /// <summary>
        /// Obtiene un item de orden con todas sus relaciones necesarias para cálculos de TAXA_SERVICO e ISC.
        /// </summary>
        /// <param name="orderItemId">Identificador del item de la orden</param>
        /// <returns>Item de orden con relaciones para cálculos de servicio e impuestos</returns>
        public async Task<OrderItem?> GetOrderItemWithAllRelationsAsync(int orderItemId)
        {
            // The same ProductDetail include is repeated so that each ThenInclude chain starts
            // from it. The filtered includes leave deleted combo items, and deleted options of the
            // remaining items, out of the collections. The result is null when the id does not
            // exist or the item is deleted.
            var orderItem = await _dbContext.OrderItems
                .AsNoTracking()
                .AsSplitQuery()
                .Where(oi => oi.Id == orderItemId && oi.DeleteDate == null)
                .Include(oi => oi.Order)
                .Include(oi => oi.ProductDetail)
                    .ThenInclude(pd => pd.Product)
                .Include(oi => oi.ProductDetail)
                    .ThenInclude(pd => pd.ProductSize)
                .Include(oi => oi.ProductDetail)
                    .ThenInclude(pd => pd.ComboItems.Where(ci => ci.DeleteDate == null)) // Filtrar eliminados
                        .ThenInclude(ci => ci.ComboItemOptions.Where(cio => cio.DeleteDate == null)) // Filtrar eliminados
                .FirstOrDefaultAsync();

            return orderItem;
        }

        /// <summary>
        /// Obtiene items hijos de un item padre específico (para items de combo).
        /// </summary>
        /// <param name="parentId">Identificador del item padre</param>
        /// <returns>Lista de items hijos</returns>
        public async Task<List<OrderItem>> GetChildItemsByParentIdAsync(int parentId)
        {
            // Only direct children are returned. Grandchildren of a combo need another call with
            // the child's id.
            return await _dbContext.OrderItems
                .AsNoTracking()
                .AsSplitQuery()
                .Where(oi => oi.ParentId == parentId && oi.DeleteDate == null)
                .Include(oi => oi.ProductDetail)
                    .ThenInclude(pd => pd.Product)
                .OrderBy(oi => oi.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Obtiene la opción de asistente seleccionada para un item de orden.
        /// </summary>
        /// <param name="orderItemId">Identificador del item de orden</param>
        /// <returns>Opción de asistente seleccionada o null si no hay ninguna</returns>
        public async Task<OrderItemWizardOption?> GetWizardOptionByItemIdAsync(int orderItemId)
        {
            // Because of the Select projection, the Include does not load anything. Only
            // OrderItemId, WizardOptionId and the option's Id and WizardQuestionId are filled.
            // With no OrderBy, if several rows share the item id, which one is returned is not
            // fixed.
            return await _dbContext.OrderItemWizardOptions
                .AsNoTracking()
                .Where(oiwo => oiwo.OrderItemId == orderItemId)
                .Include(oiwo => oiwo.WizardOption)
                .Select(oiwo => new OrderItemWizardOption
                {
                    OrderItemId = oiwo.OrderItemId,
                    WizardOptionId = oiwo.WizardOptionId,
                    WizardOption = new WizardOption
                    {
                        Id = oiwo.WizardOption.Id,
                        WizardQuestionId = oiwo.WizardOption.WizardQuestionId
                    }
                })
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Obtiene un detalle de producto con sus items de combo para cálculos de ISC.
        /// </summary>
        /// <param name="productDetailId">Identificador del detalle de producto</param>
        /// <returns>Detalle de producto con items de combo</returns>
        public async Task<ProductDetail?> GetProductDetailWithComboItemsAsync(int productDetailId)
        {
            // Only the combo items and their options are filtered by DeleteDate. The product
            // detail is returned whatever its own DeleteDate is, and null only when the id does
            // not exist.
            return await _dbContext.ProductDetails
                .AsNoTracking()
                .Where(pd => pd.Id == productDetailId)
                .Include(pd => pd.ComboItems.Where(ci => ci.DeleteDate == null)) // Filtrar eliminados
                    .ThenInclude(ci => ci.ComboItemOptions.Where(cio => cio.DeleteDate == null)) // Filtrar eliminados
                .FirstOrDefaultAsync();
        }
    }
}
