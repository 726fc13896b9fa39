/*
 * Carries a posted array of integers in Selecteds and an optional group id, which stays null when
 * the request does not supply one.
 */
using Consumer.Resources.Mobile.SmartDelivery.ViewModel;
using CALVONO.Common.Mapas;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdDoGroupViewModel
    {
        public int[] Selecteds { get; set; }
        public int? ExistingGroupId { get; set; }
    }
}
