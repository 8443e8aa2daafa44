using System;
using FleetApp.Ui.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Extensions
{
    /// <summary>
    /// The XAML's i18n:Translate: the text of a resource key, or the key where none is found.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text == null ? string.Empty : Localizer.Translate(Text);
        }
    }
}
