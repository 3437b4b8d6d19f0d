using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Presentation;
using GallaNix.Infrastructure.Presentation.Models;
using ClosedXML.Extensions;
using Xamarin.Forms;
using XamarinForms.Core.Classes;

namespace GallaNix.Infrastructure.Controls.Pickers.ElementView
{
    public partial class MultiselectView
    {
        /// <summary>
        /// Both inputs go to EntryChanged, so replacing either one rebuilds the selection.
        /// </summary>
        public static readonly BindableProperty
            SuppliedDataProperty =
                BindableProperty.Create(nameof(SuppliedData), typeof(IEntryDataInput), typeof(MultiselectView),
                    propertyChanged: EntryChanged);
        public static readonly BindableProperty
            DataBlockProperty =
                BindableProperty.Create(nameof(DataBlock), typeof(DataBlock), typeof(MultiselectView),
                    propertyChanged: EntryChanged);
    }
}
