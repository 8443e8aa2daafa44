/*
 * Provides a base page for a view model type. The view model is resolved from the app container
 * when the page is built, and the dialog service is fetched lazily. Async operations are wrapped
 * through OperationHelper for error dialogs. Date, time and alert dialogs are guarded by the
 * DialogShowing flag, so a call made while another dialog is open is ignored.
 */
using Acr.UserDialogs;
using FleetApp.Core.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FleetApp.Ui.Helpers;

namespace FleetApp.Ui.Pages
{
    public class ContentPageExtended<T>   : ContentPage where T : BaseViewModel
    {
        public bool Navigating{get;set;}
        
        public bool DialogShowing { get; set; }

        /// <summary>
        /// Lazy, so the container is queried on first dialog use rather than when the page is
        /// built.
        /// </summary>
        private readonly Lazy<IUserDialogs> _dialogService = new Lazy<IUserDialogs>(() => App.Resolve<IUserDialogs>());

        public IUserDialogs DialogService => _dialogService.Value;

        public T ViewModel { get; }

        public ContentPageExtended()
        {
            // A new T is resolved for each page, so the app's container must already exist.
            this.ViewModel = CreateViewmodel();
        }

        private static T CreateViewmodel()
        {
            return App.Resolve<T>();
        }

        protected async Task<T0> TryTask<T0>(Func<Task<T0>> operation, string forbidden = null, string badRequest = null, string unauthorized = null, string notFound = null,
                                             string defaultMsg = null, string title = null)
        {
            return await OperationHelper.TryTask(this.DialogService, operation, forbidden, badRequest, unauthorized, notFound,
                                          defaultMsg, title);
        }

        /// <summary>
        /// The Task is adapted to the generic overload by returning a placeholder true, so both
        /// overloads share one error handling path; the result is discarded.
        /// </summary>
        protected async Task TryTask(Func<Task> operation, string forbidden = null, string badRequest = null, string unauthorized = null, string notFound = null,
                                             string defaultMsg = null, string title = null)
        {
            await TryTask(async () =>
            {   
                await operation();
                return true;
            }, forbidden, badRequest, unauthorized, notFound,
            defaultMsg, title);
        }
        
        /// <summary>
        /// Returns false when another dialog is open or the date prompt is cancelled, and true
        /// after setDate has been called.
        /// </summary>
        public async Task<bool> DialogDateTime(Action<DateTime> setDate, DateTime dateTime, string dateTitle, string timeTitle)
        {
            if (DialogShowing)
                return false;

            DialogShowing = true;

            var dateResult = await DialogService.DatePromptAsync(new DatePromptConfig{Title = dateTitle, SelectedDate = dateTime});

            if (dateResult.Ok == false)
                return DialogShowing = false;

            // With no time title the time prompt is skipped and the original time of day is kept,
            // so picking 5 March for 1 January 14:30 adds 14:30 to the picked date.
            if (string.IsNullOrEmpty(timeTitle))
            {
                setDate(dateResult.SelectedDate.Add(dateTime.TimeOfDay));
            }
            else
            {
                var result = await DialogService.TimePromptAsync(new TimePromptConfig {Title = timeTitle, SelectedTime = dateTime.TimeOfDay});

                // A cancelled time prompt still applies the picked date with the old time and
                // counts as success.
                if (result.Ok == false)
                {
                    setDate(dateResult.SelectedDate.Add(dateTime.TimeOfDay));
                }
                else
                {
                    setDate(dateResult.SelectedDate.Add(result.SelectedTime));
                }
            }

            DialogShowing = false;

            return true;
        }

        public void DialogShowSuccess(string title)
        {
            if (DialogShowing)
                return;

            // Alert and ShowSuccess are not awaited here, so the flag is cleared as soon as the
            // call returns.
            DialogShowing = true;
            this.DialogService.ShowSuccess(title);
            DialogShowing = false;
        }

        public void DialogAlert(string title)
        {
            if (DialogShowing)
                return;

            DialogShowing = true;
            this.DialogService.Alert(title);
            DialogShowing = false;
        }

        /// <summary>
        /// Nothing in this class calls this; whoever tears the page down must call it to dispose
        /// the view model.
        /// </summary>
        public void PageBeingDestroyed()
        {
            ViewModel?.Dispose();
        }
    }
}
