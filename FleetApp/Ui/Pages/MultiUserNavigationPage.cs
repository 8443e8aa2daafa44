/*
 * Builds a three-tab page with a toolbar item that logs out and replaces the app's main page with
 * the login screen. Whenever the driving book tab becomes current, it copies the start date and
 * device module from the info tab's view model, then reloads trips. On disappearing, it disposes
 * each tab's view model.
 */
using System;
using System.Collections.Generic;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.ViewModels;
using Xamarin.Forms;
using FleetApp.Languages;
using FleetApp.Sdk.Dto.Objects;

namespace FleetApp.Ui.Pages
{
    public class MultiUserNavigationPage : TabbedPage
    {
        readonly IAuthenticationService _authService;
        /// <summary>
        /// Tabs are kept by name so the page-change handler can reach the info tab directly.
        /// </summary>
        readonly Dictionary<string, Page> _pages = new Dictionary<string, Page>();

        public MultiUserNavigationPage(IAuthenticationService authService)
        {
            _authService = authService;
            var logOutToolbarItem = new ToolbarItem(AppResources.LogoutText, null, LogOutToolbarItem_Clicked);
            ToolbarItems.Add(logOutToolbarItem);

            _pages.Add("MultiUserInfoPage", new MultiUserInfoPage());
            _pages.Add("MultiUserEndPage", new MultiUserEndPage());
            _pages.Add("DrivingBookPage", new DrivingBookPage());

            foreach (var item in _pages)
            {
                Children.Add(item.Value);
            }

            CurrentPageChanged += MultiUserNavigationPage_CurrentPageChanged;
        }

        async void MultiUserNavigationPage_CurrentPageChanged(object sender, EventArgs e)
        {
            // Any other tab, or a driving book page without a view model, ends the handler here.
            var drivingBookPage = CurrentPage as DrivingBookPage;
            var viewModel = drivingBookPage?.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            var infoPage = _pages["MultiUserInfoPage"] as MultiUserInfoPage;

            var infoViewModel = infoPage?.ViewModel;
            if (infoViewModel == null)
            {
                return;
            }

            viewModel.DateTimeFrom = infoViewModel.StartDate;
            // The trip range runs from the info tab's start date to the moment the tab is shown,
            // and a null module id becomes 0.
            viewModel.DateTimeTo = DateTime.Now;
            viewModel.SelectedDevice = new DeviceObject
            {
                ModuleId = infoViewModel.MultiUserDevice.ModuleId ?? 0
            };

            await viewModel.LoadTrips();
        }

        protected override void OnDisappearing()
        {
            foreach (var item in _pages)
            {
                // Each page's view model is its binding context, released as PageBeingDestroyed does.
                (item.Value.BindingContext as BaseViewModel)?.Dispose();
            }

            base.OnDisappearing();
        }

        private async void LogOutToolbarItem_Clicked()
        {
            await _authService.Deauthenticate();

            // The main page is replaced only after deauthentication has finished.
            Application.Current.MainPage = new Login();
        }
    }
}
