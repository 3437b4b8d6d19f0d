using System;
using GallaNix.DAL.Models.Base;
using SQLite;

namespace GallaNix.DAL.Models.Sleeps
{
    /// <summary>
    /// Stored under the table name DreamItems, not SleepItems.
    /// </summary>
    [Table("DreamItems")]
    public sealed class SleepItemDb : DbEntityWithChildId
    {
        public SleepItemDb()
        {
            StartTime = DateTime.Now;
            Comment = "";
        }

        public DateTime StartTime { get; set; }
        
        /// <summary>
        /// Null means the sleep has not ended yet.
        /// </summary>
        public DateTime? EndTime { get; set; }
        
        public string Comment { get; set; }

        public bool IsNight { get; set; }

        /// <summary>
        /// Nullable, so a sleep may have no place recorded.
        /// </summary>
        public int? Place { get; set; }

        /// <summary>
        /// Two items are equal only if every stored field matches, including ChildId.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var result =
                ReferenceEquals(this, obj) ||
                (obj != null &&
                 GetType() == obj.GetType() &&
                 Id == ((SleepItemDb)obj).Id &&
                 StartTime == ((SleepItemDb)obj).StartTime &&
                 EndTime == ((SleepItemDb)obj).EndTime &&
                 Equals(Comment, ((SleepItemDb)obj).Comment) &&
                 IsNight == ((SleepItemDb)obj).IsNight &&
                 Place == ((SleepItemDb)obj).Place &&
                 ChildId == ((SleepItemDb)obj).ChildId);
            
            return result;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses only Id and StartTime, both of which Equals compares, so equal
                // items always get equal hashes.
                return (Id + 1) ^ StartTime.GetHashCode();
            }
        }
    }
}
