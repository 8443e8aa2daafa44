/*
 * Adds driving-book entry fields to the partial DrivingBookObject, on top of the position data of
 * BasePositionObject.
 */
using System;
using Newtonsoft.Json;
using FleetApp.Sdk.Enums;

namespace FleetApp.Sdk.Dto.Objects
{
    public partial class DrivingBookObject : BasePositionObject
    {

        [JsonProperty("rec_id")]
        public int RecId { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Address, Type and Mileage have no JsonProperty, so Newtonsoft matches them by property
        /// name, ignoring case.
        /// </summary>
        public TripAction Type { get; set; }
        public int Mileage { get; set; }

        [JsonProperty("trip_note")]
        public string TripNote { get; set; }

        [JsonProperty("trip_type")]
        public TripType TripType { get; set; }

    }
}
