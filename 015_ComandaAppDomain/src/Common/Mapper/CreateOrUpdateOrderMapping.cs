/*
 * Builds a new Order entity from a create-or-update request by copying the request's fields, and
 * starts every total, the invoice flag and the request flags at zero or 'N'.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;

namespace ComandaApp.Domain.Common.Mapper
{
    public static class CreateOrUpdateOrderMapping
    {
        /// <summary>
        /// A CollaboratorContactId of 0 is stored as a null CollaboratorId. NumberTable becomes the
        /// order's Number, Observation becomes its Name, and the OriginType enum is cast to int for
        /// OriginOrderId.
        /// </summary>
        public static Order ToEntity(this CreateOrUpdateOrderRequestDto dto)
        {
            // RequestedAccount is set to 'N', which ToDto reads as not in closing, because only
            // 'S' sets InClosing there.
            return new Order
            {
                Id = dto.OrderId,
                CollaboratorId = dto.CollaboratorContactId == 0 ? null: dto.CollaboratorContactId,
                OpeningDate = dto.OpeningDate,
                Number = dto.NumberTable,
                ServiceFeeTotal = 0,
                ItemsTotal = 0,
                ClientContactId = dto.ClientContactId,
                Password = dto.Password,
                PeopleQuantity = dto.PeopleQuantity,
                OriginOrderId = (int)dto.OriginType,
                ServiceTaxPercentage = dto.ServicePercentage,
                CreatorUserId = dto.CreatorUserId,
                InvoiceIssued = 0,
                TotalValue = 0,
                Name = dto.Observation,
                Tag = dto.Tag,
                RequestedAccount = 'N',
                RequestedPrinting = 'N',
                IcmsExemptionDiscountTotal = 0,
                MachineIdFull = dto.MachineId,
                DeliveryAmount = 0,
            };
        }
    }
}
