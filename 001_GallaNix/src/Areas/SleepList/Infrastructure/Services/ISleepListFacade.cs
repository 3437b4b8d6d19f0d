using Environment = System.Environment;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Resources;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System;
using Xamarin.Core.Extensions;

namespace GallaNix.Areas.SleepList.Infrastructure.Services
{
    public interface ISleepListFacade
    {
        string GetShareMessage(IReadOnlyCollection<object> mainListItems, DateTime selectedDate);

        DateTime GetFirstSleepStartDate();
    }
}
