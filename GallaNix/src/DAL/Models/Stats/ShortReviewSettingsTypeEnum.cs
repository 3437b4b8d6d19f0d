namespace GallaNix.DAL.Models.Stats
{
    /// <summary>
    /// Rows of the week review tables; stored as ShortReviewSettingsDb.Type.
    /// </summary>
    public enum ShortReviewSettingsTypeEnum
    {
        /// <summary>
        /// Stored values: never renumber, and append new rows at the end. From 13 on, the numbers
        /// differ from SleepListSettingsTypeEnum: AwakeningTime is 15 here and 13 there.
        /// </summary>
        TotalSleepAndWake = 0,
        TotalSleep = 1,
        TotalDaySleep = 2,
        AverageDaySleep = 3,
        TotalNightSleep = 4,
        AverageNightSleep = 5,
        TotalWake = 6,
        TotalDayWake = 7,
        AverageDayWake = 8,
        TotalNightWake = 9,
        AverageNightWake = 10,
        WakeAfterNight = 11,
        WakeBeforeNight = 12,
        WakeBetween1And2Sleep = 13,
        WakeBetween2And3Sleep = 14,
        AwakeningTime = 15,
        NightSleepBegin = 16,
        NightEventsCount = 17,
        DaySleepCount = 18,
        NightSleepCount = 19
    }
}
