namespace GallaNix.DAL.Models.Stats
{
    /// <summary>
    /// Statistics under the sleep list; stored as SleepListSettingsDb.Type.
    /// </summary>
    public enum SleepListSettingsTypeEnum
    {
        /// <summary>
        /// Stored values: never renumber. Do not cast to or from ShortReviewSettingsTypeEnum,
        /// because from 13 on the same names carry different numbers.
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
        AwakeningTime = 13,
        NightSleepBegin = 14,
        DaySleepCount = 15
    }
}
