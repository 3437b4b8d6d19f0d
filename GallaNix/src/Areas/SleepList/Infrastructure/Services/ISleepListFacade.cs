using Environment = System.Environment;
using System.Collections.Generic;
using System;

namespace GallaNix.Areas.SleepList.Infrastructure.Services
{
    public interface ISleepListFacade
    {
        /// <summary>
        /// Items are passed as plain objects, so any row type of the main list fits.
        /// </summary>
        string GetShareMessage(IReadOnlyCollection<object> mainListItems, DateTime selectedDate);

        DateTime GetFirstSleepStartDate();
    }
}
