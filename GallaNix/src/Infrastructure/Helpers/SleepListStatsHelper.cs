using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Stats;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Xamarin.Core.Extensions;

namespace GallaNix.Infrastructure.Helpers
{
    /// <summary>
    /// Builds the footer figures for a sleep list. Each builder returns null when its figure is
    /// zero or absent, and callers rely on that to hide the row.
    /// </summary>
    public static class SleepListStatsHelper
    {
        /// <summary>
        /// Returns the figures the user enabled, in their chosen order, leaving out any that have
        /// no value. Norm-based figures get the age, the current norm and the badge flag; averages
        /// and plain wake figures take only the items.
        /// </summary>
        public static IReadOnlyCollection<ISleepStatistic> GetFooterData(
            IReadOnlyCollection<IDurationItem> sleeps,
            int ageInMonth,
            SleepNormDb currentNorm,
            bool withColorBadges,
            IEnumerable<SleepListSettingsDb> settings)
        {
            // The capacity is only a hint; the list grows past it if needed.
            List<ISleepStatistic> viewModels = new List<ISleepStatistic>(20);

            // Disabled settings are left out and the rest are shown in ascending Order. Settings
            // with the same Order keep their input order because OrderBy is a stable sort.
            foreach (SleepListSettingsDb settingsDb in settings
                .Where(x => x.IsEnabled)
                .OrderBy(x => x.Order))
            {
                // Setting types are stored as ints, so they are matched against the enum by cast.
                // Any stored value outside this list falls to null and is skipped rather than
                // failing.
                ISleepStatistic statistic = settingsDb.Type switch
                {
                    (int) SleepListSettingsTypeEnum.TotalSleepAndWake => GetTotalSleepAndWakeStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.TotalSleep => GetTotalSleepStatistic(sleeps, ageInMonth, currentNorm, withColorBadges),
                    (int) SleepListSettingsTypeEnum.TotalNightSleep => GetTotalNightSleepStatistic(sleeps, ageInMonth, currentNorm, withColorBadges),
                    (int) SleepListSettingsTypeEnum.AverageNightSleep => GetAverageNightSleepStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.TotalDaySleep => GetTotalDaySleepStatistic(sleeps, ageInMonth, currentNorm, withColorBadges),
                    (int) SleepListSettingsTypeEnum.AverageDaySleep => GetAverageDaySleepStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.TotalWake => GetTotalWakeStatistic(sleeps, ageInMonth, currentNorm, withColorBadges),
                    (int) SleepListSettingsTypeEnum.TotalDayWake => GetTotalDayWakeStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.AverageDayWake => GetAverageDayWakeStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.TotalNightWake => GetTotalNightWakeStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.AverageNightWake => GetAverageNightWakeStatistic(sleeps),
                    (int) SleepListSettingsTypeEnum.WakeBeforeNight => GetWakeBeforeNightStatistics(sleeps),
                    (int) SleepListSettingsTypeEnum.WakeAfterNight => GetWakeAfterNightStatistics(sleeps),
                    (int) SleepListSettingsTypeEnum.DaySleepCount => GetDaySleepCountStatistic(sleeps, ageInMonth, currentNorm, withColorBadges),
                    (int) SleepListSettingsTypeEnum.AwakeningTime => GetAwakeningTimeStatistics(sleeps),
                    (int) SleepListSettingsTypeEnum.NightSleepBegin => GetNightSleepBeginStatistic(sleeps),
                    _ => null
                };

                // A null statistic means the figure had nothing to show, such as zero duration,
                // zero count or an unknown setting type. It is dropped so the footer never shows
                // an empty row.
                if (statistic?.Value != null)
                {
                    viewModels.Add(statistic);
                }
            }

            // Only the final shown row is flagged, after filtering, so the flag lands on the last
            // visible figure and not on the last enabled setting. An empty list gets no flag.
            if (viewModels.Any())
            {
                viewModels.Last().IsLast = true;
            }

            return viewModels;
        }

