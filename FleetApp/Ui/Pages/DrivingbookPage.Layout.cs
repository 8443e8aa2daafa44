/*
 * Builds the driving book page in code: a totals row, a middle row where the grouped trip list and
 * an empty-state label overlap, and a from/to date bar. Each loader holds a back-reference to the
 * page, so every cell the list's templates create comes from the page's own cell factories.
 */
using FleetApp.Core.ViewModels;
using FleetApp.Extensions;
using FleetApp.Ui.Converters;
using Xamarin.Forms;

namespace FleetApp.Ui.Pages
{
    public partial class DrivingBookPage : ContentPageExtended<DrivingBookViewModel>
    {
        /// <summary>
        /// Set at the end of InitializeComponent and null before it runs.
        /// </summary>
        private ListView TripsListView;

        /// <summary>
        /// Makes the day header cell for the list's group header template.
        /// </summary>
        private class GroupHeaderTemplateLoader
        {
            /// <summary>
            /// Must be set before the list loads a template, or the call below throws.
            /// </summary>
            public DrivingBookPage root;

            public object LoadDataTemplate()
            {
                return root.CreateGroupHeaderCell();
            }
        }

        /// <summary>
        /// Makes the trip row cell for the list's item template.
        /// </summary>
        private class ItemTemplateLoader
        {
            public DrivingBookPage root;

            public object LoadDataTemplate()
            {
                return root.CreateItemCell();
            }
        }

        /// <summary>
        /// Builds the page in code; TripsListView must be assigned after its templates and handlers
        /// are attached.
        /// </summary>
        private void InitializeComponent()
        {
            var alternatingRowsConverter = new AlternatingRowsConverter();
            var translationConverter = new ValueToTranslationConverter();
            Resources = new ResourceDictionary();
            Resources.Add("AlternatingRowsConverter", alternatingRowsConverter);
            Resources.Add("UiTranslator", translationConverter);
            SetBinding(Page.TitleProperty, new Binding("PageTitle", BindingMode.Default, translationConverter));

            var pageGrid = new Grid { RowSpacing = 0.0 };
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var totalsGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(7.0)
            };
            Grid.SetRow(totalsGrid, 0);
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var timeTotalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(timeTotalLayout, 0);
            var timeIcon = new Image
            {
                Source = ImageSource.FromFile("icon_time.png"),
                WidthRequest = 17.0,
                HeightRequest = 17.0
            };
            timeTotalLayout.Children.Add(timeIcon);
            var timeTotalLabel = new Label
            {
                FontSize = 14.0,
                TextColor = Color.Black
            };
            timeTotalLabel.SetBinding(Label.TextProperty, new Binding("TimeTotalString"));
            timeTotalLayout.Children.Add(timeTotalLabel);
            totalsGrid.Children.Add(timeTotalLayout);

            var overallLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "Overall" }.ProvideValue(null),
                FontSize = 14.0,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            Grid.SetColumn(overallLabel, 1);
            totalsGrid.Children.Add(overallLabel);

            var distanceTotalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(distanceTotalLayout, 2);
            var distanceIcon = new Image
            {
                Source = ImageSource.FromFile("icon_distance.png"),
                WidthRequest = 17.0,
                HeightRequest = 17.0
            };
            distanceTotalLayout.Children.Add(distanceIcon);
            var distanceTotalLabel = new Label
            {
                FontSize = 14.0,
                TextColor = Color.Black
            };
            distanceTotalLabel.SetBinding(Label.TextProperty, new Binding("DistanceTotalString"));
            distanceTotalLayout.Children.Add(distanceTotalLabel);
            totalsGrid.Children.Add(distanceTotalLayout);
            pageGrid.Children.Add(totalsGrid);

            var noItemsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(noItemsLabel, 1);
            noItemsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ItemsEmpty"));
            noItemsLabel.Text = (string)new TranslateExtension { Text = "PageDrivingBookNoItems" }.ProvideValue(null);
            pageGrid.Children.Add(noItemsLabel);

