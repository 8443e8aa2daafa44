/*
 * Holds the shared-vehicle screen state for the signed-in account. The constructor reads the
 * account once, taking its display name, its running trip, and a start time from that trip or from
 * now. TaskTimer keeps moving either the start or the stop time to the current time each second.
 * The date setters raise change events for their formatted strings as well. Starting and ending
 * trips go through MultiUserService, which also saves the trip on the account.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Sdk.Dto.Objects;

namespace FleetApp.Core.ViewModels
{
    /// <summary>
    /// The shared-vehicle state: the account's running trip and its start and stop times.
    /// </summary>
    public abstract class BaseMultiUserViewModel : BaseViewModel
    {
        /// <summary>
        /// Day, month and year, then a 24-hour time down to the second.
        /// </summary>
        private const string DateFormat = "dd-MM-yyyy HH:mm:ss";
        private readonly IAuthenticationService _authService;
        private MultiUserObject _multiUserDevice;
        private DateTime _startDate;
        private DateTime _stopDate;
        private string _vehicleId;

        protected BaseMultiUserViewModel(IAuthenticationService authService, IMultiUserService multiUserService)
        {
            _authService = authService;
            MultiUserService = multiUserService;
            // The display name wins. Username is used only when Name is null; an empty Name is
            // kept.
            Username = authService.LoggedOnAccount?.Name ?? authService.LoggedOnAccount?.Username;
            // A snapshot taken at construction; later changes to the account's trip are not seen
            // here unless this property is set again.
            MultiUserDevice = authService.LoggedOnAccount?.MultiUser;
            // A running trip keeps the start the service holds, in epoch seconds.
            StartDate = HasDevice && long.TryParse(MultiUserDevice.StartTimeStamp, out var start)
                ? DateTimeOffset.FromUnixTimeSeconds(start).LocalDateTime
                : DateTime.Now;
            // The stop time starts at now. During a trip, TaskTimer with moveStartDate false keeps
            // it current.
            StopDate = DateTime.Now;
        }

        public IMultiUserService MultiUserService { get; }

        public string Username { get; }

        /// <summary>
        /// A found or running vehicle also shows its alias as the vehicle id.
        /// </summary>
        public MultiUserObject MultiUserDevice
        {
            get { return _multiUserDevice; }
            set
            {
                _multiUserDevice = value;
                // A null device, or one with no module or alias, leaves VehicleId as it was, so
                // the last id stays shown.
                if (value?.ModuleId != null && !string.IsNullOrEmpty(value.Alias))
                    VehicleId = value.Alias;
                OnPropertyChanged("MultiUserDevice");
                OnPropertyChanged("HasDevice");
                OnPropertyChanged("HasNoDevice");
            }
        }

        /// <summary>
        /// True when the trip or found device has a ModuleId.
        /// </summary>
        public bool HasDevice => MultiUserDevice?.ModuleId != null;

        public bool HasNoDevice => !HasDevice;

        public string VehicleId
        {
            get { return _vehicleId; }
            set
            {
                _vehicleId = value;
                OnPropertyChanged("VehicleId");
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
                OnPropertyChanged("StartDateFormatted");
            }
        }

        public DateTime StopDate
        {
            get { return _stopDate; }
            set
            {
                _stopDate = value;
                OnPropertyChanged("StopDate");
                OnPropertyChanged("StopDateFormatted");
            }
        }

        public string StartDateFormatted => StartDate.ToString(DateFormat);

        public string StopDateFormatted => StopDate.ToString(DateFormat);

        /// <summary>
        /// Each second moves the start time (before a trip) or the stop time (during one) to now.
        /// </summary>
        public Task TaskTimer(CancellationToken token, bool moveStartDate)
        {
            // RepeatingTaskHelper waits a second before each tick, so the first move comes one
            // second after the call. The returned task ends quietly when the token is cancelled.
            // The moveStartDate choice is fixed for the whole loop, so switching from start to
            // stop needs a cancel and a new call.
            return RepeatingTaskHelper.Run(() =>
            {
                if (moveStartDate)
                    StartDate = DateTime.Now;
                else
                    StopDate = DateTime.Now;
                return Task.CompletedTask;
            }, TimeSpan.FromSeconds(1), token);
        }

        public async Task LogOut()
        {
            // Only the key and token are cleared, so the saved account keeps its running trip.
            await _authService.Deauthenticate();
        }
    }
}
