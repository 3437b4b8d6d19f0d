using System;
using System.Collections.Generic;
using System.Reflection;

namespace Xamarin.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                target.Add(item);
            }
        }

        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(key(item)))
                {
                    yield return item;
                }
            }
        }

        public static int IndexOf<T>(this IReadOnlyCollection<T> source, T item)
        {
            var index = 0;
            foreach (var element in source)
            {
                if (EqualityComparer<T>.Default.Equals(element, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }

    public static class ObjectExtensions
    {
        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A member-wise copy, so edits to the copy leave the original untouched.
        /// </summary>
        public static T Clone<T>(this T source) where T : class
        {
            return (T)MemberwiseCloneMethod.Invoke(source, null);
        }
    }
}
