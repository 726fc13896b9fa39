/*
 * Converts domain-layer response DTOs into the contract response objects returned to clients,
 * through one overloaded extension method, ToResponse, that the compiler picks by the DTO's type.
 * Public overloads handle top-level results (products, categories, tables, customers, order
 * details, recent items, payment types, order payments), and private overloads map the nested
 * pieces they contain. Composite objects are built by calling these overloads on their children,
 * so one call maps a whole tree. No state is shared, and results are plain new objects. The using
 * aliases below make order, observation, payment and item names resolve to the Orders contract
 * types.
 */
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Contracts.Responses.Catalog.Complements;
using ComandaApp.Contracts.Responses.Catalog.Observations;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Contracts.Responses.Catalog.Wizards;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Domain.Models.Responses;
using OrderDetailsResponse = ComandaApp.Contracts.Responses.Orders.OrderDetailsResponse;
using ItemObservationResponse = ComandaApp.Contracts.Responses.Orders.ItemObservationResponse;
using PaymentMethodResponse = ComandaApp.Contracts.Responses.Orders.PaymentMethodResponse;
using OrderItemResponse = ComandaApp.Contracts.Responses.Orders.OrderItemResponse;
using QuestionType = ComandaApp.Domain.Enums.QuestionType;

namespace ComandaApp.Application.Mapper;

/// <summary>
/// Every method here is stateless and allocates new response objects, so any order of calls gives
/// the same result.
/// </summary>
public static class MappingToResponse
{
    /// <summary>
    /// Missing detail id and sale price become 0 rather than null. Sizes are mapped first and then
    /// sorted by the mapped price, so a size with no price sorts as 0. For example, prices null,
    /// 12.5 and 8 come out in the order 0, 8, 12.5. OrderBy is stable, so sizes with equal prices
    /// keep their original order. The product type enum is sent as its integer value.
    /// </summary>
    public static ProductResponse ToResponse(this ProductResponseDto dto)
    {
        return new ProductResponse
        {
            ProductId = dto.ProductId,
            ProductDetailId = dto.ProductDetailId ?? 0,
            CategoryId = dto.CategoryId,
            ProductName = dto.ProductName,
            CategoryName = dto.CategoryName,
            SalePrice = dto.SalePrice ?? 0,
            PromotionalProductName = dto.PromotionalProductName,
            PromotionalProductPrice = dto.PromotionalProductPrice,
            PromotionalProductType = dto.PromotionalProductType,
            HasQuestions = dto.HasQuestions,
            Sizes = dto.Sizes.Select(s => s.ToResponse()).OrderBy(x => x.SalePrice).ToList() ?? [],
            ProductType = (int)dto.ProductType,
        };
    }

    /// <summary>
    /// Used only by the product mapping above. A missing sale price becomes 0, which is the value
    /// that overload then sorts on.
    /// </summary>
    private static ProductSizeResponse ToResponse(this ProductSizeResponseDto dto)
    {
        return new ProductSizeResponse
        {
            ProductDetailId = dto.ProductDetailId,
            SizeId = dto.SizeId,
            SizeName = dto.SizeName,
            Acronym = dto.Acronym,
            SalePrice = dto.SalePrice ?? 0,
            HasQuestions = dto.HasQuestions,
            PromotionalProductName = dto.PromotionalProductName,
            PromotionalProductPrice = dto.PromotionalProductPrice,
            PromotionalProductType = dto.PromotionalProductType,
        };
    }

    /// <summary>
    /// Flat copy of id, description and product count, with no nested collections.
    /// </summary>
    public static CategoryResponse ToResponse(this CategoryResponseDto dto)
    {
        return new CategoryResponse
        {
            Id = dto.Id,
            Description = dto.Description,
            ProductCount = dto.ProductCount,
        };
    }

    /// <summary>
    /// Each product is mapped by whichever ToResponse overload matches its DTO type. Unlike the
    /// product mapping, this keeps the source order and does not sort.
    /// </summary>
    public static CategoryWithProductsResponse ToResponse(this CategoryWithProductsResponseDto dto)
    {
        return new CategoryWithProductsResponse
        {
            Id = dto.Id,
            Description = dto.Description,
            Type = dto.Type,
            ProductCount = dto.ProductCount,
            Products = dto.Products.Select(p => p.ToResponse()).ToList() ?? []
        };
    }

