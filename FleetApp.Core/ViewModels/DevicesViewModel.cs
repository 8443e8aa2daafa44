/*
 * Holds the device list for a picker page: LoadDevices fills Devices from the device service,
 * VisibleDevices filters it by the search text, and SetDevice sets SelectedDevice. Whether the
 * search matches on alias or on module id comes from a flag kept in the shared settings, not in
 * this object, so TriggerUseAliasOrTrackerId announces both flags again after the settings change
 * elsewhere. Each setter raises change events for the properties derived from it, so bindings
 * re-read the filtered list and the search switch when the list or the text changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Sdk.Dto.Objects;

namespace FleetApp.Core.ViewModels
{
    public class DevicesViewModel : BaseViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly ISettingsService _settingsService;
        private readonly IAuthenticationService _authService;
        private ObservableCollection<DeviceObject> _devices = new ObservableCollection<DeviceObject>();
        private bool _buttonUnitsIsVisible;
        private string _deviceSearch;
        private DeviceObject _selectedDevice;

        /// <summary>
        /// Replacing the collection, compared by reference, also notifies VisibleDevices and
        /// SearchEnabled because both are computed from it.
        /// </summary>
        public ObservableCollection<DeviceObject> Devices
        {
            get { return _devices; }
            set
            {
                if (_devices == value)
                    return;
                _devices = value;
                OnPropertyChanged("Devices");
                OnPropertyChanged("VisibleDevices");
                OnPropertyChanged("SearchEnabled");
            }
        }

        public string DeviceSearch
        {
            get { return _deviceSearch; }
            set
            {
                _deviceSearch = value;
                OnPropertyChanged("DeviceSearch");
                OnPropertyChanged("VisibleDevices");
            }
        }

        /// <summary>
        /// With no search text the live Devices collection itself is returned; otherwise a new
        /// filtered copy is built on each read. Alias matching ignores case; for ids the module
        /// id's digits must contain the text, so a search of "12" keeps 4120 and 312. An empty
        /// search string matches every device.
        /// </summary>
        public ObservableCollection<DeviceObject> VisibleDevices
        {
            get
            {
                if (DeviceSearch != null)
                    return new ObservableCollection<DeviceObject>(Devices.Where(x =>
                        UseAlias
                            ? x.Alias.ToLower().Contains(DeviceSearch.ToLower())
                            : x.ModuleId.ToString().Contains(DeviceSearch.ToLower())));
                return Devices;
            }
        }

        public bool LabelUnitsIsVisible
        {
            get { return !ButtonUnitsIsVisible; }
        }

        public bool ButtonUnitsIsVisible
        {
            get { return _buttonUnitsIsVisible; }
            set
            {
                _buttonUnitsIsVisible = value;
                OnPropertyChanged("ButtonUnitsIsVisible");
                OnPropertyChanged("LabelUnitsIsVisible");
            }
        }

        public bool UseAlias
        {
            get { return !UseTrackerId; }
        }

        public bool UseTrackerId
        {
            get { return _settingsService.Settings.UseTrackerId; }
            set
            {
                if (_settingsService.Settings.UseTrackerId == value) return;
                _settingsService.Settings.UseTrackerId = value;
                OnPropertyChanged("UseTrackerId");
                OnPropertyChanged("UseAlias");
            }
        }

        /// <summary>
        /// The search box is offered only above five devices: five gives false, six gives true.
        /// </summary>
        public bool SearchEnabled
        {
            get { return Devices.Count > 5; }
        }

        public DevicesViewModel(
            IDeviceService deviceService,
            ISettingsService settingsService,
            IAuthenticationService authService)
        {
            _authService = authService;
            _settingsService = settingsService;
            _deviceService = deviceService;
            PageTitle = "Devices";
        }

        public void TriggerUseAliasOrTrackerId()
        {
            OnPropertyChanged("UseTrackerId");
            OnPropertyChanged("UseAlias");
        }

        public async Task LoadDevices()
        {
            await TryTask(async () => Devices = new ObservableCollection<DeviceObject>((await _deviceService.GetDevices()).Devices));
            // With exactly one device, its alias becomes the stored default device, which
            // GetDefaultDevice in the driving book view model reads back.
            if (Devices.Count == 1)
                _settingsService.Settings.DefaultDevice = Devices.Single().Alias;
        }

        public void SetDevice(DeviceObject device)
        {
            // With exactly one device that device is selected whatever is passed; with zero or
            // several devices the passed device is used.
            SelectedDevice = Devices.Count == 1 ? Devices.FirstOrDefault() : device;
        }

        public DeviceObject SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                OnPropertyChanged("SelectedDevice");
            }
        }
    }
}
