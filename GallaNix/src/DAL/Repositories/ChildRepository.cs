using System;
using System.Linq;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Base;
using Xamarin.Core.Infrastructure.Container;
using SQLite;
using GallaNix.DAL.Models.Events;
using Xamarin.Core.Interfaces;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Reads and writes child profiles. Write errors are reported to crash tracking and are not
    /// rethrown to callers.
    /// </summary>
    public sealed class ChildRepository : BaseRepository, IChildRepository
    {
        /// <summary>
        /// Inserts when no row with this Id exists, otherwise updates it, and notifies listeners
        /// either way.
        /// </summary>
        public void AddOrUpdate(ChildItemDb child)
        {
            try
            {
                if (Db.Connection.Find<ChildItemDb>(child.Id) == null)
                {
                    Db.Connection.Insert(child, typeof(ChildItemDb));
                }
                else
                {
                    Db.Connection.Update(child, typeof(ChildItemDb));
                }
                
                Db.OnDataChanged();
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        public void RemoveChild(ChildItemDb item)
        {
            try
            {
                if (item != null)
                {
                    Db.Connection.Delete(item);
                    Db.OnDataChanged();
                }
            }
            catch(Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        public ChildItemDb GetById(int id)
        {
            return Db.Children.FirstOrDefault(x => x.Id == id);
        }

        public ChildItemDb[] GetAll()
        {
            return Db.Children.ToArray();
        }

        /// <summary>
        /// Drops and recreates the table before inserting, so ids come from the given array and
        /// schema changes are applied. On failure the table may be left empty.
        /// </summary>
        public void RewriteAll(ChildItemDb[] children)
        {
            try
            {
                Db.Connection.RunInTransaction(() =>
                {
                    Db.Connection.DropTable<ChildItemDb>();
                    Db.Connection.CreateTable<ChildItemDb>();
                    Db.Connection.InsertAll(children);
                });
                Db.OnDataChanged();
            }
            catch(Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        /// <summary>
        /// Unlike the other writes, this neither raises OnDataChanged nor catches exceptions.
        /// </summary>
        public void Clean()
        {
            Db.Connection.DeleteAll<ChildItemDb>();
        }

        public ChildItemDb FindFirst()
        {
            return Db.Children.FirstOrDefault();
        }

        public bool HasAny()
        {
            return Db.Children.Any();
        }

        public bool HasMany()
        {
            return Db.Children.Count() > 1;
        }

        public ChildItemDb FindSelected()
        {
            return Db.Children.FirstOrDefault(x => x.IsSelected);
        }

        /// <summary>
        /// Writes every child so that only the given one has IsSelected set; a null item changes
        /// nothing.
        /// </summary>
        public void SetSelected(ChildItemDb item)
        {
            try
            {
                if (item != null)
                {
                    var children = Db.Children.ToArray();
                    foreach (var child in children)
                    {
                        child.IsSelected = child.Id == item.Id;
                    }

                    Db.Connection.UpdateAll(children);
                    Db.OnDataChanged();
                }
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }
        
        public void Remove(int childId)
        {
            try
            {
                Db.Connection.Delete<ChildItemDb>(childId);
                Db.OnDataChanged();
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }
        
        public ChildRepository(DbContext db) : base(db)
        {
        }
    }
}
