/*
 * Shared UI helpers. DialogHelper builds action sheets from strings or enum values and runs a date
 * dialog flow, and Grouping pairs a key with an observable item list for grouped lists. MapHelper
 * computes great-circle distances, and Localizer resolves resource strings for the device culture.
 * Enum sheets translate their title and labels through Localizer, with keys built from the enum's
 * type name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces;
using FleetApp.Languages;
using FleetApp.Sdk.Enums;
using Xamarin.Forms;

namespace FleetApp.Ui.Helpers
{
    public static class DialogHelper
    {
        public static ActionSheetConfig CreateConfig(string title, IEnumerable<string> options, Action<string> action, string[] optionsToExclude = null)
        {
            var config = new ActionSheetConfig { Title = title };
            if (optionsToExclude != null)
            {
                options = options.Except(optionsToExclude);
            }
            foreach (var option in options)
            {
                // Each option is captured per iteration, so the tapped label is the one passed to
                // action.
                config.Add(option, () => action.Invoke(option));
            }
            return config;
        }
        
        public static ActionSheetConfig CreateConfigFromEnum<T>(Action<T> action, string[] optionsToExclude = null, bool translateEnumValues = true)
        {
            // Keys follow Enum{TypeName}Title and Enum{TypeName}{option}; a missing key shows the
            // key text itself.
            var config = new ActionSheetConfig {Title = Localizer.Translate($"Enum{typeof (T).Name}Title")};

            var options = EnumHelper.GetDescriptions(typeof (T));
            if (optionsToExclude != null)
            {
                options = options.Except(optionsToExclude);
            }
            
            foreach (var option in options)
            {
                // The option string from GetDescriptions is parsed back as a member name of T, so
                // selecting it works only for strings Enum.Parse accepts for T.
                config.Add(translateEnumValues ? Localizer.Translate($"Enum{typeof (T).Name}{option}") : option, () => action.Invoke((T) Enum.Parse(typeof (T), option)));
            }
            return config;
        }

        public static async Task DateTimeDialogBuilder(Action<DateTime> setDateAction, Func<Action<DateTime>, DateTime, string, string, Task<bool>> showDialogAction, DateTime dateTime, Func<Task> successAction, bool displayTimePrompt = false, bool useStartDate = false, bool hasDeviceSelected = false)
        {
            // The label is the start or end date text, and a time label is passed only when
            // displayTimePrompt is set; a false result ends the flow.
            var validSelection = await showDialogAction(setDateAction, dateTime, useStartDate ? AppResources.StartDateText : AppResources.EndDateText, displayTimePrompt ? useStartDate ? AppResources.StartTimeText : AppResources.EndTimeText : null);
            if (!validSelection)
            {
                return;
            }
            // Without a selected device the menu drawer is opened instead of running
            // successAction.
            if (!hasDeviceSelected)
            {
                App.MenuMaster.OpenDrawer(); // open here as well if it hasn't been selected earlier
            }
            else
            {
                await successAction();
            }
        }
    }

    public class Grouping<K, T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            // Adding to the inner Items list raises no collection change events during
            // construction.
            foreach (var item in items)
                Items.Add(item);
        }
    }

    public static class MapHelper
    {
        public static double GetRadius(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double minLat = Math.Min(lat1, lat2);
            double minLong = Math.Min(lon1, lon2);

            double maxLat = Math.Max(lat1, lat2);
            double maxLong = Math.Max(lon1, lon2);

            double radius = CalculateDistance(minLat, minLong, maxLat, maxLong, unit);
            // Half the distance between opposite corners of the box the two points span; min and
            // max make argument order irrelevant.
            return radius / 2; // we want half of the acutal rings indeed
        }

        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            // Spherical law of cosines gives the central angle, which is converted to degrees and
            // then to statute miles at 60 nautical miles per degree times 1.1515.
            double dist = Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta));
            dist = Math.Acos(dist);
            dist = Rad2Deg(dist);
            dist = dist * 60.0 * 1.1515;
            // 'K' converts to kilometres and 'N' to nautical miles; any other char leaves statute
            // miles.
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return dist;
        }

        private static double Deg2Rad(double deg)
        {
            return (deg*Math.PI/180.0);
        }

        private static double Rad2Deg(double rad)
        {
            return rad/Math.PI*180.0;
        }
    }

    public static class Localizer
    {
        private const string ResourceId = "FleetApp.Languages.AppResources";

        private static readonly ResourceManager ResManager = new ResourceManager(ResourceId, typeof(Localizer).GetTypeInfo().Assembly);

        /// <summary>
        /// The culture is read once, from the platform ILocalize service, when the class is first
        /// used.
        /// </summary>
        private static readonly CultureInfo CultInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

        public static string Translate(string key)
        {
            var translation = ResManager.GetString(key, CultInfo);

            // A missing key returns the key itself instead of null.
            return translation ?? key;
        }
    }
}
