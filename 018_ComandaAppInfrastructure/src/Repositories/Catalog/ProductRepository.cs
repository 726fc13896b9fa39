/*
 * Reads catalog data from ConsumerDbContext with EF Core: products, their size-level details,
 * wizard questions, complements, tag observations, product sheets and promotions. It also performs
 * one direct stock update. Most reads use AsNoTracking and skip soft-deleted rows (DeleteDate ==
 * null) and paused details (PausedDate == null), but several lookups by id apply neither filter.
 * The productTypes list limits product listings to the Product and Combo types. Promotion reads
 * keep promotions whose status is "Ativa"; the bulk lookup queries in chunks and keeps the newest
 * promotion for each detail.
 */
using Microsoft.EntityFrameworkCore;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Infrastructure.Persistence.Extensions;

namespace ComandaApp.Infrastructure.Repositories.Catalog
{

    public class ProductRepository : IReadOnlyProductRepository
    {
        private readonly ConsumerDbContext _dbContext;
        /// <summary>
        /// Holds the int values of ProductTypes.Product and ProductTypes.Combo. It is passed to
        /// ApplyDefaultProductRules and compared against ProductTypeId, so product listings return
        /// only these two types.
        /// </summary>
        private readonly List<int> productTypes = [(int)ProductTypes.Product, (int)ProductTypes.Combo];

