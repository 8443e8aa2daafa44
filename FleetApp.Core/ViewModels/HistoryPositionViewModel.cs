/*
 * Loads the position history of the selected device over a date range and hands it to the base
 * class for display, with limits on how many points it will show. The range and its formatted
 * texts work as in the driving book, starting at today 00:00:00 and ending at 23:59:59. Load takes
 * two callbacks from the caller: one that asks whether to show a large set, and one run instead of
 * showing when the set is too large.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Dto.Objects;
using TK.CustomMap;
using Xamarin.Forms;

namespace FleetApp.Core.ViewModels
{
    public sealed class HistoryPositionViewModel : BasePositionViewModel
    {
        private DateTime _dateTimeFrom;
        private DateTime _dateTimeTo;

        public HistoryPositionViewModel(
            IPositionService positionService,
            IAuthenticationService authService,
            ISettingsService settingsService) : base(positionService, authService, settingsService)
        {
            DateTimeFrom = DateTime.Today;
            DateTimeTo = DateTime.Today.AddSeconds(86399);
            ResetPageTitle();
        }

        public async Task Load(Func<Task<bool>> tooManyPinsConfirm, Func<Task> action)
        {
            if (SelectedDevice == null)
            {
                ResetPageTitle();
                return;
            }
            PageTitle = SelectedDevice.Alias;
            var history = await TryTask(async () => await PositionService.GetPositionHistory(SelectedDevice.ModuleId, DateTimeFrom.ToEpochSeconds().ToString(), DateTimeTo.ToEpochSeconds().ToString()));
            // Above 3000 positions the action callback runs and nothing is shown; exactly 3000
            // still goes on to the prompt.
            if (history.Positions.Count > 3000)
            {
                await action();
                return;
            }
            // warn user bout amount of pins if over 500
            var confirmed = history.Positions.Count < 500 || await tooManyPinsConfirm();
            if (confirmed)
                SetItems(history);
        }

        public string DateFromFormatted
        {
            get { return DateTimeFrom.ToString(SettingsService.Settings.Dateformat == Sdk.Enums.DateFormat.MonthAsLetters ? TimeHelper.DateFormatMonthsName : TimeHelper.DateFormatMonthNumbers); }
        }

        public DateTime DateTimeFrom
        {
            get { return _dateTimeFrom; }
            set
            {
                _dateTimeFrom = value;
                OnPropertyChanged("DateTimeFrom");
                OnPropertyChanged("DateFromFormatted");
            }
        }

        public string DateToFormatted
        {
            get { return DateTimeTo.ToString(SettingsService.Settings.Dateformat == Sdk.Enums.DateFormat.MonthAsLetters ? TimeHelper.DateFormatMonthsName : TimeHelper.DateFormatMonthNumbers); }
        }

        public DateTime DateTimeTo
        {
            get { return _dateTimeTo; }
            set
            {
                _dateTimeTo = value;
                OnPropertyChanged("DateTimeTo");
                OnPropertyChanged("DateToFormatted");
            }
        }

        public override void ResetPageTitle()
        {
            PageTitle = "PageHistoryName";
        }
    }
}
