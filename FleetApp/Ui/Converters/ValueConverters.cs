/*
 * Three one-way XAML value converters; each ConvertBack throws. AlternatingRowsConverter finds the
 * bound item inside the groups of the ListView passed as parameter and picks white or light grey
 * by its index in its group. UiColorConverter maps a ColorLookup to a color through ColorHelper,
 * and ValueToTranslationConverter looks up the value's text through Localizer.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using FleetApp.Core.Helpers;
using FleetApp.Languages;
using FleetApp.Sdk.Enums;
using FleetApp.Ui.Helpers;
using Xamarin.Forms;

namespace FleetApp.Ui.Converters
{
    public class AlternatingRowsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return Color.Default;
            }

            // The parameter must be a ListView whose ItemsSource holds groups that each implement
            // IList; any other shape throws an invalid cast.
            var list = ((ListView) parameter).ItemsSource.Cast<object>().ToList();

            foreach (var group in list)
            {
                var index = ((IList) group).IndexOf(value);

                if (index != -1)
                {
                    // The index counts within the item's own group, so each group restarts on
                    // white: 0 white, 1 grey, 2 white.
                    return Color.FromHex((index%2 == 0) ? "#ffffff" : "#e5e5e5");
                }
            }
            return Color.Default;
        }
     
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class UiColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                var colorLookup = (ColorLookup) value;

                return ColorHelper.GetColor(colorLookup);
            }
            catch (InvalidCastException)
            {
                var type = value.GetType();
                // A value that is not a ColorLookup is reported by its type name instead of as a
                // bare cast error.
                throw new InvalidOperationException("Unsupported type [" + type.Name + "]");
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ValueToTranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                return Localizer.Translate(value.ToString());
            }
            catch (Exception)
            {
                // An exception during lookup yields this placeholder instead of breaking the
                // binding.
                return "Resource missing";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
