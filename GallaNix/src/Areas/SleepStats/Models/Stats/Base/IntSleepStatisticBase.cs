namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    public abstract class IntSleepStatisticBase : SleepStatisticBase<int>
    {
        /// <summary>
        /// Age is fixed at 0 and badges are off, so BadgeType stays NoIndicator.
        /// </summary>
        protected IntSleepStatisticBase(string text, int innerValue) : base(text, innerValue, 0, default)
        {
        }
    }
}
