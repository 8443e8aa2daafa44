/*
 * Lets a user look up a vehicle by ID and start a trip on it, with each step handed to the view
 * model inside a loading dialog and TryTask. Starting a trip moves the app to the navigation page
 * only when a device is found, and logging out returns it to the login page.
 */
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FleetApp.Ui.Converters;
using FleetApp.Core.Initialization;

namespace FleetApp.Ui.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MultiUserStart : ContentPageExtended<MultiUserStartViewModel>
	{
		public MultiUserStart()
		{
			InitializeComponent();
			BindingContext = ViewModel;
		}

		async void SearchButton_Clicked(object sender, EventArgs e)
		{
			// An empty ID stops here, before any loading dialog or search call.
			if (string.IsNullOrEmpty(ViewModel.VehicleId))
			{
				DialogService.Alert(AppResources.AlertMissingId);
				return;
			}
			// The using block closes the loading indicator once the awaited work finishes or
			// throws.
			using (DialogService.Loading(AppResources.LoadingSearchForDevice))
			{
				await TryTask(async () =>
				{
					await ViewModel.GetVehicle();
					if (ViewModel.HasNoDevice)
					{
						DialogService.Alert(AppResources.LoadingErrorSearchForDevice, AppResources.LoadingErrorTitleSearchForDevice);
					}
				});
			}
		}

		async void RegisterButton_Clicked(object sender, EventArgs e)
		{
			using (DialogService.Loading(AppResources.LoadingStartTrip))
			{
				await TryTask(async () =>
				{
					await ViewModel.RegisterTrip();
					// Without a device the user stays on this page.
					if (ViewModel.HasDevice)
					{
						Application.Current.MainPage = App.Resolve<MultiUserNavigationPage>();
					}
				});
			}
		}

		async void ToolbarItem_Clicked(object sender, EventArgs e)
		{
			await ViewModel.LogOut();
			// Replacing MainPage drops this page's navigation stack, so Back cannot return here.
			Application.Current.MainPage = new Login();
		}

		async void GuideButton_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new PlayerPage());
		}
	}
}
