/*
 * Code-behind for ending a multi-user trip: a date entry opens a date-and-time dialog whose choice
 * is written to the view model's RefueledGasDate, and the stop button runs StopTrip under a
 * loading indicator, then returns to the start page if the device has no module id.
 */
using FleetApp.Core.ViewModels;
using FleetApp.Languages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiUserEndPage : ContentPageExtended<MultiUserEndViewModel>
    {
        public MultiUserEndPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        private async void ButtonDate_Focused(object sender, FocusEventArgs e)
        {
            if (sender is Entry entry)
            {
                // Dropping focus at once makes the entry act only as a trigger for the dialog, and
                // lets a later tap raise Focused again.
                entry.Unfocus();
                Unfocus();
            }

            await DialogDateTime(selectedDate =>
                ViewModel.RefueledGasDate = selectedDate, ViewModel.StopDate, AppResources.DateText, AppResources.TimeText);
        }

        private async void ButtonStopTrip_Clicked(object sender, EventArgs e)
        {
            using (DialogService.Loading(AppResources.LoadingStopTrip))
                await TryTask(async () => await ViewModel.StopTrip());

            // This runs after the loading indicator is disposed. Setting MainPage replaces the
            // whole navigation stack, so the user cannot go back to this page.
            if (ViewModel.MultiUserDevice.ModuleId == null)
                Application.Current.MainPage = new NavigationPage(new MultiUserStart());
        }
    }
}
