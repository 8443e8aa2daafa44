using System;
using FleetApp.Core.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FleetApp.Ui.Pages
{
    public partial class DrivingBookPage
    {
        /// <summary>
        /// OnHeaderSelectionItem saves the edited item through the view model and copies its trip type and note to the shown item
        /// </summary>
        async Task OnHeaderSelectionItem(DrivingBookItem item, DrivingBookItem drivingBookItem)
        {
            await TryTask(
              async () =>
              {
                  await ViewModel.UpdateDrivingBookItem(drivingBookItem);
              });
            // These copies run only after the awaited save has returned, so the shown item changes
            // once the update has gone through TryTask.
            item.TripTypeFrom = drivingBookItem.TripTypeFrom;
            item.TripNote = drivingBookItem.TripNote;
        }

        /// <summary>
        /// Builds the cell shown as the header of a group in the list
        /// </summary>
        ViewCell CreateGroupHeaderCell()
        {
            var tapGesture = new TapGestureRecognizer();
            // Each header cell gets its own recognizer, all wired to the same handler.
            tapGesture.Tapped += ListViewHeader_Tapped;

            var label = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 18
            };
            // The header text binds to the group's Key property, so each group object must expose
            // a Key.
            label.SetBinding(Label.TextProperty, "Key");

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5),
                BackgroundColor = Color.FromHex("#3498DB")
            };
            // The tap recognizer sits on the layout rather than on the label, so the whole padded
            // header area reacts to taps.
            layout.GestureRecognizers.Add(tapGesture);
            layout.Children.Add(label);

            return new ViewCell
            {
                Height = 38,
                View = layout
            };
        }
    }
    /// <summary>
    /// Page based on ContentPageExtended with the driving book view model
    /// </summary>
    public partial class DrivingBookPage : ContentPageExtended<Core.ViewModels.DrivingBookViewModel>
    {
    }
}
