/*
 * Hosts the application. The constructor builds the container through Bootstrapper, and every
 * later static Resolve call reads it, so Resolve works only after an App has been constructed. On
 * start it begins the account restore, waits for the settings, applies the saved locale and shows
 * the login page. When the device is online it then waits for the account restore and, on the main
 * thread, may replace the login page with a multi-user page or the menu page.
 */
using FleetApp.Core.Initialization;
using FleetApp.Core.Interfaces;
using FleetApp.Core.Interfaces.Initialization;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Languages;
using FleetApp.Ui.Pages;
using Acr.UserDialogs;
using Connectivity.Plugin;
using Xamarin.Forms;
using FleetApp.Core.Helpers;
using Autofac.Core;
using System.Globalization;
using FleetApp.Core.ViewModels;

namespace FleetApp
{
    public class App : Application
    {
        /// <summary>
        /// Set in the constructor; it is static so that the static Resolve can reach it.
        /// </summary>
        private static Bootstrapper Root { get; set; }
        
        /// <summary>
        /// Stays null until SetMenuMaster runs.
        /// </summary>
        public static MenuMaster MenuMaster { get; private set; }
        
        public App(IPlatformInitializer platform)
        {
            Root = Bootstrapper.Initialize(platform);
        }

        protected override async void OnStart()
        {
            var dialog = Resolve<IUserDialogs>();
            
            var config = Resolve<IConfig>();
            
            // The account restore is called before the settings are awaited; its task is only
            // waited on below, when the device is connected.
            var restoreAccount = config.RestoreAccount();

            await config.RestoreSettings();
            // The saved language becomes the locale that the block below hands to the resources.
            DependencyService.Get<ILocalize>().SetLocale(new CultureInfo(Resolve<SettingsViewModel>().LanguageString));
            // Only on iOS and Android is the culture read back from the platform service and given
            // to AppResources.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                AppResources.Culture = ci;
                DependencyService.Get<ILocalize>().SetLocale(ci);
            }

            // Made after the locale is set, as the page's texts are read in its language.
            MainPage = new Login();

            if (CrossConnectivity.Current.IsConnected)
            {
                // The continuation runs whether or not the restore failed; reading op.Result
                // rethrows a fault, which is swallowed, so a failed restore counts as not restored
                // and the login page stays.
                await restoreAccount.ContinueWith(op =>
                {
                    var restored = false;

                    try
                    {
                        restored = op.Result;
                    }
                    catch (System.Exception)
                    {
                    }

                    // The page is changed on the main thread because the continuation may run
                    // elsewhere.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if(restored == false)
                            return;

                        var auth = Resolve<IAuthenticationService>();
                        // Without RememberMe the user stays on the login page even though the
                        // account was restored.
                        if (auth.LoggedOnAccount.RememberMe == false)
                            return;

                        // The loading indicator is disposed when this block exits, including
                        // through the early returns.
                        using (dialog.Loading(AppResources.LoadingLogin))
                        {
                            if (auth.LoggedOnAccount.IsMultiUser())
                            {
                                // A multi-user account that passes CheckModuleId goes straight to
                                // the resolved navigation page; otherwise it starts at
                                // MultiUserStart inside a new NavigationPage.
                                if (auth.LoggedOnAccount.CheckModuleId())
                                {
                                    MainPage = Resolve<MultiUserNavigationPage>();
                                    return;
                                }
                                MainPage = new NavigationPage(new MultiUserStart());
                                return;
                            }

                            // MenuMaster must be resolved first, since it is null until then.
                            SetMenuMaster();
                            MainPage = MenuMaster;
                        }
                    });
                });
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public static void SetMenuMaster()
        {
            MenuMaster = Resolve<MenuMaster>();
        }

        /// <summary>
        /// The parameters are passed to the container for this one resolution.
        /// </summary>
        internal static T Resolve<T>(params Parameter[] parameters)
        {
            return Root.Resolve<T>(parameters);
        }
    }

}
