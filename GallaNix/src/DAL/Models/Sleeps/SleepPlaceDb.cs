using SQLite;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Sleeps
{
    /// <summary>
    /// Sleep places keep their own Order for display, separate from tags.
    /// </summary>
    [Table("SleepPlaces")]
    public sealed class SleepPlaceDb : DbEntity
    {
        public string? Header { get; set; }

        public int Order { get; set; }

#nullable enable
        public string? Color { get; set; }
    }
}
