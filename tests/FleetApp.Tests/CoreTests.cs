using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Services;
using FleetApp.Core.ViewModels;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;
using FleetApp.Sdk.Implementations;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the core's own classes and the real SDK against the
    /// stand-in server; saved state goes to a folder of the test's own.
    /// </summary>
    public class CoreTests : IClassFixture<FleetServerFixture>, IDisposable
    {
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "fleetapp-core-" + Guid.NewGuid().ToString("N"));
        private readonly SettingsService _settings = new SettingsService();
        /// <summary>
        /// One settings service per test, so a setting changed partway through a test applies to
        /// every Logbook built after it.
        /// </summary>
        private readonly AuthenticationService _auth = new AuthenticationService(new AuthenticationApi());

        public CoreTests(FleetServerFixture server)
        {
            // The folder is not created here, so Dispose deletes it only when a test actually
            // saved something.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            if (Directory.Exists(_dataHome))
                Directory.Delete(_dataHome, true);
        }

        /// <summary>
        /// All entries fall on the same day, 2026-12-01. Only Start entries are given distinct
        /// recIds in the tests, and a trip takes the RecId of its start. Stops keep the default of
        /// 1.
        /// </summary>
        private static DrivingBookObject Entry(TripAction type, string time, int mileage, int recId = 1)
        {
            return new DrivingBookObject { Type = type, TimeStamp = "2026-12-01 " + time, Mileage = mileage, RecId = recId, Address = type + " " + time, TripType = TripType.Company };
        }

        private DrivingBookViewModel Logbook(params DrivingBookObject[] entries)
        {
            // The entries go in through SetDriversLogItems, so the trips and totals come from the
            // given list.
            var viewModel = new DrivingBookViewModel(new DrivingBookService(new DrivingBookApi()), _settings, _auth);
            viewModel.SetDriversLogItems(entries.ToList());
            return viewModel;
        }

        [Fact]
        public void TripsPairEachStopWithTheLastStartBeforeIt()
        {
            // Tracing the expected result: the 07:00 stop has no start before it and is dropped.
            // The 08:10 start replaces the 08:00 one, giving RecId 2. It pairs with the 09:10 stop
            // for 1135 − 1010 = 125, shown as 12.5 km, so mileage counts tenths of a km. The 09:20
            // stop has no new start and is dropped. One hour shows as 0.01:00, all on one day in
            // one group.
            var viewModel = Logbook(
                Entry(TripAction.Stop, "07:00:00", 900),
                Entry(TripAction.Start, "08:00:00", 1000, 1),
                Entry(TripAction.Start, "08:10:00", 1010, 2),
                Entry(TripAction.Stop, "09:10:00", 1135),
                Entry(TripAction.Stop, "09:20:00", 1200));

            var trip = Assert.Single(viewModel.DriversLogCollection);
            Assert.Equal(2, trip.RecId);
            Assert.Equal(12.5, trip.Distance);
            Assert.Equal("12.5 km", viewModel.DistanceTotalString);
            // Duration() takes the absolute value, so the check holds whichever order Difference
            // subtracts in.
            Assert.Equal(TimeSpan.FromHours(1), trip.Difference.Duration());
            Assert.Equal("0.01:00", viewModel.TimeTotalString);
            Assert.Single(viewModel.LogObjectsGrouped);
        }

        [Fact]
        public void ZeroLengthTripsShowOnlyWithTheSettingAndParkTimeCountsFromTheLastStop()
        {
            // The three trips cover 100, 0 and 50 tenths of a km. The middle one is zero length.
            var entries = new[]
            {
                Entry(TripAction.Start, "08:00:00", 1000, 1),
                Entry(TripAction.Stop, "08:30:00", 1100),
                Entry(TripAction.Start, "10:00:00", 1100, 2),
                Entry(TripAction.Stop, "10:05:00", 1100),
                Entry(TripAction.Start, "11:00:00", 1100, 3),
                Entry(TripAction.Stop, "11:30:00", 1150)
            };

            var hidden = Logbook(entries);
            Assert.Equal(new[] { 1, 3 }, hidden.DriversLogCollection.Select(x => x.RecId));
            // With the zero trip hidden, trip 3 still counts its parking from the hidden trip's
            // 10:05 stop: 11:00 − 10:05 is 55 minutes. It is not shown while ParkingTimeEnabled is
            // off.
            Assert.Equal(TimeSpan.FromMinutes(55), hidden.DriversLogCollection[1].ParkingTime);
            Assert.False(hidden.DriversLogCollection[1].ShowParkingTime);

            _settings.Settings.ShowZeroLengthTrip = true;
            _settings.Settings.ParkingTimeEnabled = true;
            var shown = Logbook(entries);
            Assert.Equal(new[] { 1, 2, 3 }, shown.DriversLogCollection.Select(x => x.RecId));
            // The first trip has no earlier stop, so it has no parking time. Trip 2 parks from
            // 08:30 to 10:00, shown as 0.01:30. The total is 10 + 0 + 5 = 15 km.
            Assert.Null(shown.DriversLogCollection[0].ParkingTime);
            Assert.Equal("0.01:30", shown.DriversLogCollection[1].ParkingTimeFormatted);
            Assert.True(shown.DriversLogCollection[1].ShowParkingTime);
            Assert.Equal("15 km", shown.DistanceTotalString);
        }

        [Fact]
        public async Task DeviceFilterMatchesAliasOrTrackerIdAndSearchNeedsMoreThanFiveDevices()
        {
            // Loading devices needs a signed-in account. Six devices come back, and search is
            // enabled; with five it is not.
            await _auth.Authenticate("Demo", "fuld", "fuld123", false);
            var viewModel = new DevicesViewModel(new DeviceService(new DeviceApi()), _settings, _auth);
            await viewModel.LoadDevices();
            Assert.Equal(6, viewModel.Devices.Count);
            Assert.True(viewModel.SearchEnabled);

            // Matching is case-insensitive on the alias. With UseTrackerId on, "10010" matches all
            // six tracker ids and alias text no longer matches.
            viewModel.DeviceSearch = "VAREVOGN";
            Assert.Equal(new[] { "Varevogn 1", "Varevogn 2" }, viewModel.VisibleDevices.Select(x => x.Alias));

            viewModel.UseTrackerId = true;
            viewModel.DeviceSearch = "10010";
            Assert.Equal(6, viewModel.VisibleDevices.Count);
            viewModel.DeviceSearch = "Varevogn";
            Assert.Empty(viewModel.VisibleDevices);

            viewModel.Devices = new System.Collections.ObjectModel.ObservableCollection<DeviceObject>(viewModel.Devices.Take(5));
            Assert.False(viewModel.SearchEnabled);
        }

        [Fact]
        public void RightsAreReadFromTheServiceIds()
        {
            // Spaces are trimmed and the original order is kept. The empty item, the unknown 999
            // and the non-number x are skipped. Null gives an empty list.
            Assert.Equal(new List<Rights> { Rights.History, Rights.Speed, Rights.MultiUser }, RightsHelper.ParseRights(" 1, 7,,999,x,43"));
            Assert.Empty(RightsHelper.ParseRights(null));
        }

        [Fact]
        public async Task SignInIsRememberedAndRestoredAndSignOutForgetsTheKey()
        {
            await _auth.Authenticate("Demo", "bekraeft", "bekraeft123", true);
            Assert.True(_auth.HasPermission(Rights.ConfirmHistoryDriverslog));
            Assert.False(_auth.HasPermission(Rights.MultiUser));

            var restored = new AuthenticationService(new AuthenticationApi());
            // A fresh service restores the remembered account, including its password. The token
            // check accepts the username in other case and with a trailing space, and the restored
            // session can still fetch devices.
            Assert.True(await new Config(restored, new SettingsService()).RestoreAccount());
            Assert.Equal("bekraeft123", restored.LoggedOnAccount.Password);
            Assert.True(restored.TokenIsValid(restored.LoggedOnAccount.AuthToken, "Demo", "Bekraeft ", "bekraeft123"));
            Assert.NotEmpty((await new DeviceService(new DeviceApi()).GetDevices()).Devices);

            await restored.Deauthenticate();
            var again = new AuthenticationService(new AuthenticationApi());
            // After sign-out, restoring fails, but the username is still kept for the login page.
            Assert.False(await new Config(again, new SettingsService()).RestoreAccount());
            Assert.Equal("bekraeft", again.LoggedOnAccount.Username);
        }

        [Fact]
        public async Task AnAccountNotRememberedKeepsNoPassword()
        {
            await _auth.Authenticate("Demo", "fuld", "fuld123", false);
            var restored = new AuthenticationService(new AuthenticationApi());
            await new Config(restored, new SettingsService()).RestoreAccount();
            Assert.Null(restored.LoggedOnAccount.Password);
            Assert.False(restored.LoggedOnAccount.RememberMe);
        }

        [Fact]
        public async Task SettingsAreSavedAndRestored()
        {
            // The setters save at once: a fresh SettingsService reads back the values through
            // Config without any explicit save. SliderInterval is stored as MapRefreshInterval.
            var viewModel = new SettingsViewModel(_settings, _auth);
            viewModel.StartupPage = StartupPage.DriversLog;
            viewModel.SliderInterval = 45;
            viewModel.Language = Language.Da;

            var restored = new SettingsService();
            await new Config(_auth, restored).RestoreSettings();
            Assert.Equal(StartupPage.DriversLog, restored.Settings.StartupPage);
            Assert.Equal(45, restored.Settings.MapRefreshInterval);
            Assert.Equal("da", new SettingsViewModel(restored, _auth).LanguageString);
        }
    }
}