    /// <summary>
    /// Maps each category through the category-with-products overload, so each category brings its
    /// product list with it. TotalCount is copied from the DTO and is not recomputed from the
    /// mapped list.
    /// </summary>
    public static CategoriesWithProductsResponse ToResponse(this CategoriesWithProductsResponseDto dto)
    {
        return new CategoriesWithProductsResponse
        {
            Categories = dto.Categories.Select(c => c.ToResponse()).ToList() ?? [],
            TotalCount = dto.TotalCount
        };
    }
    /// <summary>
    /// Flat copy of one open table's state, including its order, running total, bill-requested flag
    /// and the assigned user.
    /// </summary>
    public static OpenTableResponse ToResponse(this OpenTableResponseDto dto)
    {
        return new OpenTableResponse
        {
            Number = dto.Number,
            Status = dto.Status,
            OrderId = dto.OrderId,
            OpenedAt = dto.OpenedAt,
            TotalAmount = dto.TotalAmount,
            BillRequested = dto.BillRequested,
            UserId = dto.UserId,
            UserName = dto.UserName
        };
    }

    /// <summary>
    /// Maps each product DTO through the overload that matches its type.
    /// </summary>
    public static AllProductsDetailsResponse ToResponse(this AllProductsDetailsResponseDto dto)
    {
        return new AllProductsDetailsResponse
        {
            Products = dto.Products.Select(p => p.ToResponse()).ToList()
        };
    }

    /// <summary>
    /// Observations, complements, questions and their options are built inline here rather than
    /// through separate overloads. Prices and promotion fields are copied as they are, with no
    /// defaults. The only value that is changed is the question type, which becomes a display label
    /// through MapQuestionName.
    /// </summary>
    public static ProductDetailsResponse ToResponse(this ProductDetailResponseDto dto)
    {
        return new ProductDetailsResponse
        {
            ProductId = dto.ProductId,
            ProductDetailId = dto.ProductDetailId,
            Name = dto.Name,
            Description = dto.Description,
            SalePrice = dto.SalePrice,
            Promotion = dto.Promotion,
            PromotionType = dto.PromotionType,
            Observations = dto.Observations.Select(o => new ObservationOptionResponse
            {
                Id = o.Id,
                Name = o.Name
            }).ToList(),
            Complements = dto.Complements.Select(c => new ComplementOptionResponse
            {
                ProductId = c.ProductId,
                ProductDetailId = c.ProductDetailId,
                Name = c.Name,
                AdditionalPrice = c.AdditionalPrice
            }).ToList(),
            Questions = dto.Questions.Select(q => new QuestionResponse
            {
                Id = q.Id,
                Title = q.Title,
                Hint = q.Hint,
                Type = MapQuestionName(q.Type),
                MinAnswerCount = q.MinAnswerCount,
                MaxAnswerCount = q.MaxAnswerCount,
                MinItemsCount = q.MinItemsCount,
                MaxItemsCount = q.MaxItemsCount,
                IsRequired = q.IsRequired,
                SortIndex = q.SortIndex,
                Options = q.Options.Select(o => new OptionResponse
                {
                    Id = o.Id,
                    MinCount = o.MinCount,
                    MaxCount = o.MaxCount,
                    MultipleOf = o.MultipleOf,
                    PromoPrice = o.PromoPrice,
                    AdditionalPrice = o.AdditionalPrice,
                    ProductDetailId = o.ProductDetailId,
                    ProductId = o.ProductId,
                    Text = o.Text,
                    SortIndex = o.SortIndex,
                }).ToList()
            }).ToList()
        };
    }

    /// <summary>
    /// Turns the question type enum into a Portuguese label. Complements and Products have their
    /// own labels, and every other value, including any member added to the enum later, falls back
    /// to the observations label.
    /// </summary>
    private static string MapQuestionName(QuestionType type) => type switch
    {
        QuestionType.Complements => "Complementos",
        QuestionType.Products => "Produtos",
        _ => "Observações"
    };

