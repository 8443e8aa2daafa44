/*
 * Shows the app's main menu, where each tapped item plays a short press animation and then opens a
 * page or logs out. Every opened page gets the same DevicesListPage instance that this menu was
 * built with. The base page's Navigating flag blocks a second tap while one is still being
 * handled. History and the driving book first check the user's rights and may ask for consent
 * before opening.
 */
using System;
using System.Threading.Tasks;
using FleetApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPageExtended<MenuViewModel>
    {
        /// <summary>
        /// This shared instance is handed to every page opened from this menu.
        /// </summary>
        private readonly DevicesListPage _devicesListPage;

        public Menu(DevicesListPage devicesListPage)
        {
            InitializeComponent();

            // ViewModel comes from the ContentPageExtended base, so XAML bindings resolve against
            // MenuViewModel.
            BindingContext = ViewModel;
            _devicesListPage = devicesListPage;

            NavigationPage.SetHasNavigationBar(this, false);
        }

        private async void History_OnTapped(object sender, EventArgs e)
        {
            await TryNavigateAsync(sender, async () =>
            {
                if (ViewModel.HasPermission(Sdk.Enums.Rights.History))
                {
                    // Starts true so users without ConfirmHistoryDriverslog skip the prompt; logged access needs
                    // consent, and declining stays on the menu.
                    var confirmSharePosition = true;
                    if (ViewModel.HasPermission(Sdk.Enums.Rights.ConfirmHistoryDriverslog))
                    {
                        confirmSharePosition = await DialogService.ConfirmAsync(Languages.AppResources.LoggingEnabledPrompt, Languages.AppResources.Confirm);
                    }
                    if (confirmSharePosition)
                    {
                        await Navigation.PushAsync(new HistoryPositionPage(_devicesListPage));
                    }
                }
                else
                {
                    // Users without the History right get an alert and stay on the menu.
                    DialogService.Alert(Languages.AppResources.FeatureDisabledDialog);
                }
            });
        }

        private async void CurrentPosition_OnTapped(object sender, EventArgs e)
        {
            // Opens without any rights check, unlike History and the driving book.
            await TryNavigateAsync(sender, async () =>
            {
                await Navigation.PushAsync(new LatestPositionMaps(_devicesListPage));
            });
        }

        private async void Settings_OnTapped(object sender, EventArgs e)
        {
            await TryNavigateAsync(sender, async () =>
            {
                await Navigation.PushAsync(new SettingsPage(_devicesListPage));
            });
        }

        private async void Logout_OnTapped(object sender, EventArgs e)
        {
            // Logout does its own guarding instead of using TryNavigateAsync, because it swaps the
            // root page instead of pushing one.
            if (Navigating)
            {
                return;
            }

            Navigating = true;

            await SimulateButtonAnimation(sender);
            await ViewModel.Deauthenticate();
            
            // The flag is cleared before the root page is replaced, since this page leaves the
            // visible stack afterwards.
            Navigating = false;

            Application.Current.MainPage = new Login();
        }

        private async void DrivingBook_OnTapped(object sender, EventArgs e)
        {
            await TryNavigateAsync(sender, async () =>
            {
                if (ViewModel.HasPermission(Sdk.Enums.Rights.Driverslog))
                {
                    // Works like History but checks the Driverslog right; the same
                    // ConfirmHistoryDriverslog right decides whether the consent prompt appears.
                    var confirmLogRequest = true;
                    if (ViewModel.HasPermission(Sdk.Enums.Rights.ConfirmHistoryDriverslog))
                    {
                        confirmLogRequest = await DialogService.ConfirmAsync(Languages.AppResources.LoggingEnabledPrompt, Languages.AppResources.Confirm);
                    }
                    if (confirmLogRequest)
                    {
                        await Navigation.PushAsync(new DrivingBookPage(_devicesListPage));
                    }
                }
                else
                {
                    DialogService.Alert(Languages.AppResources.FeatureDisabledDialog);
                }
            });
        }

        /// <summary>
        /// Sets Navigating before the animation and clears it only after pushPage finishes, so taps
        /// during the animation or the page push are dropped.
        /// </summary>
        private async Task TryNavigateAsync(object sender, Func<Task> pushPage)
        {
            if (Navigating)
            {
                return;
            }

            Navigating = true;
            await SimulateButtonAnimation(sender);
            await pushPage();
            Navigating = false;
        }

        private static async Task SimulateButtonAnimation(object sender)
        {
            // Only Image senders are animated; other senders go straight to navigation.
            if (sender is Image img)
            {
                // Shrinks to 90% and back with a 60 ms pause, about 160 ms in total.
                await img.ScaleTo(0.9, 50, Easing.Linear);
                await Task.Delay(60);
                await img.ScaleTo(1, 50, Easing.Linear);
            }
        }

        protected override void OnDisappearing()
        {
            // PageBeingDestroyed runs before the framework's own OnDisappearing handling.
            PageBeingDestroyed();
            base.OnDisappearing();
        }
    }
}
