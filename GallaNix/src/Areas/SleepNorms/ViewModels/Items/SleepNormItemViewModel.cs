using System;
using System.Windows.Input;
using GallaNix.Areas.SleepNorms.Controls;
using GallaNix.Areas.SleepNorms.Models;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.DAL.Models.Norms;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Core.Helpers;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace GallaNix.Areas.SleepNorms.ViewModels.Items
{
    /// <summary>
    /// One row of the norms list; all rows and the total are built once in the constructor from the
    /// stored norm.
    /// </summary>
    public sealed class SleepNormItemViewModel : NotifyObject, IUiListItem
    {
        private bool _isEnabled;
        private bool _isFirst;
        private bool _isLast;

        public SleepNormItemViewModel(SleepNormDb sleepNorm, int currentAgeInMonth, ICommand command)
        {
            InnerItem = sleepNorm;

            Id = sleepNorm.Id;
            IsEnabled = sleepNorm.IsEnabled;
            MonthCount = new SleepMinMax<int>(sleepNorm.MonthMin, sleepNorm.MonthMax);

            // Marks the row whose MonthMin..MaxValue range contains the child's age in months.
            IsCurrentAge = IntHelper.IsIntersected(sleepNorm.MonthMin, sleepNorm.MonthMax, currentAgeInMonth);

            // A row is built only when both bounds are present; a row with one bound missing stays
            // null and is hidden.
            if (sleepNorm.NightSleepDurationMin.HasValue && sleepNorm.NightSleepDurationMax.HasValue)
            {
                var nightMinValue = new NightSleepStatistic("", TimeSpan.FromMinutes(sleepNorm.NightSleepDurationMin.Value), currentAgeInMonth);
                var nightMaxValue = new NightSleepStatistic("", TimeSpan.FromMinutes(sleepNorm.NightSleepDurationMax.Value), currentAgeInMonth);
                NightHours = new SleepNormRowModel
                {
                    Header = LocalizedResources.NightSleep,
                    Values = new SleepMinMax<NightSleepStatistic>(nightMinValue, nightMaxValue)
                };
            }

            if (sleepNorm.DaySleepDurationMin.HasValue && sleepNorm.DaySleepDurationMax.HasValue)
            {
                var dayMinValue = new DaySleepStatistic("", TimeSpan.FromMinutes(sleepNorm.DaySleepDurationMin.Value), currentAgeInMonth);
                var dayMaxValue = new DaySleepStatistic("", TimeSpan.FromMinutes(sleepNorm.DaySleepDurationMax.Value), currentAgeInMonth);
                DayHours = new SleepNormRowModel
                {
                    Header = LocalizedResources.DaySleep,
                    Values = new SleepMinMax<DaySleepStatistic>(dayMinValue, dayMaxValue)
                };
            }

            if (sleepNorm.WakeDurationMin.HasValue && sleepNorm.WakeDurationMax.HasValue)
            {
                var wakeMinValue = new TotalWakeStatistic("", TimeSpan.FromMinutes(sleepNorm.WakeDurationMin.Value), null, currentAgeInMonth);
                var wakeMaxValue = new TotalWakeStatistic("", TimeSpan.FromMinutes(sleepNorm.WakeDurationMax.Value), null, currentAgeInMonth);
                WakeTime = new SleepNormRowModel
                {
                    Header = LocalizedResources.Wake,
                    Values = new SleepMinMax<TotalWakeStatistic>(wakeMinValue, wakeMaxValue)
                };
            }

            if (sleepNorm.DaySleepCountMin.HasValue && sleepNorm.DaySleepCountMax.HasValue)
            {
                var dayCountMinValue = new DaySleepCountStatistic("", sleepNorm.DaySleepCountMin.Value, currentAgeInMonth);
                var dayCountMaxValue = new DaySleepCountStatistic("", sleepNorm.DaySleepCountMax.Value, currentAgeInMonth);
                DaySleepCount = new SleepNormRowModel
                {
                    Header = LocalizedResources.DaySleepCount,
                    Values = new SleepMinMax<DaySleepCountStatistic>(dayCountMinValue, dayCountMaxValue)
                };
            }

            // The total adds day and night minutes from the rows that exist, so a missing row
            // counts as zero; e.g. day 120–180 and night 600–660 give 720–840 minutes.
            double min = 0;
            double max = 0;
            if (DayHours != null)
            {
                min += ((SleepMinMax<DaySleepStatistic>)DayHours.Values).MinValue.InnerValue.TotalMinutes;
                max += ((SleepMinMax<DaySleepStatistic>)DayHours.Values).MaxValue.InnerValue.TotalMinutes;
            }

            if (NightHours != null)
            {
                min += ((SleepMinMax<NightSleepStatistic>)NightHours.Values).MinValue.InnerValue.TotalMinutes;
                max += ((SleepMinMax<NightSleepStatistic>)NightHours.Values).MaxValue.InnerValue.TotalMinutes;
            }

            var totalSleepDurationMin = new TotalSleepStatistic("", TimeSpan.FromMinutes(min), currentAgeInMonth);
            var totalSleepDurationMax = new TotalSleepStatistic("", TimeSpan.FromMinutes(max), currentAgeInMonth);
            TotalHours = new SleepNormRowModel
            {
                Header = LocalizedResources.TotalSleepDuration,
                Values = new SleepMinMax<TotalSleepStatistic>(totalSleepDurationMin, totalSleepDurationMax)
            };

            Command = command;
        }

        public int Id { get; }

        public SleepNormDb InnerItem { get; }

        public SleepMinMax<int> MonthCount { get; }

        public SleepNormRowModel TotalHours { get; }

        public SleepNormRowModel NightHours { get; }

        public SleepNormRowModel DayHours { get; }

        public SleepNormRowModel WakeTime { get; }

        public SleepNormRowModel DaySleepCount { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public bool IsCurrentAge { get; }

        public ICommand Command { get; }

        /// <summary>
        /// Builds the age-range label in Russian; months of 12 or more are split into years and
        /// months, e.g. 18 becomes 1 year 6 months.
        /// </summary>
        public string PresentationMonthCount
        {
            get
            {
                var presentation = string.Empty;

                if (MonthCount != null)
                {
                    if (MonthCount.MinValue != MonthCount.MaxValue)
                    {
                        var minValueString = string.Empty;
                        var maxValueString = string.Empty;
                        var minYears = GetYearsCount(MonthCount.MinValue);
                        var minMonths = GetMonthCount(MonthCount.MinValue);

                        var maxYears = GetYearsCount(MonthCount.MaxValue);
                        var maxMonths = GetMonthCount(MonthCount.MaxValue);

                        // When both ends are under a year, the unit word appears only after the
                        // upper bound, e.g. "от 3 до 6" with the month word.
                        if (minYears == 0 && maxYears == 0)
                        {
                            minValueString = minMonths.ToString();
                            maxValueString = $"{maxMonths} {maxMonths.GetMonthDurationNominative()}";
                        }
                        else if (minYears == 0 && maxYears > 0)
                        {
                            minValueString = $"{minMonths} {minMonths.GetMonthDurationNominative()}";
                            maxValueString = $"{maxYears} {maxYears.GetYearDurationGenitive()}";
                            if (maxMonths > 0)
                            {
                                maxValueString += " " + $"{maxMonths} {maxMonths.GetMonthDurationNominative()}";
                            }
                        }
                        else
                        {
                            minValueString = $"{minYears} {minYears.GetYearDurationGenitive()}";
                            if (minMonths > 0)
                            {
                                minValueString += $" {minMonths} {minMonths.GetMonthDurationNominative()}";
                            }

                            maxValueString = $"{maxYears} {maxYears.GetYearDurationGenitive()}";
                            if (maxMonths > 0)
                            {
                                maxValueString += $" {maxMonths} {maxMonths.GetMonthDurationNominative()}";
                            }
                        }

                        // Years in a range use the genitive word form, while a single value uses
                        // the nominative.
                        presentation = "от " + minValueString + " до " + maxValueString;
                    }
                    else if (MonthCount.MinValue >= 12)
                    {
                        var years = GetYearsCount(MonthCount.MinValue);
                        var months = GetMonthCount(MonthCount.MinValue);
                        presentation = years + " " + years.GetYearDurationNominative();
                        if (months != 0)
                        {
                            presentation += " " + months + " " + months.GetMonthDurationNominative();
                        }
                    }
                    else
                    {
                        presentation = $"{MonthCount.MinValue} {MonthCount.MinValue.GetMonthDurationNominative()}";
                    }
                }

                return presentation;
            }
        }

        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        /// <summary>
        /// Integer division; e.g. 30 months gives 2.
        /// </summary>
        private static int GetYearsCount(int months)
        {
            return months / 12;
        }

        /// <summary>
        /// Remainder within a year; e.g. 30 months gives 6.
        /// </summary>
        private static int GetMonthCount(int months)
        {
            return months % 12;
        }
    }
}
