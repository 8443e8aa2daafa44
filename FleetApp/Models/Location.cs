/*
 * Holds a latitude and longitude pair behind ILocation and a fixed fallback map position, built
 * anew on each read.
 */
using FleetApp.Core.Interfaces;
using Xamarin.Forms.Maps;

namespace FleetApp.Models
{
    public class Location : ILocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public static Position DefaultPosition => new Position(34.033897, -118.291869);
    }
}
