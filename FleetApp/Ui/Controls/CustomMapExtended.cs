/*
 * Extends the custom map so that it frames its pins whenever the CustomPins property changes.
 * Every constructor subscribes the same change handler. The first non-empty pin set always
 * triggers PositionMap, and later changes do so only while ShouldCenterMap is true. PositionMap
 * turns the pins' bounding box into a center and a distance, and FitRegion applies them after a
 * short delay.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FleetApp.Ui.Helpers;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace FleetApp.Ui.Controls
{
    public class CustomMapExtended : TKCustomMap
    {
        public bool ShouldCenterMap { get; set; }

        /// <summary>
        /// Set once the first non-empty pin set has been framed and never reset, so after that only
        /// ShouldCenterMap decides about re-centering.
        /// </summary>
        private bool _pinsAreSet;

        public CustomMapExtended()
        {
            PropertyChanged += CustomMapExtended_PropertyChanged;
        }
       
        private void CustomMapExtended_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CustomPins")
            {
                if (!_pinsAreSet && CustomPins.Any())
                {
                    PositionMap();
                    _pinsAreSet = true;
                }
                else if (ShouldCenterMap)
                {
                    PositionMap();
                }
            }
        }

        public CustomMapExtended(MapSpan region) : base(region)
        {
            PropertyChanged += CustomMapExtended_PropertyChanged;
        }

        public CustomMapExtended(double initialLatitude, double initialLongitude, double distanceInKilometers) : base(initialLatitude, initialLongitude, distanceInKilometers)
        {
            PropertyChanged += CustomMapExtended_PropertyChanged;
        }

        public void PositionMap()
        {
            if (CustomPins == null || ! CustomPins.Any())
            {
                return;
            }
            if (CustomPins.Count() == 1)
            {
                // A single pin has no extent, so it gets the 6 km minimum that FitRegion enforces
                // anyway.
                FitRegion(CustomPins.Select(x => x.Position).First(), 6);
                return;
            }
            
            var minLongitude = CustomPins.Min(x => x.Position.Longitude);
            var minLatitude  = CustomPins.Min(x => x.Position.Latitude);

            var maxLongitude = CustomPins.Max(x => x.Position.Longitude);
            var maxLatitude  = CustomPins.Max(x => x.Position.Latitude);

            var position = new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2);

            // The diagonal of the box in kilometres is used as the radius, so the region reaches
            // well past each corner; pins 10 km apart diagonally give a 10 km radius around a
            // center 5 km from each.
            var radius = MapHelper.CalculateDistance(minLatitude, minLongitude, maxLatitude, maxLongitude, 'K');

            FitRegion(position, radius);
        }

        public void FitRegion(Position center, double radius)
        {
            // Runs once after 500 ms because the callback returns false; a radius under 6 km is
            // raised to 6.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => 
            {
                MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromKilometers(radius > 6 ? radius : 6)));
                return false;
            });
        }
    }
}