        public ProductRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Loads the menu listing as Product objects projected in the query, each carrying only its
        /// live details (not deleted, not paused, size not deleted) and a HasQuestions flag for
        /// each detail. platform and categoryId narrow the set further; Any and unknown platform
        /// values add no filter.
        /// </summary>
        public async Task<List<Product>> GetAllProducts(SalesPlatform platform = SalesPlatform.Any, int? categoryId = null)
        {
            // The nested Select builds each detail in SQL, and HasQuestions becomes a correlated
            // EXISTS. It uses the same wizard predicate as HasWizardsForProductDetailAsync and
            // GetWizardEntriesForProductDetailAsync, so the three must change together. The final
            // Where drops products with no live detail, so a product whose only detail is paused
            // is not listed.
            var query = _dbContext.Products
                .ApplyDefaultProductRules(productTypes)
                .AsNoTracking()
                .Include(p => p.Tag)
                    .ThenInclude(t => t.Observations)
                .Include(p => p.Tag)
                    .ThenInclude(t => t.Complements)
                .Include(p => p.Kitchen)
                .Include(p => p.ProductType)
                .Include(p => p.ProductionIndicator)
                .Include(p => p.CommercialUnit)
                .Select(p => new Product
                {
                    Id = p.Id,
                    TagId = p.TagId,
                    SalePrice = p.SalePrice,
                    MinimumStock = p.MinimumStock,
                    CurrentStock = p.CurrentStock,
                    CostPrice = p.CostPrice,
                    KitchenId = p.KitchenId,
                    Cfop = p.Cfop,
                    ProductOrigin = p.ProductOrigin,
                    IcmsBcModality = p.IcmsBcModality,
                    TransparencyRate = p.TransparencyRate,
                    IcmsRate = p.IcmsRate,
                    IcmsBcReductionPercentage = p.IcmsBcReductionPercentage,
                    UseNfce = p.UseNfce,
                    UseIcmsConfig = p.UseIcmsConfig,
                    IcmsConfigId = p.IcmsConfigId,
                    ProductTypeId = p.ProductTypeId,
                    Customizable = p.Customizable,
                    PisRate = p.PisRate,
                    CofinsRate = p.CofinsRate,
                    VersionReg = p.VersionReg,
                    VersionSync = p.VersionSync,
                    ValidityDays = p.ValidityDays,
                    Order = p.Order,
                    ProductionIndicatorId = p.ProductionIndicatorId,
                    Name = p.Name,
                    Ncm = p.Ncm,
                    ManufacturerCnpj = p.ManufacturerCnpj,
                    TaxBenefitCode = p.TaxBenefitCode,
                    Description = p.Description,
                    PreparationMode = p.PreparationMode,
                    PisTaxSituation = p.PisTaxSituation,
                    CofinsTaxSituation = p.CofinsTaxSituation,
                    StockControlled = p.StockControlled,
                    Discontinued = p.Discontinued,
                    BySizeOrWeight = p.BySizeOrWeight,
                    CustomCode = p.CustomCode,
                    ServiceTaxExempt = p.ServiceTaxExempt,
                    KitchenItem = p.KitchenItem,
                    Cest = p.Cest,
                    TaxSituation = p.TaxSituation,
                    MobileCommand = p.MobileCommand,
                    DigitalMenu = p.DigitalMenu,
                    PisRateType = p.PisRateType,
                    CofinsRateType = p.CofinsRateType,
                    OnlineMenu = p.OnlineMenu,
                    RelevantScaleIndicator = p.RelevantScaleIndicator,
                    Extipi = p.Extipi,
                    CommercialUnitId = p.CommercialUnitId,
                    CodeGuid = p.CodeGuid,
                    Tag = p.Tag,
                    Kitchen = p.Kitchen,
                    ProductType = p.ProductType,
                    ProductionIndicator = p.ProductionIndicator,
                    CommercialUnit = p.CommercialUnit,

                    ProductDetails = p.ProductDetails
                        .Where(pd => pd.DeleteDate == null && pd.PausedDate == null && pd.ProductSize.DeleteDate == null)
                        .Select(pd => new ProductDetail
                        {
                            Id = pd.Id,
                            ProductId = pd.ProductId,
                            ProductSizeId = pd.ProductSizeId,
                            CostPrice = pd.CostPrice,
                            SalePrice = pd.SalePrice,
                            CurrentStock = pd.CurrentStock,
                            MinimumStock = pd.MinimumStock,
                            StockControlled = pd.StockControlled,
                            DeleteDate = pd.DeleteDate,
                            InsertDate = pd.InsertDate,
                            UpdateDate = pd.UpdateDate,
                            VersionReg = pd.VersionReg,
                            VersionSync = pd.VersionSync,
                            Desktop = pd.Desktop,
                            MobileCommand = pd.MobileCommand,
                            DigitalMenu = pd.DigitalMenu,
                            OnlineMenu = pd.OnlineMenu,
                            PausedDate = pd.PausedDate,
                            Barcode = pd.Barcode,
                            CodeGuid = pd.CodeGuid,
                            Totem = pd.Totem,
                            ProductSize = pd.ProductSize,
                            ProductDetailComplements = pd.ProductDetailComplements,
                            OrderItemSheets = pd.OrderItemSheets,
                            ProductSheetsAsMain = pd.ProductSheetsAsMain,
                            ProductSheetsAsItem = pd.ProductSheetsAsItem,
                            ComboItems = pd.ComboItems,
                            ComboItemOptions = pd.ComboItemOptions,
                            HasQuestions = _dbContext.Wizards.Any(w => w.ProductDetailId == pd.Id && w.DeleteDate == null && w.WizardQuestion != null && w.WizardQuestion.DeleteDate == null)
                        })
                        .ToList()
                })
                .Where(p => p.ProductDetails.Any(pd => pd.DeleteDate == null && pd.PausedDate == null && pd.ProductSize.DeleteDate == null));

            // Each case keeps a product when at least one unpaused detail has that channel flag
            // equal to 1. The product's ProductDetails list is not narrowed to that channel and
            // still holds every live detail.
            switch (platform)
            {
                case SalesPlatform.Any: break;
                case SalesPlatform.DesktopPdv: query = query.Where(p => p.ProductDetails.Any(pd => pd.PausedDate == null && pd.Desktop == 1)); break;
                case SalesPlatform.MobileCommand: query = query.Where(p => p.ProductDetails.Any(pd => pd.PausedDate == null && pd.MobileCommand == 1)); break;
                case SalesPlatform.DigitalMenu: query = query.Where(p => p.ProductDetails.Any(pd => pd.PausedDate == null && pd.DigitalMenu == 1)); break;
                case SalesPlatform.Online: query = query.Where(p => p.ProductDetails.Any(pd => pd.PausedDate == null && pd.OnlineMenu == 1)); break;
                default: break;
            }

            // Compares against TagId, so categoryId is a tag id. A null categoryId leaves all tags
            // in.
            if (categoryId != null)
                query = query.Where(p => p.TagId == categoryId.Value);

            // AsSplitQuery sends the detail collection as a separate SQL statement instead of one
            // wide join. Rows sort by Order, then by Name when Order values tie.
            var result = await query
                .AsSplitQuery()
                .OrderBy(p => p.Order)
                .ThenBy(p => p.Name)
                .ToListAsync();

            return result;
        }

