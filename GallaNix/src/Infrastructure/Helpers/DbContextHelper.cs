using System.Collections.Generic;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Resources;
using SQLite;

namespace GallaNix.Infrastructure.Helpers
{
    /// <summary>
    /// Seeds and builds the default rows a fresh local database starts with; each method inserts on
    /// every call, so running one twice stores duplicate rows.
    /// </summary>
    public static class DbContextHelper
    {
        /// <summary>
        /// Inserts two tags, one of Type 1 and one of Type 2; headers come from the localized
        /// resources current at the time of the call, so they are stored in that language.
        /// </summary>
        public static void CreateDefaultTags(SQLiteConnection db)
        {
            db.Insert(new SleepTagDb { Header = LocalizedResources.Tags_Default_1, Type = 1 });
            db.Insert(new SleepTagDb { Header = LocalizedResources.Tags_Default_3, Type = 2 });
        }

        /// <summary>
        /// Inserts the three default sleep places in a fixed order, so their generated keys follow
        /// bed, pram, car if the table starts empty.
        /// </summary>
        public static void CreateDefaultSleepPlaces(SQLiteConnection db)
        {
            db.Insert(new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Bed });
            db.Insert(new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Pram });
            db.Insert(new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Car });
        }

        /// <summary>
        /// Returns the age-based norms without saving them; the caller decides when to insert them.
        /// Durations are in minutes, for example 7 * 60 = 420 minutes of day sleep.
        /// </summary>
        public static IEnumerable<SleepNormDb> GetDefaultSleepNorms()
        {
            return new[]
            {
                new SleepNormDb
                {
                    // Ranges are not disjoint: months 0 to 1 overlaps the month 1 row, months 10
                    // to 12 overlaps 12 to 18 at month 12, and 12 to 18 overlaps 18 to 36 at month
                    // 18, so a lookup by age can match two rows and the result depends on how the
                    // caller picks one.
                    MonthMin = 0,
                    MonthMax = 1,
                    DaySleepCountMin = 3,
                    DaySleepCountMax = 6,
                    DaySleepDurationMin = 7 * 60,
                    DaySleepDurationMax = 9 * 60,
                    NightSleepDurationMin = 8 * 60,
                    NightSleepDurationMax = 9 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 1,
                    MonthMax = 1,
                    DaySleepCountMin = 3,
                    DaySleepCountMax = 6,
                    DaySleepDurationMin = 7 * 60,
                    DaySleepDurationMax = 9 * 60,
                    NightSleepDurationMin = 8 * 60,
                    NightSleepDurationMax = 9 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 2,
                    MonthMax = 2,
                    DaySleepCountMin = 3,
                    DaySleepCountMax = 6,
                    DaySleepDurationMin = 7 * 60,
                    DaySleepDurationMax = 9 * 60,
                    NightSleepDurationMin = 8 * 60,
                    NightSleepDurationMax = 9 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 3,
                    MonthMax = 3,
                    DaySleepCountMin = 3,
                    DaySleepCountMax = 6,
                    DaySleepDurationMin = 4 * 60,
                    DaySleepDurationMax = 5 * 60,
                    NightSleepDurationMin = 9 * 60,
                    NightSleepDurationMax = 10 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 4,
                    MonthMax = 4,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 3,
                    DaySleepDurationMin = 4 * 60,
                    DaySleepDurationMax = 5 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 11 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 5,
                    MonthMax = 5,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 3,
                    DaySleepDurationMin = 3 * 60,
                    DaySleepDurationMax = 4 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 6,
                    MonthMax = 6,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 3,
                    DaySleepDurationMin = 3 * 60,
                    DaySleepDurationMax = 4 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 7,
                    MonthMax = 7,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 3,
                    DaySleepDurationMin = 3 * 60,
                    DaySleepDurationMax = 3.5 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 8,
                    MonthMax = 8,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 3,
                    DaySleepDurationMin = 3 * 60,
                    DaySleepDurationMax = 3.5 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 9,
                    MonthMax = 9,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 3,
                    DaySleepDurationMin = 2 * 60,
                    DaySleepDurationMax = 3 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 10,
                    MonthMax = 12,
                    DaySleepCountMin = 2,
                    DaySleepCountMax = 2,
                    DaySleepDurationMin = 2 * 60,
                    DaySleepDurationMax = 3 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 12,
                    MonthMax = 18,
                    DaySleepCountMin = 1,
                    DaySleepCountMax = 2,
                    DaySleepDurationMin = 1.5 * 60,
                    DaySleepDurationMax = 3 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 12 * 60
                },
                new SleepNormDb
                {
                    MonthMin = 18,
                    MonthMax = 36,
                    DaySleepCountMin = 1,
                    DaySleepCountMax = 1,
                    DaySleepDurationMin = 1.5 * 60,
                    DaySleepDurationMax = 2 * 60,
                    NightSleepDurationMin = 10 * 60,
                    NightSleepDurationMax = 11 * 60
                }
            };
        }

        /// <summary>
        /// Seeds the short review settings with Order taken from the position in the list, so the
        /// list order is the initial display order.
        /// </summary>
        public static void CreateDefaultShortReviewSettings(SQLiteConnection connection)
        {
            var settings = new List<ShortReviewSettingsDb>
            {
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.DaySleepCount },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.DaySleepDurationCount },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.NightSleepDurationCount },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.SleepRating },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Tags },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.NightWakeCount },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.NightWakeDuration },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.DayWakeCount },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.DayWakeDuration },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.WakeCount },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.WakeDuration },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.SleepPlaces },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Weight },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Height },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Bmi },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Food },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Liquid },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Diaper },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Activity },
                new ShortReviewSettingsDb { Type = ShortReviewSettingsTypes.Mood }
            };

            // Order runs 0 to 19 here, one per entry; adding or moving an entry shifts the Order
            // of every entry after it.
            for (var i = 0; i < settings.Count; i++)
            {
                var setting = settings[i];
                setting.Order = i;
                // Writing the item back keeps this loop correct even if the settings type is a
                // struct, where changing a copy alone would be lost.
                settings[i] = setting;
            }

            // All rows go in through one InsertAll call, so the list is inserted as a unit rather
            // than row by row.
            connection.InsertAll(settings);
        }

        /// <summary>
        /// Same scheme as the short review settings: Order 0 to 15 follows this list, which sets
        /// the initial sleep list layout.
        /// </summary>
        public static void CreateDefaultSleepListSettings(SQLiteConnection connection)
        {
            var settings = new List<SleepListSettingsDb>
            {
                new SleepListSettingsDb { Type = SleepListItemTypes.Time },
                new SleepListSettingsDb { Type = SleepListItemTypes.SleepDuration },
                new SleepListSettingsDb { Type = SleepListItemTypes.Tags },
                new SleepListSettingsDb { Type = SleepListItemTypes.Place },
                new SleepListSettingsDb { Type = SleepListItemTypes.Weight },
                new SleepListSettingsDb { Type = SleepListItemTypes.Height },
                new SleepListSettingsDb { Type = SleepListItemTypes.Bmi },
                new SleepListSettingsDb { Type = SleepListItemTypes.SleepRating },
                new SleepListSettingsDb { Type = SleepListItemTypes.NightWakeDuration },
                new SleepListSettingsDb { Type = SleepListItemTypes.NightWakeCount },
                new SleepListSettingsDb { Type = SleepListItemTypes.DayWakeCount },
                new SleepListSettingsDb { Type = SleepListItemTypes.DayWakeDuration },
                new SleepListSettingsDb { Type = SleepListItemTypes.WakeCount },
                new SleepListSettingsDb { Type = SleepListItemTypes.WakeDuration },
                new SleepListSettingsDb { Type = SleepListItemTypes.Food },
                new SleepListSettingsDb { Type = SleepListItemTypes.Liquid }
            };

            for (var i = 0; i < settings.Count; i++)
            {
                var setting = settings[i];
                setting.Order = i;
                settings[i] = setting;
            }

            connection.InsertAll(settings);
        }
    }
}
