using System.Collections.ObjectModel;
using System.Linq;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace FleetApp.Core.ViewModels
{
    /// <summary>
    /// The map state shared by the position and history maps.
    /// </summary>
    public abstract class BasePositionViewModel : BaseViewModel
    {
        private DeviceObject _selectedDevice;
        private ObservableCollection<TKCustomMapPin> _customPins = new ObservableCollection<TKCustomMapPin>();
        private TKCustomMapPin _selectedPin;
        private MapSpan _mapRegion;
        private Position _mapCenter;
        private bool _showUserOnMap;

        protected BasePositionViewModel(IPositionService positionService, IAuthenticationService authService, ISettingsService settingsService)
        {
            PositionService = positionService;
            AuthService = authService;
            SettingsService = settingsService;
            PinSelectedCommand = new Command<TKCustomMapPin>(pin => SelectedPin = pin);
        }

        public IPositionService PositionService { get; }

        public IAuthenticationService AuthService { get; }

        public ISettingsService SettingsService { get; }

        /// <summary>
        /// Put before the satellite count in each pin's subtitle.
        /// </summary>
        public string InfoWindowSubtitleTranslation { get; set; }

        public DeviceObject SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                OnPropertyChanged("SelectedDevice");
            }
        }

        public string GetDefaultDevice()
        {
            return SettingsService.Settings.DefaultDevice;
        }

        public virtual void ResetPageTitle()
        {
        }

        /// <summary>
        /// One pin per position: the alias as title, the device's colour, the satellites below.
        /// The pin appearance setting adds the speed (with the Speed right) or turns the pin to
        /// the direction. Unless the focus is all devices, the map moves to the first or last pin.
        /// </summary>
        public void SetItems(ListResult result)
        {
            var appearance = SettingsService.Settings.MapPinAppearance;
            var showSpeed = appearance == PinAppearance.Speed && AuthService.HasPermission(Rights.Speed);
            var pins = result.Positions.Where(position => position != null).Select(position => new TKCustomMapPin
            {
                Position = new Position(position.Latitude, position.Longitude),
                Title = position.Alias,
                Subtitle = string.Format(showSpeed ? "{0}: {1}, {2} km/h" : "{0}: {1}", InfoWindowSubtitleTranslation, position.Satellites, position.SpeedKmPerHour),
                DefaultPinColor = ColorHelper.GetColor(position.Color),
                Rotation = appearance == PinAppearance.Direction ? position.Direction : 0
            });
            CustomPins = new ObservableCollection<TKCustomMapPin>(pins);

            if (CenterMap || !CustomPins.Any())
                return;
            var focused = SettingsService.Settings.MapFocus == MapFocusBehavior.LastDevice ? CustomPins.Last() : CustomPins.First();
            // The focused pin is shown with the 6 km radius the map gives a single pin.
            MapCenter = focused.Position;
            MapRegion = MapSpan.FromCenterAndRadius(MapCenter, Distance.FromKilometers(6));
        }

        public ObservableCollection<TKCustomMapPin> CustomPins
        {
            get { return _customPins; }
            set
            {
                _customPins = value;
                OnPropertyChanged("CustomPins");
            }
        }

        public TKCustomMapPin SelectedPin
        {
            get { return _selectedPin; }
            set
            {
                _selectedPin = value;
                OnPropertyChanged("SelectedPin");
            }
        }

        public Command<TKCustomMapPin> PinSelectedCommand { get; }

        public MapSpan MapRegion
        {
            get { return _mapRegion; }
            set
            {
                _mapRegion = value;
                OnPropertyChanged("MapRegion");
            }
        }

        public Position MapCenter
        {
            get { return _mapCenter; }
            set
            {
                _mapCenter = value;
                OnPropertyChanged("MapCenter");
            }
        }

        public MapType MapType
        {
            get { return SettingsService.Settings.MapType; }
            set
            {
                SettingsService.Settings.MapType = value;
                SettingsService.Save();
                OnPropertyChanged("MapType");
                OnPropertyChanged("MapTypeString");
            }
        }

        public string MapTypeString => MapType.ToString();

        public bool ShowUserOnMap
        {
            get { return _showUserOnMap; }
            set
            {
                _showUserOnMap = value;
                OnPropertyChanged("ShowUserOnMap");
            }
        }

        /// <summary>
        /// With the all-devices focus the map moves to fit the pins on every reload.
        /// </summary>
        public bool CenterMap => SettingsService.Settings.MapFocus == MapFocusBehavior.AllDevices;
    }
}
