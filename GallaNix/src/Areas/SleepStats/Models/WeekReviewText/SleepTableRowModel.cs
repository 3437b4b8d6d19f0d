using System.Collections.Generic;
using GallaNix.Areas.SleepStats.ViewModels;
using GallaNix.Models;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.WeekReviewText
{
    /// <summary>
    /// Row of the week review table: a header label plus one value per column, with first/last
    /// flags raised so the view can style the table edges.
    /// </summary>
    public sealed class SleepTableRowModel : NotifyObject, IUiListItem
    {
        private bool _isFirst;
        private bool _isLast;

        public SleepTableRowModel(string header, IList<StatisticValueBase> values)
        {
            Header = header;
            WeekValues = values;
        }

        public string Header { get; }
        public IList<StatisticValueBase> WeekValues { get; }
        /// <summary>
        /// Settable after construction because edge flags depend on the row's final position in the
        /// list.
        /// </summary>
        public bool IsFirst { get => _isFirst; set => SetProperty(ref _isFirst, value); }
        public bool IsLast { get => _isLast; set => SetProperty(ref _isLast, value); }
    }
}
