using System.Collections.Generic;
using System.Linq;
using NodaTime;
using GallaNix.Models;

namespace GallaNix.Extensions
{
    public static class SleepExtensions
    {
        /// <summary>
        /// True when any sleep has no type, has type "0", or is incomplete with a start of
        /// Instant.MinValue. An empty list gives false.
        /// </summary>
        public static bool StillUnassigned(this List<Sleep> sleeps)
        {
            return sleeps.Any(
                z => string.IsNullOrEmpty(z.Type) ||
                     z.Type == "0" ||
                     !z.IsComplete &&
                     z.Start == Instant.MinValue);
        }
    }

}
