namespace Xamarin.Core.Helpers
{
    /// <summary>
    /// Ranges are inclusive at both ends.
    /// </summary>
    public static class IntHelper
    {
        public static bool IsIntersected(int min, int max, int value)
        {
            return value >= min && value <= max;
        }

        public static bool IsIntersected(int min1, int max1, int min2, int max2)
        {
            return min1 <= max2 && min2 <= max1;
        }

        /// <summary>
        /// The larger of two values; a missing value loses to any present one.
        /// </summary>
        public static int? Max(this int? value, int? other)
        {
            if (!value.HasValue)
            {
                return other;
            }

            return other.HasValue && other.Value > value.Value ? other : value;
        }
    }
}
