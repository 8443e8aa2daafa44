/*
 * Code-behind for a page bound to its ViewModel: the view model's timer runs only while the page
 * is on screen, and logout awaits the view model before swapping pages.
 */
using System;
using FleetApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiUserInfoPage
    {
        public MultiUserInfoPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }
        
        async void LogoutButton_Clicked(object sender, EventArgs e)
        {           
            await ViewModel.LogOut();
            // Runs only after LogOut completes, so the Login page never shows while logout is
            // still pending.
            Application.Current.MainPage = new Login();
        }

        protected override void OnAppearing()
        {
            ViewModel.StartTimer();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ViewModel.StopTimer();
            base.OnDisappearing();
        }
    }
}
