/*
 * Builds a master-detail shell whose drawer is a device list and whose detail is a navigation
 * stack rooted at a menu that receives the same list page. A two-way bindable flag adds or removes
 * a toolbar button that opens the drawer, and picking a device closes it again. Each time the page
 * appears, it pushes the startup page chosen in settings onto the detail stack.
 */
using System;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Languages;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;

namespace FleetApp.Ui.Pages
{
    public class MenuMaster : MasterDetailPage
    {
        /// <summary>
        /// Acts only on real transitions: false to true adds one "Devices" item that opens the
        /// drawer, and true to false clears every toolbar item. Setting the same value again adds
        /// no duplicate.
        /// </summary>
        public static readonly BindableProperty ToolbarItemsVisibleProperty = BindableProperty.Create(
            propertyName: "ToolbarItemsVisible",
            returnType: typeof(bool),
            declaringType: typeof(MenuMaster),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanging: (bindable, oldValue, newValue) =>
            {
                // A value that is not a boolean becomes null here, so the handler returns without
                // touching the toolbar.
                var oldVisible = oldValue as bool?;
                var newVisible = newValue as bool?;
                if (oldVisible == null || !newVisible.HasValue)
                {
                    return;
                }

                if (!oldVisible.Value && newVisible.Value)
                {
                    var menuMaster = (MenuMaster)bindable;
                    menuMaster.ToolbarItems.Add(new ToolbarItem
                    {
                        Text = AppResources.Devices,
                        Command = new Command(menuMaster.OpenDrawer)
                    });
                }
                else if (oldVisible.Value && !newVisible.Value)
                {
                    ((MenuMaster) bindable).ToolbarItems.Clear();
                }
            });

        /// <summary>
        /// Read only in OnAppearing, to pick the startup page.
        /// </summary>
        private readonly ISettingsService _settingsService;

        public bool ToolbarItemsVisible
        {
            get { return (bool) GetValue(ToolbarItemsVisibleProperty); }
            set { SetValue(ToolbarItemsVisibleProperty, value); }
        }

        public MenuMaster(ISettingsService settingsService)
        {
            _settingsService = settingsService;
            // This single instance is the drawer and is passed to the menu and to every page
            // pushed at startup.
            var devicesListPage = new DevicesListPage();
            var navigationPage = new NavigationPage(new Menu(devicesListPage) {Title = AppResources.Menu});
            
            Master = devicesListPage;
            IsGestureEnabled = false; // disable swipe to open menu and swipe on map
            Detail = navigationPage;

            // Choosing a device in the list hides the drawer.
            devicesListPage.DeviceChanged += DeviceListPageDeviceChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the start page is pushed again each time this page
            // reappears; Default pushes nothing.
            switch (_settingsService.Settings.StartupPage)
            {
                case StartupPage.History:
                    // The casts rely on the constructor having set Detail to a NavigationPage and
                    // Master to a DevicesListPage.
                    await ((NavigationPage) Detail).PushAsync(new HistoryPositionPage((DevicesListPage) Master));
                    break;
                case StartupPage.Position:
                    await ((NavigationPage) Detail).PushAsync(new LatestPositionMaps((DevicesListPage) Master));
                    break;
                case StartupPage.DriversLog:
                    await ((NavigationPage) Detail).PushAsync(new DrivingBookPage((DevicesListPage) Master));
                    break;
                case StartupPage.Default:
                    break;
            }
        }

        private void DeviceListPageDeviceChanged(object sender, DeviceObject e)
        {
            CloseDrawer();
        }

        /// <summary>
        /// Pushes onto the detail stack; callers cannot await completion because the method returns
        /// void.
        /// </summary>
        private async void NavigateTo(Page page)
        {
            await ((NavigationPage) Detail).PushAsync(page);
        }

        /// <summary>
        /// With swipe disabled, the toolbar item's command uses this to show the device list.
        /// </summary>
        public void OpenDrawer()
        {
            IsPresented = true;
        }
        public void CloseDrawer()
        {
            IsPresented = false;
        }
    }
}
