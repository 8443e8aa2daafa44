using System;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using FleetApp.Core.Helpers;
using FleetApp.Core.Models;
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Ui.Controls;
using FleetApp.Ui.Helpers;
using FleetApp.Ui.Converters;
using TK.CustomMap;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LatestPositionMaps : ContentPageExtended<LatestPositionViewModel>
    {
        private readonly DevicesListPage _devicesListPage;

        public LatestPositionMaps(DevicesListPage devicesListPage)
        {
            InitializeComponent();
            // The XAML bindings resolve against the view model, so this must be set before
            // SetupMap binds the map properties to view model paths.
            BindingContext = ViewModel;
            _devicesListPage = devicesListPage;
            // Subscribed before the default device is set below, so SetDevice can raise
            // DeviceChanged and trigger the first load.
            _devicesListPage.DeviceChanged += OnItemSelected;

            _devicesListPage.SetDevicesButtonVisibility(true);

            SetupMap();

            // Set before the first load below, which can finish at once: its pins need the
            // subtitle, and a running timer keeps Load from starting a second one that StopTimer
            // can't reach.
            // auto-start timer
            if (ViewModel.AutoStartTimer)
            {
                ViewModel.StartTimer();
            }

            ViewModel.InfoWindowSubtitleTranslation = AppResources.MapSatellites;

            // If we have a default device, selecting it will call the event handler
            if (!string.IsNullOrEmpty(ViewModel.GetDefaultDevice()))
            {
                devicesListPage.SetDevice(ViewModel.GetDefaultDevice());
            }
            // Otherwise request the event handler manually to load the latest devices
            else
            {
                // A null device is passed on purpose; the load still runs with no device selected.
                OnItemSelected(this, null);
            }

            App.MenuMaster.ToolbarItemsVisible = true;
            NavigationPage.SetHasNavigationBar(this, true);
        }

        #region Map
        /// <summary>
        /// Setup custom bindings that don't come with TKCustomMap from the beginning. Also positions the map at the country center.
        /// </summary>
        private void SetupMap()
        {
            MapView.SetBinding(TKCustomMap.SelectedPinProperty, "SelectedPin");
            MapView.SetBinding(TKCustomMap.PinSelectedCommandProperty, "PinSelectedCommand");
            MapView.SetBinding(TKCustomMap.MapRegionProperty, "MapRegion");
            MapView.SetBinding(TKCustomMap.MapCenterProperty, "MapCenter");
            MapView.SetBinding(TKCustomMap.CustomPinsProperty, "CustomPins");
            MapView.SetBinding(Map.MapTypeProperty, "MapType");
            MapView.SetBinding(Map.IsShowingUserProperty, "ShowUserOnMap");

            MapView.IsRegionChangeAnimated = true;
            // This is read once at setup, so later changes to CenterMap don't reach the map.
            MapView.ShouldCenterMap = ViewModel.CenterMap;

            // The map always opens on the "dk" country bounds; if no country is found, it keeps
            // its default region.
            var countryPosition = CountryHelper.GetCountry("dk");
            if (countryPosition == null)
            {
                return;
            }

            // The radius is taken from the bounding box corners in kilometres ('K') and matches
            // Distance.FromKilometers below.
            var radius = MapHelper.GetRadius(countryPosition.NorthEastLat, countryPosition.NorthEastLng, countryPosition.SouthWestLat, countryPosition.SouthWestLng, 'K');
            MapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(countryPosition.CenterLat, countryPosition.CenterLng), Distance.FromKilometers(radius)));
        }
        #endregion

        #region Event Handlers
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private async void OnItemSelected(object sender, DeviceObject device)
        {
            // Show a loader dialog while the positions are loading
            using (DialogService.Loading(AppResources.LoadingPositions))
            {
                await TryTask(async () =>
                {
                    // Set the selected device to our viewmodel
                    ViewModel.SelectedDevice = device;
                    // The countdown restarts on every selection, so a manual pick and a timed
                    // reload don't run back to back.
                    ViewModel.ResetTimer();
                    await ViewModel.Load();
                });
            }
        }

        private void Timer_OnTapped(object sender, EventArgs e)
        {
            ViewModel.ToggleTimer();
        }
        #endregion

        #region Overrides
        protected override void OnDisappearing()
        {
            // The timer is stopped first so no reload fires while the page is being torn down.
            ViewModel.StopTimer();

            App.MenuMaster.ToolbarItemsVisible = false;

            // Unsubscribed here so the devices list page no longer holds this page through the
            // handler after it leaves the screen.
            _devicesListPage.DeviceChanged -= OnItemSelected;
            PageBeingDestroyed();
            base.OnDisappearing();
        }

        private void MapType_OnTapped(object sender, EventArgs e)
        {
            // The action sheet lists every MapType enum value, and the chosen value goes to the
            // bound MapType property.
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<MapType>(item =>
            {
                // call view model
                ViewModel.MapType = item;
            }));
        }

        private void MapCenter_OnTapped(object sender, EventArgs e)
        {
            MapView.PositionMap();
        }
        #endregion
    }
}
