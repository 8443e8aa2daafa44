/*
 * Shows the app settings and writes each choice into the view model, mostly through action sheets
 * built from enum values. The page is tied to a devices list page. That page's DeviceChanged event
 * fills in the default device shown here. The view model's TriggerDeviceChange is forwarded to the
 * menu's Master page. Both handlers are attached in the constructor and detached in
 * OnDisappearing, which also calls PageBeingDestroyed.
 */
using System;
using System.Globalization;
using FleetApp.Core.Interfaces;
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
    public partial class SettingsPage : ContentPageExtended<SettingsViewModel>
    {
        private DevicesListPage DevicesListPage { get; }

        public SettingsPage(DevicesListPage devicesListPage)
        {
            InitializeComponent();
            // The view model comes from the base class, so bindings resolve against it once the
            // XAML has been loaded.
            BindingContext = ViewModel;
            this.DevicesListPage = devicesListPage;
            this.DevicesListPage.DeviceChanged += this.DevicePageDeviceChanged;
            // Casts the menu's Master to DevicesListPage, so any other Master type throws
            // InvalidCastException here and again in OnDisappearing.
            ViewModel.TriggerDeviceChange += ((DevicesListPage) App.MenuMaster.Master).TriggerDevicesChanged;
            this.DevicesListPage.SetDevicesButtonVisibility(true);
            App.MenuMaster.ToolbarItemsVisible = false;
        }



        private void MapType_OnTapped(object sender, EventArgs e)
        {
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<Xamarin.Forms.Maps.MapType>(item=> { ViewModel.MapType = item; }));
        }

        private void DeviceFocus_OnTapped(object sender, EventArgs e)
        {
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<MapFocusBehavior>(item => { ViewModel.MapFocus = item; }));
        }

        private void DefaultPage_OnTapped(object sender, EventArgs e)
        {
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<StartupPage>(item => { ViewModel.StartupPage = item; }));
        }

        private void SingleHandMode_OnTapped(object sender, EventArgs e)
        {
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<HandlingMode>(item => { ViewModel.HandlingMode = item; }));
        }

        private void PinAppearance_OnTapped(object sender, EventArgs e)
        {
            // Passes null when speed is available; otherwise passes an array with the Speed
            // member's name as the second argument.
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<PinAppearance>(item => { ViewModel.MapPinAppearance = item; }, ViewModel.SpeedAvailable ? null : new []{PinAppearance.Speed.ToString()}));
        }

        private void Language_OnTapped(object sender, EventArgs e)
        {
            // Unlike the other pickers, this call also passes null and false after the callback.
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<Language>(item =>
            {
                ViewModel.Language = item;
                // Reads LanguageString only after Language has been assigned, so the culture is
                // built from the new choice rather than the old one.
                var culture = new CultureInfo(ViewModel.LanguageString);
                AppResources.Culture = culture; // set the RESX for resource localization
                DependencyService.Get<ILocalize>().SetLocale(culture); // set the Thread for locale-aware methods
            },null,false));
        }


        private void DevicePageDeviceChanged(object sender, DeviceObject e)
        {
            // If a null device arrives, the default device alias is cleared instead of throwing.
            ViewModel.DefaultDevice = e?.Alias;
        }

        private void DefaultDevice_OnTapped(object sender, EventArgs e)
        {          
            // No dialog here: the drawer is opened, and the selection made there comes back
            // through DevicePageDeviceChanged.
            App.MenuMaster.OpenDrawer();
        }
        protected override void OnDisappearing()
        {
            App.MenuMaster.ToolbarItemsVisible = false;
            // These removals must mirror the constructor's subscriptions, or the handlers stay
            // attached.
            this.DevicesListPage.DeviceChanged -= this.DevicePageDeviceChanged;
            ViewModel.TriggerDeviceChange -= ((DevicesListPage) App.MenuMaster.Master).TriggerDevicesChanged;
            PageBeingDestroyed();
            base.OnDisappearing();
        }

        private async void Reset_OnTapped(object sender, EventArgs e)
        {            
            // Cancelling the confirmation leaves every setting unchanged.
            if(!await DialogService.ConfirmAsync(AppResources.DialogResetValues, AppResources.DialogResetTitle))
                return;
            // Language and Dateformat are not touched by the reset.
            ViewModel.RememberMe = true;
            ViewModel.AutoStartTimer = true;
            ViewModel.DefaultDevice = null;
            ViewModel.MapFocus = MapFocusBehavior.FirstDevice;
            ViewModel.SliderInterval = 30;
            ViewModel.MapType = Xamarin.Forms.Maps.MapType.Street;
            ViewModel.HandlingMode = HandlingMode.Right;
            ViewModel.StartupPage= StartupPage.Default;
            ViewModel.MapPinAppearance= PinAppearance.Default;
        }

        private void Dateformat_OnTapped(object sender, EventArgs e)
        {
            DialogService.ActionSheet(DialogHelper.CreateConfigFromEnum<DateFormat>(item => { ViewModel.Dateformat = item; }));
        }
    }
}
