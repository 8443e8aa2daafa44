// Stands in for the fleet tracking service that the app's SDK (FleetApp.Sdk) calls: every route
// the SDK uses, under /Fleet/, answered from fleet-data.json and changed in memory.
//
// Start: dotnet run --project stubs/FleetServer -- --urls http://127.0.0.1:5080 --data FILE
// (--data defaults to the fleet-data.json copied beside the program; dotnet run starts in the
// project folder), then point the app at it with FLEET_API_ROOT=http://127.0.0.1:5080/Fleet/
//
// The accounts and devices in fleet-data.json are listed in README.md beside this file.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FleetServer
{
    /// <summary>
    /// A started server: its web application, the address it listens on and its data.
    /// </summary>
    public sealed class FleetServerHost : IDisposable
    {
        public WebApplication App { get; init; }

        public FleetStore Store { get; init; }

        public string Url => App.Urls.FirstOrDefault();

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
    }

    public static class FleetServerApp
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static void Main(string[] args)
        {
            string Arg(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }
            var dataFile = Arg("--data", Path.Combine(AppContext.BaseDirectory, "fleet-data.json"));
            using (var host = Start(dataFile, Arg("--urls", "http://127.0.0.1:5080")))
            {
                Console.WriteLine("FleetServer listening on " + host.Url + " with " + Path.GetFullPath(dataFile));
                host.App.WaitForShutdown();
            }
        }

        /// <summary>
        /// Loads the data file and starts serving it on url (a port of 0 picks a free one).
        /// </summary>
        public static FleetServerHost Start(string dataFile, string url)
        {
            var store = FleetStore.Load(dataFile);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            MapRoutes(app, store);
            app.Start();
            return new FleetServerHost { App = app, Store = store };
        }

        private static void MapRoutes(WebApplication app, FleetStore store)
        {
            app.MapPost("/Fleet/login", async (HttpContext ctx) =>
            {
                var body = await ReadBody(ctx);
                var apiKey = store.Login(Str(body, "company"), Str(body, "username"), ctx.Request.Headers["auth_token"].ToString());
                if (apiKey == null)
                {
                    return Error(403, "Wrong company, username or password");
                }
                var user = store.FindUser(Str(body, "company"), Str(body, "username"));
                return Json(new { api_key = apiKey, user.Name, user.Rights, multi_user = user.IsMultiUser ? TripJson(user.Trip) : null });
            });

            app.MapGet("/Fleet/Devices", (HttpContext ctx) => WithUser(ctx, store, user =>
                Json(new { Devices = user.Company.Devices.Select(DeviceJson).ToList() })));

            app.MapGet("/Fleet/Last_Log_All", (HttpContext ctx) => WithUser(ctx, store, user =>
                Json(new { last_log_all = user.Company.Devices.Where(d => d.Positions.Count > 0).Select(d => PositionJson(d, d.Positions.Last())).ToList() })));

            app.MapGet("/Fleet/Last_Log", (HttpContext ctx) => WithDevice(ctx, store, device =>
                Json(new { Last_Log = device.Positions.Count == 0 ? null : PositionJson(device, device.Positions.Last()) })));

            app.MapGet("/Fleet/History", (HttpContext ctx) => WithDevice(ctx, store, device =>
                Json(new { History = store.History(device, Header(ctx, "start_timestamp"), Header(ctx, "stop_timestamp")).Select(p => PositionJson(device, p)).ToList() })));

            app.MapGet("/Fleet/DriversLog", (HttpContext ctx) => WithDevice(ctx, store, device =>
                Json(new { Driverslog = store.Logbook(device, Header(ctx, "start_timestamp"), Header(ctx, "stop_timestamp")).Select(LogJson).ToList() })));

            app.MapPost("/Fleet/DriversLog", Post(store, (user, body) =>
            {
                var entry = store.FindLogEntry(user, (int)(Number(Str(body, "rec_id")) ?? 0));
                if (entry == null)
                {
                    return Error(404, "No logbook entry with rec_id " + Str(body, "rec_id"));
                }
                var typeText = Str(body, "trip_type");
                var tripType = ParseTripType(typeText);
                if (typeText != null && tripType == null)
                {
                    return Error(400, "Unknown trip_type " + typeText);
                }
                return Json(new { Driverslog = LogJson(store.UpdateLogEntry(entry, Str(body, "trip_note"), tripType)) });
            }));

            app.MapGet("/Fleet/multi_search_device", (HttpContext ctx) => WithUser(ctx, store, user =>
            {
                var device = store.SearchDevice(user, ctx.Request.Headers["Search"].ToString());
                return Json(new { multi_device = device == null ? null : new { device.Alias, modul_id = device.ModuleId, devicedata = DeviceJson(device) } });
            }));

            app.MapPost("/Fleet/multi_start", Post(store, (user, body) =>
            {
                var device = store.FindDevice(user, Number(Str(body, "modul_id")));
                var start = Number(Str(body, "start_date"));
                if (device == null || start == null)
                {
                    return Error(404, "No device with modul_id " + Str(body, "modul_id") + " or no start_date");
                }
                return Json(new { multi_start = TripJson(store.StartTrip(user, device, Str(body, "alias"), start.Value)) });
            }));

            app.MapPost("/Fleet/multi_stop", Post(store, (user, body) =>
            {
                var device = store.FindDevice(user, Number(Str(body, "modul_id")));
                var start = Number(Str(body, "start_timestamp"));
                var stop = Number(Str(body, "stop_timestamp"));
                if (device == null || start == null || stop == null)
                {
                    return Error(404, "No device with modul_id " + Str(body, "modul_id") + " or no start/stop timestamp");
                }
                var trip = store.StopTrip(user, device, new FinishedTrip
                {
                    ModuleId = device.ModuleId,
                    StartTimestamp = start.Value,
                    StopTimestamp = stop.Value,
                    Note = Str(body, "note"),
                    Date = Number(Str(body, "date")),
                    Liter = (int)(Number(Str(body, "liter")) ?? 0),
                    Price = Str(body, "price")
                });
                return Json(new { multi_stop = new { trip.Alias, modul_id = (long?)null, start_timestamp = start.ToString(), stop_timestamp = stop.ToString() } });
            }));
        }

        private static IResult WithUser(HttpContext ctx, FleetStore store, Func<User, IResult> handle)
        {
            var user = store.Authorize(ctx.Request.Headers["api_key"].ToString(), ctx.Request.Headers["auth_token"].ToString());
            return user == null ? Error(403, "Wrong or missing api_key or auth_token") : handle(user);
        }

        /// <summary>
        /// A POST handler that reads the JSON body, then checks the session like WithUser.
        /// </summary>
        private static Delegate Post(FleetStore store, Func<User, JsonElement, IResult> handle)
        {
            return new Func<HttpContext, Task<IResult>>(async ctx =>
            {
                var body = await ReadBody(ctx);
                return WithUser(ctx, store, user => handle(user, body));
            });
        }

        private static IResult WithDevice(HttpContext ctx, FleetStore store, Func<Device, IResult> handle)
        {
            return WithUser(ctx, store, user =>
            {
                var device = store.FindDevice(user, Header(ctx, "modul_id"));
                return device == null ? Error(404, "No device with modul_id " + ctx.Request.Headers["modul_id"]) : handle(device);
            });
        }

        private static IResult Json(object value, int status = 200)
        {
            return Results.Json(value, Options, statusCode: status);
        }

        private static IResult Error(int status, string message)
        {
            return Json(new { Status_Code = status, Error_message = message }, status);
        }

        private static object DeviceJson(Device d)
        {
            return new { d.Alias, d.Color, Modul_id = d.ModuleId, TimeStamp = d.Positions.LastOrDefault()?.Time };
        }

        private static object PositionJson(Device d, Position p)
        {
            return new
            {
                p.Lat, p.Lon, TimeStamp = p.Time, d.Alias, d.Color, p.Direction, p.Speed, p.Satellites,
                hist_flg = p.Flag, p.Address, ModulId = d.ModuleId
            };
        }

        private static object LogJson(LogEntry e)
        {
            return new
            {
                rec_id = e.RecId, e.Type, e.Mileage, e.Address, trip_type = e.TripType, trip_note = e.Note,
                e.Lat, e.Lon, TimeStamp = e.Time
            };
        }

        private static object TripJson(RunningTrip t)
        {
            return new { t?.Alias, modul_id = t?.ModuleId, start_timestamp = t?.StartTimestamp, stop_timestamp = (string)null };
        }

        private static int? ParseTripType(string text)
        {
            return text?.Trim().ToLowerInvariant() switch
            {
                "1" or "private" => 1,
                "2" or "company" => 2,
                "3" or "other" => 3,
                _ => null
            };
        }

        private static long? Header(HttpContext ctx, string name)
        {
            return Number(ctx.Request.Headers[name].ToString());
        }

        private static long? Number(string text)
        {
            return long.TryParse(text, out var value) ? value : null;
        }

        private static async Task<JsonElement> ReadBody(HttpContext ctx)
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<JsonElement>(ctx.Request.Body);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// A body member as text (numbers as written), or null when it is missing or null.
        /// </summary>
        private static string Str(JsonElement body, string name)
        {
            if (body.ValueKind != JsonValueKind.Object || !body.TryGetProperty(name, out var value))
            {
                return null;
            }
            return value.ValueKind == JsonValueKind.String ? value.GetString()
                : value.ValueKind == JsonValueKind.Null ? null : value.GetRawText();
        }
    }
}
