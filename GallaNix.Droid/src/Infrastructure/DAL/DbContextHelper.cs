using GallaNix.DAL;
using GallaNix.Droid.Infrastructure.DAL;
using Xamarin.Core.Infrastructure.Container;
using Application = Android.App.Application;

// In GallaNix.Droid.Infrastructure, not .DAL: the widgets import both GallaNix.Droid.Infrastructure.DAL
// and GallaNix.Infrastructure.Helpers (the shared DbContextHelper), so a class in .DAL would be
// ambiguous there, while one in an enclosing namespace is found first.
namespace GallaNix.Droid.Infrastructure
{
    /// <summary>
    /// The database for code that runs without the Forms app, such as the widgets.
    /// </summary>
    public static class DbContextHelper
    {
        private static readonly object Sync = new object();
        private static DbContext _dbContext;
        private static string _filesDir;

        /// <summary>
        /// The app's own context when the app has registered it; otherwise one kept for the
        /// app's files folder.
        /// </summary>
        public static DbContext GetDbContext()
        {
            var appDbContext = FastContainer.TryResolve<DbContext>();

            if (appDbContext != null)
                return appDbContext;

            var filesDir = Application.Context.FilesDir.AbsolutePath;

            lock (Sync)
            {
                if (_dbContext == null || _filesDir != filesDir)
                {
                    _dbContext = new DbContext(new SqlitePlatform());
                    _filesDir = filesDir;
                }

                return _dbContext;
            }
        }
    }
}
