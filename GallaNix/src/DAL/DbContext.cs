using System;
using System.Linq;
using GallaNix.DAL.Models.Billing;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Plugin.InAppBilling;
using SQLite;
using Xamarin.Data.DAL;

namespace GallaNix.DAL
{
    /// <summary>
    /// Database context for the app's tables; the schema version is 21 and MigrateData upgrades
    /// older stores step by step.
    /// </summary>
    public sealed class DbContext : BaseDbContext
    {
        public DbContext(ISqlitePlatform sqLitePlatform) : base(sqLitePlatform)
        {
        }

        public TableQuery<SleepItemDb> Sleeps => Connection.Table<SleepItemDb>();
        
        public TableQuery<SleepPlaceDb> SleepPlaces => Connection.Table<SleepPlaceDb>();
        
        public TableQuery<SleepTagDb> Tags => Connection.Table<SleepTagDb>();
        
        public TableQuery<SleepToSleepTagRelationDb> SleepToSleepTagRelations => Connection.Table<SleepToSleepTagRelationDb>();
        
        public TableQuery<SleepFoodDb> Events => Connection.Table<SleepFoodDb>();
        
        public TableQuery<ChildItemDb> Children => Connection.Table<ChildItemDb>();
        
        public TableQuery<SleepNormDb> Norms => Connection.Table<SleepNormDb>();

        public TableQuery<PurchaseDb> Purchases => Connection.Table<PurchaseDb>();

        /// <summary>
        /// Raising this number makes MigrateData run for existing databases; add a matching step
        /// there when changing it.
        /// </summary>
        protected override int DbVersion => 21;

        /// <summary>
        /// Creates every table the context exposes, plus the review and list settings tables that
        /// are reached only through Connection.
        /// </summary>
        protected override void CreateTables(SQLiteConnection db)
        {
            db.CreateTables<SleepItemDb, SleepPlaceDb, SleepFoodDb>();
            db.CreateTable<ChildItemDb>();
            db.CreateTables<SleepTagDb, SleepToSleepTagRelationDb>();
            db.CreateTable<SleepNormDb>();
            db.CreateTable<PurchaseDb>();
            db.CreateTables<ShortReviewSettingsDb, SleepListSettingsDb>();
        }

        /// <summary>
        /// Each step checks the running newVersion, which can change after the version 12 step
        /// reads it back from the database. Sleep places are checked last so every path ends with
        /// at least one place.
        /// </summary>
        protected override void MigrateData(SQLiteConnection db, int oldVersion, int newVersion)
        {
            // Moves the selected profile from ProfileSettings into the IsSelected column, so
            // exactly one child is selected whenever children exist.
            if (newVersion == 12 && oldVersion < 12)
            {
                var children = Children.ToArray();
                foreach (var child in children)
                {
                    child.IsSelected = ProfileSettings.CurrentProfileId == child.Id;
                }

                if (children.Any())
                {
                    // When no stored child matches the current profile id, the first child is
                    // selected so the app never starts with no selection.
                    if (children.All(x => !x.IsSelected))
                    {
                        children[0].IsSelected = true;
                    }
                }

                Connection.UpdateAll(children);
                BaseDbContext.SetDbVersion(db, 12);
                // Reloads the version so the following steps compare against what was written, not
                // the original target.
                newVersion = BaseDbContext.GetDbVersion(db);
            }

            if (newVersion == 13)
            {
                // A new database (oldVersion 0) only needs default tags; older ones also need
                // numeric places turned into place rows first.
                if (oldVersion == 0)
                {
                    DbContextHelper.CreateDefaultTags(Connection);
                    BaseDbContext.SetDbVersion(db, newVersion);
                }
                else if (oldVersion <= 12)
                {
                    MigrateSleepPlaces();
                    DbContextHelper.CreateDefaultTags(Connection);
                    BaseDbContext.SetDbVersion(db, newVersion);
                }
            }

            // Uses >= so a fresh install at any later version still gets default tags and norms
            // inserted once.
            if (newVersion >= 14)
            {
                if (oldVersion == 0)
                {
                    DbContextHelper.CreateDefaultTags(Connection);
                    var norms = DbContextHelper.GetDefaultSleepNorms();
                    Connection.InsertAll(norms);
                    BaseDbContext.SetDbVersion(db, newVersion);
                }
                else if (oldVersion <= 13)
                {
                    var norms = DbContextHelper.GetDefaultSleepNorms();
                    Connection.InsertAll(norms);
                    BaseDbContext.SetDbVersion(db, newVersion);
                }
            }

            // Carries a purchase flag from AppSettings.InApps into a PurchaseDb row, then clears
            // the setting so it is not imported twice.
            if (newVersion == 19 && oldVersion < 19 && !String.IsNullOrEmpty(AppSettings.InApps))
            {
                string productId;
                // If reading the product id from BillingNames throws, the literal id is used so
                // the migration still records the purchase.
                try
                {
                    productId = BillingNames.SleepTrackerFullVersionNew;
                }
                catch (Exception)
                {
                    productId = "babysleeptracker_fullversion";
                }
                
                var purchase = new PurchaseDb { ProductId = productId, PurchaseState = (int)PurchaseState.Purchased };
                Connection.Insert(purchase);
                AppSettings.InApps = String.Empty;
            }

            if (newVersion == 21 && oldVersion < 21)
            {
                DbContextHelper.CreateDefaultShortReviewSettings(Connection);
                DbContextHelper.CreateDefaultSleepListSettings(Connection);
            }

            CheckSleepPlaces();
        }

