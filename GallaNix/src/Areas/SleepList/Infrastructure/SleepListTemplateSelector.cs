/*
 * Maps each item in the mixed sleep list to the view that renders it. Sleeps are split into future
 * and other; the rest are the day header, wake gaps, the stats header, and statistics shown either
 * as rows or as tiles. Checks run in order and the first matching type wins.
 */
using GallaNix.Areas.SleepList.Controls;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepList.Infrastructure
{
    public sealed class SleepListTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is created once per selector instance and reused for every item it is
        /// chosen for.
        /// </summary>
        private readonly DataTemplate _sleepTemplate = new DataTemplate(typeof(SleepListItemControl));
        private readonly DataTemplate _sleepFutureTemplate = new DataTemplate(typeof(SleepListFutureItemControl));
        private readonly DataTemplate _headerTemplate = new DataTemplate(typeof(SleepListHeaderControl));
        
        private readonly DataTemplate _wakeTemplate = new DataTemplate(typeof(SleepListWakeView));

        private readonly DataTemplate _statsHeaderTemplate = new DataTemplate(typeof(SleepListStatsHeaderView));
        private readonly DataTemplate _statsTemplate = new DataTemplate(typeof(SleepListStatItemView));
        private readonly DataTemplate _statsTileTemplate = new DataTemplate(typeof(SleepListTileStatItemView));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is SleepItemViewModel sleep)
            {
                // IsFuture comes from TimeState, so the list owner must set that before the item
                // is displayed.
                return sleep.IsFuture
                    ? _sleepFutureTemplate
                    : _sleepTemplate;
            }

            if (item is SleepListHeaderItemViewModel)
            {
                return _headerTemplate;
            }

            if (item is WakeItemViewModel)
            {
                return _wakeTemplate;
            }

            if (item is StatsHeaderItemViewModel)
            {
                return _statsHeaderTemplate;
            }

            if (item is ISleepStatistic)
            {
                return _statsTemplate;
            }

            if (item is DoubleSleepStatisticContainer)
            {
                return _statsTileTemplate;
            }

            // Unrecognised item types get a null template.
            return default;
        }
    }
}
