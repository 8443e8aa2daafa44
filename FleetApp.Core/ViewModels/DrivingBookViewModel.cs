/*
 * Builds a driving book for one device and a date range: LoadTrips fetches raw start and stop
 * records for SelectedDevice between DateTimeFrom and DateTimeTo, SetDriversLogItems orders them
 * and pairs them into trips through CreateTrips, and the trips are then grouped for display.
 * CreateTrips also sums the distance and driving time of the trips it keeps, and those totals
 * reach the view as formatted strings. UpdateDrivingBookItem sends an edited trip back to the
 * service. SelectedDevice must be set with a non-zero module id before either service call runs;
 * without it LoadTrips only resets the title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;

namespace FleetApp.Core.ViewModels
{
    public class DrivingBookViewModel : BaseViewModel
    {
        private readonly IDrivingBookService _drivingBookService;
        private readonly ISettingsService _settingsService;
        private readonly IAuthenticationService _authService;
        private DateTime _dateTimeFrom;
        private DateTime _dateTimeTo;
        private ObservableCollection<DrivingBookItem> _driversLogCollection;
        private ObservableCollection<DrivingBookGroup<string, DrivingBookItem>> _logObjectsGrouped;
        private TimeSpan _timeTotal;
        private double _distanceTotal;
        private bool _multiUser;

        public DrivingBookViewModel(
            IDrivingBookService drivingBookService,
            ISettingsService settingsService,
            IAuthenticationService authService)
        {
            _drivingBookService = drivingBookService;
            _authService = authService;
            _settingsService = settingsService;
            DateTimeFrom = DateTime.Today;
            // The range starts as today 00:00:00 and ends at 23:59:59, since 86399 seconds is one
            // day less one second.
            DateTimeTo = DateTime.Today.AddSeconds(86399);
            ResetPageTitle();
        }

        public string DateFromFormatted
        {
            // The date format follows the user's setting: month as letters or as numbers.
            get { return DateTimeFrom.ToString(_settingsService.Settings.Dateformat == DateFormat.MonthAsLetters ? TimeHelper.DateFormatMonthsName : TimeHelper.DateFormatMonthNumbers); }
        }

        public string GetDefaultDevice()
        {
            return _settingsService.Settings.DefaultDevice;
        }

        public bool CheckPermission(Rights roleToMatch)
        {
            return _authService.HasPermission(roleToMatch);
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
            get { return DateTimeTo.ToString(_settingsService.Settings.Dateformat == DateFormat.MonthAsLetters ? TimeHelper.DateFormatMonthsName : TimeHelper.DateFormatMonthNumbers); }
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

        public string TimeTotalString
        {
            get
            {
                return TimeTotal.ToString(TimeHelper.DateFormatDrivingBook);
            }
        }

        /// <summary>
        /// The "0.#" pattern drops a zero tenth: 12.0 shows as "12 km" and 12.34 as "12.3 km".
        /// </summary>
        public string DistanceTotalString
        {
            get
            {
                // One decimal, as the trips are read: a sum of tenths in doubles can end in ...99997.
                return string.Format("{0:0.#} km", DistanceTotal);
            }
        }

        public bool ItemsEmpty
        {
            get
            {
                // True before any load, while the grouped list is still null, and when a load
                // produced no groups.
                return _logObjectsGrouped == null || !_logObjectsGrouped.Any();
            }
        }

        /// <summary>
        /// Setting a total raises only the string property the view binds to, not TimeTotal itself.
        /// </summary>
        public TimeSpan TimeTotal
        {
            get { return _timeTotal; }
            set
            {
                _timeTotal = value;
                OnPropertyChanged("TimeTotalString");
            }
        }

        public double DistanceTotal
        {
            get { return _distanceTotal; }
            set
            {
                _distanceTotal = value;
                OnPropertyChanged("DistanceTotalString");
            }
        }

        public DeviceObject SelectedDevice { get; set; }

        public async Task LoadTrips()
        {
            // A missing device or module id 0 means nothing to fetch; the title goes back to the
            // page name.
            if (SelectedDevice == null || SelectedDevice.ModuleId == 0)
            {
                ResetPageTitle();
                return;
            }
            // The title becomes the device alias; an empty alias leaves the current title as it
            // was.
            if (!string.IsNullOrEmpty(SelectedDevice?.Alias))
                PageTitle = SelectedDevice.Alias;
            await TryTask(async () =>
            {
                // Both ends of the range go to the service as strings of their ToEpochSeconds
                // values.
                var items =
                    (await
                        _drivingBookService.GetDrivingBook(SelectedDevice.ModuleId,
                            DateTimeFrom.ToEpochSeconds().ToString(),
                            DateTimeTo.ToEpochSeconds().ToString())).DriversLogList;
                SetDriversLogItems(items);
            });
        }

        public async Task UpdateDrivingBookItem(DrivingBookItem item)
        {
            if (SelectedDevice == null || SelectedDevice.ModuleId == 0)
                return;
            // The edited trip is identified by its record id and its from and to times, sent the
            // same way as the load range, along with its note as TripNoteWithSpaces gives it and
            // its trip type.
            await TryTask(async () => await _drivingBookService.UpdateDrivingBookItem(SelectedDevice.ModuleId, item.TimestampFrom.ToEpochSeconds().ToString(), item.TimestampTo.ToEpochSeconds().ToString(), item.RecId, item.TripNoteWithSpaces, item.TripTypeFrom));
        }
        public void SetDriversLogItems(IList<DrivingBookObject> logObjects)
        {
            // Records are sorted by time first because CreateTrips pairs each Stop with the latest
            // Start before it.
            DriversLogCollection = CreateTrips(logObjects.OrderBy(x => x.TimeAsDateTime));
            // Trips are ordered by start time before grouping so each group lists its trips in
            // time order; GroupBy keeps groups in the order their NameSort key first appears.
            var groups =
                DriversLogCollection.OrderBy(logObject => logObject.TimestampFrom)
                    .GroupBy(logObject => logObject.NameSort)
                    .Select(logObjectsGroup => new DrivingBookGroup<string, DrivingBookItem>(logObjectsGroup.Key, logObjectsGroup));
            LogObjectsGrouped = new ObservableCollection<DrivingBookGroup<string, DrivingBookItem>>(groups);
        }

        /// <summary>
        /// Walks the records once as a small state machine: a Start remembers its id, time,
        /// address, mileage, type and note, replacing any earlier unmatched Start, and the next
        /// Stop closes that trip. Stops with no open Start, including a second Stop in a row, are
        /// skipped. The totals it assigns cover only the trips it adds.
        /// </summary>
        private ObservableCollection<DrivingBookItem> CreateTrips(IEnumerable<DrivingBookObject> logObjects)
        {
            double totalDistance = 0;
            var totalTime = new TimeSpan();

            var items = new ObservableCollection<DrivingBookItem>();
            var openTrip = TripAction.Idle;
            DateTime startTime = DateTime.MinValue;
            string startAddress = null;
            int recId = 0;
            double startMileage = 0;
            TripType tripType = 0;
            string tripNote = string.Empty;
            // Stop time of the previous closed trip, used for the parking time before the next
            // one; null until the first trip closes.
            DateTime? lastStop = null;

            foreach (var log in logObjects)
            {
                switch (log.Type)
                {
                    case TripAction.Start:
                        recId = log.RecId;
                        startTime = log.TimeAsDateTime.ToLocalTime();
                        startAddress = log.Address;
                        startMileage = log.Mileage;
                        tripType = log.TripType;
                        tripNote = log.TripNote;
                        openTrip = TripAction.Start;
                        break;
                    case TripAction.Stop:
                        // continue moves on to the next record, so a Stop with no open Start
                        // produces nothing.
                        if (openTrip != TripAction.Start)
                            continue;

                        var stopTime = log.TimeAsDateTime.ToLocalTime();
                        var stopAddress = log.Address;
                        var stopMileage = log.Mileage;
                        openTrip = TripAction.Stop;
                        // This is stop minus start; the time total adds up the same values.
                        var tripTimeSpan = stopTime.Subtract(startTime);
                        TimeSpan? parkTime =
                            lastStop.HasValue ? (TimeSpan?)startTime.Subtract(lastStop.Value) : null;
                        // lastStop is updated before the length filter, so a hidden zero-length
                        // trip still ends the parking interval measured for the next trip.
                        lastStop = stopTime;
                        // Mileage differences are divided by 10: start 12345 and stop 12400 give
                        // 5.5.
                        var tripDistance = (stopMileage - startMileage) / 10;
                        // With ShowZeroLengthTrip every closed trip is kept and counted whatever
                        // its distance; otherwise only trips with a positive distance are kept and
                        // added to the totals.
                        if (_settingsService.Settings.ShowZeroLengthTrip)
                        {
                            items.Add(
                                new DrivingBookItem(startTime.ToLocalTime(), startAddress, recId, stopTime.ToLocalTime(),
                                    stopAddress,
                                    tripTimeSpan,
                                    tripDistance, tripType, tripNote, parkTime) { ParkTimeEnabled = _settingsService.Settings.ParkingTimeEnabled });
                            totalDistance += tripDistance;
                            totalTime += tripTimeSpan;
                        }
                        else if(tripDistance > 0)
                        {
                            items.Add(
                                new DrivingBookItem(startTime.ToLocalTime(), startAddress, recId, stopTime.ToLocalTime(),
                                    stopAddress,
                                    tripTimeSpan,
                                    tripDistance, tripType, tripNote, parkTime) { ParkTimeEnabled = _settingsService.Settings.ParkingTimeEnabled });
                            totalDistance += tripDistance;
                            totalTime += tripTimeSpan;
                        }
                        break;
                }
            }
            // Assigning the totals after the loop raises one change event each for the two
            // formatted strings.
            DistanceTotal = totalDistance;
            TimeTotal = totalTime;
            return items;
        }

        public ObservableCollection<DrivingBookGroup<string, DrivingBookItem>> LogObjectsGrouped
        {
            get { return _logObjectsGrouped; }
            set
            {
                // A new grouped list also refreshes ItemsEmpty, which reads it.
                _logObjectsGrouped = value;
                OnPropertyChanged("LogObjectsGrouped");
                OnPropertyChanged("ItemsEmpty");
            }
        }

        public ObservableCollection<DrivingBookItem> DriversLogCollection
        {
            get { return _driversLogCollection; }
            set
            {
                _driversLogCollection = value;
                OnPropertyChanged("DriversLogCollection");
            }
        }

        /// <summary>
        /// Setting MultiUser notifies IsNotMultiUser as well, since that is its negation.
        /// </summary>
        public bool MultiUser
        {
            get { return _multiUser; }
            set
            {
                _multiUser = value;
                OnPropertyChanged("MultiUser");
                OnPropertyChanged("IsNotMultiUser");
            }
        }

        public bool IsNotMultiUser
        {
            get { return !MultiUser; }
        }

        public void ResetPageTitle()
        {
            PageTitle = "PageDriverslogName";
        }
    }
}
