using FleetApp.Core.ViewModels;
using FleetApp.Extensions;
using FleetApp.Ui.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{
    public partial class DrivingBookPage : ContentPageExtended<DrivingBookViewModel>
    {
        private ListView ListView;

        /// <summary>
        /// Makes the day header cell for the list's group header template.
        /// </summary>
        private class GroupHeaderTemplateLoader
        {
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
        /// Builds the page in code; ListView must be assigned after its templates and handlers are
        /// attached.
        /// </summary>
        private void InitializeComponent()
        {
            var converter__AlternatingRowsConverter = new AlternatingRowsConverter();
            var converter__ValueToTranslationConverter = new ValueToTranslationConverter();
            this.Resources = new ResourceDictionary();
            this.Resources.Add("AlternatingRowsConverter", converter__AlternatingRowsConverter);
            this.Resources.Add("UiTranslator", converter__ValueToTranslationConverter);
            this.SetBinding(Page.TitleProperty, new Xamarin.Forms.Binding("PageTitle", BindingMode.Default, converter__ValueToTranslationConverter));

            var GridRoot = new Grid { RowSpacing = 0.0 };
            GridRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            GridRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            GridRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var GridRowLayoutHorizontal = new Grid
            {
                BackgroundColor = new Color(1.0, 1.0, 1.0, 1.0),
                Padding = new Thickness(7.0)
            };
            Grid.SetRow(GridRowLayoutHorizontal, 0);
            GridRowLayoutHorizontal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            GridRowLayoutHorizontal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            GridRowLayoutHorizontal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var StackLayoutRoot = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(StackLayoutRoot, 0);
            var ImageRoot = new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("icon_time.png"),
                WidthRequest = 17.0,
                HeightRequest = 17.0
            };
            StackLayoutRoot.Children.Add(ImageRoot);
            var LabelRoot = new Label
            {
                FontSize = 14.0,
                TextColor = Color.Black
            };
            LabelRoot.SetBinding(Label.TextProperty, new Xamarin.Forms.Binding("TimeTotalString"));
            StackLayoutRoot.Children.Add(LabelRoot);
            GridRowLayoutHorizontal.Children.Add(StackLayoutRoot);

            var LabelRoot2 = new Label
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Overall" }).ProvideValue(null),
                FontSize = 14.0,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            Grid.SetColumn(LabelRoot2, 1);
            GridRowLayoutHorizontal.Children.Add(LabelRoot2);

            var StackLayoutRoot2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(StackLayoutRoot2, 2);
            var ImageRoot2 = new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("icon_distance.png"),
                WidthRequest = 17.0,
                HeightRequest = 17.0
            };
            StackLayoutRoot2.Children.Add(ImageRoot2);
            var LabelRoot3 = new Label
            {
                FontSize = 14.0,
                TextColor = Color.Black
            };
            LabelRoot3.SetBinding(Label.TextProperty, new Xamarin.Forms.Binding("DistanceTotalString"));
            StackLayoutRoot2.Children.Add(LabelRoot3);
            GridRowLayoutHorizontal.Children.Add(StackLayoutRoot2);
            GridRoot.Children.Add(GridRowLayoutHorizontal);

            var LabelRoot4 = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(LabelRoot4, 1);
            LabelRoot4.SetBinding(VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("ItemsEmpty"));
            LabelRoot4.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "PageDrivingBookNoItems" }).ProvideValue(null);
            GridRoot.Children.Add(LabelRoot4);

            var ListViewRoot = new ListView(ListViewCachingStrategy.RecycleElement);
            Grid.SetRow(ListViewRoot, 1);
            ListViewRoot.IsPullToRefreshEnabled = false;
            ListViewRoot.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Xamarin.Forms.Binding("LogObjectsGrouped"));
            ListViewRoot.GroupDisplayBinding = new Xamarin.Forms.Binding("Key");
            ListViewRoot.HasUnevenRows = true;
            ListViewRoot.ItemSelected += this.TripsListView_OnItemSelected;
            ListViewRoot.IsGroupingEnabled = true;
            ListViewRoot.SeparatorVisibility = SeparatorVisibility.None;
            ListViewRoot.GroupHeaderTemplate = new DataTemplate(new GroupHeaderTemplateLoader { root = this }.LoadDataTemplate);
            ListViewRoot.ItemTemplate = new DataTemplate(new ItemTemplateLoader { root = this }.LoadDataTemplate);
            GridRoot.Children.Add(ListViewRoot);
            ListView = ListViewRoot;

            var GridRoot20 = new Grid
            {
                ColumnSpacing = 3.0,
                BackgroundColor = new Color(0.0, 0.0, 0.0, 0.13333334028720856),
                Padding = new Thickness(3.0)
            };
            Grid.SetRow(GridRoot20, 2);
            GridRoot20.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            GridRoot20.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var FrameRoot16 = new Frame
            {
                Padding = new Thickness(6.0),
                HasShadow = false
            };
            Grid.SetColumn(FrameRoot16, 0);
            FrameRoot16.SetBinding(VisualElement.IsEnabledProperty, new Xamarin.Forms.Binding("IsNotMultiUser"));
            var StackLayoutRoot17 = new StackLayout { Spacing = 1.0 };
            var TapGestureRecognizerRoot7 = new TapGestureRecognizer();
            TapGestureRecognizerRoot7.Tapped += this.DateFrom_Tapped;
            StackLayoutRoot17.GestureRecognizers.Add(TapGestureRecognizerRoot7);
            var TapGestureRecognizerRoot8 = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            TapGestureRecognizerRoot8.Tapped += this.DateFrom_DoubleTapped;
            StackLayoutRoot17.GestureRecognizers.Add(TapGestureRecognizerRoot8);
            var LabelRoot23 = new Label
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "DateFromName" }).ProvideValue(null),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 15.0
            };
            StackLayoutRoot17.Children.Add(LabelRoot23);
            var LabelRoot24 = new Label();
            LabelRoot24.SetBinding(Label.TextProperty, new Xamarin.Forms.Binding("DateFromFormatted"));
            LabelRoot24.HorizontalOptions = LayoutOptions.CenterAndExpand;
            LabelRoot24.TextColor = Color.Black;
            LabelRoot24.FontSize = 14.0;
            StackLayoutRoot17.Children.Add(LabelRoot24);
            FrameRoot16.Content = StackLayoutRoot17;
            GridRoot20.Children.Add(FrameRoot16);

            var FrameRoot17 = new Frame
            {
                Padding = new Thickness(6.0),
                HasShadow = false
            };
            Grid.SetColumn(FrameRoot17, 1);
            FrameRoot17.SetBinding(VisualElement.IsEnabledProperty, new Xamarin.Forms.Binding("IsNotMultiUser"));
            var StackLayoutRoot18 = new StackLayout { Spacing = 1.0 };
            var TapGestureRecognizerRoot9 = new TapGestureRecognizer();
            TapGestureRecognizerRoot9.Tapped += this.DateTo_Tapped;
            StackLayoutRoot18.GestureRecognizers.Add(TapGestureRecognizerRoot9);
            var TapGestureRecognizerRoot10 = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            TapGestureRecognizerRoot10.Tapped += this.DateTo_DoubleTapped;
            StackLayoutRoot18.GestureRecognizers.Add(TapGestureRecognizerRoot10);
            var LabelRoot25 = new Label
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "DateToName" }).ProvideValue(null),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                FontSize = 15.0
            };
            StackLayoutRoot18.Children.Add(LabelRoot25);
            var LabelRoot26 = new Label();
            LabelRoot26.SetBinding(Label.TextProperty, new Xamarin.Forms.Binding("DateToFormatted"));
            LabelRoot26.HorizontalOptions = LayoutOptions.CenterAndExpand;
            LabelRoot26.TextColor = Color.Black;
            LabelRoot26.FontSize = 14.0;
            StackLayoutRoot18.Children.Add(LabelRoot26);
            FrameRoot17.Content = StackLayoutRoot18;
            GridRoot20.Children.Add(FrameRoot17);

            GridRoot.Children.Add(GridRoot20);
            this.Content = GridRoot;
        }
    }
}