        /// <summary>
        /// Returns products of the given tags that are not discontinued, not sold by size or
        /// weight, and of a type in productTypes. A null ProductTypeId is compared as 0. An empty
        /// tagIds list yields an empty result.
        /// </summary>
        public async Task<List<Product>> GetProductsByTagIdsAsync(List<int> tagIds, bool includeDetails = true)
        {
            var query = _dbContext.Products
                .AsNoTracking()
                .Where(p => tagIds.Contains(p.TagId) &&
                            p.Discontinued == 'N' &&
                            productTypes.Contains(p.ProductTypeId ?? 0) &&
                            p.BySizeOrWeight == 'N');

            // With includeDetails false the products come back with neither ProductDetails nor Tag
            // loaded. With true, only details that are not deleted and not paused are attached.
            if (includeDetails)
                query = query.Include(p => p.ProductDetails.Where(pd => pd.DeleteDate == null && pd.PausedDate == null))
                             .Include(p => p.Tag);

            return await query
                .OrderBy(p => p.Order)
                .ThenBy(p => p.Name)
                .ToListAsync();
        }

        /// <summary>
        /// Loads one product and attaches at most one detail, the one with productDetailId, and
        /// only if that detail is not deleted and not paused. The detail comes with its size and
        /// customized product, complements, live combo items, and live options together with each
        /// option's product and size.
        /// </summary>
        public async Task<Product?> GetProductByIdAsync(int productId, int productDetailId, bool includeDetails = true)
        {
            var query = _dbContext.Products
                .AsNoTracking()
                .Where(p => p.Id == productId);

            // Every chain repeats the identical ProductDetails filter because EF Core requires the
            // same filter wherever a filtered Include names one navigation more than once.
            // Changing one copy without the others makes the query throw.
            query = query.Include(p => p.ProductDetails.Where(pd => pd.Id == productDetailId && pd.DeleteDate == null && pd.PausedDate == null))
                           .ThenInclude(pd => pd.ProductSize)
                               .ThenInclude(ps => ps.CustomizedProduct)
                   .Include(p => p.ProductDetails.Where(pd => pd.Id == productDetailId && pd.DeleteDate == null && pd.PausedDate == null))
                         .ThenInclude(pd => pd.ProductDetailComplements)
                   .Include(p => p.ProductDetails.Where(pd => pd.Id == productDetailId && pd.DeleteDate == null && pd.PausedDate == null))
                         .ThenInclude(pd => pd.ComboItems.Where(ci => ci.DeleteDate == null))
                             .ThenInclude(ci => ci.ComboItemOptions.Where(cio => cio.DeleteDate == null))
                                 .ThenInclude(cio => cio.ProductDetail)
                                 .ThenInclude(pd => pd.Product)
                   .Include(p => p.ProductDetails.Where(pd => pd.Id == productDetailId && pd.DeleteDate == null && pd.PausedDate == null))
                         .ThenInclude(pd => pd.ComboItems.Where(ci => ci.DeleteDate == null))
                             .ThenInclude(ci => ci.ComboItemOptions.Where(cio => cio.DeleteDate == null))
                                 .ThenInclude(cio => cio.ProductDetail)
                                 .ThenInclude(pd => pd.ProductSize)
                                 .ThenInclude(ps => ps.CustomizedProduct);

            // When no product matches, a new empty Product is returned instead of null. Callers
            // cannot rely on a null check to detect a missing id.
            return await query.AsSplitQuery().FirstOrDefaultAsync() ?? new Product();
        }

