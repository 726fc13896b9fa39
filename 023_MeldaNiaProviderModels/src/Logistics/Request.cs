/*
 * Form-urlencoded GET that asks for coordinates, either by place id or by a full address, along
 * with two small classes for address components and bounds. Both constructors set method and
 * content type, fill their own fields and then add the bearer header. Each constructor fills only
 * its own lookup shape, and the other shape's fields stay null.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetLatitudeLongitudeRequest : Request
    {
        public string ApiKey { get; set; }
        public string ZipCode { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PlaceId { get; set; }

        /// <summary>
        /// Place-id form: only ApiKey and PlaceId are set, and every address field stays null.
        /// </summary>
        public GetLatitudeLongitudeRequest(string apiKey, string placeId, string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            ApiKey = apiKey;
            PlaceId = placeId;

            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// Address form: every address part is set, but PlaceId stays null.
        /// </summary>
        public GetLatitudeLongitudeRequest(string apiKey, string zipCode, string street, string number, string district, string city, string state, string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            ApiKey = apiKey;
            ZipCode = zipCode;
            Street = street;
            Number = number;
            District = district;
            City = city;
            State = state;

            AddBearerAuthentication(accessToken);
        }
    }

	/// <summary>
	/// Property names are lower snake case as written. Renaming them changes the serialized keys
	/// unless they are mapped explicitly.
	/// </summary>
	public class AddressComponent
	{
		public string long_name { get; set; }
		public string short_name { get; set; }
		public List<string> types { get; set; }
	}

	/// <summary>
	/// A box given by two opposite corners, northeast and southwest, each stored as a Location.
	/// </summary>
	public class Bounds
	{
		public Location northeast { get; set; }
		public Location southwest { get; set; }
	}
}
