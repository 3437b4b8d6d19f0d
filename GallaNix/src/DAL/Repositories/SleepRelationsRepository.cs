using System;
using System.Linq;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Sleeps;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using SQLite;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Links sleeps to sleep tags; each link row holds one SleepId and one TagId.
    /// </summary>
    public sealed class SleepRelationsRepository : BaseRepository, ISleepRelationsRepository
    {
        public SleepToSleepTagRelationDb[] GetRelationsForSleep(int sleepId)
        {
            return Db.SleepToSleepTagRelations
                .Where(x => x.SleepId == sleepId)
                .ToArray();
        }

        /// <summary>
        /// A null item is ignored; insert errors are reported and swallowed, so the caller gets no
        /// signal.
        /// </summary>
        public void Add(SleepToSleepTagRelationDb item)
        {
            if (item == null)
                return;

            try
            {
                Db.Connection.Insert(item);
                Db.OnDataChanged();
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        public void Remove(int relationId)
        {
            Db.SleepToSleepTagRelations.Delete(x => x.Id == relationId);
            Db.OnDataChanged();
        }

        /// <summary>
        /// Removes every link to the tag across all sleeps, used when a tag itself goes away.
        /// </summary>
        public void RemoveForTag(int tagId)
        {
            Db.SleepToSleepTagRelations.Delete(x => x.TagId == tagId);
            Db.OnDataChanged();
        }

        public void RemoveForSleep(int sleepId)
        {
            Db.SleepToSleepTagRelations.Delete(x => x.SleepId == sleepId);
            Db.OnDataChanged();
        }

        public SleepToSleepTagRelationDb[] GetAll()
        {
            return Db.SleepToSleepTagRelations.ToArray();
        }

        /// <summary>
        /// Drops and recreates the table, so existing links are lost even when relations is null;
        /// errors here are not caught.
        /// </summary>
        public void RewriteAll(SleepToSleepTagRelationDb[] relations)
        {
            Db.Connection.RunInTransaction(() =>
            {
                Db.Connection.DropTable<SleepToSleepTagRelationDb>();
                Db.Connection.CreateTable<SleepToSleepTagRelationDb>();

                if (relations != null)
                    Db.Connection.InsertAll(relations);
            });
            Db.OnDataChanged();
        }

        /// <summary>
        /// Unlike RewriteAll this does not raise OnDataChanged.
        /// </summary>
        public void Clear()
        {
            Db.Connection.DeleteAll<SleepToSleepTagRelationDb>();
        }

        public SleepRelationsRepository(DbContext db) : base(db)
        {
        }
    }
}