		/// <summary>
		/// Returns the detail's live wizard steps, meaning wizard and question both not deleted,
		/// ordered by Order. Each step includes its question, the options with their details, and
		/// the linked ProductDetailWizard with its detail.
		/// </summary>
		public async Task<List<Wizard>> GetWizardEntriesForProductDetailAsync(int productDetailId)
		{
			return await _dbContext.Wizards
				.AsNoTracking()
				.Where(w => w.ProductDetailId == productDetailId && w.DeleteDate == null && w.WizardQuestion != null && w.WizardQuestion.DeleteDate == null)
				.Include(w => w.WizardQuestion)
					.ThenInclude(q => q.WizardOptions)
						.ThenInclude(o => o.ProductDetail)
				.Include(w => w.ProductDetailWizard)
					.ThenInclude(pd => pd!.ProductDetail)
				.OrderBy(w => w.Order)
				.ToListAsync();
		}

		/// <summary>
		/// Fetches the non-deleted options of every question in questionIds in one query. The
		/// result is not grouped or ordered, so callers match options to questions through
		/// WizardQuestionId.
		/// </summary>
		public async Task<List<WizardOption>> GetWizardOptionsForQuestionsAsync(List<int> questionIds)
		{
			return await _dbContext.WizardOptions
				.AsNoTracking()
				.Where(wo => questionIds.Contains(wo.WizardQuestionId) && wo.DeleteDate == null)
				.ToListAsync();
		}

		/// <summary>
		/// Matches ids only. Deleted or paused details are returned as well, each with its Product
		/// and ProductSize.
		/// </summary>
		public async Task<List<ProductDetail>> GetProductDetailsByIdsAsync(List<int> productDetailIds)
		{
			return await _dbContext.ProductDetails
				.AsNoTracking()
				.Include(pd => pd.Product)
				.Include(pd => pd.ProductSize)
				.Where(pd => productDetailIds.Contains(pd.Id))
				.ToListAsync();
		}

		/// <summary>
		/// Returns every TagObservation row for the tag with its Observation. No DeleteDate filter
		/// is applied here.
		/// </summary>
		public async Task<List<TagObservation>> GetObservationsByTagIdAsync(int tagId)
		{
			return await _dbContext.TagObservations
				.AsNoTracking()
				.Where(to => to.TagId == tagId)
				.Include(to => to.Observation)
				.ToListAsync();
		}

		/// <summary>
		/// Returns all complement links of the detail, each with the complement detail and its
		/// product. No deletion filter is applied.
		/// </summary>
		public async Task<List<ProductDetailComplement>> GetComplementsForProductDetailAsync(int productDetailId)
		{
			return await _dbContext.ProductDetailComplements
				.AsNoTracking()
				.Where(pdc => pdc.ProductDetailId == productDetailId)
				.Include(pdc => pdc.Complement)
					.ThenInclude(pd => pd.Product)
				.ToListAsync();
		}

		/// <summary>
		/// Finds a non-deleted link whose promotion status is "Ativa", with its schedules. It
		/// checks no channel flag and has no OrderBy, so when several links match, the database
		/// decides which one comes back.
		/// </summary>
		public async Task<PromotionProductDetail?> GetActivePromotionForProductDetailAsync(int productDetailId)
		{
			return await _dbContext.PromotionProductDetails
				.AsNoTracking()
				.Where(pp => pp.ProductDetailId == productDetailId &&
							 pp.DeleteDate == null &&
							 pp.Promotion.Status == "Ativa")
				.Include(pp => pp.Promotion)
					.ThenInclude(p => p.PromotionSchedules)
				.FirstOrDefaultAsync();
		}

