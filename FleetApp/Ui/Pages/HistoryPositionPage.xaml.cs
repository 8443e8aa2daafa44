/*
 * Shows a selected device's past positions on a map for a chosen date range. The constructor sets
 * the view model as binding context and subscribes to the shared device list page's DeviceChanged
 * event, so each device pick stores the device in the view model and reloads positions behind a
 * loading overlay. The from and to labels open a date dialog on a single tap and a date-and-time
 * dialog on a double tap, passing the same load as a callback. SetupMap frames the initial region
 * and binds the map control's properties to view model properties by name. OnDisappearing hides
 * the toolbar items again and detaches the event handler.
 */
using System;
using System.Threading.Tasks;

using TK.CustomMap;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

using FleetApp.Core.Helpers;
using FleetApp.Core.ViewModels;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Languages;
using FleetApp.Ui.Helpers;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class HistoryPositionPage : ContentPageExtended<HistoryPositionViewModel>
    {
        private readonly DevicesListPage _devicesListPage;

        public HistoryPositionPage(DevicesListPage devicesListPage)
        {
            InitializeComponent();
            // Set before SetupMap so the string-path bindings there resolve against the view
            // model.
            BindingContext = ViewModel;
            _devicesListPage = devicesListPage;
            // Detached in OnDisappearing; otherwise the list page would keep calling into this
            // page after it is gone.
            _devicesListPage.DeviceChanged += OnItemSelected;
            _devicesListPage.SetDevicesButtonVisibility(false);

            SetupMap();

            App.MenuMaster.ToolbarItemsVisible = true;
			    
            // A stored default device is handed to the list page; without one, OnItemSelected runs
            // directly with a null device, so Load still runs once.
            if (!string.IsNullOrEmpty(ViewModel.GetDefaultDevice()))
                devicesListPage.SetDevice(ViewModel.GetDefaultDevice());
            else
				OnItemSelected(this, null);
            
            ViewModel.InfoWindowSubtitleTranslation = AppResources.MapSatellites;

        }

        private void SetupMap()
        {
            var countryPosition = CountryHelper.GetCountry("dk");
            // Returning here also skips every binding below, not just the initial region and
            // center.
            if (countryPosition == null) return;

            // The radius is computed from the bounding-box corners in kilometers ('K') and becomes
            // the radius of the starting MapSpan.
            var zoomRadius = MapHelper.GetRadius(countryPosition.NorthEastLat, countryPosition.NorthEastLng, countryPosition.SouthWestLat, countryPosition.SouthWestLng, 'K');
            ViewModel.MapCenter = new Position(countryPosition.CenterLat, countryPosition.CenterLng);
            ViewModel.MapRegion = MapSpan.FromCenterAndRadius(ViewModel.MapCenter, Distance.FromKilometers(zoomRadius));

            // Copied once rather than bound, so later changes to CenterMap do not reach the
            // control.
            MapView.ShouldCenterMap = ViewModel.CenterMap;

            MapView.SetBinding(TKCustomMap.SelectedPinProperty, "SelectedPin");
            MapView.SetBinding(TKCustomMap.PinSelectedCommandProperty, "PinSelectedCommand");
            MapView.SetBinding(TKCustomMap.MapRegionProperty, "MapRegion");
            MapView.SetBinding(TKCustomMap.MapCenterProperty, "MapCenter");
            MapView.SetBinding(TKCustomMap.CustomPinsProperty, "CustomPins");
            MapView.SetBinding(TKCustomMap.MapTypeProperty, "MapType");
            MapView.SetBinding(TKCustomMap.IsShowingUserProperty, "ShowUserOnMap");

            MapView.IsRegionChangeAnimated = true;
        }

        private async void DateFrom_Tapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate => { ViewModel.DateTimeFrom = selectedDate; }, ViewModel.DateTimeFrom, useStartDate: true);
        }

        private async void DateFrom_DoubleTapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate => { ViewModel.DateTimeFrom = selectedDate; }, ViewModel.DateTimeFrom, displayTimePrompt: true, useStartDate: true);
        }

        private async void DateTo_Tapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate => { ViewModel.DateTimeTo = selectedDate; }, ViewModel.DateTimeTo);
        }

        private async void DateTo_DoubleTapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate => { ViewModel.DateTimeTo = selectedDate; }, ViewModel.DateTimeTo, displayTimePrompt: true);
        }

        /// <summary>
        /// setDate writes the picked value into the view model, and dateTime is the starting value
        /// shown. useStartDate is true only for the from date. The last argument tells the helper
        /// whether a device is currently selected.
        /// </summary>
        private async Task DialogBuilder(Action<DateTime> setDate, DateTime dateTime, bool displayTimePrompt = false, bool useStartDate = false)
        {
            await DialogHelper.DateTimeDialogBuilder(setDate, async (setDateAction, dateTimeSource, dateText, timeText) =>
            {
                return await DialogDateTime(setDateAction, dateTimeSource, dateText, timeText);
            }, dateTime,
        async () =>
        {
            // The using block disposes the overlay once the load completes or throws. Load
            // receives a confirm prompt and an alert for the too-many-pins cases.
            using (DialogService.Loading(AppResources.LoadingPositions, null, null, true))
            {
			    await TryTask(async () =>
                    await ViewModel.Load(
                    async () => await DialogService.ConfirmAsync(AppResources.ConfirmTooManyPins, AppResources.ConfirmTooManyPinsTitle),
                    async () => { await DialogService.AlertAsync(AppResources.AlertTooManyPins, AppResources.AlertTooManyPinsTitle); }));
            }
        }, displayTimePrompt, useStartDate, ViewModel.SelectedDevice != null);
        }

        void MapView_PinSelected(object sender, TKGenericEventArgs<TKCustomMapPin> e)
        {

        }

        private async void OnItemSelected(object sender, DeviceObject device)
        {
            using (DialogService.Loading(AppResources.LoadingPositions, null, null, true))
            {
                // Assigned inside the loading scope and before Load, so the load uses the new
                // device; a null device clears the selection.
                ViewModel.SelectedDevice = device;
                await TryTask(async () =>
                    await ViewModel.Load(
                        async () => await DialogService.ConfirmAsync(AppResources.ConfirmTooManyPins, AppResources.ConfirmTooManyPinsTitle),
                        async () => { await DialogService.AlertAsync(AppResources.AlertTooManyPins, AppResources.AlertTooManyPinsTitle); }));
            }
        }

        protected override void OnDisappearing()
        {
            App.MenuMaster.ToolbarItemsVisible = false;
            _devicesListPage.DeviceChanged -= OnItemSelected;
            // Runs before base.OnDisappearing, after the handler is removed, so no device change
            // can start a load during teardown.
            PageBeingDestroyed();
            base.OnDisappearing();
        }

        private void MapType_OnTapped(object sender, EventArgs e)
        {
            // The action sheet is built from the MapType enum values. The chosen item goes to
            // ViewModel.MapType, and the MapType binding pushes it to the map.
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<MapType>(item => ViewModel.MapType = item, null, true));
        }

        private void MapCenter_OnTapped(object sender, EventArgs e)
        {
            // Recentering is left to the map control's own PositionMap.
            MapView.PositionMap();
        }
    }
}
