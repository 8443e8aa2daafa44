/*
 * Exposes the user's settings as bindable properties over the SettingsModel held by
 * ISettingsService. Each setter writes the model first, then Changed saves the settings and raises
 * PropertyChanged under the view model's property name. A few setters do more. Language also
 * announces LanguageString. UseTrackerId raises TriggerDeviceChange after saving. RememberMe also
 * writes to the signed-in account from IAuthenticationService.
 */
using System;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;
using FleetApp.Core.Services;
using FleetApp.Sdk.Enums;
using Xamarin.Forms.Maps;

namespace FleetApp.Core.ViewModels
{
    /// <summary>
    /// Each change is kept in the settings and saved at once.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IAuthenticationService _authService;

        /// <summary>
        /// Raised when the tracker-id setting changes, so the devices list shows the other name.
        /// </summary>
        public event EventHandler TriggerDeviceChange;

        public SettingsViewModel(ISettingsService settingsService, IAuthenticationService authService)
        {
            _settingsService = settingsService;
            _authService = authService;
            PageTitle = "PageSettingsName";
        }

        /// <summary>
        /// Read on every access rather than cached, so each property goes through whatever
        /// SettingsModel the service holds at that moment.
        /// </summary>
        private SettingsModel Settings => _settingsService.Settings;

        /// <summary>
        /// Save runs before the notification, so a PropertyChanged handler only runs after the new
        /// value has been handed to Save.
        /// </summary>
        private void Changed(string name)
        {
            _settingsService.Save();
            OnPropertyChanged(name);
        }

        public MapType MapType
        {
            get { return Settings.MapType; }
            set { Settings.MapType = value; Changed("MapType"); }
        }

        public MapFocusBehavior MapFocus
        {
            get { return Settings.MapFocus; }
            set { Settings.MapFocus = value; Changed("MapFocus"); }
        }

        public StartupPage StartupPage
        {
            get { return Settings.StartupPage; }
            set { Settings.StartupPage = value; Changed("StartupPage"); }
        }

        public HandlingMode HandlingMode
        {
            get { return Settings.HandlingMode; }
            set { Settings.HandlingMode = value; Changed("HandlingMode"); }
        }

        public PinAppearance MapPinAppearance
        {
            get { return Settings.MapPinAppearance; }
            set { Settings.MapPinAppearance = value; Changed("MapPinAppearance"); }
        }

        /// <summary>
        /// The Speed pin appearance needs the Speed right.
        /// </summary>
        public bool SpeedAvailable => _authService.HasPermission(Rights.Speed);

        public Language Language
        {
            get { return Settings.Language; }
            set
            {
                Settings.Language = value;
                Changed("Language");
                // LanguageString has no setter and is derived from Language, so it must be
                // announced here or bindings to it would keep the old culture name.
                OnPropertyChanged("LanguageString");
            }
        }

        /// <summary>
        /// The culture name of the language, e.g. "da".
        /// </summary>
        public string LanguageString => Language.ToString().ToLowerInvariant();

        public string DefaultDevice
        {
            get { return Settings.DefaultDevice; }
            set { Settings.DefaultDevice = value; Changed("DefaultDevice"); }
        }

        /// <summary>
        /// Also kept with the signed-in account, which decides whether the next start skips the
        /// login page, so the page shows the account's choice.
        /// </summary>
        public bool RememberMe
        {
            // When someone is signed in, the account's value wins over the settings. With nobody
            // signed in, the settings value is shown.
            get { return _authService.LoggedOnAccount?.RememberMe ?? Settings.RememberMe; }
            set
            {
                Settings.RememberMe = value;
                var account = _authService.LoggedOnAccount;
                // With no signed-in account, only the settings keep the choice, and the getter
                // shows it.
                if (account != null)
                {
                    account.RememberMe = value;
                    Storage.SaveAccount(account);
                }
                Changed("RememberMe");
            }
        }

        public bool AutoStartTimer
        {
            get { return Settings.AutoStartTimer; }
            set { Settings.AutoStartTimer = value; Changed("AutoStartTimer"); }
        }

        public int SliderInterval
        {
            get { return Settings.MapRefreshInterval; }
            // Stored as MapRefreshInterval but bound as SliderInterval, so the notification
            // carries the view model's name, not the model's.
            set { Settings.MapRefreshInterval = value; Changed("SliderInterval"); }
        }

        public DateFormat Dateformat
        {
            get { return Settings.Dateformat; }
            set { Settings.Dateformat = value; Changed("Dateformat"); }
        }

        public bool UseTrackerId
        {
            get { return Settings.UseTrackerId; }
            set
            {
                Settings.UseTrackerId = value;
                Changed("UseTrackerId");
                // Raised after Changed, so handlers run once the new value is in the settings and
                // Save has been called.
                TriggerDeviceChange?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ShowZeroLengthTrip
        {
            get { return Settings.ShowZeroLengthTrip; }
            set { Settings.ShowZeroLengthTrip = value; Changed("ShowZeroLengthTrip"); }
        }

        public bool ParkingTimeEnabled
        {
            get { return Settings.ParkingTimeEnabled; }
            set { Settings.ParkingTimeEnabled = value; Changed("ParkingTimeEnabled"); }
        }
    }
}
