using System;
using System.Windows.Input;
using GallaNix.Models;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    /// <summary>
    /// Shared base for one statistic row: a caption, a typed value, the child's age and whether
    /// badges are shown.
    /// </summary>
    public abstract class SleepStatisticBase<T> : NotifyObject, ISleepStatistic, IUiListItem
    {
        private bool _isFirst;
        private bool _isLast;

        protected readonly bool WithColorBadges;

        public bool IsFirst
        {
            get => _isFirst;
            // SetProperty raises change notification, so the list can restyle its first and last
            // rows.
            set => SetProperty(ref _isFirst, value);
        }

        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        protected SleepStatisticBase(string text, T innerValue, int currentAge, bool withColorBadges)
        {
            Text = text;
            InnerValue = innerValue;
            CurrentAge = currentAge;
            WithColorBadges = withColorBadges;
        }

        public string Text { get; }
        public T InnerValue { get; }

        public StatisticValueBase Value => InnerValue switch
        {
            TimeSpan timeSpan => new StatisticTimeSpanValue(timeSpan, BadgeType) { Date = Date },
            int count => new StatisticIntValue(count, BadgeType) { Date = Date },
            _ => new StatisticZeroValue { Date = Date }
        };

        protected int CurrentAge { get; }

        /// <summary>
        /// NoIndicator unless a norm-aware subclass overrides it.
        /// </summary>
        protected virtual IndicatorColorType BadgeType => IndicatorColorType.NoIndicator;
        public DateTime Date { get; set; }
        public ICommand Command { get; set; }
    }
}
