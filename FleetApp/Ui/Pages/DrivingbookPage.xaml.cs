/*
 * A Xamarin.Forms page shows the view model's driving-book trips and lets the user change the date
 * range, edit a trip's type or note, and jump to a date group. Device changes on a devices list
 * page reload the trips. Date taps open a dialog that writes the chosen value back to the view
 * model and reloads trips under a loading indicator. Most handlers do nothing when the view model
 * is in multi-user mode. Once the page leaves the navigation stack, it unhooks from the devices
 * list and tears itself down.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Models;
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;
using FleetApp.Ui.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrivingBookPage : ContentPageExtended<DrivingBookViewModel>
    {
        /// <summary>
        /// Set only by the second constructor; after the parameterless one it stays null.
        /// </summary>
        private readonly DevicesListPage _devicesListPage;

        public DrivingBookPage()
        {
            // The fallback title until the page title binding has a context.
            Title = AppResources.DrivingbookTitle;
            InitializeComponent();
            BindingContext = ViewModel;
            // MultiUser is fixed once here from the user's rights, and most handlers below return
            // at once when it is set.
            ViewModel.MultiUser = ViewModel.CheckPermission(Rights.MultiUser);
            if (App.MenuMaster != null)
            {
                App.MenuMaster.ToolbarItemsVisible = true;
            }
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so MultiUser and the binding context are
        /// ready before the device list is wired up.
        /// </summary>
        public DrivingBookPage(DevicesListPage devicesListPage)
            : this()
        {
            _devicesListPage = devicesListPage;
            // OnDisappearing removes this handler again, so the devices page stops calling into
            // this page after it is gone.
            _devicesListPage.DeviceChanged += ReloadTrips;
            if (!string.IsNullOrEmpty(ViewModel.GetDefaultDevice()))
            {
                _devicesListPage.SetDevice(ViewModel.GetDefaultDevice());
            }
            _devicesListPage.SetDevicesButtonVisibility(false);
        }

        /// <summary>
        /// The loading indicator lasts for the using block, so it closes once the awaited TryTask
        /// around LoadTrips finishes.
        /// </summary>
        private async void ReloadTrips(object sender, DeviceObject e)
        {
            if (ViewModel.MultiUser) { return; }

            ViewModel.SelectedDevice = e;
            using (DialogService.Loading(AppResources.LoadingTrips))
            {
                await TryTask(async () => { await ViewModel.LoadTrips(); });
            }
        }
        
        /// <summary>
        /// A single tap picks only a date, while a double tap also prompts for a time; the "from"
        /// handlers pass useStartDate and the "to" handlers do not.
        /// </summary>
        private async void DateFrom_Tapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate =>
            {
                ViewModel.DateTimeFrom = selectedDate;
            }, ViewModel.DateTimeFrom, useStartDate: true);
        }

        private async void DateFrom_DoubleTapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate =>
            {
                ViewModel.DateTimeFrom = selectedDate;
            }, ViewModel.DateTimeFrom, displayTimePrompt: true, useStartDate: true);
        }

        private async void DateTo_Tapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate =>
            {
                ViewModel.DateTimeTo = selectedDate;
            }, ViewModel.DateTimeTo);
        }

        private async void DateTo_DoubleTapped(object sender, EventArgs e)
        {
            await DialogBuilder(selectedDate =>
            {
                ViewModel.DateTimeTo = selectedDate;
            }, ViewModel.DateTimeTo, displayTimePrompt: true);
        }

        /// <summary>
        /// Hands the helper the setter, this page's DialogDateTime as the dialog, the current value
        /// and a reload callback. The last argument is true only when a device is selected and its
        /// ModuleId is not 0, so ModuleId 0 gives false.
        /// </summary>
        private async Task DialogBuilder(Action<DateTime> setDate, DateTime dateTime, bool displayTimePrompt = false, bool useStartDate = false)
        {
            if (ViewModel.MultiUser) { return; }

            await DialogHelper.DateTimeDialogBuilder(setDate, async (setDateAction, dateTimeSource, dateText, timeText) => await DialogDateTime(setDateAction, dateTimeSource, dateText, timeText), dateTime, async () =>
            {
                using (DialogService.Loading(AppResources.LoadingTrips))
                {
                    await TryTask(async () => { await ViewModel.LoadTrips(); });
                }
            }, displayTimePrompt, useStartDate, ViewModel.SelectedDevice != null && ViewModel.SelectedDevice.ModuleId != 0);
        }

        private void TripsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (ViewModel.MultiUser) { return; }

            var selectedItem = e.SelectedItem as DrivingBookItem;
            if (selectedItem == null) { return; }

            var listView = (ListView) sender;
            // Clearing the selection lets the same trip be tapped again; the resulting null
            // selection is caught by the check above.
            listView.SelectedItem = null;

            var page = new DrivingBookDetailedPage(async editedItem =>
            {
                await ViewModel.UpdateDrivingBookItem(editedItem);

                // The list item is updated from the edited copy after the update call succeeds, so
                // its type and note change on screen; an error reaches the details page.
                selectedItem.TripTypeFrom = editedItem.TripTypeFrom;
                selectedItem.TripNote = editedItem.TripNote;
            }, selectedItem, ViewModel.CheckPermission(Rights.DriverslogOtherDisabled) ? new[] {TripType.Other.ToString()} : null);
            Navigation.PushAsync(page);
        }

        private void TripType_OnTapped(object sender, EventArgs e)
        {
            if (ViewModel.MultiUser) { return; }

            var label = sender as Label;
            // The tapped label's binding context identifies the trip. The action sheet lists the
            // TripType values, passing Other's name under the same right as above.
            var driverslogItem = label?.BindingContext as DrivingBookItem;
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<TripType>(async option =>
            {
                using (DialogService.Loading(AppResources.LoadingUpdateTrip))
                {
                    if (driverslogItem == null) return;

                    foreach (var driversLog in ViewModel.DriversLogCollection)
                    {
                        // Only the first entry with the same RecId is handled. Choosing the type
                        // it already has changes nothing; otherwise the new type is set locally
                        // before the update call.
                        if (driversLog.RecId != driverslogItem.RecId) continue;

                        if (Equals(driversLog.TripTypeFrom, option)) continue;

                        driversLog.TripTypeFrom = option;
                        using (DialogService.Loading(AppResources.LoadingUpdateTrip))
                        {
                            await TryTask(async () => { await ViewModel.UpdateDrivingBookItem(driversLog); });
                        }
                        return;
                    }
                }
            }, ViewModel.CheckPermission(Rights.DriverslogOtherDisabled) ? new[] { TripType.Other.ToString() } : null));
        }

        protected override void OnDisappearing()
        {
            // Only non-multi-user pages unsubscribe and tear down here, once the page has left the
            // stack (not when a trip's details are pushed over it); this also dereferences
            // _devicesListPage and App.MenuMaster without a null check.
            if (ViewModel.IsNotMultiUser && !Navigation.NavigationStack.Contains(this))
            {
                App.MenuMaster.ToolbarItemsVisible = false;
                _devicesListPage.DeviceChanged -= ReloadTrips;
                PageBeingDestroyed();
            }

            // The base handler runs after any teardown above, in both branches.
            base.OnDisappearing();
        }

        private void ListViewHeader_Tapped(object sender, EventArgs e)
        {
            // The sheet lists the group keys. The chosen key is matched with Single, which throws
            // unless exactly one group has it, and the list then scrolls without animation to that
            // group's first trip, centred.
            DialogService.ActionSheet(DialogHelper.CreateConfig(AppResources.SelectDate, ViewModel.LogObjectsGrouped.Select(x => x.Key), key =>
            {
                var item = TripsListView.ItemsSource.OfType<DrivingBookGroup<string,DrivingBookItem>>().Single(x => x.Key == key);
                TripsListView.ScrollTo(item.First(), item, ScrollToPosition.Center, false);
            }));
        }
    }
}