    /// <summary>
    /// The contract exposes the customer's main phone under the plain name Phone.
    /// </summary>
    public static SearchCustomerResponse ToResponse(this SearchCustomerResponseDto dto)
    {
        return new SearchCustomerResponse
        {
            Id = dto.Id,
            Name = dto.Name,
            Phone = dto.MainPhone,
            Email = dto.Email
        };
    }

    /// <summary>
    /// Null-tolerant list overload. A null sequence gives an empty list rather than an exception,
    /// and otherwise each customer is mapped in order.
    /// </summary>
    public static List<SearchCustomerResponse> ToResponse(this IEnumerable<SearchCustomerResponseDto>? dtos)
    {
        if (dtos == null)
            return [];

        return dtos.Select(dto => dto.ToResponse()).ToList();
    }

    /// <summary>
    /// Items go through the private order-item overload, which also maps child items. The summary
    /// goes through the summary-detail overload, which carries the payment list. Flags such as
    /// InClosing, Close, EnableOrderClosure and EnablePayment are copied without being checked
    /// against each other.
    /// </summary>
    public static OrderDetailsResponse ToResponse(this OrderDetailsResponseDto dto)
    {
        return new OrderDetailsResponse
        {
            OrderId = dto.OrderId,
            Number = dto.Number,
            OpeningDate = dto.OpeningDate,
            CloseDate = dto.CloseDate,
            Observation = dto.Observation,
            Tag = dto.Tag,
            InClosing = dto.InClosing,
            Close = dto.Close,
            PeopleQuantity = dto.PeopleQuantity,
            ClientName = dto.ClientName,
            ClientId = dto.ClientId,
            CreatorOrderUserName = dto.CreatorOrderUserName,
            CollaboratorName = dto.CollaboratorName,
            Items = dto.Items.Select(i => i.ToResponse()).ToList(),
            Summary = dto.Summary.ToResponse(),
            EnableOrderClosure = dto.EnableOrderClosure,
            EnablePayment = dto.EnablePayment
        };
    }

    /// <summary>
    /// Recursive. ChildItems are mapped by this same method, so nested items of any depth are
    /// converted, and the recursion ends at items whose ChildItems list is empty. The observation
    /// is mapped by calling the overload directly rather than through extension syntax.
    /// </summary>
    private static OrderItemResponse ToResponse(this OrderItemDto dto)
    {
        return new OrderItemResponse
        {
            ProductId = dto.ProductId,
            ProductDetailId = dto.ProductDetailId,
            ProductName = dto.ProductName,
            ItemType = dto.ItemType,
            Quantity = dto.Quantity,
            UnitPrice = dto.UnitPrice,
            TotalPrice = dto.TotalPrice,
            CreatorItemUserId = dto.CreatorItemUserId,
            CreatorItemUserName = dto.CreatorItemUserName,
            Observation = ToResponse(dto.Observation),
            Complements = dto.Complements.Select(c => c.ToResponse()).ToList(),
            ChildItems = dto.ChildItems.Select(c => c.ToResponse()).ToList(),
        };
    }

    /// <summary>
    /// Null Free text becomes an empty string and a null List becomes an empty list, so clients
    /// always receive both fields filled in.
    /// </summary>
    private static ItemObservationResponse ToResponse(this ItemObservationDto dto)
    {
        return new ItemObservationResponse
        {
            Free = dto.Free ?? string.Empty,
            List = dto.List?.Select(l => l.ToResponse()).ToList() ?? []
        };
    }

    /// <summary>
    /// A null description becomes an empty string. Key is copied as it is.
    /// </summary>
    private static ItemObservationItemResponse ToResponse(this ItemObservationItemDto dto)
    {
        return new ItemObservationItemResponse
        {
            Key = dto.Key,
            Description = dto.Description ?? string.Empty
        };
    }

    /// <summary>
    /// Flat copy of one complement line with its quantity, unit price and total.
    /// </summary>
    private static OrderItemComplementResponse ToResponse(this OrderItemComplementDto dto)
    {
        return new OrderItemComplementResponse
        {
            ProductId = dto.ProductId,
            ProductDetailId = dto.ProductDetailId,
            ProductName = dto.ProductName,
            Quantity = dto.Quantity,
            UnitPrice = dto.UnitPrice,
            TotalPrice = dto.TotalPrice
        };
    }

