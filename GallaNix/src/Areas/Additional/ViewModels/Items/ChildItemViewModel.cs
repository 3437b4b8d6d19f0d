/*
 * Wraps a stored child record for a list row. It exposes the name, the sex and two age strings
 * computed from the birthday against today's date, plus the selection and separator flags that the
 * owning list updates. Both age strings are recomputed on every read, so they reflect the current
 * date without any cached state.
 */
using System;
using System.Text;
using System.Windows.Input;

using NodaTime;

using GallaNix.DAL.Models.Children;
using GallaNix.Infrastructure.Helpers;

using Xamarin.Core.Models;

namespace GallaNix.Areas.Additional.ViewModels.Items
{
	public sealed class ChildItemViewModel : NotifyObject
    {
        private Boolean _isSeparatorVisible;
        private Boolean _isSelected;

        public ChildItemViewModel(ChildItemDb innerItem, ICommand tapCommand)
        {
            InnerItem = innerItem;
            // Selection is copied from the record once; later changes to IsSelected only change
            // this view model's field, not InnerItem.
            IsSelected = innerItem.IsSelected;

            TapCommand = tapCommand;
        }

        public ChildItemDb InnerItem { get; }

        public String Name { get { return InnerItem.Name; } }
        
        /// <summary>
        /// Only the value 1 counts as male; every other value, including 0, takes the non-male
        /// branch in FullAge.
        /// </summary>
        public Boolean IsMale { get { return InnerItem.Sex == 1; } }
        
        public ICommand TapCommand { get; }

        public Boolean IsSeparatorVisible
        {
            get { return _isSeparatorVisible; }
            set { SetProperty(ref _isSeparatorVisible, value); }
        }
        
        public String FullAge
        {
            get
            {
                // The period is split into years, then months, then days, and each nonzero part is
                // appended with a comma before it if text already exists; for example, 1 year, 2
                // months and 0 days gives "1 <year word>, 2 <month word>" and the days part is
                // skipped.
                Period period = Period.Between(LocalDate.FromDateTime(InnerItem.Birthday), LocalDate.FromDateTime(DateTime.Today), PeriodUnits.YearMonthDay);

                StringBuilder builder = new StringBuilder();
                if (period.Years > 0)
                {
                    builder.Append(String.Format("{0} {1}", period.Years, StringHelper.GetYearDurationNominative(period.Years)));
                }
                if (period.Months > 0)
                {
                    if (builder.Length > 0)
                        builder.Append(", ");
                    builder.Append(String.Format("{0} {1}", period.Months, StringHelper.GetMonthDurationNominative(period.Months)));
                }
                if (period.Days > 0)
                {
                    if (builder.Length > 0)
                        builder.Append(", ");
                    builder.Append(String.Format("{0} {1}", period.Days, StringHelper.GetDaysDurationNominative(period.Days)));
                }
                // Text stays empty only when no part is above zero, such as on the birth date
                // itself; then a sex-specific newborn label is used instead.
                if (builder.Length == 0)
                {
                    if (IsMale)
                        builder.Append(Resources.LocalizedResources.Newborn_Boy);
                    else
                        builder.Append(Resources.LocalizedResources.Newborn_Girl);
                }

                return builder.ToString();
            }
        }

        public String AgeInWeeks
        {
            get
            {
                // Whole weeks only, through the helper; under one week the result is an empty
                // string, because nothing is appended.
                Period period = NodaTimeHelper.GetPeriod(InnerItem.Birthday, DateTime.Today, PeriodUnits.Weeks);

                StringBuilder builder = new StringBuilder();
                if (period.Weeks > 0)
                {
                    builder.Append(String.Format("{0} {1}", period.Weeks, StringHelper.GetWeeksDurationNominative(period.Weeks)));
                }

                return builder.ToString();
            }
        }

        public Boolean IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
