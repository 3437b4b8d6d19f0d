using System.Collections.Generic;
using System.Linq;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.MonthDiagram.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SleepMonthDiagramSleepInfoDialog : PopupPage
	{
		/// <summary>
		/// Builds the whole dialog once from preformatted strings; intervals are shown in the order
		/// given, and an empty sequence leaves only the total line.
		/// </summary>
		public SleepMonthDiagramSleepInfoDialog(string title, string subTitle, IEnumerable<(string interval, string duration)> intervals, string total)
		{
			InitializeComponent();
			DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);
			ctrlHeader.PopupRootView = grdRoot;

            ctrlHeader.Title = title;
			lblSubTitle.Text = subTitle;

			// Interval rows must be added before the total so the total always ends the list.
			stkDurations.Children.AddRange(intervals.Select(x => GetDurationControl(x.interval, x.duration)));

			var lblTotal = new Label() { Text = total };
			// Throws if the application resources lack "BodyLabelStyle".
			lblTotal.Style = (Style)Application.Current.Resources["BodyLabelStyle"];
			stkDurations.Children.Add(lblTotal);

			// Slides in from and out to the bottom, matching the bottom-sheet layout.
			Animation = new MoveAnimation()
			{
				PositionIn = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Bottom,
				PositionOut = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Bottom
			};
		}

		private static View GetDurationControl(string interval, string duration)
		{
			var stkDuration = new StackLayout { Orientation = StackOrientation.Horizontal };
			// NoWrap keeps each interval on one line; long text is cut instead of growing the row.
			var lblInterval = new Label { FontSize = GallaNix.Resources.FontSizes.BodyFontSize, Text = interval, LineBreakMode = LineBreakMode.NoWrap };
			// Colour switches with the light or dark theme without rebuilding the row.
			lblInterval.SetOnAppTheme(Label.TextColorProperty, GallaNix.Resources.Colors.PrimaryTextColorLight, GallaNix.Resources.Colors.PrimaryTextColorDark);
			stkDuration.Children.Add(lblInterval);

			var lblDuration = new Label { FontSize = GallaNix.Resources.FontSizes.SubBodyFontSize, LineBreakMode = LineBreakMode.NoWrap, Text = duration };
			lblDuration.SetOnAppTheme(Label.TextColorProperty, GallaNix.Resources.Colors.SecondaryTextColorLight, GallaNix.Resources.Colors.SecondaryTextColorDark);
			stkDuration.Children.Add(lblDuration);

			return stkDuration;
		}
	}
}
