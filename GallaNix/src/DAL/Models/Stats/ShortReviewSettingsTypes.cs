namespace GallaNix.DAL.Models.Stats
{
    /// <summary>
    /// The type codes DbContextHelper seeds, in seeding order; readers take them as ShortReviewSettingsTypeEnum
    /// values, so the seeded rows cover each of its 20 values once.
    /// </summary>
    public static class ShortReviewSettingsTypes
    {
        public const int DaySleepCount = 0;
        public const int DaySleepDurationCount = 1;
        public const int NightSleepDurationCount = 2;
        public const int SleepRating = 3;
        public const int Tags = 4;
        public const int NightWakeCount = 5;
        public const int NightWakeDuration = 6;
        public const int DayWakeCount = 7;
        public const int DayWakeDuration = 8;
        public const int WakeCount = 9;
        public const int WakeDuration = 10;
        public const int SleepPlaces = 11;
        public const int Weight = 12;
        public const int Height = 13;
        public const int Bmi = 14;
        public const int Food = 15;
        public const int Liquid = 16;
        public const int Diaper = 17;
        public const int Activity = 18;
        public const int Mood = 19;
    }
}