    /// <summary>
    /// Amounts are copied, not recalculated. For example, RemainingToPay is not derived from
    /// TotalValue minus TotalPaid here. Each payment is mapped through the PaymentMethodDto
    /// overload.
    /// </summary>
    private static OrderSummaryResponse ToResponse(this OrderSummaryDetailDto dto)
    {
        return new OrderSummaryResponse
        {
            ItemsValue = dto.ItemsValue,
            ServiceValue = dto.ServiceValue,
            DiscountTotal = dto.DiscountTotal,
            TotalValue = dto.TotalValue,
            TotalPaid = dto.TotalPaid,
            RemainingToPay = dto.RemainingToPay,
            Payments = dto.Payments.Select(p => p.ToResponse()).ToList()
        };
    }

    /// <summary>
    /// Copies method, observation and value for one payment listed in the order summary.
    /// </summary>
    private static PaymentMethodResponse ToResponse(this PaymentMethodDto dto)
    {
        return new PaymentMethodResponse
        {
            Method = dto.Method,
            Observation = dto.Observation,
            Value = dto.Value
        };
    }

    /// <summary>
    /// Public list entry point for recent items. It maps each element in order through the private
    /// overload below.
    /// </summary>
    public static List<RecentItemsResponse> ToResponse(this IEnumerable<RecentItemsResponseDto> dtos) => dtos.Select(dto => dto.ToResponse()).ToList();

    /// <summary>
    /// The nested item is mapped by calling the detail overload directly. The order's closing and
    /// closed flags are copied alongside the table number.
    /// </summary>
    private static RecentItemsResponse ToResponse(this RecentItemsResponseDto dto)
    {
        return new RecentItemsResponse
        {
            Id = dto.Id,
            OrderId = dto.OrderId,
            TableNumber = dto.TableNumber,
            CreatedAt = dto.CreatedAt,
            IsClosing = dto.IsClosing,
            IsClosed = dto.IsClosed,
            Item = ToResponse(dto.Item),
        };
    }

    /// <summary>
    /// Complements are reduced to name and quantity by the recent-complement overload.
    /// </summary>
    private static RecentItemDetailResponse ToResponse(this RecentItemDetailResponseDto dto)
    {
        return new RecentItemDetailResponse()
        {
            Id = dto.Id,
            ProductName = dto.ProductName,
            Observation = dto.Observation,
            Quantity = dto.Quantity,
            Complements = dto.Complements.Select(c => c.ToResponse()).ToList()
        };
    }

    /// <summary>
    /// Only the product name and quantity are kept; no prices are carried.
    /// </summary>
    private static RecentComplementResponse ToResponse(this RecentComplementsResponseDto dto)
    {
        return new RecentComplementResponse()
        {
            ProductName = dto.ProductName,
            Quantity = dto.Quantity,
        };
    }

    /// <summary>
    /// Maps the available payment types and the list of POS terminals as two independent lists.
    /// </summary>
    public static PaymentTypesResponse ToResponse(this PaymentTypesResponseDto dto)
    {
        return new PaymentTypesResponse()
        {
            Payments = dto.Payments.Select(pay => pay.ToResponse()).ToList(),
            PosList = dto.PosList.Select(pos => pos.ToResponse()).ToList()
        };
    }

    /// <summary>
    /// Each payment type carries its own card operators and a requirements object. Both are mapped
    /// through their private overloads.
    /// </summary>
    private static PaymentsResponse ToResponse(this PaymentsDto dto)
    {
        return new PaymentsResponse()
        {
            PaymentTypeId = dto.PaymentTypeId,
            Description = dto.Description,
            CardOperators = dto.CardOperators.Select(co => co.ToResponse()).ToList(),
            Requirements = dto.Requirements.ToResponse(),
        };
    }

