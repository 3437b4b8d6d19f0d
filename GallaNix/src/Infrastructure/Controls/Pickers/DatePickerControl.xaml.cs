/*
 * Shows a tappable date field that opens an Acr.UserDialogs date prompt and keeps the chosen date
 * in a two-way bindable SelectedDate. OnOpenPicker fills the prompt from the bound limits and
 * title, and on confirmation writes SelectedDate, runs AcceptCommand and raises DateChangedEvent.
 * Every SelectedDate change goes through OnSelectedDateChanged to UpdateControl, which switches
 * between content and placeholder.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Pickers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DatePickerControl : XamarinForms.Core.Controls.Pickers.PickerBase
	{
		public DatePickerControl()
		{
			InitializeComponent();

			Xamarin.CommunityToolkit.Effects.TouchEffect.SetCommand(this, OpenPickerCommand);

			// The changed callback does not fire for the null default, so the initial visibility
			// has to be set here.
			UpdateControl();
		}

		protected override async Task OnOpenPicker()
		{
			DatePromptConfig dpc = new DatePromptConfig();

			dpc.SelectedDate = SelectedDate;
			// Date drops the time part, so a bound limit of 14:30 on a day becomes midnight of
			// that day.
			dpc.MinimumDate = MinimumDate?.Date;
			dpc.MaximumDate = MaximumDate?.Date;
			dpc.Title = Title;

			DatePromptResult result = await UserDialogs.Instance.DatePromptAsync(dpc);
			// A cancelled prompt leaves SelectedDate unchanged and runs neither the command nor
			// the event.
			if (result.Ok)
			{
				// If the value differs, the changed callback updates visibility before
				// AcceptCommand and DateChangedEvent run.
				SelectedDate = result.SelectedDate;

				AcceptCommand?.Execute(null);

				DateChangedEvent?.Invoke(this, SelectedDate);
			}
		}

		/// <summary>
		/// TwoWay sends a picked date back to the bound source without an explicit binding mode.
		/// </summary>
		public readonly static BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(DatePickerControl), default(DateTime?), BindingMode.TwoWay, null, OnSelectedDateChanged);

		public DateTime? SelectedDate
		{
			get => (DateTime?)GetValue(SelectedDateProperty);
			set => SetValue(SelectedDateProperty, value);
		}

		readonly public static BindableProperty DefaultDateProperty = BindableProperty.Create(nameof(DefaultDate), typeof(DateTime), typeof(DatePickerControl), DateTime.Today);

		public DateTime DefaultDate
		{
			get => (DateTime)GetValue(DefaultDateProperty);
			set => SetValue(DefaultDateProperty, value);
		}

		readonly public static BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime?), typeof(DatePickerControl), default);

		public DateTime? MinimumDate
		{
			get => (DateTime?)GetValue(MinimumDateProperty);
			set => SetValue(MinimumDateProperty, value);
		}

		readonly public static BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime?), typeof(DatePickerControl), default);

		public DateTime? MaximumDate
		{
			get => (DateTime?)GetValue(MaximumDateProperty);
			set => SetValue(MaximumDateProperty, value);
		}

		public event EventHandler<DateTime?> DateChangedEvent;

		static void OnSelectedDateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((DatePickerControl)bindable).UpdateControl();
		}

		protected override void UpdateControl()
		{
			cnvContent.IsVisible = SelectedDate.HasValue;
			cnvPlaceholder.IsVisible = !SelectedDate.HasValue;
		}
	}
}
