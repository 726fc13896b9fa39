/*
 * Converts a Keeta authorized-shop list into LojaModel entries, turning each shop id into a string
 * and copying its name. A null list or null AuthorizedShops yields an empty list, never null.
 */
using System;
using System.Collections.Generic;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.Keeta.Services.Merchant.Models;

namespace DeliveryIntegration.Service.Keeta.Services.Merchant;

public static class MerchantExtensions
{
    public static IEnumerable<LojaModel> Convert(this MerchantStoreList? self)
    {
        List<LojaModel> lojas = new List<LojaModel>();
        if (self == null || self.AuthorizedShops == null) return lojas;
        foreach (var item in self.AuthorizedShops)
        {
            var loja = new LojaModel()
            {
                Id = item.Id.ToString(),
                Nome = item.Name
            };
            lojas.Add(loja);
        }
        return lojas;
    }
}
