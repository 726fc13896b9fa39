/*
 * Product kinds, numbered explicitly from 1, so zero matches no member.
 */
namespace ComandaApp.Domain.Enums;

public enum ProductTypes
{
    Product = 1,
    Inputs = 2,
    Complements = 3,
    Combo = 4,
    ProductBySize = 5,
    Services = 6
}
