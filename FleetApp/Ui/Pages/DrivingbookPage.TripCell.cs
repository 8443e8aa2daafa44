/*
 * Builds the row cell for the trip list: a start block, an end block and a summary grid of icon
 * and value pairs, each bound by property name to the row's binding context. Bind sets one binding
 * on an element and returns the element, so bindings can sit inside the nested initializers.
 * GetResource finds the value converters, looking in the page's resources first and then the
 * application's.
 */
using FleetApp.Core.ViewModels;
using Xamarin.Forms;

namespace FleetApp.Ui.Pages
{
	public partial class DrivingBookPage : ContentPageExtended<DrivingBookViewModel>
	{
		/// <summary>
		/// The row cell of the trip list; ItemTemplateLoader hands it to the list's template.
		/// </summary>
		private ViewCell CreateItemCell()
		{
					// Each call makes a new recognizer, so every cell built from the template has
					// its own. It is attached only to the trip type label, so only that label, not
					// the whole row, sends taps to TripType_OnTapped.
					var tripTypeTap = new TapGestureRecognizer();
					tripTypeTap.Tapped += TripType_OnTapped;

					// The root StackLayout binds its BackgroundColor to the row item itself (path
					// "."). The value passes through AlternatingRowsConverter, and TripsListView
					// goes to the converter as its parameter.
					return new ViewCell()
					{
						View = Bind(new StackLayout()
						{
							Padding = new Thickness(6),
							Children = {
								new Grid() {									
									// The star column 0 takes the remaining width for the start
									// block (row 0) and end block (row 1). The Auto column 1 sizes
									// to the summary grid.
									Padding = new Thickness(4),
									ColumnDefinitions =
									{
										new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
										new ColumnDefinition { Width = GridLength.Auto },
									},
									RowDefinitions =
									{
										new RowDefinition { Height = GridLength.Auto },
										new RowDefinition { Height = GridLength.Auto },
									},
									Children = {
										{
											new StackLayout() {
												// Start block: time and address in green, added at
												// column 0, row 0.
												Padding = new Thickness(1),
												Spacing = 1,
												Children = {
													Bind(new Label()
														{
															TextColor = Color.FromRgba (0, 121, 0, 255),
															FontSize = 12
														}, Label.TextProperty, "TimeStampFromString"),
													Bind(new Label ()
														{
															TextColor = Color.FromRgba (0, 121, 0, 255),
															FontSize = 15		
														}, Label.TextProperty, "AddressFrom"),
												}
											}, 0, 0
										},
										{
											new StackLayout() {
												// End block in red, placed at column 0, row 1.
												// LayoutOptions.End pushes it to the bottom of its
												// row.
												Spacing = 1,
												VerticalOptions = LayoutOptions.End,
												Children = {
													Bind(new Label ()
														{
															TextColor = Color.FromRgba (179, 0, 0, 255),
															FontSize = 12
														}, Label.TextProperty, "TimeStampToString"),
													Bind(new Label ()
														{
														    TextColor = Color.FromRgba(179, 0, 0, 255),
															FontSize = 15		
														}, Label.TextProperty, "AddressTo"),
												}
											}, 0, 1
										},
										{
											new Grid() {
												// The summary grid is added with left 1, right 2,
												// top 0, bottom 2, so it fills column 1 across both
												// rows. Inside, column 0 holds 17x17 icons and
												// column 1 holds values. Rows run time, trip type,
												// distance, parking.
												VerticalOptions = LayoutOptions.Center,
												Padding = new Thickness(3),
												ColumnDefinitions =
												{
													new ColumnDefinition { Width = GridLength.Auto },
													new ColumnDefinition { Width = GridLength.Auto },
												},
												RowDefinitions =
												{
													new RowDefinition { Height = GridLength.Auto },
													new RowDefinition { Height = GridLength.Auto },
													new RowDefinition { Height = GridLength.Auto },
													new RowDefinition { Height = GridLength.Auto },
												},
												Children =
												{
													{
														new Image()
														{
															Source = ImageSource.FromFile("icon_time.png"),													
															WidthRequest = 17,
															HeightRequest = 17
														}, 0, 0
													},
													{
														Bind(new Label()
														{
															TextColor = Color.Black,
															FontSize = 14,
															HorizontalOptions = LayoutOptions.Start
														}, Label.TextProperty, "DifferenceFormatted"), 1, 0
													},
													{
														new Image()
														{
															Source = ImageSource.FromFile("icon_type.png"),
															WidthRequest = 17,
															HeightRequest = 17
														}, 0, 1
													},
													{
														new Frame()
														{
															// Background alpha 34 of 255 is about 13% black, a
															// faint gray behind the trip type. Its text goes
															// through the UiTranslator converter. If that key is
															// not found, the binding has no converter and shows
															// the value unchanged.
															Padding = 4,
															HorizontalOptions = LayoutOptions.FillAndExpand,
															HasShadow = false,
															BackgroundColor = Color.FromRgba(0, 0, 0, 34),
															Content = Bind(new Label()
															{
																VerticalOptions = LayoutOptions.Center,
																HorizontalOptions = LayoutOptions.Center,
																TextColor = Color.Black,
																BackgroundColor = Color.Transparent,
																FontSize = 14,
																GestureRecognizers = {
																	tripTypeTap
																}
															}, Label.TextProperty, "TripTypeFromString", (IValueConverter)GetResource("UiTranslator"))
														}, 1, 1
													},
													{
														new Image()
														{
															// In the parking row below, the icon and the label
															// both bind IsVisible to ShowParkingTime, so they
															// show or hide together. The label is wrapped in
															// Bind twice, once for text and once for visibility.
															Source = ImageSource.FromFile("icon_distance.png"),
															WidthRequest = 17,
															HeightRequest = 17
														}, 0, 2
													},
													{
														Bind(new Label()
														{
															TextColor = Color.Black,
															FontSize = 14
														}, Label.TextProperty, "DistanceFormatted"), 1, 2
													},
													{
														Bind(new Image()
														{
															Source = ImageSource.FromFile("icon_parking.png"),													
															WidthRequest = 17,
															HeightRequest = 17
														}, VisualElement.IsVisibleProperty, "ShowParkingTime"), 0, 3
													},
													{
														Bind(Bind(new Label()
														{
															TextColor = Color.Black,
															FontSize = 14
														}, Label.TextProperty, "ParkingTimeFormatted"), VisualElement.IsVisibleProperty, "ShowParkingTime"), 1, 3
													}
												}
											}, 1, 2, 0, 2
										}
									}
								},
							}
						}, VisualElement.BackgroundColorProperty, ".", (IValueConverter)GetResource("AlternatingRowsConverter"), TripsListView)
					};
				}

		/// <summary>
		/// Returns the same element it was given, so calls can be nested and chained.
		/// </summary>
		private static T Bind<T>(T element, BindableProperty property, string path, IValueConverter converter = null, object converterParameter = null) where T : BindableObject
		{
			// BindingMode.Default uses the bound property's own default mode.
			element.SetBinding(property, new Binding(path, BindingMode.Default, converter, converterParameter));
			return element;
		}

		private object GetResource(string key)
		{
			object value;
			// Page resources are checked first, so they win over application entries with the same
			// key.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// Callers cast the result straight to IValueConverter. A missing key gives null and so
			// no converter, but a found value of another type throws InvalidCastException at the
			// cast.
			return null;
		}
	}
}
