/*
 * Builds the weekly time-entry page in code. InitializeComponent gives the page a new
 * TimeWeeklyViewModel as its binding context, then lays out a five-column grid holding a site
 * header, a week navigation bar, five tappable day cells and a bound list of details.
 * CreateDayFrame builds each day cell and binds its labels to view-model properties whose names
 * end in the day's index. It hands the inner controls back through out parameters, which fill the
 * numbered per-day fields. Add and delete buttons float over the grid inside an AbsoluteLayout
 * near the bottom-right corner.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;
using System.Linq;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Views;
using TimeEntryV3.Models;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui;

namespace TimeEntryV3.Views;

public partial class TimeWeeklyView : ContentPage
{
	private static readonly Color HeaderBlue = Color.FromRgb(0x00, 0x4B, 0x85);
	private static readonly Color DarkText = Color.FromRgb(0x33, 0x33, 0x33);
	private static readonly Color DeleteRed = Color.FromRgb(0xE6, 0x4C, 0x3C);

	/// <summary>
	/// These controls are all created in InitializeComponent, so they stay null until it has run.
	/// </summary>
	private Image ImgLocation;
	private Label lblCompanySite;
	private Button btnBack;
	private Label lblWeekList;
	private Button btnNext;
	private StackLayout ListStack;
	private StackLayout StkFrameDay1;
	private StackLayout StkDay1;
	private Label Day1;
	private Label Date1;
	private Label hrs1;
	private Label status1;
	private StackLayout StkFrameDay2;
	private StackLayout StkDay2;
	private Label Day2;
	private Label Date2;
	private Label hrs2;
	private Label status2;
	private StackLayout StkFrameDay3;
	private StackLayout StkDay3;
	private Label Day3;
	private Label Date3;
	private Label hrs3;
	private Label status3;
	private StackLayout StkFrameDay4;
	private StackLayout StkDay4;
	private Label Day4;
	private Label Date4;
	private Label hrs4;
	private Label status4;
	private StackLayout StkFrameDay5;
	private StackLayout StkDay5;
	private Label Day5;
	private Label Date5;
	private Label hrs5;
	private Label status5;
	private CheckBox chkDeleteAll;
	private ListView TimeDetailList;
	private Frame fabBtnAddFrame;
	private ImageButton fabBtnAddDetail;
	private Frame fabBtnDeleteFrame;
	private ImageButton fabBtnDeleteDetail;

	/// <summary>
	/// Rows 0 to 2 hold the header, the week bar and the day cells, and row 4 holds the details.
	/// Rows 3 and 5 get no children here.
	/// </summary>
	private void InitializeComponent()
	{
		Title = "Time Entry";
		BackgroundColor = Colors.LightGray;
		BindingContext = new TimeWeeklyViewModel();

		var grid = new Grid
		{
			RowSpacing = 0,
			ColumnSpacing = 1,
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		for (int i = 0; i < 5; i++)
		{
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		}

		ImgLocation = new Image
		{
			Source = ImageSource.FromFile("LocationPin.png"),
			WidthRequest = 15,
			HeightRequest = 15,
			Aspect = Aspect.AspectFit
		};
		lblCompanySite = new Label
		{
			FontSize = 15,
			TextColor = Colors.White,
			VerticalTextAlignment = TextAlignment.Center
		};
		lblCompanySite.SetBinding(Label.TextProperty, "CompanySiteName");

		var siteStack = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Children = { ImgLocation, lblCompanySite }
		};
		var headerStack = new StackLayout
		{
			Padding = new Thickness(5),
			Orientation = StackOrientation.Horizontal,
			HeightRequest = 30,
			BackgroundColor = HeaderBlue,
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Children = { siteStack }
		};
		Grid.SetColumnSpan(headerStack, 5);
		grid.Children.Add(headerStack);

		btnBack = new Button
		{
			FontSize = 20,
			BackgroundColor = Colors.White,
			BorderWidth = 0,
			BorderColor = Colors.White,
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			TextColor = DarkText
		};
		btnBack.Clicked += btnBack_Clicked;

		lblWeekList = new Label
		{
			TextColor = DarkText,
			FontSize = 15,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			FontAttributes = FontAttributes.Bold
		};
		lblWeekList.SetBinding(Label.TextProperty, "WeekList");

		btnNext = new Button
		{
			FontSize = 20,
			BackgroundColor = Colors.White,
			HorizontalOptions = LayoutOptions.EndAndExpand,
			BorderColor = Colors.White,
			VerticalOptions = LayoutOptions.FillAndExpand,
			TextColor = DarkText
		};
		btnNext.Clicked += btnNext_Clicked;

		var weekStack = new StackLayout
		{
			BackgroundColor = Colors.White,
			Orientation = StackOrientation.Horizontal,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Children = { btnBack, lblWeekList, btnNext }
		};
		Grid.SetRow(weekStack, 1);
		Grid.SetColumn(weekStack, 0);
		Grid.SetColumnSpan(weekStack, 5);
		grid.Children.Add(weekStack);

		ListStack = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Spacing = 1
		};
		Grid.SetColumn(ListStack, 0);
		Grid.SetRow(ListStack, 2);
		Grid.SetColumnSpan(ListStack, 5);

		StkFrameDay1 = CreateDayFrame(0, "1", 7, TotalHoursProj_Tapped1, out StkDay1, out Day1, out Date1, out hrs1, out status1);
		StkFrameDay2 = CreateDayFrame(1, "2", 7, TotalHoursProj_Tapped2, out StkDay2, out Day2, out Date2, out hrs2, out status2);
		StkFrameDay3 = CreateDayFrame(2, "3", 7, TotalHoursProj_Tapped3, out StkDay3, out Day3, out Date3, out hrs3, out status3);
		StkFrameDay4 = CreateDayFrame(3, "4", 7, TotalHoursProj_Tapped4, out StkDay4, out Day4, out Date4, out hrs4, out status4);
		StkFrameDay5 = CreateDayFrame(4, "5", 9, TotalHoursProj_Tapped5, out StkDay5, out Day5, out Date5, out hrs5, out status5);
		ListStack.Children.Add(StkFrameDay1);
		ListStack.Children.Add(StkFrameDay2);
		ListStack.Children.Add(StkFrameDay3);
		ListStack.Children.Add(StkFrameDay4);
		ListStack.Children.Add(StkFrameDay5);
		grid.Children.Add(ListStack);

		chkDeleteAll = new CheckBox();
		chkDeleteAll.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
		chkDeleteAll.SetBinding(CheckBox.IsCheckedProperty, "Delete");
		chkDeleteAll.CheckedChanged += chkDeleteAll_CheckedChanged;

		var detailsTitle = new Label
		{
			Text = "Time Entry Details",
			TextColor = DarkText,
			FontSize = 15,
			FontAttributes = FontAttributes.Bold,
			VerticalOptions = LayoutOptions.Center
		};
		var detailsHeader = new StackLayout
		{
			BackgroundColor = Colors.White,
			Padding = new Thickness(5, 5, 5, 5),
			Orientation = StackOrientation.Horizontal,
			Spacing = 3,
			Children = { chkDeleteAll, detailsTitle }
		};

		TimeDetailList = new ListView
		{
			SeparatorColor = DarkText,
			SeparatorVisibility = SeparatorVisibility.Default,
			RowHeight = 60,
			ItemTemplate = CreateWeeklyEntryTemplate()
		};
		TimeDetailList.SetBinding(ListView.ItemsSourceProperty, "TimeDetailsSource");
		TimeDetailList.ItemSelected += TimeDetailList_ItemSelected;

		var detailsStack = new StackLayout
		{
			Padding = new Thickness(10, 10, 10, 10),
			Spacing = 3,
			Children = { detailsHeader, TimeDetailList }
		};
		Grid.SetColumn(detailsStack, 0);
		Grid.SetColumnSpan(detailsStack, 5);
		Grid.SetRow(detailsStack, 4);
		grid.Children.Add(detailsStack);

		var contentStack = new StackLayout { Children = { grid } };
		AbsoluteLayout.SetLayoutFlags(contentStack, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
		AbsoluteLayout.SetLayoutBounds(contentStack, new Rect(0, 0, 1, 1));

		fabBtnAddDetail = new ImageButton
		{
			Source = ImageSource.FromFile("add.png"),
			Aspect = Aspect.AspectFit
		};
		fabBtnAddDetail.Clicked += fabBtnAddDetail_Clicked;

		fabBtnAddFrame = new Frame
		{
			BackgroundColor = HeaderBlue,
			CornerRadius = 28,
			WidthRequest = 56,
			HeightRequest = 56,
			Content = fabBtnAddDetail
		};
		AbsoluteLayout.SetLayoutFlags(fabBtnAddFrame, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
		AbsoluteLayout.SetLayoutBounds(fabBtnAddFrame, new Rect(0.97, 0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		fabBtnDeleteDetail = new ImageButton
		{
			Source = ImageSource.FromFile("delete.png"),
			Aspect = Aspect.AspectFit
		};
		fabBtnDeleteDetail.Clicked += fabBtnDeleteDetail_Clicked;

		fabBtnDeleteFrame = new Frame
		{
			BackgroundColor = DeleteRed,
			CornerRadius = 28,
			WidthRequest = 56,
			HeightRequest = 56,
			IsVisible = false,
			HorizontalOptions = LayoutOptions.EndAndExpand,
			Content = fabBtnDeleteDetail
		};
		AbsoluteLayout.SetLayoutFlags(fabBtnDeleteFrame, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
		AbsoluteLayout.SetLayoutBounds(fabBtnDeleteFrame, new Rect(0.97, 0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		var fabStack = new StackLayout { Children = { fabBtnAddFrame, fabBtnDeleteFrame } };
		AbsoluteLayout.SetLayoutFlags(fabStack, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
		AbsoluteLayout.SetLayoutBounds(fabStack, new Rect(0.97, 0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		Content = new AbsoluteLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Children = { contentStack, fabStack }
		};
	}

	/// <summary>
	/// For index "3", the labels bind to Day3, Date3, Hours3, HoursColor3 and Status3. pendingSize
	/// sets both sides of the pending image, which is 7 for the first four days and 9 for the
	/// fifth.
	/// </summary>
	private StackLayout CreateDayFrame(int column, string index, double pendingSize, EventHandler<TappedEventArgs> tapped,
		out StackLayout dayStack, out Label dayLabel, out Label dateLabel, out Label hoursLabel, out Label statusLabel)
	{
		dayLabel = new Label
		{
			TextColor = Colors.Gray,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			FontSize = 15,
			FontAttributes = FontAttributes.Bold
		};
		dayLabel.SetBinding(Label.TextProperty, "Day" + index);

		dateLabel = new Label
		{
			TextColor = Colors.Gray,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			FontSize = 15,
			FontAttributes = FontAttributes.Bold
		};
		dateLabel.SetBinding(Label.TextProperty, "Date" + index);

		hoursLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			FontSize = 13,
			HorizontalOptions = LayoutOptions.Center
		};
		hoursLabel.SetBinding(Label.TextProperty, "Hours" + index);
		// Both the text and the colour of the hours come from the view model, so each day's hours
		// can be coloured on its own.
		hoursLabel.SetBinding(Label.TextColorProperty, "HoursColor" + index);

		var pendingImage = new Image
		{
			Source = ImageSource.FromFile("PendingCircle.png"),
			WidthRequest = pendingSize,
			HeightRequest = pendingSize,
			HorizontalOptions = LayoutOptions.Center
		};

		// This label starts hidden, so only the pending image shows.
		statusLabel = new Label
		{
			TextColor = Colors.Gray,
			FontSize = 13,
			HorizontalOptions = LayoutOptions.Center,
			IsVisible = false
		};
		statusLabel.SetBinding(Label.TextProperty, "Status" + index);

		var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
		tapGesture.Tapped += tapped;

		dayStack = new StackLayout
		{
			Padding = new Thickness(5, 7, 5, 7),
			BackgroundColor = Colors.White,
			Spacing = 3
		};
		// The tap is attached to the whole white cell, so a tap anywhere on the day, date, hours
		// or status fires that day's handler.
		dayStack.GestureRecognizers.Add(tapGesture);
		dayStack.Children.Add(new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.Center,
			Children = { dayLabel, dateLabel }
		});
		dayStack.Children.Add(hoursLabel);
		dayStack.Children.Add(new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			Spacing = 1,
			Children = { pendingImage, statusLabel }
		});

		// This light-gray wrapper adds 1 unit of padding above and 2 below the white cell, which
		// shows as thin gray lines.
		var frameStack = new StackLayout
		{
			Padding = new Thickness(0, 1, 0, 2),
			Orientation = StackOrientation.Vertical,
			BackgroundColor = Colors.LightGray,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Children = { dayStack }
		};
		Grid.SetColumn(frameStack, column);
		Grid.SetRow(frameStack, 2);
		return frameStack;
	}
}
