/*
 * Builds display rows from a tree of SdOrderDetailItemResponse items. A top-level item gets a
 * "quantity x name" description, a price formatted with N2, and a children text that joins its
 * sub-items' descriptions with "<br />". Sub-items are converted with their parent passed in,
 * which rescales their quantity to an amount per parent unit. Their own sub-items are converted
 * again in top-level mode and appended under them.
 */
using Consumer.Services.SmartDeliveryV2.Models;
using System.Collections.Generic;
using System.Linq;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdOrderDetailItemViewModel
    {
        public string itemDescription { get; set; }
        public string itemTotalPrice { get; set; }
        public string itemChildrenDescription { get; set; }

        /// <summary>
        /// pai selects the mode: null builds a top-level row, and non-null builds a sub-item row
        /// scaled by that parent.
        /// </summary>
        public static SdOrderDetailItemViewModel ConvertFrom(SdOrderDetailItemResponse itemPedidoResponse, SdOrderDetailItemResponse pai = null)
        {
            if (pai == null)
            {
                return new SdOrderDetailItemViewModel()
                {
                    itemDescription = $"{itemPedidoResponse.itemQuantity}x {itemPedidoResponse.itemName}",
                    itemTotalPrice = itemPedidoResponse.itemTotalPrice.ToString("N2"),
                    itemChildrenDescription = string.Join("<br />", ConvertFromList(itemPedidoResponse.subItens, itemPedidoResponse).Select(s => s.itemDescription).ToArray())
                };
            }
            else
            {
                // Divides by the parent quantity, using 1 when it is 0 so the division cannot be
                // by zero; a parent quantity of 2 and a sub-item quantity of 4 gives 2.
                decimal qtd = itemPedidoResponse.itemQuantity / (pai.itemQuantity == 0 ? 1 : pai.itemQuantity);

                var itemDescription = $"{qtd}x {itemPedidoResponse.itemName}";
                // These deeper items are converted with no parent, so their quantities are not
                // divided; only their itemDescription is used, not their itemChildrenDescription.
                var itemChildrenDescription = string.Join("<br />", ConvertFromList(itemPedidoResponse.subItens).Select(s => s.itemDescription).ToArray());

                if (!string.IsNullOrEmpty(itemChildrenDescription))
                {
                    itemDescription += "<br />" + itemChildrenDescription;
                }

                // itemChildrenDescription is not set in this mode, because the nested text was
                // already appended to itemDescription.
                return new SdOrderDetailItemViewModel()
                {
                    itemDescription = itemDescription,
                    itemTotalPrice = itemPedidoResponse.itemTotalPrice.ToString("N2")
                };
            }
        }

        /// <summary>
        /// pai is passed unchanged to every element, so all siblings are scaled by the same parent.
        /// </summary>
        public static List<SdOrderDetailItemViewModel> ConvertFromList(IEnumerable<SdOrderDetailItemResponse> itensPedido, SdOrderDetailItemResponse pai = null)
        {
            List<SdOrderDetailItemViewModel> itemList = new List<SdOrderDetailItemViewModel>();

            foreach (var itemPedidoResponse in itensPedido)
            {
                itemList.Add(ConvertFrom(itemPedidoResponse, pai));
            }

            return itemList;
        }
    }
}
