namespace GallaNix.DAL.Models.Stats
{
    /// <summary>
    /// The type codes DbContextHelper seeds, in seeding order; readers take them as SleepListSettingsTypeEnum
    /// values, so the seeded rows cover each of its 16 values once.
    /// </summary>
    public static class SleepListItemTypes
    {
        public const int Time = 0;
        public const int SleepDuration = 1;
        public const int Tags = 2;
        public const int Place = 3;
        public const int Weight = 4;
        public const int Height = 5;
        public const int Bmi = 6;
        public const int SleepRating = 7;
        public const int NightWakeDuration = 8;
        public const int NightWakeCount = 9;
        public const int DayWakeCount = 10;
        public const int DayWakeDuration = 11;
        public const int WakeCount = 12;
        public const int WakeDuration = 13;
        public const int Food = 14;
        public const int Liquid = 15;
    }
}
