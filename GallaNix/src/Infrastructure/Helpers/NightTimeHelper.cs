using System;
using GallaNix.Infrastructure.Settings;

namespace GallaNix.Infrastructure.Helpers
{
    /// <summary>
    /// Night bounds are stored as strings in the settings and parsed on every read; a stored value
    /// that fails to parse throws from the getter.
    /// </summary>
    public static class NightTimeHelper
    {
        public static TimeSpan NightTimeStart
        {
            get => TimeSpan.Parse(AppSettings.NightSleepBottomBound);
            // The "c" format writes the invariant form, such as 21:00:00, which TimeSpan.Parse
            // reads back.
            set => AppSettings.NightSleepBottomBound = value.ToString("c");
        }

        public static TimeSpan NightTimeEnd
        {
            get => TimeSpan.Parse(AppSettings.NightSleepTopBound);
            set => AppSettings.NightSleepTopBound = value.ToString("c");
        }

        /// <summary>
        /// Возвращает True, если текущее время - это ночное время
        /// </summary>
        public static bool IsNightTime()
        {
            var isNightTime = false;

            // The two checks are combined as OR, which fits a window that crosses midnight: with
            // start 21:00 and end 07:00, 23:00 and 05:00 are night and 12:00 is not.
            if (NightTimeStart <= DateTime.Now.TimeOfDay)
            {
                isNightTime = true;
            }

            // Both bounds are inclusive, so exactly 07:00 counts as night.
            if (DateTime.Now.TimeOfDay <= NightTimeEnd)
            {
                isNightTime = true;
            }

            return isNightTime;
        }

        /// <summary>
        /// Возвращает True, если переданное время - это ночное время
        /// </summary>
        public static bool IsNightTime(TimeSpan time)
        {
            // Same rule as IsNightTime() but for a given time of day.
            var isNightTime = false;

            if (NightTimeStart <= time)
            {
                isNightTime = true;
            }

            if (time <= NightTimeEnd)
            {
                isNightTime = true;
            }

            return isNightTime;
        }
    }
}