		/// <summary>
		/// Takes a long id and returns the tag id of the detail's product. An unknown id yields 0,
		/// the default of int, from FirstOrDefaultAsync.
		/// </summary>
		public async Task<int> SelectCategory(long productDetailId)
		{
			return await _dbContext.ProductDetails
				.AsNoTracking()
				.Where(x => x.Id == productDetailId)
				.Select(p => p.Product.TagId)
				.FirstOrDefaultAsync();
		}

        /// <summary>
        /// Loads one detail with its complements, all combo items and options, its size with
        /// customized product, and its product. No deletion filter is applied at any level, and a
        /// missing id makes FirstOrDefaultAsync produce null.
        /// </summary>
        public async Task<ProductDetail> GetProductDetailsIdAsync(int productDetailId)
        {
            return await _dbContext.ProductDetails
                .AsNoTracking()
                .Where(pd => pd.Id == productDetailId)
                .Include(x => x.ProductDetailComplements)
                .Include(x => x.ComboItems)
                    .ThenInclude(x => x.ComboItemOptions)
                .Include(x => x.ProductSize)
                    .ThenInclude(x => x.CustomizedProduct)
                .Include(pd => pd.Product)
                .FirstOrDefaultAsync();
        }

		/// <summary>
		/// Selects only the product name, so the Include has no effect. An unknown detail id or a
		/// null name both return an empty string.
		/// </summary>
		public async Task<string> GetNameProduct(int productDetailId)
		{
			return await _dbContext.ProductDetails
				.AsNoTracking()
				.Where(pd => pd.Id == productDetailId)
				.Include(pd => pd.Product)
				.Select(pd => pd.Product.Name)
				.FirstOrDefaultAsync() ?? string.Empty;
		}

		/// <summary>
		/// Lists sheet rows for the main detail whose item's product has the given type, each with
		/// both sides loaded, ordered by Code.
		/// </summary>
		public async Task<List<ProductSheet>> ListProductSheet(int codigoProdutoDetalhe, ProductTypes inputs)
		{
			return await _dbContext.ProductSheets
				.AsNoTracking()
				.Where(x => x.ProductDetailCode == codigoProdutoDetalhe && x.ProductDetailItem.Product.ProductTypeId == (int)inputs)
				.Include(x => x.ProductDetail)
				.Include(x => x.ProductDetailItem)
				.OrderBy(x => x.Code)
				.ToListAsync();
		}

        /// <summary>
        /// ExecuteUpdateAsync issues one UPDATE directly in the database, so no SaveChanges is
        /// needed. Entities already tracked by the context keep their old CurrentStock. An unknown
        /// id updates zero rows and raises no error.
        /// </summary>
        public async Task UpdateCurrentStockAsync(int productDetailId, decimal newStock)
        {
            await _dbContext.ProductDetails
           .Where(pd => pd.Id == productDetailId)
           .ExecuteUpdateAsync(x => x.SetProperty(u => u.CurrentStock, newStock));
        }

		/// <summary>
		/// Returns the non-deleted detail with the lowest Id, paused or not, together with its
		/// product. A product with no such detail yields null from FirstOrDefaultAsync.
		/// </summary>
		public async Task<ProductDetail> GetProductDetailByProductIdAsync(int productId)
		{
			return await _dbContext.ProductDetails
				.AsNoTracking()
				.Where(pd => pd.ProductId == productId && pd.DeleteDate == null)
				.Include(pd => pd.Product)
				.OrderBy(pd => pd.Id)
				.FirstOrDefaultAsync();
		}

		/// <summary>
		/// Unlike the other reads this query does not call AsNoTracking, so the returned sheet and
		/// its detail stay attached to _dbContext. It matches on the order item code and the detail
		/// code.
		/// </summary>
		public async Task<OrderItemSheet?> GetRemovedOrderItemSheet(int orderItemId, int productDetailItemId)
		{
			return await _dbContext.OrderItemSheets
				.Where(o => o.OrderItemCode == orderItemId
				            && o.ProductDetailCode == productDetailItemId)
				.Include(o => o.ProductDetail)
				.FirstOrDefaultAsync();
		}

