using SQLite;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Norms
{
    /// <summary>
    /// One row per age range in months, from MonthMin to MonthMax, with optional bounds for night
    /// sleep, day sleep and wake time.
    /// </summary>
    [Table("SleepNorms")]
    public sealed class SleepNormDb : DbEntity
    {
        public SleepNormDb()
        {
            // New norms start active.
            IsEnabled = true;
        }

        /// <summary>
        /// Возраст ребенка в месяцах: Мин
        /// </summary>
        public int MonthMin { get; set; }

        /// <summary>
        /// Возраст ребенка в месяцах: Макс
        /// </summary>
        public int MonthMax { get; set; }

        #region Ночные сны

        /// <summary>
        /// Ночной сон: Продолжительность: Мин (часы)
        /// </summary>
        public int? NightSleepDurationMin { get; set; }

        /// <summary>
        /// Ночной сон: Продолжительность: Макс (часы)
        /// </summary>
        public int? NightSleepDurationMax { get; set; }

        /// <summary>
        /// Ночной сон: Количество: Мин
        /// </summary>
        public int? NightSleepCountMin { get; set; }

        /// <summary>
        /// Ночной сон: Количество: Макс
        /// </summary>
        public int? NightSleepCountMax { get; set; }

        #endregion

        #region Дневные сны

        /// <summary>
        /// Дневные сны: Продолжительность: Мин (часы)
        /// </summary>
        public double? DaySleepDurationMin { get; set; }

        /// <summary>
        /// Дневные сны: Продолжительность: Макс (часы)
        /// </summary>
        public double? DaySleepDurationMax { get; set; }

        /// <summary>
        /// Дневные сны: Количество: Мин
        /// </summary>
        public int? DaySleepCountMin { get; set; }

        /// <summary>
        /// Дневные сны: Количество: Макс
        /// </summary>
        public int? DaySleepCountMax { get; set; }

        #endregion

        /// <summary>
        /// Бодрость: Максимальный период: Мин (минуты)
        /// </summary>
        public int? WakeDurationMin { get; set; }

        /// <summary>
        /// Бодрость: Максимальный период: Макс (минуты)
        /// </summary>
        public int? WakeDurationMax { get; set; }

        /// <summary>
        /// Активность
        /// </summary>
        public bool IsEnabled { get; set; }
    }
}
