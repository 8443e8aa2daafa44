using System;
using System.Linq;
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using FleetApp.Sdk.Dto.Objects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesListPage : ContentPageExtended<DevicesViewModel>
    {
        public event EventHandler<DeviceObject> DeviceChanged;


        public DevicesListPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }


        private string _waitingAlias;

        public void SetDevice(string deviceAlias)
        {
            // A page opened before the devices have loaded (a start page) gets its device once
            // they are there, in OnAppearing.
            if (!ViewModel.Devices.Any())
            {
                _waitingAlias = deviceAlias;
                return;
            }

            var device = ViewModel.Devices.FirstOrDefault(x => x.Alias == deviceAlias);

            // An alias with no match gives null, which stands for all units. It is reported as it
            // is: selecting it would report it again through the list's ItemSelected.
            DeviceChanged?.Invoke(this, device);
        }


        public void SetDevicesButtonVisibility(bool value)
        {
            ViewModel.ButtonUnitsIsVisible = value;
        }


        private void OnDeviceChanged()
        {
            DeviceChanged?.Invoke(this, ViewModel.SelectedDevice);
        }


        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises this handler again with null; returning here keeps
            // that from reporting a second change.
            if (e.SelectedItem == null)
                return;

            // ItemSelected fires only when the selection changes, so it is cleared after reporting
            // to let the same row be tapped again.
            OnDeviceChanged();

            ViewModel.SetDevice(null);
        }


        private void ButtonAllUnits_OnTapped(object sender, EventArgs e)
        {
            // Cleared before raising, so listeners receive null for all units.
            ViewModel.SetDevice(null);

            OnDeviceChanged();
        }


        public void TriggerDevicesChanged(object sender, EventArgs e)
        {
            ViewModel.TriggerUseAliasOrTrackerId();
        }


        #region Base
        protected override async void OnAppearing()
        {
            await TryTask(async () => { await ViewModel.LoadDevices(); }, AppResources.LoadingErrorLoadDevices);
            if (_waitingAlias != null && ViewModel.Devices.Any())
            {
                SetDevice(_waitingAlias);
                _waitingAlias = null;
            }
            base.OnAppearing();
        }


        protected override void OnDisappearing()
        {
            PageBeingDestroyed();
            base.OnDisappearing();
        }
        #endregion
    }
}
