using GallaNix.DAL;
using GallaNix.DAL.Repositories;
using Xamarin.Core.Infrastructure.Container;

namespace GallaNix.Infrastructure.Helpers
{
    public static class ContainerHelper
    {
        /// <summary>
        /// Prefers the container's registered repository and falls back to a new one over the given
        /// context.
        /// </summary>
        public static ISleepRepository GetSleepRepository(DbContext context)
        {
            ISleepRepository? probableRepo = null;
            try
            {
                // Resolution failures are swallowed on purpose so the fallback below still runs
                // when the container is not ready.
                probableRepo = FastContainer.TryResolve<ISleepRepository>();
            }
            catch
            {
                // ignored
            }

            if (probableRepo == null)
            {
                probableRepo = new SleepRepository(context);
            }

            return probableRepo;
        }

        /// <summary>
        /// Same container-first, context-fallback rule as the sleep repository.
        /// </summary>
        public static IChildRepository GetChildRepository(DbContext context)
        {
            IChildRepository? probableRepo = null;
            try
            {
                probableRepo = FastContainer.TryResolve<IChildRepository>();
            }
            catch
            {
                // ignored
            }

            if (probableRepo == null)
            {
                probableRepo = new ChildRepository(context);
            }

            return probableRepo;
        }

        /// <summary>
        /// Same container-first, context-fallback rule as the sleep repository.
        /// </summary>
        public static ISleepPlaceRepository GetPlacesRepository(DbContext context)
        {
            ISleepPlaceRepository? probableRepo = null;
            try
            {
                probableRepo = FastContainer.TryResolve<ISleepPlaceRepository>();
            }
            catch
            {
                // ignored
            }

            if (probableRepo == null)
            {
                probableRepo = new SleepPlaceRepository(context);
            }

            return probableRepo;
        }

        /// <summary>
        /// Same container-first, context-fallback rule as the sleep repository.
        /// </summary>
        public static IBillingRepository GetPurchaseRepository(DbContext context)
        {
            IBillingRepository? probableRepo = null;
            try
            {
                probableRepo = FastContainer.TryResolve<IBillingRepository>();
            }
            catch
            {
                // ignored
            }

            if (probableRepo == null)
            {
                probableRepo = new BillingRepository(context);
            }

            return probableRepo;
        }

        /// <summary>
        /// Same container-first, context-fallback rule as the sleep repository.
        /// </summary>
        public static IEventsRepository GetEventsRepository(DbContext context)
        {
            IEventsRepository? probableRepo = null;
            try
            {
                probableRepo = FastContainer.TryResolve<IEventsRepository>();
            }
            catch
            {
                // ignored
            }

            if (probableRepo == null)
            {
                probableRepo = new EventsRepository(context);
            }

            return probableRepo;
        }
    }
}
