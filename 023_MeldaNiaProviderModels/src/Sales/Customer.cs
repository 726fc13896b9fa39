/*
 * Carries a customer's numeric id and contact fields as settable properties, with no validation or
 * logic of its own.
 */
namespace MeldaNia.Provider.Models.Sales
{
    public class Customer
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string SurName { get; set; }
        public string Email { get; set; }
        public string Document { get; set; }
        public string Phone { get; set; }
        public string LoginSource { get; set; }
        public string PushMessagingId { get; set; }
    }
}
