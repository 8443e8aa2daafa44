// Stands in for the fleet tracking service that the app's SDK (FleetApp.Sdk) calls: the data
// behind it, loaded from fleet-data.json and changed in memory by the calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace FleetServer
{
    /// <summary>
    /// Companies with their users and devices, sessions and finished multi-user trips. Positions
    /// never change; logbooks and trips change under a lock on Sync.
    /// </summary>
    public class FleetStore
    {
        private readonly Dictionary<string, User> _sessions = new Dictionary<string, User>();

        public object Sync { get; } = new object();

        public List<Company> Companies { get; set; } = new List<Company>();

        // Every multi_stop received, in order.
        public List<FinishedTrip> FinishedTrips { get; } = new List<FinishedTrip>();

        public static FleetStore Load(string dataFile)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var store = JsonSerializer.Deserialize<FleetStore>(File.ReadAllText(dataFile), options);
            foreach (var company in store.Companies)
            {
                foreach (var user in company.Users)
                {
                    user.Company = company;
                }
                foreach (var device in company.Devices)
                {
                    device.Positions = device.Positions.OrderBy(p => p.Time, StringComparer.Ordinal).ToList();
                    device.Logbook = device.Logbook.OrderBy(e => e.Time, StringComparer.Ordinal).ToList();
                }
            }
            return store;
        }

        // As the SDK's AuthenticationApi.CreateToken: lower-case hex HMAC-SHA256 of "company:username"
        // (lower case), keyed with the trimmed password, UTF-8.
        public static string Token(string company, string username, string password)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(password.Trim())))
            {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes((company + ":" + username).ToLowerInvariant()))).ToLowerInvariant();
            }
        }

        public User FindUser(string company, string username)
        {
            return Companies.Where(c => Same(c.Name, company)).SelectMany(c => c.Users).FirstOrDefault(u => Same(u.Username, username));
        }

        // Checks the token and opens a session under a new api key; null when refused.
        public string Login(string company, string username, string authToken)
        {
            var user = FindUser(company, username);
            if (user == null || authToken != Token(user.Company.Name, user.Username, user.Password))
            {
                return null;
            }
            lock (Sync)
            {
                user.ApiKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                _sessions[user.ApiKey] = user;
                return user.ApiKey;
            }
        }

        // The user whose session has this api key, if the token is theirs; else null.
        public User Authorize(string apiKey, string authToken)
        {
            lock (Sync)
            {
                return _sessions.TryGetValue(apiKey, out var user) && authToken == Token(user.Company.Name, user.Username, user.Password) ? user : null;
            }
        }

        public Device FindDevice(User user, long? moduleId)
        {
            return user.Company.Devices.FirstOrDefault(d => d.ModuleId == moduleId);
        }

        // A device of the user's company by alias (any case) or by module id.
        public Device SearchDevice(User user, string search)
        {
            return user.Company.Devices.FirstOrDefault(d => Same(d.Alias, search.Trim()) || d.ModuleId.ToString() == search.Trim());
        }

        public List<Position> History(Device device, long? from, long? to)
        {
            return device.Positions.Where(p => InRange(p.Time, from, to)).ToList();
        }

        public List<LogEntry> Logbook(Device device, long? from, long? to)
        {
            lock (Sync)
            {
                return device.Logbook.Where(e => InRange(e.Time, from, to)).OrderBy(e => e.Time, StringComparer.Ordinal).ToList();
            }
        }

        // The logbook entry with this record id among the user's devices (all when user is null).
        public LogEntry FindLogEntry(User user, int recId)
        {
            lock (Sync)
            {
                return (user?.Company.Devices ?? Companies.SelectMany(c => c.Devices)).SelectMany(d => d.Logbook).FirstOrDefault(e => e.RecId == recId);
            }
        }

        public LogEntry UpdateLogEntry(LogEntry entry, string note, int? tripType)
        {
            lock (Sync)
            {
                entry.Note = note ?? entry.Note;
                entry.TripType = tripType ?? entry.TripType;
                return entry;
            }
        }

        // Starts the user's trip and adds a Start entry at the device's newest position.
        public RunningTrip StartTrip(User user, Device device, string alias, long start)
        {
            lock (Sync)
            {
                user.Trip = new RunningTrip { ModuleId = device.ModuleId, Alias = alias ?? device.Alias, StartTimestamp = start.ToString() };
                AddLogEntry(device, 1, start, Mileage(device, start));
                return user.Trip;
            }
        }

        // Ends the user's trip, keeps it in FinishedTrips and adds a Stop entry, its mileage grown by
        // the distance between the positions logged during the trip.
        public FinishedTrip StopTrip(User user, Device device, FinishedTrip trip)
        {
            lock (Sync)
            {
                var points = History(device, trip.StartTimestamp, trip.StopTimestamp);
                var km = points.Zip(points.Skip(1), Distance).Sum();
                AddLogEntry(device, 2, trip.StopTimestamp, Mileage(device, trip.StartTimestamp) + (int)Math.Round(km * 10));
                trip.Company = user.Company.Name;
                trip.Username = user.Username;
                trip.Alias = user.Trip?.Alias ?? device.Alias;
                FinishedTrips.Add(trip);
                user.Trip = null;
                return trip;
            }
        }

        public static string Stamp(long epochSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(epochSeconds).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static long Epoch(string stamp)
        {
            return DateTimeOffset.ParseExact(stamp, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUnixTimeSeconds();
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool InRange(string stamp, long? from, long? to)
        {
            var time = Epoch(stamp);
            return (from == null || time >= from) && (to == null || time <= to);
        }

        // The mileage of the device's last logbook entry at or before the time, else 0.
        private static int Mileage(Device device, long time)
        {
            return device.Logbook.Where(e => Epoch(e.Time) <= time).OrderBy(e => e.Time, StringComparer.Ordinal).LastOrDefault()?.Mileage ?? 0;
        }

        private void AddLogEntry(Device device, int type, long time, int mileage)
        {
            var last = device.Positions.LastOrDefault() ?? new Position();
            var recId = Companies.SelectMany(c => c.Devices).SelectMany(d => d.Logbook).Select(e => e.RecId).DefaultIfEmpty(0).Max() + 1;
            device.Logbook.Add(new LogEntry
            {
                RecId = recId, Type = type, Mileage = mileage, Address = last.Address, TripType = 2, Note = "",
                Lat = last.Lat, Lon = last.Lon, Time = Stamp(time)
            });
        }

        private static double Distance(Position a, Position b)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var h = Math.Pow(Math.Sin(Rad(b.Lat - a.Lat) / 2), 2)
                + Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(b.Lat)) * Math.Pow(Math.Sin(Rad(b.Lon - a.Lon) / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(h));
        }
    }

    public class Company
    {
        public string Name { get; set; }
        public List<User> Users { get; set; } = new List<User>();
        public List<Device> Devices { get; set; } = new List<Device>();
    }

    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }

        // Comma-separated right ids of the SDK's Rights enum, e.g. "1,2,7".
        public string Rights { get; set; }
        public Company Company { get; set; }

        // The api key of the newest login, and the running multi-user trip (or null).
        public string ApiKey { get; set; }
        public RunningTrip Trip { get; set; }

        public bool IsMultiUser => Rights.Split(',').Any(r => r.Trim() == "43");
    }

    public class Device
    {
        public long ModuleId { get; set; }
        public string Alias { get; set; }

        // The member number of the SDK's ColorLookup.
        public int Color { get; set; }
        public List<Position> Positions { get; set; } = new List<Position>();
        public List<LogEntry> Logbook { get; set; } = new List<LogEntry>();
    }

    public class Position
    {
        // UTC, "yyyy-MM-dd HH:mm:ss", as in LogEntry.
        public string Time { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int Speed { get; set; }
        public int Direction { get; set; }
        public int Satellites { get; set; }
        public string Address { get; set; }

        // hist_flg: 1 (C) unless the data says otherwise.
        public int Flag { get; set; } = 1;
    }

    public class LogEntry
    {
        public int RecId { get; set; }

        // 1 start, 2 stop; Mileage in tenths of a km; TripType 1 Private, 2 Company, 3 Other.
        public int Type { get; set; }
        public int Mileage { get; set; }
        public string Address { get; set; }
        public int TripType { get; set; }
        public string Note { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string Time { get; set; }
    }

    public class RunningTrip
    {
        public long ModuleId { get; set; }
        public string Alias { get; set; }

        // Epoch seconds as the app sent them in start_date.
        public string StartTimestamp { get; set; }
    }

    public class FinishedTrip
    {
        public string Company { get; set; }
        public string Username { get; set; }
        public string Alias { get; set; }
        public long ModuleId { get; set; }
        public long StartTimestamp { get; set; }
        public long StopTimestamp { get; set; }
        public string Note { get; set; }
        public long? Date { get; set; }
        public int Liter { get; set; }
        public string Price { get; set; }
    }
}