            var tripsListView = new ListView(ListViewCachingStrategy.RecycleElement);
            Grid.SetRow(tripsListView, 1);
            tripsListView.IsPullToRefreshEnabled = false;
            tripsListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("LogObjectsGrouped"));
            tripsListView.GroupDisplayBinding = new Binding("Key");
            tripsListView.HasUnevenRows = true;
            tripsListView.ItemSelected += TripsListView_OnItemSelected;
            tripsListView.IsGroupingEnabled = true;
            tripsListView.SeparatorVisibility = SeparatorVisibility.None;
            tripsListView.GroupHeaderTemplate = new DataTemplate(new GroupHeaderTemplateLoader { root = this }.LoadDataTemplate);
            tripsListView.ItemTemplate = new DataTemplate(new ItemTemplateLoader { root = this }.LoadDataTemplate);
            pageGrid.Children.Add(tripsListView);
            TripsListView = tripsListView;

            var datesGrid = new Grid
            {
                ColumnSpacing = 3.0,
                BackgroundColor = new Color(0.0, 0.0, 0.0, 0.13333334028720856),
                Padding = new Thickness(3.0)
            };
            Grid.SetRow(datesGrid, 2);
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var dateFromFrame = new Frame
            {
                Padding = new Thickness(6.0),
                HasShadow = false
            };
            Grid.SetColumn(dateFromFrame, 0);
            dateFromFrame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotMultiUser"));
            var dateFromLayout = new StackLayout { Spacing = 1.0 };
            var dateFromTap = new TapGestureRecognizer();
            dateFromTap.Tapped += DateFrom_Tapped;
            dateFromLayout.GestureRecognizers.Add(dateFromTap);
            var dateFromDoubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            dateFromDoubleTap.Tapped += DateFrom_DoubleTapped;
            dateFromLayout.GestureRecognizers.Add(dateFromDoubleTap);
            var dateFromCaption = new Label
            {
                Text = (string)new TranslateExtension { Text = "DateFromName" }.ProvideValue(null),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 15.0
            };
            dateFromLayout.Children.Add(dateFromCaption);
            var dateFromLabel = new Label();
            dateFromLabel.SetBinding(Label.TextProperty, new Binding("DateFromFormatted"));
            dateFromLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            dateFromLabel.TextColor = Color.Black;
            dateFromLabel.FontSize = 14.0;
            dateFromLayout.Children.Add(dateFromLabel);
            dateFromFrame.Content = dateFromLayout;
            datesGrid.Children.Add(dateFromFrame);

            var dateToFrame = new Frame
            {
                Padding = new Thickness(6.0),
                HasShadow = false
            };
            Grid.SetColumn(dateToFrame, 1);
            dateToFrame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotMultiUser"));
            var dateToLayout = new StackLayout { Spacing = 1.0 };
            var dateToTap = new TapGestureRecognizer();
            dateToTap.Tapped += DateTo_Tapped;
            dateToLayout.GestureRecognizers.Add(dateToTap);
            var dateToDoubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            dateToDoubleTap.Tapped += DateTo_DoubleTapped;
            dateToLayout.GestureRecognizers.Add(dateToDoubleTap);
            var dateToCaption = new Label
            {
                Text = (string)new TranslateExtension { Text = "DateToName" }.ProvideValue(null),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 15.0
            };
            dateToLayout.Children.Add(dateToCaption);
            var dateToLabel = new Label();
            dateToLabel.SetBinding(Label.TextProperty, new Binding("DateToFormatted"));
            dateToLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            dateToLabel.TextColor = Color.Black;
            dateToLabel.FontSize = 14.0;
            dateToLayout.Children.Add(dateToLabel);
            dateToFrame.Content = dateToLayout;
            datesGrid.Children.Add(dateToFrame);

            pageGrid.Children.Add(datesGrid);
            Content = pageGrid;
        }
    }
}
