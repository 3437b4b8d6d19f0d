/*
 * Builds a plain-text summary of one day's sleep list for sharing, and passes through the first
 * recorded sleep start from the repository. GetShareMessage walks the mixed list items once for
 * sleep and wake entries and once for statistics. It hands each entry to a static formatter that
 * appends to a shared StringBuilder. Each formatter writes a separator line before its entry only
 * when the builder already holds text. That is why the date and stats headings are inserted at the
 * front afterwards instead of being written first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Resources;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using Xamarin.Core.Extensions;
using Environment = System.Environment;

namespace GallaNix.Areas.SleepList.Infrastructure.Services
{
    public sealed class SleepListFacade : ISleepListFacade
    {
        public string GetShareMessage(IReadOnlyCollection<object> mainListItems, DateTime selectedDate)
        {
            var sleepMessage = new StringBuilder();

            // The filter lets through any ISleep or IWake, but only the two concrete view-model
            // types below are formatted; other implementations are skipped without output.
            foreach (var sleepListMainItem in mainListItems.Where(x => x is ISleep || x is IWake))
            {
                if (sleepListMainItem is SleepItemViewModel sleep)
                {
                    GetSleepMessage(sleep, sleepMessage);
                }
                else if (sleepListMainItem is WakeItemViewModel wake)
                {
                    GetWakeMessage(wake, sleepMessage);
                }
            }

            var statsMessage = new StringBuilder();
            // The setting decides which item shape is read. In tile mode only paired containers
            // count and loose ISleepStatistic items are ignored; otherwise the reverse holds.
            if (SleepListStatsSettings.ShowStatsAsTiles)
            {
                foreach (DoubleSleepStatisticContainer item in mainListItems.OfType<DoubleSleepStatisticContainer>())
                {
                    GetStatsMessage(item.LeftStats, statsMessage);
                    // A container may hold a single statistic, in which case only its left side is
                    // written.
                    if (item.RightStats != null)
                    {
                        GetStatsMessage(item.RightStats, statsMessage);
                    }
                }
            }
            else
            {
                foreach (ISleepStatistic itemItem in mainListItems.OfType<ISleepStatistic>())
                {
                    GetStatsMessage(itemItem, statsMessage);
                }
            }
            
            // Both Insert calls use index 0, so the heading inserted second lands above the
            // separator. An empty block gets no heading at all.
            if (statsMessage.Length > 0)
            {
                statsMessage.Insert(0, "——————————————————————" + Environment.NewLine);
                statsMessage.Insert(0, LocalizedResources.Stats + ":" + Environment.NewLine);
            }
            
            if (sleepMessage.Length > 0)
            {
                sleepMessage.Insert(0, "——————————————————————" + Environment.NewLine);
                // Formatted with the current culture, so 5 March in an English culture gives "05
                // March".
                sleepMessage.Insert(0,  selectedDate.ToString("dd MMMM") + Environment.NewLine);
            }
            
            // If neither block has text, the result is just a single line break.
            return
                $"{sleepMessage}{Environment.NewLine}{statsMessage}";
        }
        
        public DateTime GetFirstSleepStartDate() => _sleepRepository.GetFirstSleepStartDate();

        public SleepListFacade(ISleepRepository sleepRepository)
        {
            _sleepRepository = sleepRepository;
        }

        private static void GetSleepMessage(SleepItemViewModel sleep, StringBuilder message)
        {
            if (message.Length > 0)
            {
                message.AppendLine("——————————————————————");
            }

            // The two labels carry different runs of trailing spaces so the columns after them
            // line up more closely in the shared text.
            string sleepTypeString;
            if (sleep.IsNight)
            {
                sleepTypeString = $"{LocalizedResources.NightSleep}       ";
            }
            else
            {
                sleepTypeString = $"{LocalizedResources.DaySleep}    ";
            }
            
            string durationString = StringHelper.GetHoursAndMinutesNominativeShortString(sleep.Duration);
            // An open sleep with no end time prints "*" in its place, e.g. "22:10 - *".
            string startEndTimeString = sleep.EndTime.HasValue
                ? $"{sleep.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture)} - {sleep.EndTime.Value.ToString("HH:mm", CultureInfo.CurrentCulture)}"
                : $"{sleep.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture)} - *";

            message.Append($"{sleepTypeString} | {durationString} | {startEndTimeString}");
            message.AppendLine();
            
            if (!string.IsNullOrEmpty(sleep.Comment))
            {
                message.AppendLine();
                message.Append(sleep.Comment);
                message.AppendLine();
            }

            // Tags is enumerated without a null check, so InitTags, which turns null into an empty
            // array, must have run first. Each tag prints as "-Header " on a single line.
            if (sleep.Tags.Any())
            {
                message.AppendLine();
                foreach (var tag in sleep.Tags)
                {
                    message.Append($"-{tag.Header} ");
                }
                message.AppendLine();
            }
        }

        /// <summary>
        /// Takes any IDurationItem, though GetShareMessage only passes WakeItemViewModel instances.
        /// </summary>
        private static void GetWakeMessage(IDurationItem wake, StringBuilder message)
        {
            if (message.Length > 0)
            {
                message.AppendLine("——————————————————————");
            }
            
            string durationString = StringHelper.GetHoursAndMinutesNominativeShortString(wake.Duration);
            string startEndTimeString = wake.EndTime.HasValue
                ? $"{wake.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture)} - {wake.EndTime.Value.ToString("HH:mm", CultureInfo.CurrentCulture)}"
                : $"{wake.StartTime.ToString("HH:mm", CultureInfo.CurrentCulture)} - *";

            message.AppendLine($"{LocalizedResources.Wake} | {durationString} | {startEndTimeString}");
        }

        private static void GetStatsMessage(ISleepStatistic stat, StringBuilder parentMessage)
        {
            string statValue;
            // Only time-span and integer values are formatted. Any other value kind yields an
            // empty string, and that statistic is left out entirely.
            if (stat.Value is StatisticTimeSpanValue span)
            {
                statValue = StringHelper.GetHoursAndMinutesNominativeShortString(span.Value);
            }
            else if (stat.Value is StatisticIntValue int32)
            {
                // The integer is formatted with the current culture.
                statValue = int32.Value.ToString();
            }
            else
            {
                statValue = string.Empty;
            }

            // A time-span value whose formatted text comes back empty is skipped the same way,
            // with no separator written.
            if (!string.IsNullOrEmpty(statValue))
            {
                if (parentMessage.Length > 0)
                {
                    parentMessage.AppendLine("——————————————————————");
                }
                
                parentMessage.AppendLine($"{stat.Text}: {statValue}");
            }
        }
        
        /// <summary>
        /// Used only by GetFirstSleepStartDate.
        /// </summary>
        private readonly ISleepRepository _sleepRepository;
    }
}
