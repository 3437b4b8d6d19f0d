using System;

namespace Xamarin.Core.Helpers
{
    public static class TextPluralHelper
    {
        /// <summary>
        /// Picks the plural form by the Russian rule: 1, 21 ... take one; 2-4, 22-24 ... take few;
        /// everything else, 11-14 included, takes many.
        /// </summary>
        public static string GetPluralForm(int count, string one, string few, string many)
        {
            var value = Math.Abs(count);
            var lastTwo = value % 100;
            var last = value % 10;
            if (lastTwo >= 11 && lastTwo <= 14)
            {
                return many;
            }

            if (last == 1)
            {
                return one;
            }

            return last >= 2 && last <= 4 ? few : many;
        }
    }
}
