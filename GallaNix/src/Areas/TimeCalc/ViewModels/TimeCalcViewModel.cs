using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Microsoft.AppCenter.Analytics;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using XamarinForms.Core.ViewModels;
using System.Threading.Tasks;
using XamarinForms.Core.Builders;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.Controls.Pickers;

namespace GallaNix.Areas.TimeCalc.ViewModels
{
    /// <summary>
    /// Screen model for choosing the calculation type; the choice is kept in
    /// TimeCalcSettings.LastSelected, so it is restored the next time the screen opens.
    /// </summary>
    public sealed class TimeCalcViewModel : ViewModelBase
    {
        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            Analytics.TrackEvent(AnalyticEvents.OpenTimeCalc);
            return base.OnAppearingAsync(navigationParameters);
        }

        private int _selectedIndex = -1;

        public TimeCalcViewModel()
        {
            PickerItems = new ObservableCollection<ContentPickerItem>
            {
                new ContentPickerItem() { Id = "0", Text = LocalizedResources.DatePeriod },
                new ContentPickerItem() { Id = "1", Text = LocalizedResources.DateAndTime },
                new ContentPickerItem() { Id = "2", Text = LocalizedResources.Sum },
            };

            // The stored value must be 0 to 2, a valid index into PickerItems, or SelectedItemText
            // throws when it indexes the list.
            SelectedIndex = TimeCalcSettings.LastSelected;
            // Raised a second time in case SetProperty reported no change because the stored value
            // equals the current one.
            OnPropertyChanged(nameof(SelectedItemText));
        }

        public ObservableCollection<ContentPickerItem> PickerItems { get; }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                SetProperty(ref _selectedIndex, value);
                OnPropertyChanged(nameof(SelectedItemText));
                // Saved on every assignment, including one that changes nothing, so the
                // constructor writes the restored value straight back.
                TimeCalcSettings.LastSelected = value;
            }
        }

        /// <summary>
        /// A new FormattedString is built on each read, and each read indexes PickerItems with
        /// SelectedIndex.
        /// </summary>
        public FormattedString SelectedItemText
        {
            get => new FormattedString
            {
                Spans =
                    {
                        new SpanBuilder(LocalizedResources.CalculationType).SetFontSize(FontSizes.MicroFontSize).SetTextColor(Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark).GetSpan(),
                        SpanBuilder.NewLine(5),
                        SpanBuilder.NewLine(5),
                        new SpanBuilder(PickerItems[SelectedIndex].Text).WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan(),
                    }
            };
        }
    }
}
