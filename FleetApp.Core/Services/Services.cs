/*
 * Wraps the SDK APIs for the view models. AuthenticationService holds the signed-in account. After
 * each change to it, it writes the account through Storage and then raises AuthChanged.
 * MultiUserService writes each started or stopped trip into that same account and saves it, so a
 * trip must start after a sign-in or a restore to be kept. At startup Config reads the saved
 * account and settings files, hands the account to the authentication service to restore, and
 * swaps in the settings that SettingsService serves.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;
using FleetApp.Sdk.Interfaces;
using FleetApp.Sdk.Parameters;

namespace FleetApp.Core.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IAuthenticationApi _api;

        public AuthenticationService(IAuthenticationApi api)
        {
            _api = api;
        }

        public AccountModel LoggedOnAccount { get; private set; }

        public event EventHandler<AccountModel> AuthChanged;

        public async Task Authenticate(string company, string username, string password, bool rememberMe)
        {
            // If the call throws, the previous account stays, nothing is saved and no event is
            // raised.
            var dto = await _api.Authenticate(new AuthenticationParams(company, username, password));
            LoggedOnAccount = new AccountModel
            {
                Company = company,
                Username = username,
                Password = password,
                RememberMe = rememberMe,
                Name = dto.Name,
                ApiKey = dto.ApiKey,
                AuthToken = dto.AuthToken,
                Rights = RightsHelper.ParseRights(dto.Rights),
                MultiUser = dto.MultiUser
            };
            // Storage drops the password from the saved copy unless RememberMe is set;
            // LoggedOnAccount keeps it in memory.
            Storage.SaveAccount(LoggedOnAccount);
            AuthChanged?.Invoke(this, LoggedOnAccount);
        }

        public bool TokenIsValid(string token, string company, string username, string password)
        {
            // Null parts or an empty token fail at once. An empty company, username or password
            // still goes on to the comparison.
            if (string.IsNullOrEmpty(token) || company == null || username == null || password == null)
                return false;
            // The API builds a token from these credentials, and it must equal the given one as an
            // ordinal string match.
            return _api.CreateToken(new AuthenticationParams(company, username, password)) == token;
        }

        /// <summary>
        /// Takes a saved account back without a login call; its key and token go with later calls.
        /// </summary>
        public async Task RestoreFromAccount(AccountModel account)
        {
            // This is set before the API call, so if that call throws the account is still held in
            // memory, but it is not saved again and no event is raised.
            LoggedOnAccount = account;
            await _api.Authenticate(account.ApiKey, account.AuthToken);
            Storage.SaveAccount(account);
            AuthChanged?.Invoke(this, account);
        }

        /// <summary>
        /// Both key and token must be non-empty. After Deauthenticate both are null, so this
        /// returns false.
        /// </summary>
        public bool AccountIsValid()
        {
            return !string.IsNullOrEmpty(LoggedOnAccount?.ApiKey) && !string.IsNullOrEmpty(LoggedOnAccount.AuthToken);
        }

        public bool HasPermission(Rights rights)
        {
            // False when no one is signed in or the account has no rights list.
            return LoggedOnAccount?.Rights != null && LoggedOnAccount.Rights.Contains(rights);
        }

        /// <summary>
        /// Forgets the key and token; company and username stay to fill the login page.
        /// </summary>
        public async Task Deauthenticate()
        {
            // The API is told first. If it throws, the account keeps its key and token, and
            // nothing is saved.
            await _api.Deauthenticate();
            if (LoggedOnAccount == null)
                return;
            LoggedOnAccount.ApiKey = null;
            LoggedOnAccount.AuthToken = null;
            // The account stays in LoggedOnAccount and on disk, with its running trip, but without
            // credentials, so AccountIsValid now returns false.
            Storage.SaveAccount(LoggedOnAccount);
        }
    }

    public class DeviceService : IDeviceService
    {
        private readonly IDeviceApi _api;

        public DeviceService(IDeviceApi api)
        {
            _api = api;
        }

        public Task<DeviceListDto> GetDevices()
        {
            return _api.GetDevices();
        }
    }

    public class PositionService : IPositionService
    {
        private readonly IPositionApi _api;

        public PositionService(IPositionApi api)
        {
            _api = api;
        }

        public Task<PositionListDto> GetPositions()
        {
            return _api.GetAll();
        }

        public Task<PositionDto> GetPosition(long moduleId)
        {
            return _api.Get(new PositionParams { ModuleId = moduleId });
        }

        public Task<HistoryListDto> GetPositionHistory(long moduleId, string from, string to)
        {
            return _api.GetHistory(new PositionParams { ModuleId = moduleId, From = from, To = to });
        }
    }

    public class DrivingBookService : IDrivingBookService
    {
        private readonly IDrivingBookApi _api;

        public DrivingBookService(IDrivingBookApi api)
        {
            _api = api;
        }

        public Task<DrivingBookListDto> GetDrivingBook(long moduleId, string from, string to)
        {
            return _api.GetAll(new DrivingBookParams { ModuleId = moduleId, From = from, To = to });
        }

        /// <summary>
        /// The service finds the trip by its record id alone; the type goes as its number.
        /// </summary>
        public Task<DrivingBookDto> UpdateDrivingBookItem(long moduleId, string from, string to, int recId, string tripNote, TripType tripType)
        {
            return _api.UpdateDrivingBookItem(new DrivingBookUpdateParams { RecId = recId, TripNote = tripNote, TripType = ((int)tripType).ToString() });
        }
    }

    /// <summary>
    /// Keeps the signed-in account's running trip in step with the service, so a restart finds it.
    /// </summary>
    public class MultiUserService : IMultiUserService
    {
        private readonly IMultiUserApi _api;
        private readonly IAuthenticationService _authService;

        public MultiUserService(IMultiUserApi api, IAuthenticationService authService)
        {
            _api = api;
            _authService = authService;
        }

        public async Task<MultiUserObject> GetDevice(string search)
        {
            // A search returns the found device only; unlike starting or ending a trip, it does
            // not change the stored account.
            return (await _api.GetDevice(new SearchParams { Search = search })).MultiDevice;
        }

        public async Task<MultiUserObject> RegisterTrip(long moduleId, string alias, string startDate)
        {
            // The MultiStart part of the reply becomes the account's running trip.
            return KeepTrip((await _api.RegisterTrip(new RegisterParams { ModuleId = moduleId, Alias = alias, StartDate = startDate })).MultiStart);
        }

        public async Task<MultiUserObject> EndTrip(long moduleId, int startTimestamp, int stopTimestamp, string note, int? date, int liter, string price)
        {
            var endParams = new EndParams { ModuleId = moduleId, StartTimestamp = startTimestamp, StopTimestamp = stopTimestamp, Note = note, Date = date, Liter = liter, Price = price };
            // Whatever the stop reply holds replaces the stored trip, so whether a trip still
            // counts as running depends on its ModuleId.
            return KeepTrip((await _api.EndTrip(endParams)).MultiStop);
        }

        /// <summary>
        /// With no signed-in account the trip is still returned, but it is not kept or saved.
        /// </summary>
        private MultiUserObject KeepTrip(MultiUserObject trip)
        {
            var account = _authService.LoggedOnAccount;
            if (account != null)
            {
                account.MultiUser = trip;
                Storage.SaveAccount(account);
            }
            return trip;
        }
    }

    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// The setter lets Config swap in the loaded settings; until then this holds the defaults.
        /// </summary>
        public SettingsModel Settings { get; set; } = new SettingsModel();

        public void Save()
        {
            // Uses the same name that Config's RestoreSettings loads.
            Storage.Save("settings", Settings);
        }
    }

    public class Config : IConfig
    {
        private readonly IAuthenticationService _authService;
        private readonly SettingsService _settingsService;

        public Config(IAuthenticationService authService, SettingsService settingsService)
        {
            _authService = authService;
            _settingsService = settingsService;
        }

        public async Task<bool> RestoreAccount()
        {
            // "account" is the name Storage.SaveAccount writes to.
            var account = Storage.Load<AccountModel>("account");
            if (account == null)
                return false;
            // A signed-out account is restored too, so company and username come back. The method
            // then returns false, because the key and token are empty.
            await _authService.RestoreFromAccount(account);
            return _authService.AccountIsValid();
        }

        public Task RestoreSettings()
        {
            // A missing file gives fresh defaults. This replaces the object, so anything that read
            // Settings before this call still holds the old one.
            _settingsService.Settings = Storage.Load<SettingsModel>("settings") ?? new SettingsModel();
            return Task.CompletedTask;
        }
    }
}
