// Stands in for the TK.CustomMap package, which is not served here. No map renderer runs on the
// stand-in phone, so the map keeps its pins, region and selection as bindable state and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TK.CustomMap
{
    /// <summary>
    /// Pins here are plain objects that raise no change notice, unlike TK.CustomMap's pins, which
    /// notify bindings when a property such as Position changes.
    /// </summary>
    public class TKCustomMapPin
    {
        public Position Position { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public Color DefaultPinColor { get; set; }

        /// <summary>
        /// Degrees the pin is turned clockwise.
        /// </summary>
        public double Rotation { get; set; }
    }

    public class TKGenericEventArgs<T> : EventArgs
    {
        public TKGenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class TKCustomMap : Map
    {
        public static readonly BindableProperty CustomPinsProperty = BindableProperty.Create(nameof(CustomPins), typeof(IEnumerable<TKCustomMapPin>), typeof(TKCustomMap));

        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin), typeof(TKCustomMapPin), typeof(TKCustomMap), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty PinSelectedCommandProperty = BindableProperty.Create(nameof(PinSelectedCommand), typeof(ICommand), typeof(TKCustomMap));

        public static readonly BindableProperty MapRegionProperty = BindableProperty.Create(nameof(MapRegion), typeof(MapSpan), typeof(TKCustomMap), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is MapSpan span)
                    ((TKCustomMap)bindable).MoveToRegion(span);
            });

        public static readonly BindableProperty MapCenterProperty = BindableProperty.Create(nameof(MapCenter), typeof(Position), typeof(TKCustomMap), default(Position), BindingMode.TwoWay);

        public TKCustomMap()
        {
        }

        public TKCustomMap(MapSpan region) : base(region)
        {
        }

        public TKCustomMap(double initialLatitude, double initialLongitude, double distanceInKilometers)
            : base(MapSpan.FromCenterAndRadius(new Position(initialLatitude, initialLongitude), Distance.FromKilometers(distanceInKilometers)))
        {
        }

        public IEnumerable<TKCustomMapPin> CustomPins
        {
            get { return (IEnumerable<TKCustomMapPin>)GetValue(CustomPinsProperty); }
            set { SetValue(CustomPinsProperty, value); }
        }

        public TKCustomMapPin SelectedPin
        {
            get { return (TKCustomMapPin)GetValue(SelectedPinProperty); }
            set { SetValue(SelectedPinProperty, value); }
        }

        public ICommand PinSelectedCommand
        {
            get { return (ICommand)GetValue(PinSelectedCommandProperty); }
            set { SetValue(PinSelectedCommandProperty, value); }
        }

        public MapSpan MapRegion
        {
            get { return (MapSpan)GetValue(MapRegionProperty); }
            set { SetValue(MapRegionProperty, value); }
        }

        public Position MapCenter
        {
            get { return (Position)GetValue(MapCenterProperty); }
            set { SetValue(MapCenterProperty, value); }
        }

        public bool IsRegionChangeAnimated { get; set; }

        /// <summary>
        /// What a map would draw, as text: its type, region and one line per pin, with its turn.
        /// </summary>
        public override string ToString()
        {
            // Rotation is printed with no decimals, so a turn of 30.4 shows as "turned 30", and a
            // rotation of exactly 0 adds nothing. A null CustomPins prints no pin lines.
            var pins = (CustomPins ?? Enumerable.Empty<TKCustomMapPin>()).Select(p => $"\n  pin {p.Title} {p.DefaultPinColor.ToHex()} ({p.Subtitle}) at {p.Position.Latitude:0.####},{p.Position.Longitude:0.####}{(p.Rotation != 0 ? $" turned {p.Rotation:0}" : "")}");
            return base.ToString() + string.Concat(pins);
        }
    }
}
