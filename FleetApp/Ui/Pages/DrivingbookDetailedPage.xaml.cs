/*
 * Shows one driving-book entry for editing, bound to a new DrivingBookItem built from the item
 * passed in. The trip type is picked from an action sheet built from the TripType enum, leaving
 * out the given options. On save, the page hands the bound item to the caller-supplied action. The
 * menu toolbar is hidden while the page exists and shown again when it disappears.
 */
using System;
using System.Threading.Tasks;
using FleetApp.Extensions;
using FleetApp.Core.Models;
using FleetApp.Sdk.Enums;
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using FleetApp.Ui.Pages;
using FleetApp.Ui.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrivingBookDetailedPage : ContentPageExtended<DrivingBookDetailedViewModel>
    {
        #region private
        private readonly Func<DrivingBookItem, Task> _action;
        private readonly string[] _optionsToExclude;

        /// <summary>
        /// A direct cast, so it throws if BindingContext is ever set to anything other than a
        /// DrivingBookItem.
        /// </summary>
        private DrivingBookItem Item => (DrivingBookItem) BindingContext;
        #endregion
        public DrivingBookDetailedPage (Func<DrivingBookItem, Task> action,DrivingBookItem drivingBookItem, string[] optionsToExclude)
		{
			InitializeComponent();

            //Settings
            _action = action;
		    _optionsToExclude = optionsToExclude;
            // The tap handlers and the save action work on this new instance, not on the object
            // the caller passed.
            BindingContext = new DrivingBookItem(drivingBookItem);

            App.MenuMaster.ToolbarItemsVisible = false;
        }

        protected override void OnDisappearing()
        {
            // Undoes the hiding done in the constructor.
            App.MenuMaster.ToolbarItemsVisible = true;
            PageBeingDestroyed();
            base.OnDisappearing();
        }

        #region Events

        private void LblTripType_OnTapped(object sender, EventArgs e)
        {
            var lbl = sender as Label;
            if (lbl == null) return;

            // If the label's context is not a DrivingBookItem, the sheet still opens, but the
            // choice is ignored.
            var driverslogItem = lbl.BindingContext as DrivingBookItem;

            DialogService.ActionSheet(
                DialogHelper.CreateConfigFromEnum<TripType>(option =>
                {
                    if (driverslogItem != null)
                        driverslogItem.TripTypeFrom = option;
                }, _optionsToExclude, true));
        }

        private async void LblSave_Tapped(object sender, EventArgs e)
        {
            // Notes over 200 characters need confirmation; with a count of 230, the message is
            // formatted with 30, the excess.
            if (Item.TripNoteCount > 200)
            {
                var accepted = await DialogService.ConfirmAsync(string.Format(AppResources.ConfirmTripTextLimit, Item.TripNoteCount - 200), AppResources.ConfirmTitleTextLimit);
                if (!accepted) return;
            }

            // The loading indicator closes when _action finishes or throws; an error shows as an
            // alert, and the success message only if it finished without throwing.
            bool saved;
            using (DialogService.Loading(AppResources.LoadingUpdateTrip))
            {
                saved = await TryTask(async () => { await _action(Item); return true; });
            }

            if (saved)
                DialogShowSuccess(AppResources.SavedPrompt);
        }
        #endregion
    }
}