		/// <summary>
		/// Paused and deleted details are excluded too, as are products whose tag is deleted.
		/// Because the size is fixed by productSizeId, the customized product check only passes
		/// when that size belongs to customizedProductId; otherwise the result is empty.
		/// </summary>
		public async Task<List<ProductDetail>> GetFlavorOptionsByCustomizedProductAndSizeAsync(int customizedProductId, int productSizeId)
		{
			// Find all product details that:
			// 1. Belong to the same product size
			// 2. The product belongs to the same customized product group
			// 3. The product is available (Discontinued = 'N')
			return await _dbContext.ProductDetails
				.AsNoTracking()
				.Where(pd =>
					pd.DeleteDate == null &&
					pd.PausedDate == null &&
					pd.ProductSizeId == productSizeId &&
					pd.ProductSize.CustomizedProductId == customizedProductId &&
					pd.Product.Discontinued == 'N' &&
					pd.Product.Tag.DeleteDate == null
				)
				.Include(pd => pd.Product)
				.Include(pd => pd.ProductSize)
				.OrderBy(pd => pd.Product.Tag.Description)  // Order by category
				.ThenBy(pd => pd.Product.Name)              // Then by product name
				.ToListAsync();
		}

		/// <summary>
		/// Collects ids of every detail belonging to a product that passes ApplyDefaultProductRules
		/// and has at least one live detail, then hands them to the chunked overload. SelectMany
		/// covers all of that product's details, including deleted or paused ones. The id list is
		/// built with a synchronous ToList before the awaited lookup.
		/// </summary>
		public async Task<Dictionary<int, PromotionProductDetail>> GetActivePromotionsForProductDetailsAsync(
			SalesPlatform platform = SalesPlatform.Any,
			int? categoryId = null)
		{
			var productDetailIds = _dbContext.Products
				.ApplyDefaultProductRules(productTypes)
				.Where(p => p.ProductDetails.Any(pd =>
					pd.DeleteDate == null &&
					pd.PausedDate == null &&
					pd.ProductSize.DeleteDate == null))
				.AsNoTracking()
				.Include(p => p.Tag)
				.SelectMany(p => p.ProductDetails.Select(pd => new ProductDetail
				{
					Id = pd.Id,
					ProductId = pd.ProductId,
					ProductSizeId = pd.ProductSizeId,
					CostPrice = pd.CostPrice,
					SalePrice = pd.SalePrice,
					CurrentStock = pd.CurrentStock,
					MinimumStock = pd.MinimumStock,
					StockControlled = pd.StockControlled,
					DeleteDate = pd.DeleteDate,
					InsertDate = pd.InsertDate,
					UpdateDate = pd.UpdateDate,
					VersionReg = pd.VersionReg,
					VersionSync = pd.VersionSync,
					Desktop = pd.Desktop,
					MobileCommand = pd.MobileCommand,
					DigitalMenu = pd.DigitalMenu,
					OnlineMenu = pd.OnlineMenu,
					PausedDate = pd.PausedDate,
					Barcode = pd.Barcode,
					CodeGuid = pd.CodeGuid,
					Totem = pd.Totem,
					ProductSize = pd.ProductSize,
					// Collection navigations are left out of this projection: only Id is kept below,
					// and EF Core 10 cannot prune collections projected after SelectMany.
					HasQuestions = _dbContext.Wizards.Any(w => w.ProductDetailId == pd.Id && w.DeleteDate == null && w.WizardQuestion != null && w.WizardQuestion.DeleteDate == null)
				}))
				.Select(pd => pd.Id)
				.ToList();

			return await GetActivePromotionsForProductDetailsAsync(productDetailIds);
		}

