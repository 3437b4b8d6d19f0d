using System;
using SQLite;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Sleeps
{
    [Table("SleepTags")]
    public sealed class SleepTagDb : DbEntity
    {
        /// <summary>
        /// GetHashCode calls Header directly, so a null Header throws there.
        /// </summary>
        public string Header { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// 0 - обычная кнопка
        /// 1 - кнопка с временем
        /// </summary>
        public int Type { get; set; }

        [Obsolete] public string? Color { get; set; }

        /// <summary>
        /// Built from Id and Header, which Equals also compares, so equal tags hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (Id + 1) ^ Header.GetHashCode();
            }
        }

        /// <summary>
        /// Order takes part in equality, so renumbering makes a tag unequal to its earlier copy.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result =
                ReferenceEquals(this, obj) ||
                (obj != null &&
                 GetType() == obj.GetType() &&
                 Id == ((SleepTagDb)obj).Id &&
                 Equals(Header, ((SleepTagDb)obj).Header) &&
                 Order == ((SleepTagDb)obj).Order &&
                 Type == ((SleepTagDb)obj).Type);

            return result;
        }
    }
}