        /// <summary>
        /// Builds the single figure whose model type matches requiredType, or returns null for an
        /// unmatched type or an empty figure. Unlike the list overload, this one can also build the
        /// night events count, and only the total sleep figure receives tapCommand.
        /// </summary>
        public static ISleepStatistic GetFooterData(
            IReadOnlyCollection<IDurationItem> sleeps,
            Type requiredType,
            int ageInMonth,
            SleepNormDb currentNorm,
            bool withColorBadges = false,
            ICommand tapCommand = null)
        {
            ISleepStatistic statistic = null;

            if (requiredType == typeof(TotalSleepAndWakeStatistic))
            {
                statistic = GetTotalSleepAndWakeStatistic(sleeps);
            }
            else if (requiredType == typeof(TotalSleepStatistic))
            {
                statistic = GetTotalSleepStatistic(
                    sleeps,
                    ageInMonth,
                    currentNorm,
                    withColorBadges,
                    tapCommand);
            }
            else if (requiredType == typeof(NightSleepStatistic))
            {
                statistic = GetTotalNightSleepStatistic(sleeps, ageInMonth, currentNorm, withColorBadges);
            }
            else if (requiredType == typeof(AverageNightSleepStatistic))
            {
                statistic = GetAverageNightSleepStatistic(sleeps);
            }
            else if (requiredType == typeof(DaySleepStatistic))
            {
                statistic = GetTotalDaySleepStatistic(sleeps, ageInMonth, currentNorm, withColorBadges);
            }
            else if (requiredType == typeof(AverageDaySleepStatisticModel))
            {
                statistic = GetAverageDaySleepStatistic(sleeps);
            }
            else if (requiredType == typeof(DaySleepCountStatistic))
            {
                statistic = GetDaySleepCountStatistic(sleeps, ageInMonth, currentNorm, withColorBadges);
            }
            else if (requiredType == typeof(TotalWakeStatistic))
            {
                statistic = GetTotalWakeStatistic(sleeps, ageInMonth, currentNorm, withColorBadges);
            }
            else if (requiredType == typeof(TotalDayWakeStatistic))
            {
                statistic = GetTotalDayWakeStatistic(sleeps);
            }
            else if (requiredType == typeof(AverageDayWakeStatistic))
            {
                statistic = GetAverageDayWakeStatistic(sleeps);
            }
            else if (requiredType == typeof(TotalNightWakeStatistic))
            {
                statistic = GetTotalNightWakeStatistic(sleeps);
            }
            else if (requiredType == typeof(AverageNightWakeStatistic))
            {
                statistic = GetAverageNightWakeStatistic(sleeps);
            }
            else if (requiredType == typeof(NightEventsCountStatistic))
            {
                statistic = GetNightEventsCountStatistic(sleeps);
            }
            else if (requiredType == typeof(WakeBeforeNightStatisticsModel))
            {
                statistic = GetWakeBeforeNightStatistics(sleeps);
            }
            else if (requiredType == typeof(WakeAfterNightStatisticsModel))
            {
                statistic = GetWakeAfterNightStatistics(sleeps);
            }

            return statistic;
        }

        /// <summary>
        /// Total sleep is compared against the age norm. It is built only when the summed duration
        /// is above zero.
        /// </summary>
        public static TimeSpanSleepWithNormStatisticBase GetTotalSleepStatistic(
            this IEnumerable<IDurationItem> sleeps,
            int ageInMonth,
            SleepNormDb norm = null,
            bool withColorBadges = false,
            ICommand tapCommand = null)
        {
            TimeSpanSleepWithNormStatisticBase statistic = null;

            TimeSpan duration = SleepStatsHelper.GetTotalSleepDuration(sleeps);
            if (duration.IsGreatThanZero())
            {
                statistic = new TotalSleepStatistic(
                    LocalizedResources.TotalSleepDuration,
                    duration,
                    ageInMonth,
                    withColorBadges,
                    tapCommand,
                    norm);
            }

            return statistic;
        }

        /// <summary>
        /// Sleep and wake together, with no norm comparison.
        /// </summary>
        public static TotalSleepAndWakeStatistic GetTotalSleepAndWakeStatistic(this IEnumerable<IDurationItem> sleeps)
        {
            TotalSleepAndWakeStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetTotalSleepAndWakeDuration(sleeps);
            if (duration.IsGreatThanZero())
            {
                model = new TotalSleepAndWakeStatistic(LocalizedResources.TotalSleepAndWakesDuration, duration);
            }

            return model;
        }

        /// <summary>
        /// Night sleep is compared against the norm for ageInMonth.
        /// </summary>
        public static NightSleepStatistic GetTotalNightSleepStatistic(
            this IEnumerable<IDurationItem> sleeps,
            int ageInMonth,
            SleepNormDb norm = null,
            bool withColorBadges = false)
        {
            NightSleepStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetNightSleepDuration(sleeps);
            if (duration.IsGreatThanZero())
            {
                model = new NightSleepStatistic(
                    LocalizedResources.NightSleep,
                    duration,
                    ageInMonth, 
                    withColorBadges,
                    norm);
            }

            return model;
        }

        public static AverageNightSleepStatistic GetAverageNightSleepStatistic(this IEnumerable<IDurationItem> sleeps)
        {
            AverageNightSleepStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetAverageNightSleepDuration(sleeps);
            if (duration.IsGreatThanZero())
            {
                model = new AverageNightSleepStatistic(
                    LocalizedResources.Common_AverageNightSleep,
                    duration);
            }

            return model;
        }

