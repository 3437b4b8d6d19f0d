using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Presentation;
using GallaNix.Infrastructure.Presentation.Models;
using ClosedXML.Extensions;
using NodaTime;
using Xamarin.Forms;
using XamarinForms.Core.Classes;
using Entry = GallaNix.Infrastructure.Presentation.Entry;

namespace GallaNix.Infrastructure.Controls.Pickers.ElementView
{
    public partial class SingleEntryView
    {
        /// <summary>
        /// Supplied data and the data block share one handler, so the view refreshes when either
        /// changes.
        /// </summary>
        public static readonly BindableProperty
            SuppliedDataProperty =
                BindableProperty.Create(nameof(SuppliedData), typeof(IEntryDataInput), typeof(SingleEntryView),
                    propertyChanged: EntryChanged);
        public static readonly BindableProperty
            DataBlockProperty =
                BindableProperty.Create(nameof(DataBlock), typeof(DataBlock), typeof(SingleEntryView),
                    propertyChanged: EntryChanged);
    }
}
