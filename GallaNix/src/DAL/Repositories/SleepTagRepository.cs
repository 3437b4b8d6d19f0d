#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using GallaNix.DAL;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Sleeps;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Keeps tag Order values as a gap-free sequence starting at 1, so the list shows in a stable
    /// display order.
    /// </summary>
    public sealed class SleepTagRepository : BaseRepository, ISleepTagRepository
    {
        public SleepTagRepository(DbContext db) : base(db)
        {
        }

        public SleepTagDb[] GetAll()
        {
            var tags = Db.Tags.ToArray();
            
            // Duplicate Order values make the sort ambiguous, so all tags are renumbered 1..n in
            // their current Order (ties keep read order) and saved back.
            var isNotUnique = tags.GroupBy(x => x.Order).Any(x => x.Count() > 1);

            if (isNotUnique)
            {
                var ordered = tags.OrderBy(x => x.Order).ToArray();
                for (var i = 0; i < ordered.Length; i++)
                {
                    var tag = ordered[i];
                    tag.Order = i + 1;
                    Db.Connection.Update(tag);
                }
                
                Db.OnDataChanged();
            }
            
            // The returned array is sorted by neither Id nor Order. It holds the renumbered values
            // only when duplicates were found.
            return tags;
        }
        
        public SleepTagDb? GetById(int id) => Db.Tags.FirstOrDefault(x => x.Id == id);

        public void AddOrUpdate(SleepTagDb tagForSave)
        {
            if (tagForSave == null)
            {
                return;
            }
            
            // An Id with no stored row counts as new. Any other Id is updated in place.
            var existing = Db.Connection.Find<SleepTagDb>(tagForSave.Id);

            if (existing == null)
            {
                var allTags = Db.Tags.ToArray();

                // Every existing tag moves down one place so the new tag can take the top slot.
                // This only works if the caller gives it the lowest Order, for example from
                // GetMinPriority.
                foreach (var tag in allTags.OrderBy(x => x.Order))
                {
                    tag.Order += 1;
                    Db.Connection.Update(tag);
                }
                
                Db.Connection.Insert(tagForSave);
            }
            else
            {
                Db.Connection.Update(tagForSave);
            }
            
            Db.OnDataChanged();
        }

        public void Remove(int id)
        {
            try
            {
                var tag = Db.Tags.FirstOrDefault(x => x.Id == id);
                    
                if (tag is not null)
                {
                    Db.Connection.Delete(tag);

                    // The tags are read again after the delete and renumbered from 1, which closes
                    // the gap. With Orders 1,2,3, removing 2 leaves 1,2.
                    var allTags = Db.Tags.ToArray().OrderBy(x => x.Order).ToArray();
                    
                    for (var i = 0; i < allTags.Length; i++)
                    {
                        var foundTag = allTags[i];
                        foundTag.Order = i + 1;
                        Db.Connection.Update(foundTag);
                    }

                    Db.OnDataChanged();
                }
            }
            catch (Exception ex)
            {
                // Failures are reported but not rethrown, so callers cannot tell whether the
                // delete took place.
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        public void RewriteAll(SleepTagDb[]? tags)
        {
            try
            {
                // Dropping and recreating the table clears every row in one step before the given
                // tags are inserted. A null array leaves the table empty.
                Db.Connection.RunInTransaction(() =>
                {
                    Db.Connection.DropTable<SleepTagDb>();
                    Db.Connection.CreateTable<SleepTagDb>();

                    if (tags != null)
                    {
                        Db.Connection.InsertAll(tags);
                    }
                });
                
                Db.OnDataChanged();
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        /// <summary>
        /// The match ignores case, so "Nap" and "nap" count as the same header.
        /// </summary>
        public bool AnyByHeader(string header) => Db.Tags.Any(x => string.Equals(x.Header, header, StringComparison.OrdinalIgnoreCase));

        public int GetMinPriority()
        {
            // An empty table returns 0, not a real Order.
            var min = 0;
            if (Db.Tags.Any())
            {
                min = Db.Tags.Min(x => x.Order);
            }

            return min;
        }

        /// <summary>
        /// The tags at newPriority and oldPriority swap places, and then everything is renumbered
        /// 1..n. If no tag has either Order, First throws.
        /// </summary>
        public void ChangeOrder(int tagId, int newPriority, int oldPriority)
        {            
            var list = Db.Tags.OrderBy(x => x.Order).ToList();
            
            var newPriorityTag = list.First(x => x.Order == newPriority);
            var newPriorityTagIndex = list.IndexOf(newPriorityTag);
            
            var tagForChange = list.First(x => x.Order == oldPriority);
            var tagForChangeIndex = list.IndexOf(tagForChange);
            
            list[newPriorityTagIndex] = tagForChange;
            list[tagForChangeIndex] = newPriorityTag;

            for (var i = 0; i < list.Count; i++)
            {
                var tag = list[i];
                tag.Order = i + 1;
                Db.Connection.Update(tag);
            }

            Db.OnDataChanged();
        }

        public void Clear()
        {
            Db.Connection.DeleteAll<SleepTagDb>();
            Db.OnDataChanged();
        }

        /// <summary>
        /// InsertOrReplace works by primary key and leaves every other tag's Order as it is, so the
        /// sequence may end up with gaps or duplicates.
        /// </summary>
        public void AddOrUpdate(IEnumerable<SleepTagDb>? tags)
        {
            if (tags is null)
            {
                return;
            }
            
            foreach (var tag in tags)
            {
                Db.Connection.InsertOrReplace(tag);
            }
            
            Db.OnDataChanged();
        }
    }
}