        /// <summary>
        /// Turns the old fixed place codes 0 to 4 into SleepPlaceDb rows. A row is created only for
        /// codes that some sleep uses, and those sleeps are repointed to the new row Id.
        /// </summary>
        private void MigrateSleepPlaces()
        {
            // All five queries run before any update, so ids assigned to new places cannot be
            // mistaken for old codes in later queries.
            var ownSleeps = Sleeps.Where(x => x.Place == 0).ToArray();
            var pramSleeps = Sleeps.Where(x => x.Place == 1).ToArray();
            var carSleeps = Sleeps.Where(x => x.Place == 2).ToArray();
            var handSleeps = Sleeps.Where(x => x.Place == 3).ToArray();
            var motherSleeps = Sleeps.Where(x => x.Place == 4).ToArray();

            if (ownSleeps.Any())
            {
                var sleepPlace = new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Bed };
                Connection.Insert(sleepPlace);
                foreach (var item in ownSleeps)
                {
                    item.Place = sleepPlace.Id;
                }
                
                Connection.UpdateAll(ownSleeps);
            }

            if (pramSleeps.Any())
            {
                var sleepPlace = new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Pram };
                Connection.Insert(sleepPlace);
                foreach (var item in pramSleeps)
                {
                    item.Place = sleepPlace.Id;
                }
                
                Connection.UpdateAll(pramSleeps);
            }
            
            if (carSleeps.Any())
            {
                var sleepPlace = new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Car };
                Connection.Insert(sleepPlace);
                foreach (var item in carSleeps)
                {
                    item.Place = sleepPlace.Id;
                }
                
                Connection.UpdateAll(carSleeps);
            }
            
            if (handSleeps.Any())
            {
                var sleepPlace = new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Hands };
                Connection.Insert(sleepPlace);
                foreach (var item in handSleeps)
                {
                    item.Place = sleepPlace.Id;
                }
                
                Connection.UpdateAll(handSleeps);
            }
            
            if (motherSleeps.Any())
            {
                var sleepPlace = new SleepPlaceDb { Header = LocalizedResources.DreamPlace_Mother };
                Connection.Insert(sleepPlace);
                foreach (var item in motherSleeps)
                {
                    item.Place = sleepPlace.Id;
                }
                
                Connection.UpdateAll(motherSleeps);
            }
        }

        /// <summary>
        /// Seeds default places only when the table is empty, so user-edited places are never
        /// duplicated.
        /// </summary>
        private void CheckSleepPlaces()
        {
            if (!SleepPlaces.Any())
            {
                DbContextHelper.CreateDefaultSleepPlaces(Connection);
            }
        }
    }
}