    /// <summary>
    /// Flat copy of a card operator's id and name.
    /// </summary>
    private static CardOperatorResponse ToResponse(this CardOperatorDto dto)
    {
        return new CardOperatorResponse()
        {
            CardOperatorId = dto.CardOperatorId,
            Name = dto.Name
        };
    }

    /// <summary>
    /// Flat copy of a POS terminal's id and name.
    /// </summary>
    private static PosResponse ToResponse(this PosDto dto)
    {
        return new PosResponse()
        {
            PosId = dto.PosId,
            Name = dto.Name
        };
    }

    /// <summary>
    /// Four flags that tell the client which extra fields a payment of this type needs: card
    /// operator, POS, authorization number and NSU.
    /// </summary>
    private static PaymentRequirementsResponse ToResponse(this PaymentRequirementsDto dto)
    {
        return new PaymentRequirementsResponse()
        {
            RequiresCardOperator = dto.RequiresCardOperator,
            RequiresPos = dto.RequiresPos,
            RequiresAuthorizationNumber = dto.RequiresAuthorizationNumber,
            RequiresNsu = dto.RequiresNsu,
        };
    }

    /// <summary>
    /// Documents is not taken from the DTO. It is the fixed list built by DocumentTypes. Payments
    /// go through the public list overload for OrderPaymentsResponseDto, and the summary goes
    /// through the payment-summary overload.
    /// </summary>
    public static OrderPaymentResponse ToResponse(this OrderPaymentResponseDto dto)
    {
        return new OrderPaymentResponse()
        {
            OrderId = dto.OrderId,
            OrderNumber = dto.OrderNumber,
            Documents = DocumentTypes(),
            Summary = dto.Summary.ToResponse(),
            Payments = dto.Payments.ToResponse()
        };
    }

    /// <summary>
    /// Like the order-detail summary but without a payment list, and with the customer's cashback
    /// balance added.
    /// </summary>
    private static OrderSummaryPayment ToResponse(this OrderSummaryPaymentDto dto)
    {
        return new OrderSummaryPayment()
        {
            ItemsValue = dto.ItemsValue,
            ServiceValue = dto.ServiceValue,
            TotalValue = dto.TotalValue,
            TotalPaid = dto.TotalPaid,
            RemainingToPay = dto.RemainingToPay,
            DiscountTotal = dto.DiscountTotal,
            CashbackBalance = dto.CashbackBalance,
        };
    }

    /// <summary>
    /// Public list overload that maps each recorded order payment in order.
    /// </summary>
    public static List<PaymentResponse> ToResponse(this IEnumerable<OrderPaymentsResponseDto> dtos) =>
        dtos.Select(dto => dto.ToResponse()).ToList();

    /// <summary>
    /// The DTO's PaymentMethod is exposed as PaymentMethodDescription. Card operator, authorization
    /// number, NSU, cash register and POS fields are copied as they are.
    /// </summary>
    private static PaymentResponse ToResponse(this OrderPaymentsResponseDto dto)
    {
        return new PaymentResponse()
        {
            PaymentMethodDescription = dto.PaymentMethod,
            Value = dto.Value,
            PaymentId = dto.PaymentId,
            PaymentDate = dto.PaymentDate,
            Origin = dto.Origin,
            CardOperatorName = dto.CardOperatorName,
            AuthorizationNumber = dto.AuthorizationNumber,
            TransactionNsu = dto.TransactionNsu,
            CashRegisterId = dto.CashRegisterId,
            AttendantName = dto.AttendantName,
            PosId = dto.PosId,
            PosName = dto.PosName
        };
    }

    /// <summary>
    /// Builds a new list on every call, so changing the list in one response does not affect any
    /// other. The ids are fixed at 1, 2 and 3 and are paired with the CPF, CNPJ and foreigner
    /// labels in that order.
    /// </summary>
    private static List<DocumentTypes> DocumentTypes() =>
    [
        new DocumentTypes
        {
            // Keep these ids unchanged. Clients receive them with each order-payment response.
            Id = 1,
            Description = "CPF"
        },
        new DocumentTypes
        {
            Id = 2,
            Description = "CNPJ"
        },
        new DocumentTypes
        {
            Id = 3,
            Description = "Estrangeiro"
        }
    ];
}
