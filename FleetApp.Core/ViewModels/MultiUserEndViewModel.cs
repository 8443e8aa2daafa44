/*
 * Collects the details for ending a multi-user trip: a note, a refuel date, litres and price, all
 * bound through change-notifying properties. StopTrip sends them with the trip's start and stop
 * times to MultiUserService.EndTrip and replaces MultiUserDevice with the result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;
using FleetApp.Sdk.Dto.Objects;

namespace FleetApp.Core.ViewModels
{
    public class MultiUserEndViewModel : BaseMultiUserViewModel
    {
        private string _note;
        private DateTime _refueledGasDate;
        private string _liter;
        private string _price;
        public MultiUserEndViewModel(IAuthenticationService userService, IMultiUserService multiUserService) : base(userService, multiUserService)
        {
            // The refuel date starts at the trip's stop date as read during construction.
            RefueledGasDate = StopDate;
            PageTitle = "PageMultiUserEndName";
        }

        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChanged(nameof(Note));
            }
        }

        public string RefueledGasDateString
        {
            // A fixed day-month-year pattern with dashes, unlike the settings-based formats used
            // on other pages.
            get { return RefueledGasDate.ToString("dd-MM-yyyy"); }
        }

        public DateTime RefueledGasDate
        {
            get { return _refueledGasDate; }
            set
            {
                _refueledGasDate = value;
                OnPropertyChanged(nameof(RefueledGasDate));
                // The string form is notified too, so a label bound to it refreshes when the date
                // changes.
                OnPropertyChanged(nameof(RefueledGasDateString));
            }
        }

        public string Liter
        {
            get { return _liter; }
            set
            {
                _liter = value;
                OnPropertyChanged(nameof(Liter));
            }
        }

        public string Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged(nameof(Price));
            }
        }

        /// <summary>
        /// The refuel date is sent only when Liter or Price holds text; otherwise null goes out.
        /// Liter is parsed with the invariant culture and only a decimal point allowed, so "12,5"
        /// or "-3" gives 0 litres. Price is passed on as entered text. Since TryTask's result
        /// replaces MultiUserDevice, a failed request can leave it null.
        /// </summary>
        public async Task StopTrip()
        {
            // Without a module id, no end request is sent.
            if (!MultiUserDevice.ModuleId.HasValue)
                return;
            // The trip ends now, not when this page was built.
            StopDate = DateTime.Now;
            // Litres go out whole, so "12.5" is sent as 13.
            MultiUserDevice = await TryTask(async () => await MultiUserService.EndTrip(MultiUserDevice.ModuleId.Value, StartDate.ToEpochSeconds(), StopDate.ToEpochSeconds(),
                Note, string.IsNullOrEmpty(Liter + Price) ? null : (int?)RefueledGasDate.ToEpochSeconds(), decimal.TryParse(Liter, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var liters) ? (int)Math.Round(liters, MidpointRounding.AwayFromZero) : 0, Price));
        }
    }
}
