using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GallaNix.Resources;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Only the Hours and Minutes components are shown; Days and Seconds are dropped, so 1 day
        /// 2 h 5 min gives "2 h 5 min" and 40 seconds gives the less-than-a-minute text.
        /// </summary>
        public static string GetDurationString(System.TimeSpan duration)
        {
            StringBuilder sb = new StringBuilder();
            if (duration.IsGreatThanZero())
            {
                if (duration.Hours != 0)
                {
                    sb.Append(duration.Hours + " " + GetHoursDurationNominative(duration.Hours));
                }

                if (duration.Minutes != 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                    }

                    sb.Append(duration.Minutes + " " + GetMinutesDurationNominative(duration.Minutes));
                }

                // Reached when a positive duration has zero hours and minutes, such as 30 seconds
                // or exactly 24 hours.
                if (sb.Length == 0)
                {
                    sb.Append(LocalizedResources.Common_Duration_LessMinute);
                }
            }
            else if (duration.IsLessThanZero())
            {
                sb.Append(LocalizedResources.Common_Duration_NotStarted);
            }
            else
            {
                // A zero duration is shown as less than a minute, not as not started.
                sb.Append(LocalizedResources.Common_Duration_LessMinute);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The three resource forms follow the one/few/many plural pattern; TextPluralHelper picks
        /// one from the count.
        /// </summary>
        public static string GetHoursDurationNominative(int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Hour_Nominative_1, LocalizedResources.Hour_Nominative_2, LocalizedResources.Hour_Nominative_5);
        }

        public static string GetHoursDurationGenitive(int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Hour_Genitive_1, LocalizedResources.Hour_Genitive_2, LocalizedResources.Hour_Genitive_5);
        }

        public static string GetMinutesDurationNominative(int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Minute_Nominative_1, LocalizedResources.Minute_Nominative_2, LocalizedResources.Minute_Nominative_5);
        }

        public static string GetMinutesDurationGenitive(int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Minute_Genitive_1, LocalizedResources.Minute_Genitive_2, LocalizedResources.Minute_Genitive_5);
        }

        public static string GetDaysDurationNominative(int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Day_Nominative_1, LocalizedResources.Day_Nominative_2, LocalizedResources.Day_Nominative_5);
        }

        public static string GetWeeksDurationNominative(int weeks)
        {
            return TextPluralHelper.GetPluralForm(weeks, LocalizedResources.Week_Nominative_1, LocalizedResources.Week_Nominative_2, LocalizedResources.Week_Nominative_5);
        }

        public static string GetMonthDurationNominative(this int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Month_Nominative_1, LocalizedResources.Month_Nominative_2, LocalizedResources.Month_Nominative_5);
        }

        public static string GetMonthDurationGenitive(int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Month_Genitive_1, LocalizedResources.Month_Genitive_2, LocalizedResources.Month_Genitive_5);
        }

        public static string GetYearDurationNominative(this int value)
        {
            return TextPluralHelper.GetPluralForm(value, LocalizedResources.Year_Nominative_1, LocalizedResources.Year_Nominative_2, LocalizedResources.Year_Nominative_5);
        }

        public static string GetYearDurationGenitive(this int year)
        {
            return TextPluralHelper.GetPluralForm(year, LocalizedResources.Year_Genitive_1, LocalizedResources.Year_Genitive_2, LocalizedResources.Year_Genitive_5);
        }

        public static string GetDaySleepCountNominative(int count)
        {
            return TextPluralHelper.GetPluralForm(count, LocalizedResources.Sleep_Nominative_1, LocalizedResources.Sleep_Nominative_2, LocalizedResources.Sleep_Nominative_5);
        }

        public static string GetDaySleepCountGenitive(int count)
        {
            return TextPluralHelper.GetPluralForm(count, LocalizedResources.Sleep_Genitive_1, LocalizedResources.Sleep_Genitive_2, LocalizedResources.Sleep_Genitive_5);
        }

        public static IList<Span> GetHoursAndMinutesFormattedString(System.TimeSpan time, double primaryFontSize, double secondaryFontSize)
        {
            List<Span> spans = new List<Span>();
            // Whole days are folded into hours so 1 day 3 h shows as 27; Abs drops the sign, so
            // negative spans show the same as positive ones.
            int hours = System.Math.Abs(time.Hours) + 24*System.Math.Abs(time.Days);
            if (hours > 0)
            {
                spans.Add(GetIntSpan(hours, primaryFontSize));
                spans.Add(GetSpaceSpan(secondaryFontSize));
                spans.Add(GetTextSpan(GetHoursDurationNominative(hours), secondaryFontSize));
            }

            // Seconds are ignored, so a span under one minute yields an empty list.
            if (System.Math.Abs(time.Minutes) > 0)
            {
                if (hours > 0)
                {
                    spans.Add(GetSpaceSpan(secondaryFontSize));
                }

                // GetIntSpan takes the absolute value, so a negative minute count still shows
                // without a minus sign.
                spans.Add(GetIntSpan(time.Minutes, primaryFontSize));
                spans.Add(GetSpaceSpan(secondaryFontSize));
                spans.Add(GetTextSpan(GetMinutesDurationNominative(System.Math.Abs(time.Minutes)), secondaryFontSize));
            }

            return spans;
        }

        /// <summary>
        /// Unlike the span version, days are not folded in and the sign is kept, so -1 h 30 min
        /// gives "-1 ... -30 ..."; the plural form is still chosen from the absolute value.
        /// </summary>
        public static string GetHoursAndMinutesNominativeString(this System.TimeSpan time)
        {
            StringBuilder sb = new StringBuilder();
            if (System.Math.Abs(time.Hours) > 0)
            {
                sb.Append(time.Hours);
                sb.Append(" ");
                sb.Append(GetHoursDurationNominative(System.Math.Abs(time.Hours)));
            }

            if (System.Math.Abs(time.Minutes) > 0)
            {
                if (System.Math.Abs(time.Hours) > 0)
                {
                    sb.Append(" ");
                }

                sb.Append(time.Minutes);
                sb.Append(" ");
                sb.Append(GetMinutesDurationNominative(System.Math.Abs(time.Minutes)));
            }

            // Empty when both hours and minutes are zero.
            return sb.ToString();
        }

        /// <summary>
        /// Both parts are taken as absolute values, so negative spans read the same as positive
        /// ones.
        /// </summary>
        public static string GetHoursAndMinutesGenitiveString(System.TimeSpan time)
        {
            StringBuilder sb = new StringBuilder();
            int hours = System.Math.Abs(time.Hours);
            if (hours > 0)
            {
                sb.Append(hours);
                sb.Append(" ");
                sb.Append(GetHoursDurationGenitive(hours));
            }

            int minutes = System.Math.Abs(time.Minutes);
            if (minutes > 0)
            {
                if (hours > 0)
                {
                    sb.Append(" ");
                }

                sb.Append(minutes);
                sb.Append(" ");
                sb.Append(GetMinutesDurationGenitive(minutes));
            }

            return sb.ToString();
        }

        public static string GetSleepCountString(int sleepCount)
        {
            return sleepCount.ToString(CultureInfo.CurrentCulture) + " " + GetDaySleepCountNominative(sleepCount);
        }

        /// <summary>
        /// At 12 months or more the age splits into years and remaining months, for example 14
        /// gives 1 year 2 months and 24 gives just 2 years.
        /// </summary>
        public static string GetAgeNominativeString(int monthCount)
        {
            string strAge;
            if (monthCount >= 12)
            {
                int yearCount = GetYearsCount(monthCount);
                int mntCount = GetMonthCount(monthCount);
                strAge = yearCount + " " + GetYearDurationNominative(yearCount);
                if (mntCount != 0)
                {
                    strAge = strAge + " " + mntCount + " " + GetMonthDurationNominative(mntCount);
                }
            }
            else
            {
                strAge = monthCount + " " + GetMonthDurationNominative(monthCount);
            }

            return strAge;
        }

        /// <summary>
        /// Same split as the nominative version, using genitive forms so it can follow a
        /// preposition or sit inside a range.
        /// </summary>
        public static string GetAgeGenitiveString(int monthCount)
        {
            string strAge;
            if (monthCount >= 12)
            {
                int yearCount = GetYearsCount(monthCount);
                int mntCount = GetMonthCount(monthCount);
                strAge = yearCount + " " + GetYearDurationGenitive(yearCount);
                if (mntCount != 0)
                {
                    strAge = strAge + " " + mntCount + " " + GetMonthDurationGenitive(mntCount);
                }
            }
            else
            {
                strAge = monthCount + " " + GetMonthDurationGenitive(monthCount);
            }

            return strAge;
        }

        /// <summary>
        /// A range uses genitive forms for both ends; equal ends give one nominative age.
        /// </summary>
        public static string GetMonthInterval(int monthStart, int monthEnd)
        {
            if (!monthStart.Equals(monthEnd))
            {
                return GetAgeGenitiveString(monthStart) + " - " + GetAgeGenitiveString(monthEnd);
            }

            return GetAgeNominativeString(monthStart);
        }

        public static string GetHoursAndMinutesNominativeShortString(this System.TimeSpan time)
        {
            // TotalHours keeps days in the hour count, so 26 h 5 min gives "26:05"; a negative
            // span puts a minus sign in each part.
            return $"{(int)time.TotalHours:D2}:{time.Minutes:D2}";
        }

        public static string GetDatePeriodHeader(System.DateTime startDate, System.DateTime endDate)
        {
            // Only the month number is compared, not the year, so dates in the same month of
            // different years take the short form.
            if (startDate.Month == endDate.Month)
            {
                // Same month: the month name appears once, after the end day.
                return string.Format("{0:dd}-{1:dd MMMM}", startDate, endDate);
            }

            return string.Format("{0:dd MMM}-{1:dd MMM}", startDate, endDate);
        }

        public static FormattedString GetPrimaryFormattedDate(System.DateTime date, string format = "dd MMMM yyyy")
        {
            FormattedString formattedString = new FormattedString();
            Span span = new Span
            {
                Text = date.ToString(format),
                FontAttributes = FontAttributes.Bold
            };
            // The font size is set only on Android; other platforms keep the default size.
            if (Device.RuntimePlatform == "Android")
            {
                span.FontSize = FontSizes.CaptionFontSize;
            }

            // The color follows the app's light or dark theme rather than being fixed.
            span.SetAppThemeColor(
                Span.TextColorProperty,
                Colors.PrimaryTextColorLight,
                Colors.PrimaryTextColorDark
            );

            formattedString.Spans.Add(span);
            return formattedString;
        }

        /// <summary>
        /// Integer division, so a remainder of months goes to GetMonthCount.
        /// </summary>
        private static int GetYearsCount(int months)
        {
            return months / 12;
        }

        private static int GetMonthCount(int months)
        {
            return months % 12;
        }

        private static Span GetIntSpan(int value, double fontSize)
        {
            return new Span
            {
                Text = System.Math.Abs(value).ToString(),
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold
            };
        }

        private static Span GetTextSpan(string text, double fontSize)
        {
            return new Span
            {
                Text = text,
                FontSize = fontSize
            };
        }

        private static Span GetSpaceSpan(double fontSize)
        {
            return new Span
            {
                Text = " ",
                FontSize = fontSize
            };
        }

        /// <summary>
        /// Only Hours and Minutes are used, so days are dropped: 25 h shows as "01:00".
        /// </summary>
        public static FormattedString GetPrimaryFormattedTime(System.TimeSpan time)
        {
            FormattedString formattedString = new FormattedString();
            Span span = new Span
            {
                Text = $"{time.Hours:D2}:{time.Minutes:D2}",
                FontAttributes = FontAttributes.Bold
            };

            if (Device.RuntimePlatform == "Android")
            {
                span.FontSize = FontSizes.CaptionFontSize;
            }

            span.SetAppThemeColor(
                Span.TextColorProperty,
                Colors.PrimaryTextColorLight,
                Colors.PrimaryTextColorDark
            );

            formattedString.Spans.Add(span);
            return formattedString;
        }

        public static FormattedString GetSecondaryFormattedTime(System.TimeSpan time)
        {
            FormattedString formattedString = new FormattedString();
            Span span = new Span
            {
                Text = $"{time.Hours:D2}:{time.Minutes:D2}"
            };
            span.SetAppThemeColor(Span.TextColorProperty, Colors.SecondaryTextColorLight,
                Colors.SecondaryTextColorDark);
            formattedString.Spans.Add(span);
            return formattedString;
        }

        public static FormattedString GetSecondaryFormattedString(string placeholder)
        {
            FormattedString formattedString = new FormattedString();
            Span span = new Span
            {
                Text = placeholder
            };
            span.SetAppThemeColor(Span.TextColorProperty, Colors.SecondaryTextColorLight,
                Colors.SecondaryTextColorDark);
            formattedString.Spans.Add(span);
            return formattedString;
        }
    }
}
