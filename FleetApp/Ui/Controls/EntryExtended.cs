/*
 * Entry with a bindable NextView that OnNext focuses, and a Done event raised through InvokeDone.
 */
using System;
using Xamarin.Forms;

namespace FleetApp.Ui.Controls
{
    public class EntryExtended : Entry
    {
        public static readonly BindableProperty NextViewProperty = BindableProperty.Create(propertyName: "NextView", returnType: typeof(View), declaringType: typeof(EntryExtended), defaultValue: null);
        public event EventHandler<EventArgs> Done;

        public View NextView
        {
            get { return (View)GetValue(NextViewProperty); }
            set
            {
                SetValue(NextViewProperty, value); 
            }
        }

        public void OnNext()
        {
            // focus next view
            NextView?.Focus();
        }

        public void InvokeDone()
        {
            // Raised with null event args, so handlers must not read them.
            Done?.Invoke(this, null);
        }
    }
}
