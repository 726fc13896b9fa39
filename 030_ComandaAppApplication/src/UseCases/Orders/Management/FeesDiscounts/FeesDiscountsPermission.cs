/*
 * Grants the fees-and-discounts right only when the user's permission list holds both the
 * tables-and-orders permission and the apply-discount permission; either one alone yields false.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Security.Permission;

namespace ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;

internal static class FeesDiscountsPermission
{
    public static async Task<bool> HasAsync(IPermissionService permissionService, string username)
    {
        var permissions = await permissionService.GetUserPermissions(username);
        return permissions.Contains(Permissions.MesasComandas) && permissions.Contains(Permissions.AplicarDesconto);
    }
}
