using GallaNix.DAL.Models.Norms;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using System;
using Xamarin.Core.Extensions;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    public abstract class TimeSpanSleepWithNormStatisticBase : SleepStatisticWithNormBase<TimeSpan>
    {
        protected override IndicatorColorType BadgeType
        {
            get
            {
                IndicatorColorType indicatorColorType = base.BadgeType;

                // A zero or negative duration gets no badge even when a norm exists, so days with
                // no data are not flagged.
                if (MinimumDurationInMinutes.HasValue && MaximumDurationInMinutes.HasValue && InnerValue.IsGreatThanZero() && WithColorBadges)
                {
                    // Compared in whole and fractional minutes; the bounds are inclusive, so 90
                    // minutes against a 90 - 120 range is Norm.
                    if (InnerValue.TotalMinutes < MinimumDurationInMinutes.Value)
                    {
                        indicatorColorType = IndicatorColorType.LessNorm;
                    }

                    else if (InnerValue.TotalMinutes > MaximumDurationInMinutes.Value)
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

        public override string Bounds
        {
            get
            {
                string bounds = string.Empty;

                if (MinimumDurationInMinutes.HasValue && MaximumDurationInMinutes.HasValue)
                {
                    if (MinimumDurationInMinutes.Value == MaximumDurationInMinutes.Value)
                    {
                        // Equal bounds print one duration, for example 90 minutes as a single
                        // hours-and-minutes string.
                        bounds = StringHelper.GetHoursAndMinutesGenitiveString(TimeSpan.FromMinutes(MinimumDurationInMinutes.Value));
                    }
                    else
                    {
                        // Minutes become TimeSpans so the helper can format them; 75 and 150 give
                        // "1 h 15 min - 2 h 30 min" style text.
                        TimeSpan wakeBeforeNightMin = TimeSpan.FromMinutes(MinimumDurationInMinutes.Value);
                        TimeSpan wakeBeforeNightMax = TimeSpan.FromMinutes(MaximumDurationInMinutes.Value);
                        bounds = StringHelper.GetHoursAndMinutesGenitiveString(wakeBeforeNightMin) + " - " + StringHelper.GetHoursAndMinutesGenitiveString(wakeBeforeNightMax);
                    }
                }

                return bounds;
            }
        }

        public override string DialogMessage
        {
            get
            {
                string message = string.Empty;

                if (MinimumDurationInMinutes.HasValue && MaximumDurationInMinutes.HasValue)
                {
                    // Unlike the range text, the dialog text is empty when the measured duration
                    // is zero or less.
                    if (InnerValue.IsGreatThanZero())
                    {
                        if (CurrentAge > 0)
                        {
                            message = string.Format(LocalizedResources.Norms_NormsFor, StringHelper.GetAgeGenitiveString(CurrentAge));
                        }
                        else
                        {
                            message = LocalizedResources.Norms_NormsForNewborn;
                        }
                    }
                }

                return message;
            }
        }

        protected TimeSpanSleepWithNormStatisticBase(string text, TimeSpan innerValue, int currentAge, SleepNormDb norm, bool withColorBadges) : base(text, innerValue, norm, currentAge, withColorBadges)
        {
        }

        /// <summary>
        /// Subclasses supply the norm bounds in minutes; both stay null unless overridden, which
        /// turns off the badge, range and dialog.
        /// </summary>
        protected virtual double? MinimumDurationInMinutes => default;
        protected virtual double? MaximumDurationInMinutes => default;
    }
}
