using FleetApp.Sdk.Enums;
using Xamarin.Forms.Maps;

namespace FleetApp.Core.Models
{
    /// <summary>
    /// Every app setting; the defaults are the values the settings page's reset puts back.
    /// </summary>
    public class SettingsModel
    {
        public MapType MapType { get; set; } = MapType.Street;

        public MapFocusBehavior MapFocus { get; set; } = MapFocusBehavior.FirstDevice;

        public StartupPage StartupPage { get; set; } = StartupPage.Default;

        public HandlingMode HandlingMode { get; set; } = HandlingMode.Right;

        public PinAppearance MapPinAppearance { get; set; } = PinAppearance.Default;

        public Language Language { get; set; } = Language.En;

        public DateFormat Dateformat { get; set; } = DateFormat.MonthAsNumbers;

        public string DefaultDevice { get; set; }

        public bool RememberMe { get; set; } = true;

        public bool AutoStartTimer { get; set; } = true;

        /// <summary>
        /// Seconds between reloads of the position map.
        /// </summary>
        public int MapRefreshInterval { get; set; } = 30;

        public bool UseTrackerId { get; set; }

        public bool ShowZeroLengthTrip { get; set; }

        public bool ParkingTimeEnabled { get; set; }
    }
}
