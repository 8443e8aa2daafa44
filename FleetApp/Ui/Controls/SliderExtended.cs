/*
 * Slider that snaps its value to multiples of a bindable StepValue whenever the value changes.
 */
using FleetApp.Core.Models;
using System;
using Xamarin.Forms;

namespace FleetApp.Ui.Controls
{
    public class SliderExtended : Slider
    {
        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(propertyName: "StepValue", returnType: typeof(double), declaringType: typeof(SliderExtended), defaultValue: 0.0);

        public double StepValue
        {
            get { return (double)GetValue(StepValueProperty); }
            set { SetValue(StepValueProperty, value); }
        }

        public SettingsModel CurrentBinding;

        public SliderExtended()
        {
            ValueChanged += OnSliderValueChanged;
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            // A zero or negative step, including the default 0, leaves values unsnapped.
            if (StepValue <= 0)
            {
                return;
            }
            // Rounds to the nearest multiple: with step 0.5, a new value of 1.3 gives Round(2.6) =
            // 3, so Value becomes 1.5, and the resulting second change rounds to the same value.
            double newStep = Math.Round(e.NewValue / StepValue);
            Value = newStep * StepValue;
        }
    }
}
