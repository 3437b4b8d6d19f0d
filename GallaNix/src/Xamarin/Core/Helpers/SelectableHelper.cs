using System.Collections.Generic;
using Xamarin.Core.Interfaces;

namespace Xamarin.Core.Helpers
{
    public static class SelectableHelper
    {
        /// <summary>
        /// Makes <paramref name="selected"/> the single selected item of <paramref name="items"/>.
        /// With reset, every other item is cleared and notified even when it was not selected.
        /// </summary>
        public static void SetSelection(this ISelectable selected, IEnumerable<ISelectable> items, bool reset = false)
        {
            if (selected == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (ReferenceEquals(item, selected))
                {
                    continue;
                }

                if (reset)
                {
                    item.SetSelected(false);
                }
                else
                {
                    item.IsSelected = false;
                }
            }

            if (!selected.IsSelected)
            {
                selected.IsSelected = true;
            }
        }
    }
}
