/*
 * Code-behind for the login page: the button handler validates input and connectivity,
 * authenticates under a loading dialog, then replaces the app's main page. Multi-user accounts
 * with a remembered module get a resolved navigation page, those without one start a fresh flow,
 * and others get the menu master.
 */
using System;
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FleetApp.Core.Initialization;
using Connectivity.Plugin;
using FleetApp.Core.Services;

namespace FleetApp.Ui.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPageExtended<LoginViewModel>
	{
		public Login()
		{
			InitializeComponent();
			// The page binds to the same view model instance its handlers call.
			BindingContext = ViewModel;
		}

        private void SetPage()
        {
		                
            //Check if company is Multi User
		    if (ViewModel.IsMultiUser())
		    {
                //Check if user remembered Module id
                if (ViewModel.CheckModuleId())
                { 
                    Xamarin.Forms.Application.Current.MainPage =  App.Resolve<MultiUserNavigationPage>();
                }
                else
                {
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new MultiUserStart());
                }
		    }
		    else
		    {
                // SetMenuMaster must run first, because the next line shows whatever MenuMaster
                // then holds.
                App.SetMenuMaster();
		        Xamarin.Forms.Application.Current.MainPage = App.MenuMaster;
            }
        }


        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.IsMissingLoginDetails())
            {
                DialogService.Alert(AppResources.AlertEmptyFields);
                return;
            }
            // Empty fields are reported before connectivity, and either check returns before the
            // loading dialog opens.
            if (!CrossConnectivity.Current.IsConnected)
            {
                DialogService.Alert(AppResources.AlertNoNetwork, AppResources.AlertTitleNoNetwork);
                return;
            }
            using (DialogService.Loading(AppResources.LoadingLogin))
            {
                // SetPage runs only when TryTask returns true; otherwise the main page stays as it
                // is, and the loading dialog closes when the using block ends.
                if (
                    await
                        TryTask(() => ViewModel.Authenticate(), AppResources.TaskErrorAuthenticate,
                            title: AppResources.TaskErrorAuthenticateHeader))
                {
                    SetPage();
                }
            }
        }

        void Entry_Focused(object sender, FocusEventArgs e)
        {
        }
            
        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
        }

        protected override void OnDisappearing()
        {
            PageBeingDestroyed();   
            base.OnDisappearing();
        }

    }
}
