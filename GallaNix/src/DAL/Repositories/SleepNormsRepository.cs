using System;
using System.Linq;
using Xamarin.Core.Infrastructure.Container;
using SQLite;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Norms;
using Xamarin.Core.Interfaces;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores age-based sleep norms and picks the one that applies to a child's age.
    /// </summary>
    public sealed class SleepNormsRepository : BaseRepository, ISleepNormRepository
    {
        public SleepNormDb[] GetAll()
        {
            return Db.Norms.ToArray();
        }

        /// <summary>
        /// The month range is inclusive at both ends. When ranges overlap, the enabled norm with
        /// the highest MonthMin wins. Example: norms 0–12 and 6–12 at age 8 give the 6–12 norm.
        /// Returns null when none match.
        /// </summary>
        public SleepNormDb GetEnabledNormByAge(int ageInMonth)
        {
            return Db.Norms.Where(x => x.IsEnabled)
                .Where(x => x.MonthMin <= ageInMonth && ageInMonth <= x.MonthMax)
                .ToArray()
                .OrderByDescending(x => x.MonthMin)
                .FirstOrDefault();
        }
        
        /// <summary>
        /// Rebuilds the table from the given norms; null leaves it empty.
        /// </summary>
        public void RewriteAll(SleepNormDb[] norms)
        {
            try
            {
                Db.Connection.RunInTransaction(() =>
                {
                    Db.Connection.DropTable<SleepNormDb>();
                    Db.Connection.CreateTable<SleepNormDb>();

                    if (norms != null)
                    {
                        Db.Connection.InsertAll(norms);
                    }
                });
                
                Db.OnDataChanged();
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        public void AddOrUpdate(SleepNormDb itemToSave)
        {
            if(itemToSave == null)
            {
                return;
            }
            
            try
            {
                if (Db.Connection.Find<SleepNormDb>(itemToSave.Id) == null)
                {
                    Db.Connection.Insert(itemToSave, typeof(SleepNormDb));
                }
                else
                {
                    Db.Connection.Update(itemToSave, typeof(SleepNormDb));
                }
                
                Db.OnDataChanged();
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        /// <summary>
        /// An unknown id is ignored, and no notification is raised for it.
        /// </summary>
        public void EnableDisable(int id, bool isEnabled)
        {
            var loginResult = Db.Norms.FirstOrDefault(x => x.Id == id);
            if (loginResult != null)
            {
                loginResult.IsEnabled = isEnabled;
                Db.Connection.Update(loginResult);
                Db.OnDataChanged();
            }
        }

        public void Delete(int id)
        {
            Db.Norms.Delete(x => x.Id == id);
            Db.OnDataChanged();
        }

        public void Clear()
        {
            Db.Connection.DeleteAll<SleepNormDb>();
            Db.OnDataChanged();
        }
        
        public SleepNormsRepository(DbContext db) : base(db)
        {
        }
    }
}
