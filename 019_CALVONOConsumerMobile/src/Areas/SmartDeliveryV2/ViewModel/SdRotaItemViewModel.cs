/*
 * Copies one route-group order response field by field into a view model and adds a short creation
 * timestamp for display; ConvertFromList applies that conversion to each item in input order.
 */
using System;
using System.Collections.Generic;
using Consumer.Services.SmartDeliveryV2.Models;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;

public class SdRotaItemViewModel
{
    public int orderId { get; set; }

    public int? sequence { get; set; }

    public string orderCustomerName { get; set; }

    public string orderOrigin { get; set; }

    public string orderDeliveryAddress { get; set; }

    public string orderStatus { get; set; }

    public double lat { get; set; }

    public double lng { get; set; }

    public DateTime orderCreatedDateTime { get; set; }

    /// <summary>
    /// Leaves out the year, so day 5 of month 3 at 14:05 renders as 05/03 14:05; the separators
    /// follow the current culture.
    /// </summary>
    public string orderCreatedDateTimeFormatted => orderCreatedDateTime.ToString("dd/MM HH:mm");

    public DateTime? orderDispatchDateTime { get; set; }

    public DateTime? orderDeliveryDateTime { get; set; }

    /// <summary>
    /// Nullable sequence, dispatch and delivery values are copied as they are, so null stays null.
    /// </summary>
    public static SdRotaItemViewModel ConvertFrom(SdGroupItemResponse response)
    {
        return new SdRotaItemViewModel
        {
            orderId = response.orderId,
            sequence = response.sequence,
            orderCustomerName = response.orderCustomerName,
            orderOrigin = response.orderOrigin,
            orderDeliveryAddress = response.orderDeliveryAddress,
            orderStatus = response.orderStatus,
            lat = response.lat,
            lng = response.lng,
            orderCreatedDateTime = response.orderCreatedDateTime,
            orderDispatchDateTime = response.orderDispatchDateTime,
            orderDeliveryDateTime = response.orderDeliveryDateTime
        };
    }

    /// <summary>
    /// items must not be null, since foreach would throw; an empty sequence returns an empty list.
    /// </summary>
    public static List<SdRotaItemViewModel> ConvertFromList(IEnumerable<SdGroupItemResponse> items)
    {
        var lista = new List<SdRotaItemViewModel>();
        foreach (var item in items)
            lista.Add(ConvertFrom(item));
        return lista;
    }
}
