using GallaNix.DAL;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;

namespace GallaNix.Droid.Infrastructure.DAL
{
    /// <summary>
    /// The widgets' repositories on a context, by the shared ContainerHelper's rule: the app's
    /// registered repository when there is one, else a new one over the context.
    /// </summary>
    public static class DbContextExtensions
    {
        public static ISleepRepository GetSleepRepository(this DbContext db) => ContainerHelper.GetSleepRepository(db);

        public static IChildRepository GetChildRepository(this DbContext db) => ContainerHelper.GetChildRepository(db);

        public static IBillingRepository GetPurchaseRepository(this DbContext db) => ContainerHelper.GetPurchaseRepository(db);

        public static ISleepPlaceRepository GetPlacesRepository(this DbContext db) => ContainerHelper.GetPlacesRepository(db);

        public static IEventsRepository GetEventsRepository(this DbContext db) => ContainerHelper.GetEventsRepository(db);
    }
}
