using System;
using System.Linq;
using GallaNix.DAL;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Droid.Infrastructure.DAL;
using Xamarin.Data.DAL;
using Xunit;

namespace GallaNix.Tests
{
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            // xUnit builds a new instance for every test, so each test starts from
            // TestDevice.Fresh() and shares no data with the others.
            TestDevice.Fresh();
        }

        [Fact]
        public void FreshDatabaseGetsItsTablesDefaultRowsAndVersion()
        {
            var db = new DbContext(new SqlitePlatform());

            // These counts are the default rows a new database gets: three sleep places and two
            // tags.
            Assert.Equal(3, db.SleepPlaces.Count());
            Assert.Equal(2, db.Tags.Count());
            Assert.NotEmpty(db.Norms);
            Assert.NotEmpty(db.Connection.Table<ShortReviewSettingsDb>());
            Assert.NotEmpty(db.Connection.Table<SleepListSettingsDb>());
            Assert.Equal(21, BaseDbContext.GetDbVersion(db.Connection));

            // Opening the same file again migrates nothing twice.
            var reopened = new DbContext(new SqlitePlatform());
            // Still two tags after a second open of the same file, so opening an existing database
            // must not insert the default rows again.
            Assert.Equal(2, reopened.Tags.Count());
        }

        [Fact]
        public void SleepWrittenThroughTheRepositoryReadsBackForItsChildAndDay()
        {
            var repository = new SleepRepository(new DbContext(new SqlitePlatform()));
            var day = new DateTime(2026, 3, 10);
            repository.AddOrUpdate(new SleepItemDb { ChildId = 1, StartTime = day.AddHours(9), EndTime = day.AddHours(10.5) });
            repository.AddOrUpdate(new SleepItemDb { ChildId = 2, StartTime = day.AddHours(9), EndTime = day.AddHours(10) });

            // Child 2 has a sleep on the same day, so this also checks that the lookup filters by
            // child.
            var sleeps = repository.GetSleepsForDate(day, 1).ToArray();

            var sleep = Assert.Single(sleeps);
            Assert.Equal(day.AddHours(10.5), sleep.EndTime);
            // The day before returns nothing, so the lookup is bounded to the given day.
            Assert.Empty(repository.GetSleepsForDate(day.AddDays(-1), 1));
        }
    }
}
