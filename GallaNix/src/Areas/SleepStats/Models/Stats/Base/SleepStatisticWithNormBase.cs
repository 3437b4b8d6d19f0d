using GallaNix.DAL.Models.Norms;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    /// <summary>
    /// Adds the age norm that subclasses use for the badge colour, the range text and the dialog
    /// text.
    /// </summary>
    public abstract class SleepStatisticWithNormBase<T> : SleepStatisticBase<T>, ISleepStatisticWithNorm
    {
        protected SleepStatisticWithNormBase(string text, T innerValue, SleepNormDb sleepNorm, int currentAge, bool withColorBadges) : base(text, innerValue, currentAge, withColorBadges)
        {
            SleepNorm = sleepNorm;
        }

        protected SleepNormDb SleepNorm { get; }

        public abstract string DialogMessage { get; }
        public abstract string Bounds { get; }
    }
}
