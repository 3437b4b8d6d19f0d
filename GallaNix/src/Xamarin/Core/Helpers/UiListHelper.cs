using System.Collections.Generic;
using System.Linq;
using Xamarin.Core.Interfaces;

namespace Xamarin.Core.Helpers
{
    public static class UiListHelper
    {
        /// <summary>
        /// Marks only the first item IsFirst and only the last item IsLast.
        /// </summary>
        public static void SetFirstAndLast<T>(this IEnumerable<T> items) where T : IUiListItem
        {
            var list = items.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                list[i].IsFirst = i == 0;
                list[i].IsLast = i == list.Count - 1;
            }
        }
    }
}
