using GallaNix.DAL.Models.Norms;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    public abstract class IntSleepStatisticWithNormBase : SleepStatisticWithNormBase<int>
    {
        protected override IndicatorColorType BadgeType
        {
            get
            {
                // Falls back to the base badge when there is no complete range or badges are off.
                IndicatorColorType indicatorColorType = base.BadgeType;

                if (IsActive && WithColorBadges)
                {
                    // Both bounds are inclusive: with a range of 2 - 4, a value of 2 or 4 counts
                    // as Norm.
                    if (InnerValue < MinValue)
                    {
                        indicatorColorType = IndicatorColorType.LessNorm;
                    }
                    else if (InnerValue > MaxValue)
                    {
                        indicatorColorType = IndicatorColorType.GreatNorm;
                    }
                    else
                    {
                        indicatorColorType = IndicatorColorType.Norm;
                    }
                }

                return indicatorColorType;
            }
        }

        public override string DialogMessage
        {
            get
            {
                string message = string.Empty;

                if (IsActive)
                {
                    // An age of 0 or below is shown with the newborn text, not a formatted age.
                    if (CurrentAge > 0)
                    {
                        message = string.Format(LocalizedResources.Norms_NormsFor, StringHelper.GetAgeGenitiveString(CurrentAge));
                    }
                    else
                    {
                        message = LocalizedResources.Norms_NormsForNewborn;
                    }
                }

                return message;
            }
        }

        public override string Bounds
        {
            get
            {
                string bounds = string.Empty;

                // Without both bounds no range text is built and an empty string is returned.
                if (MinValue.HasValue && MaxValue.HasValue)
                {
                    // A single-point range shows one number with the nominative word form, for
                    // example "3" and its word.
                    if (MinValue.Value == MaxValue.Value)
                    {
                        bounds = $"{MaxValue.Value} {StringHelper.GetDaySleepCountNominative(MaxValue.Value)}";
                    }
                    else
                    {
                        // The word form is chosen by MaxValue, since it follows the last number,
                        // as in "2 - 4".
                        bounds = $"{MinValue.Value} - {MaxValue.Value} {StringHelper.GetDaySleepCountGenitive(MaxValue.Value)}";
                    }
                }

                return bounds;
            }
        }

        protected IntSleepStatisticWithNormBase(string text, int innerValue, int currentAge, SleepNormDb norm, bool withColorBadges) : base(text, innerValue, norm, currentAge, withColorBadges)
        {
        }

        /// <summary>
        /// Subclasses supply the norm bounds; both stay null unless overridden, which keeps the
        /// badge and dialog inactive.
        /// </summary>
        protected virtual int? MinValue => default;
        protected virtual int? MaxValue => default;

        /// <summary>
        /// The badge and dialog text need both bounds; one bound alone counts as no norm.
        /// </summary>
        private bool IsActive => MinValue.HasValue && MaxValue.HasValue;
    }
}
