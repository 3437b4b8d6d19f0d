using System;
using System.Collections.Generic;

namespace XamarinForms.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Queues navigation parameters per page type; the page's view model receives them on the
    /// page's next appearance (see ShellContentPage).
    /// </summary>
    public static class NavigationHelper
    {
        private static readonly Dictionary<Type, Dictionary<string, object>> Parameters = new Dictionary<Type, Dictionary<string, object>>();

        /// <summary>
        /// Adds or replaces the entry under key; without a value the key works as a flag.
        /// </summary>
        public static void AddNavigationParameterByPageType(Type pageType, string key, object value = null)
        {
            lock (Parameters)
            {
                if (!Parameters.TryGetValue(pageType, out var entries))
                {
                    entries = new Dictionary<string, object>();
                    Parameters[pageType] = entries;
                }

                entries[key] = value;
            }
        }

        /// <summary>
        /// Returns the entries queued for the page type (empty when none) and clears them.
        /// </summary>
        internal static IDictionary<string, object> TakeParameters(Type pageType)
        {
            lock (Parameters)
            {
                if (Parameters.TryGetValue(pageType, out var entries))
                {
                    Parameters.Remove(pageType);
                    return entries;
                }
            }

            return new Dictionary<string, object>();
        }
    }
}
