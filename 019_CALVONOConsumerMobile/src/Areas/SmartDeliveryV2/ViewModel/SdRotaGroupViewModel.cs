/*
 * Converts route group responses and their orders into view models, and defines equality over the
 * group id, status, order count and the ordered list of each order's id, status and sequence.
 * ConvertFrom hands the orders to SdRotaItemViewModel.ConvertFromList, so response.items must be
 * non-null. The hash property surfaces the same value-based hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Services.SmartDeliveryV2.Models;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;

public class SdRotaGroupViewModel
{
    public int groupId { get; set; }
    public DateTime groupCreatedAt { get; set; }
    public string groupCreatedBy { get; set; }
    public string groupDeliveryManName { get; set; }
    public string groupDeliveryManPhone { get; set; }
    /// <summary>
    /// Derived from items, so it is 0 both when items is null and when it is empty.
    /// </summary>
    public int groupQuantityOfOrders => items?.Count ?? 0;
    public string groupCreatedByFormatted => groupCreatedBy != null ? "por " + groupCreatedBy : "pelo sistema";
    public string groupStatus { get; set; }
    public List<SdRotaItemViewModel> items { get; set; }
    public string routePolyline { get; set; }
    public int? routeDistanceMeters { get; set; }
    public int? routeDurationSeconds { get; set; }

    public int hash => GetHashCode();

    public static SdRotaGroupViewModel ConvertFrom(SdGroupResponse response)
    {
        return new SdRotaGroupViewModel
        {
            groupId = response.groupId,
            groupCreatedAt = response.groupCreatedAt,
            groupCreatedBy = response.groupCreatedBy,
            groupDeliveryManName = response.groupDeliveryManName,
            groupDeliveryManPhone = response.groupDeliveryManPhone,
            groupStatus = response.groupStatus,
            routePolyline = response.routePolyline,
            routeDistanceMeters = response.routeDistanceMeters,
            routeDurationSeconds = response.routeDurationSeconds,
            items = SdRotaItemViewModel.ConvertFromList(response.items)
        };
    }

    public static List<SdRotaGroupViewModel> ConvertFromList(IEnumerable<SdGroupResponse> groups)
    {
        var lista = new List<SdRotaGroupViewModel>();
        foreach (var item in groups)
            lista.Add(ConvertFrom(item));
        return lista;
    }

    public override bool Equals(object obj)
    {
        var vm = obj as SdRotaGroupViewModel;
        // The cheap fields are compared first; the item check runs only once the counts match.
        if (vm != null && groupId == vm.groupId && groupStatus == vm.groupStatus && groupQuantityOfOrders == vm.groupQuantityOfOrders)
        {
            // A null list equals only another null list, so null and empty differ here although
            // both count 0.
            if (items == null)
                return vm.items == null;

            // Each order becomes a key such as "12:S:" for order 12, status S and no sequence;
            // SequenceEqual is order-sensitive, so the same orders in another order are not equal.
            return items.Select(i => $"{i.orderId}:{i.orderStatus}:{i.sequence}").SequenceEqual(vm.items?.Select(i => $"{i.orderId}:{i.orderStatus}:{i.sequence}") ?? Enumerable.Empty<string>());
        }

        return false;
    }

    public override int GetHashCode()
    {
        var hashCode = -611392811;
        hashCode = hashCode * -1521134295 + groupId.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(groupStatus);
        hashCode = hashCode * -1521134295 + groupQuantityOfOrders.GetHashCode();
        // Hashes the same per-item keys in list order; null and empty lists both leave the hash
        // unchanged.
        if (items != null)
        {
            foreach (var item in items)
                hashCode = hashCode * -1521134295 + $"{item.orderId}:{item.orderStatus}:{item.sequence}".GetHashCode();
        }
        return hashCode;
    }
}
