using System;
using SQLite;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Children
{
    [Table("Children")]
    public sealed class ChildItemDb : DbEntity
    {
        public ChildItemDb()
        {
            // Birthday defaults to today's local date with no time part.
            Birthday = DateTime.Today;
        }

        public string? Name { get; set; }

        public DateTime Birthday { get; set; }

        /// <summary>
        /// 1 - мужской
        /// 2 - женский
        /// </summary>
        public int Sex { get; set; }
        
        public string? WidgetIds { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// This overload does not override object.Equals, and it leaves out IsSelected. Passing a
        /// null argument throws.
        /// </summary>
        public bool Equals(ChildItemDb other)
        {
            if (Id.Equals(other.Id) &&
                string.Equals(Name, other.Name) &&
                Birthday.Equals(other.Birthday) &&
                Sex.Equals(other.Sex) &&
                string.Equals(WidgetIds, other.WidgetIds))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The hash comes from the base class and does not use the fields compared in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
