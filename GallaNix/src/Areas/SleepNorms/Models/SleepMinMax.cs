namespace GallaNix.Areas.SleepNorms.Models
{
    /// <summary>
    /// Immutable pair of lower and upper values; nothing checks that MinValue is not above
    /// MaxValue.
    /// </summary>
    public sealed class SleepMinMax<T>
    {
        public SleepMinMax(T min, T max)
        {
            MinValue = min;
            MaxValue = max;
        }

        /// <summary>
        /// Use this for a single value; both bounds then hold it.
        /// </summary>
        public SleepMinMax(T value)
        {
            MinValue = value;
            MaxValue = value;
        }

        public T MinValue { get; }

        public T MaxValue { get; }
    }
}