        /// <summary>
        /// Day sleep is compared against the norm for ageInMonth.
        /// </summary>
        public static DaySleepStatistic GetTotalDaySleepStatistic(
            this IEnumerable<IDurationItem> sleeps,
            int ageInMonth,
            SleepNormDb norm = null,
            bool withColorBadges = false)
        {
            DaySleepStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetDaySleepDuration(sleeps);
            if (duration.IsGreatThanZero())
            {
                model = new DaySleepStatistic(
                    LocalizedResources.DaySleep,
                    duration,
                    ageInMonth, 
                    withColorBadges,
                    norm);
            }

            return model;
        }

        public static AverageDaySleepStatisticModel GetAverageDaySleepStatistic(this IEnumerable<IDurationItem> sleeps)
        {
            AverageDaySleepStatisticModel model = null;

            TimeSpan duration = SleepStatsHelper.GetAverageDaySleepDuration(sleeps);
            if (duration.IsGreatThanZero())
            {
                model = new AverageDaySleepStatisticModel(
                    LocalizedResources.Common_AverageDaySleep,
                    duration);
            }

            return model;
        }

        /// <summary>
        /// The nap count is compared against the norm. No figure is built when there are zero day
        /// sleeps.
        /// </summary>
        public static DaySleepCountStatistic GetDaySleepCountStatistic(
            this IEnumerable<IDurationItem> durationItems,
            int ageInMonth,
            SleepNormDb norm,
            bool withColorBadges)
        {
            DaySleepCountStatistic model = null;

            int count = SleepStatsHelper.GetDaySleepCount(durationItems);
            if (count > 0)
            {
                model = new DaySleepCountStatistic(
                    LocalizedResources.DaySleepCount,
                    count, 
                    ageInMonth,
                    withColorBadges,
                    norm);
            }

            return model;
        }

        /// <summary>
        /// This figure is not reachable from either GetFooterData overload.
        /// </summary>
        public static NightSleepCountStatistic GetNightSleepCountStatistic(IEnumerable<IDurationItem> durationItems)
        {
            NightSleepCountStatistic model = null;

            int count = SleepStatsHelper.GetNightSleepCount(durationItems);
            if (count > 0)
            {
                model = new NightSleepCountStatistic(LocalizedResources.NightSleepCount, count);
            }

            return model;
        }

        /// <summary>
        /// The constructor takes the norm before the age here, in a different order from the sleep
        /// figures.
        /// </summary>
        public static TotalWakeStatistic GetTotalWakeStatistic(
            this IEnumerable<IDurationItem> durationItems,
            int ageInMonth, 
            SleepNormDb norm = null, 
            bool withColorBadges = false)
        {
            TotalWakeStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetTotalWakeDuration(durationItems);
            if (duration.IsGreatThanZero())
            {
                model = new TotalWakeStatistic(
                    LocalizedResources.Wake,
                    duration,
                    norm,
                    ageInMonth,
                    withColorBadges);
            }

            return model;
        }

        public static TotalNightWakeStatistic GetTotalNightWakeStatistic(this IEnumerable<IDurationItem> durationItems)
        {
            TotalNightWakeStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetTotalNightWakeDuration(durationItems);
            if (duration.IsGreatThanZero())
            {
                model = new TotalNightWakeStatistic(LocalizedResources.Common_NightWake, duration);
            }

            return model;
        }

        public static AverageNightWakeStatistic GetAverageNightWakeStatistic(this IEnumerable<IDurationItem> durationItems)
        {
            AverageNightWakeStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetAverageNightWakeDuration(durationItems);
            if (duration.IsGreatThanZero())
            {
                model = new AverageNightWakeStatistic(LocalizedResources.Common_AverageNightWake, duration);
            }

            return model;
        }

        public static TotalDayWakeStatistic GetTotalDayWakeStatistic(this IEnumerable<IDurationItem> durationItems)
        {
            TotalDayWakeStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetTotalDayWakeDuration(durationItems);
            if (duration.IsGreatThanZero())
            {
                model = new TotalDayWakeStatistic(LocalizedResources.Common_DayWake, duration);
            }

            return model;
        }

        public static AverageDayWakeStatistic GetAverageDayWakeStatistic(this IEnumerable<IDurationItem> durationItems)
        {
            AverageDayWakeStatistic model = null;

            TimeSpan duration = SleepStatsHelper.GetAverageDayWakeDuration(durationItems);
            if (duration.IsGreatThanZero())
            {
                model = new AverageDayWakeStatistic(LocalizedResources.Common_AverageDayWake, duration);
            }

            return model;
        }

        /// <summary>
        /// Reachable only through the type-based overload.
        /// </summary>
        public static NightEventsCountStatistic GetNightEventsCountStatistic(this IEnumerable<IDurationItem> durationItems)
        {
            NightEventsCountStatistic model = null;

            int count = SleepStatsHelper.GetNightEventsCount(durationItems);
            if (count > 0)
            {
                model = new NightEventsCountStatistic(LocalizedResources.Common_NightSleepEventsCount, count);
            }

            return model;
        }

