/*
 * Holds one backup snapshot: arrays of database record types for sleeps, foods, children, places,
 * tags, norms, tag relations and screen settings, plus scalar display, theme and backup
 * preferences. Every member is a public read-write property, and the class has an implicit
 * parameterless constructor, so System.Text.Json can write and read it.
 */
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using System;

namespace GallaNix.Areas.Backup.Models
{
    public sealed class BackupModel
    {
        public DateTime BackupDate { get; set; }

        /// <summary>
        /// Each array is null, not empty, until it is assigned.
        /// </summary>
        public SleepItemDb[] Sleeps { get; set; }

        public SleepFoodDb[] Foods { get; set; }


        public ChildItemDb[] Children { get; set; }

        public SleepPlaceDb[] Places { get; set; }

        public SleepTagDb[] Tags { get; set; }

        public SleepNormDb[] Norms { get; set; }

        public SleepToSleepTagRelationDb[] TagRelations { get; set; }

        public ShortReviewSettingsDb[] ShortReviewSettings { get; set; }

        public SleepListSettingsDb[] SleepListSettings { get; set; }


        public int LastSelectedComparerScreen { get; set; }


        /// <summary>
        /// The bounds and dark-mode times are plain strings; nothing here checks their format.
        /// </summary>
        public string NightSleepBottomBound { get; set; }

        public string NightSleepTopBound { get; set; }

        public bool ShowTags { get; set; }

        public bool ShowNumberOfFeeding { get; set; }


        public int CurrentTheme { get; set; }
        public string DarkModeStart { get; set; }
        public string DarkModeEnd { get; set; }

        public bool IsAutoBackupEnabled { get; set; }

        public bool ShowSleepIndicators { get; set; }

        public bool ShowGreatNormIndicators { get; set; }

        public bool ShowStatsAsTiles { get; set; }

        public bool IsWeekStatsVisible { get; set; }

        public bool ShowSleepIndicatorsOnStats { get; set; }
    }
}
