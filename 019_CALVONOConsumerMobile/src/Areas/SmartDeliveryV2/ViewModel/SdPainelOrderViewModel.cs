/*
 * Maps panel order responses one-to-one into view models and gives them value equality over a
 * chosen subset of fields, with a matching hash exposed through the hash property. ConvertFromList
 * materializes the input and converts each item in order. Equals and GetHashCode read the same
 * fields, so a field added to one must be added to the other to keep equal objects hashing alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Services.SmartDeliveryV2.Models;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;

public class SdPainelOrderViewModel
{
    public int orderId { get; set; }
    public string orderCustomerName { get; set; }
    public string orderAddress { get; set; }
    public string orderOrigin { get; set; }
    public double lat { get; set; }
    public double lng { get; set; }
    public string orderStatus { get; set; }
    public int? groupId { get; set; }
    public int? sequence { get; set; }
    public DateTime orderCreatedDateTime { get; set; }
    public DateTime? orderPreparationDateTime { get; set; }
    public DateTime? orderReadyDateTime { get; set; }
    public DateTime? orderDispatchDateTime { get; set; }

    /// <summary>
    /// Exposes the value-based GetHashCode as a property, so two instances with the same compared
    /// fields report the same number.
    /// </summary>
    public int hash => GetHashCode();

    public static SdPainelOrderViewModel ConvertFrom(SdPanelOrderResponse response)
    {
        return new SdPainelOrderViewModel
        {
            orderId = response.orderId,
            orderCreatedDateTime = response.orderCreatedDateTime,
            orderCustomerName = response.orderCustomerName,
            orderAddress = response.orderAddress,
            orderOrigin = response.orderOrigin,
            lat = response.lat,
            lng = response.lng,
            orderStatus = response.orderStatus,
            groupId = response.groupId,
            sequence = response.sequence,
            orderPreparationDateTime = response.orderPreparationDateTime,
            orderReadyDateTime = response.orderReadyDateTime,
            orderDispatchDateTime = response.orderDispatchDateTime
        };
    }

    public static List<SdPainelOrderViewModel> ConvertFromList(IEnumerable<SdPanelOrderResponse> items)
    {
        var lista = new List<SdPainelOrderViewModel>();
        // items must not be null; ToList enumerates the source once before any conversion.
        foreach (var item in items.ToList())
            lista.Add(ConvertFrom(item));
        return lista;
    }

    /// <summary>
    /// orderOrigin, sequence and the preparation, ready and dispatch times are not compared, so
    /// instances that differ only there count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var vm = obj as SdPainelOrderViewModel;
        if (vm != null
            && orderId == vm.orderId
            && orderCustomerName == vm.orderCustomerName
            && orderAddress == vm.orderAddress
            && lat == vm.lat
            && lng == vm.lng
            && orderStatus == vm.orderStatus
            && groupId == vm.groupId
            && orderCreatedDateTime == vm.orderCreatedDateTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Folds each compared field in by multiply-and-add in unchecked arithmetic, so overflow wraps
    /// instead of throwing.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = -534172319;
        hashCode = hashCode * -1521134295 + orderId.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(orderCustomerName);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(orderAddress);
        hashCode = hashCode * -1521134295 + lat.GetHashCode();
        hashCode = hashCode * -1521134295 + lng.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(orderStatus);
        // A null groupId hashes like 0; Equals still tells them apart, which only costs a hash
        // collision.
        hashCode = hashCode * -1521134295 + groupId.GetValueOrDefault().GetHashCode();
        hashCode = hashCode * -1521134295 + orderCreatedDateTime.GetHashCode();
        return hashCode;
    }
}
