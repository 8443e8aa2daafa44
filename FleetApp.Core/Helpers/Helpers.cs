using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FleetApp.Core.Models;
using FleetApp.Sdk.Enums;
using Xamarin.Forms;

namespace FleetApp.Core
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC; a local or unspecified time counts as local.
        /// </summary>
        public static int ToEpochSeconds(this DateTime dateTime)
        {
            return (int)new DateTimeOffset(dateTime.Kind == DateTimeKind.Utc ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Local)).ToUnixTimeSeconds();
        }
    }
}

namespace FleetApp.Core.Helpers
{
    public static class TimeHelper
    {
        public const string DateFormatMonthsName = "dd MMM yyyy HH:mm";

        public const string DateFormatMonthNumbers = "dd-MM-yyyy HH:mm";

        /// <summary>
        /// A TimeSpan format: hours and minutes, with the days in front.
        /// </summary>
        public const string DateFormatDrivingBook = @"d\.hh\:mm";
    }

    public static class RightsHelper
    {
        /// <summary>
        /// Reads the service's comma-separated right ids; unknown ids and blanks are passed over.
        /// </summary>
        public static List<Rights> ParseRights(string rights)
        {
            return (rights ?? string.Empty).Split(',')
                .Select(id => int.TryParse(id.Trim(), out var value) ? value : 0)
                .Where(id => Enum.IsDefined(typeof(Rights), id))
                .Select(id => (Rights)id)
                .ToList();
        }

        public static bool IsMultiUser(this AccountModel account)
        {
            return account?.Rights != null && account.Rights.Contains(Rights.MultiUser);
        }

        /// <summary>
        /// True when the account has a shared-vehicle trip running.
        /// </summary>
        public static bool CheckModuleId(this AccountModel account)
        {
            return account?.MultiUser?.ModuleId != null;
        }
    }

    public static class AssemblyHelper
    {
        public static string AppVersion => typeof(AssemblyHelper).GetTypeInfo().Assembly.GetName().Version.ToString();
    }

    public static class RepeatingTaskHelper
    {
        /// <summary>
        /// Waits the interval, then runs the action, until the token is cancelled. An error from
        /// the action is dropped, so one failed tick does not stop the next.
        /// </summary>
        public static async Task Run(Func<Task> action, TimeSpan interval, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(interval, token);
                    try
                    {
                        await action();
                    }
                    catch (Exception)
                    {
                        // A failed tick does not end the loop; the next tick tries again.
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
        }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// Each member's Description attribute, or its name where it has none.
        /// </summary>
        public static IEnumerable<string> GetDescriptions(Type enumType)
        {
            return enumType.GetRuntimeFields().Where(field => field.IsStatic)
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name)
                .ToList();
        }
    }

    public static class ColorHelper
    {
        public static Color GetColor(ColorLookup colorLookup)
        {
            switch (colorLookup)
            {
                case ColorLookup.Red: return Color.Red;
                case ColorLookup.Green: return Color.Green;
                case ColorLookup.Blue: return Color.Blue;
                case ColorLookup.Yellow: return Color.Yellow;
                case ColorLookup.Brown: return Color.Brown;
                case ColorLookup.Pink: return Color.Pink;
                case ColorLookup.DarkGreen: return Color.DarkGreen;
                case ColorLookup.Orange: return Color.Orange;
                case ColorLookup.Black: return Color.Black;
                case ColorLookup.Cyan: return Color.Cyan;
                case ColorLookup.Purple: return Color.Purple;
                case ColorLookup.Blueish: return Color.FromHex("#5B9BD5");
                case ColorLookup.Greenish: return Color.FromHex("#70AD47");
                default: return Color.Gray;
            }
        }
    }

    /// <summary>
    /// A country's bounding box and centre.
    /// </summary>
    public class CountryPosition
    {
        public double NorthEastLat { get; set; }
        public double NorthEastLng { get; set; }
        public double SouthWestLat { get; set; }
        public double SouthWestLng { get; set; }
        public double CenterLat { get; set; }
        public double CenterLng { get; set; }
    }

    public static class CountryHelper
    {
        private static readonly Dictionary<string, CountryPosition> Countries = new Dictionary<string, CountryPosition>
        {
            { "dk", new CountryPosition { NorthEastLat = 57.75, NorthEastLng = 12.69, SouthWestLat = 54.56, SouthWestLng = 8.07, CenterLat = 56.26, CenterLng = 9.50 } }
        };

        /// <summary>
        /// Null for a country code it does not know.
        /// </summary>
        public static CountryPosition GetCountry(string code)
        {
            return Countries.TryGetValue(code.ToLower(), out var country) ? country : null;
        }
    }
}
