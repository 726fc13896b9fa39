/*
 * Describes a delivery group: who created it and when, the delivery person, its status, its items,
 * and an optional route given as a polyline, a distance in meters and a duration in seconds.
 */
using System;
using System.Collections.Generic;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdGroupResponse
    {
        public int groupId { get; set; }
        public DateTime groupCreatedAt { get; set; }
        public string groupCreatedBy { get; set; }
        public string groupDeliveryManName { get; set; }
        public string groupDeliveryManPhone { get; set; }
        public string groupStatus { get; set; }
        /// <summary>
        /// Unlike the lists in the dispatch result, items has no initializer and stays null until
        /// it is assigned.
        /// </summary>
        public List<SdGroupItemResponse> items { get; set; }
        public string routePolyline { get; set; }
        public int? routeDistanceMeters { get; set; }
        public int? routeDurationSeconds { get; set; }
    }
}
