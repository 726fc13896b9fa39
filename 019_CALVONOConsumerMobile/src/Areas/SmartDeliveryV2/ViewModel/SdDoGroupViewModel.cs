/*
 * Posted binding model: an array of selected integers plus an optional ExistingGroupId.
 */
namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel
{
    public class SdDoGroupViewModel
    {
        public int[] Selecteds { get; set; }
        public int? ExistingGroupId { get; set; }
    }
}