		/// <summary>
		/// Maps each detail id to one promotion link whose status is "Ativa", is not deleted, and
		/// is flagged for MobileCommand. When a detail has several, the one whose promotion has the
		/// latest InsertDate wins. Ids with no match are absent from the dictionary.
		/// </summary>
		public async Task<Dictionary<int, PromotionProductDetail>> GetActivePromotionsForProductDetailsAsync(List<int> productDetailIds)
		{
			var result = new Dictionary<int, PromotionProductDetail>();

			// Queries at most 1500 ids per round trip, which keeps each translated Contains list
			// bounded. For example, 3200 ids run as chunks starting at 0, 1500 and 3000, with
			// sizes 1500, 1500 and 200. An empty list runs no query and returns an empty
			// dictionary.
			for (int i = 0; i < productDetailIds.Count; i += 1500)
			{
				var chunk = productDetailIds.Skip(i).Take(1500).ToList();

				var dict = await _dbContext.PromotionProductDetails
					.AsNoTracking()
					.Where(pp => chunk.Contains(pp.ProductDetailId) &&
								 pp.DeleteDate == null &&
								 pp.Promotion.Status == "Ativa" &&
								 pp.Promotion.MobileCommand == 1)
					.GroupBy(pp => pp.ProductDetailId)
					.Select(g => g.OrderByDescending(x => x.Promotion.InsertDate).First())
					.ToDictionaryAsync(
						x => x.ProductDetailId,
						x => x
					);

				// The indexer assigns instead of calling Add, so an id repeated in the input and
				// landing in two chunks overwrites its entry rather than throwing.
				foreach (var item in dict)
				{
					result[item.Key] = item.Value;
				}
			}

			return result;
		}
	
		/// <summary>
		/// Runs an EXISTS with the same live wizard predicate used for HasQuestions, without
		/// loading any entity.
		/// </summary>
		public async Task<bool> HasWizardsForProductDetailAsync(int productDetailId)
		{
			return await _dbContext.Wizards
				.AnyAsync(w => w.ProductDetailId == productDetailId && w.DeleteDate == null && w.WizardQuestion != null && w.WizardQuestion.DeleteDate == null);
		}

		/// <summary>
		/// Returns every non-deleted, active promotion link of the detail that is also enabled for
		/// the order's channel, newest promotion first, each with its non-deleted schedules.
		/// </summary>
		public async Task<List<PromotionProductDetail>> GetActivePromotionsForProductAsync(int productDetailId, ComandaApp.Domain.Enums.OrderOrigin origin)
		{
			var query = _dbContext.PromotionProductDetails
				.AsNoTracking()
				.Where(pp => pp.ProductDetailId == productDetailId &&
							 pp.DeleteDate == null &&
							 pp.Promotion.Status == "Ativa" &&
							 pp.Promotion.DeleteDate == null);

			// Desktop, MobileCommand and DigitalMenu check their own promotion flags; MeldaNiaFree
			// and MeldaNiaAppSite both use OnlineMenu. Any other origin adds no channel filter.
			query = origin switch
			{
				ComandaApp.Domain.Enums.OrderOrigin.Desktop => query.Where(pp => pp.Promotion.Desktop == 1),
				ComandaApp.Domain.Enums.OrderOrigin.MobileCommand => query.Where(pp => pp.Promotion.MobileCommand == 1),
				ComandaApp.Domain.Enums.OrderOrigin.DigitalMenu => query.Where(pp => pp.Promotion.DigitalMenu == 1),
				ComandaApp.Domain.Enums.OrderOrigin.MeldaNiaFree or ComandaApp.Domain.Enums.OrderOrigin.MeldaNiaAppSite => query.Where(pp => pp.Promotion.OnlineMenu == 1),
				_ => query
			};

			return await query
				.Include(pp => pp.Promotion)
					.ThenInclude(p => p.PromotionSchedules.Where(ps => ps.DeleteDate == null))
				.OrderByDescending(pp => pp.Promotion.InsertDate)
				.ToListAsync();
		}
	}
}