        /// <summary>
        /// A wake of zero length before the night gives no figure.
        /// </summary>
        public static WakeBeforeNightStatisticsModel GetWakeBeforeNightStatistics(this IReadOnlyCollection<IDurationItem> durationItems)
        {
            WakeBeforeNightStatisticsModel model = null;

            TimeSpan duration = SleepStatsHelper.GetWakeBeforeNight(durationItems);
            if (duration.IsGreatThanZero())
            {
                model = new WakeBeforeNightStatisticsModel(
                    LocalizedResources.Statistics_WakeBeforeNight,
                    duration);
            }

            return model;
        }

        /// <summary>
        /// tapCommand is accepted but not passed on to the model.
        /// </summary>
        public static WakeAfterNightStatisticsModel GetWakeAfterNightStatistics(this IReadOnlyCollection<IDurationItem> durationItems, ICommand tapCommand = null)
        {
            WakeAfterNightStatisticsModel model = null;

            // Index 0 here means the awake period between waking from the night and the first day
            // nap, which is why this figure is the wake after night. Figures 1 and 2 below use the
            // same helper for later gaps between naps.
            TimeSpan duration = SleepStatsHelper.GetWakeBetweenDaySleeps(durationItems, 0);
            if (duration.IsGreatThanZero())
            {
                model = new WakeAfterNightStatisticsModel(
                    LocalizedResources.Statistics_WakeAfterNight,
                    duration);
            }

            return model;
        }

        /// <summary>
        /// Shows the clock time of the morning awakening, taken from the StartTime of the first day
        /// wake.
        /// </summary>
        public static AwakeningTimeStatisticModel GetAwakeningTimeStatistics(this IReadOnlyCollection<IDurationItem> durationItems)
        {
            AwakeningTimeStatisticModel model = null;

            // Sorting before OfType means the first present, non-night wake in time order wins,
            // whatever order the caller passed. Items in another time state are skipped, so a day
            // with no such wake gives null and no awakening figure.
            IWake awakening = durationItems
                .OrderBy(x => x.StartTime)
                .OfType<IWake>()
                .FirstOrDefault(x => !x.IsNight && x.TimeState == SleepState.Present);
            if (awakening != null)
            {
                model = new AwakeningTimeStatisticModel(
                    LocalizedResources.Common_Awakening,
                    awakening.StartTime.TimeOfDay);
            }

            return model;
        }

        public static NightSleepBeginStatisticModel GetNightSleepBeginStatistic(this IReadOnlyCollection<IDurationItem> durationItems)
        {
            NightSleepBeginStatisticModel model = null;

            TimeSpan nightSleepBeginTime = SleepStatsHelper.GetNightSleepBeginTime(durationItems);
            // A begin time of exactly midnight is zero and so reads as no night sleep, and no
            // figure is built for it.
            if (nightSleepBeginTime.IsGreatThanZero())
            {
                model = new NightSleepBeginStatisticModel(
                    LocalizedResources.Sleep_begin,
                    nightSleepBeginTime);
            }

            return model;
        }

        /// <summary>
        /// Index 1 means the second gap between day naps. A day with fewer naps gives zero, and no
        /// figure is built.
        /// </summary>
        public static WakeBetween1And2DaySleepStatistic GetWakeBetween1And2DaySleepStatistic(this IReadOnlyCollection<IDurationItem> durationItems)
        {
            WakeBetween1And2DaySleepStatistic model = null;

            TimeSpan wakeBetweenDaySleeps = SleepStatsHelper.GetWakeBetweenDaySleeps(durationItems, 1);
            if (wakeBetweenDaySleeps.IsGreatThanZero())
            {
                model = new WakeBetween1And2DaySleepStatistic(
                    LocalizedResources.WakeBetween1And2DaySleep,
                    wakeBetweenDaySleeps);
            }

            return model;
        }

        /// <summary>
        /// Index 2 means the third gap, so it needs at least three naps. With fewer, no figure is
        /// built.
        /// </summary>
        public static WakeBetween2And3DaySleepStatistic GetWakeBetween2And3DaySleepStatistic(this IReadOnlyCollection<IDurationItem> durationItems)
        {
            WakeBetween2And3DaySleepStatistic model = null;

            TimeSpan wakeBetweenDaySleeps = SleepStatsHelper.GetWakeBetweenDaySleeps(durationItems, 2);
            if (wakeBetweenDaySleeps.IsGreatThanZero())
            {
                model = new WakeBetween2And3DaySleepStatistic(
                    LocalizedResources.WakeBetween2And3DaySleep,
                    wakeBetweenDaySleeps);
            }

            return model;
        }
    }
}
