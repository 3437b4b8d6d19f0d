using System;

namespace Xamarin.Core.Extensions
{
    public static class TimeSpanExtensions
    {
        public static bool IsGreatThanZero(this TimeSpan value) => value > TimeSpan.Zero;

        public static bool IsZero(this TimeSpan value) => value == TimeSpan.Zero;

        public static bool IsLessThanZero(this TimeSpan value) => value < TimeSpan.Zero;
    }
}
