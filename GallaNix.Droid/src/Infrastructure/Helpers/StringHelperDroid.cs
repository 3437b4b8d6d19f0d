using System;
using System.Text;
using Android.Content;
using Xamarin.Core.Extensions;

namespace GallaNix.Droid.Infrastructure.Helpers
{
    public static class StringHelperDroid
    {
        /// <summary>
        /// The shared StringHelper.GetDurationString in the context's language: "2 h 15 min" from
        /// the Hours and Minutes components (days and seconds are dropped); a positive duration
        /// without them is less than a minute, as is zero; a negative one has not started.
        /// </summary>
        public static string GetDurationString(Context context, TimeSpan duration)
        {
            if (duration.IsLessThanZero())
                return context.GetText(Resource.String.label_duration_notStarted);

            var sb = new StringBuilder();

            if (duration.Hours != 0)
                sb.Append(duration.Hours + " " + context.GetText(Resource.String.label_duration_hours));

            if (duration.Minutes != 0)
            {
                if (sb.Length > 0)
                    sb.Append(" ");

                sb.Append(duration.Minutes + " " + context.GetText(Resource.String.label_duration_minutes));
            }

            if (sb.Length == 0)
                sb.Append(context.GetText(Resource.String.label_duration_lessMinute));

            return sb.ToString();
        }
    }
}
