/*
 * These are the contracts the view models use to reach the back end and the stored settings; each
 * is registered against its implementation in the container. The authentication service holds the
 * signed-in account, which the multi-user trip calls also update.
 */
using System;
using System.Threading.Tasks;
using FleetApp.Core.Models;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;

namespace FleetApp.Core.Interfaces.Services
{
    public interface IAuthenticationService
    {
        /// <summary>
        /// Null until a sign-in or a restore sets it.
        /// </summary>
        AccountModel LoggedOnAccount { get; }

        /// <summary>
        /// Raised with the new account after a sign-in or a restore; signing out does not raise it.
        /// </summary>
        event EventHandler<AccountModel> AuthChanged;

        Task Authenticate(string company, string username, string password, bool rememberMe);

        /// <summary>
        /// True when the token is the one these credentials sign.
        /// </summary>
        bool TokenIsValid(string token, string company, string username, string password);

        Task RestoreFromAccount(AccountModel account);

        bool AccountIsValid();

        bool HasPermission(Rights rights);

        Task Deauthenticate();
    }

    public interface IDeviceService
    {
        Task<DeviceListDto> GetDevices();
    }

    public interface IPositionService
    {
        Task<PositionListDto> GetPositions();

        Task<PositionDto> GetPosition(long moduleId);

        /// <summary>
        /// From and to are passed to the SDK parameters as given; nothing here parses or checks
        /// them.
        /// </summary>
        Task<HistoryListDto> GetPositionHistory(long moduleId, string from, string to);
    }

    public interface IDrivingBookService
    {
        Task<DrivingBookListDto> GetDrivingBook(long moduleId, string from, string to);

        Task<DrivingBookDto> UpdateDrivingBookItem(long moduleId, string from, string to, int recId, string tripNote, TripType tripType);
    }

    public interface IMultiUserService
    {
        Task<MultiUserObject> GetDevice(string search);

        Task<MultiUserObject> RegisterTrip(long moduleId, string alias, string startDate);

        /// <summary>
        /// Date is optional and may be null; the timestamps are epoch seconds like those
        /// ToEpochSeconds makes.
        /// </summary>
        Task<MultiUserObject> EndTrip(long moduleId, int startTimestamp, int stopTimestamp, string note, int? date, int liter, string price);
    }

    public interface ISettingsService
    {
        SettingsModel Settings { get; }

        /// <summary>
        /// Changes to Settings are only written out by this call; without it they are lost at the
        /// next start.
        /// </summary>
        void Save();
    }
}
