using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using System.Collections.Generic;
using System.Linq;
using XamarinForms.Core.Controls.BottomSheets;
using XamarinForms.Core.Controls.BottomSheets.Models;
using GallaNix.Resources;
using Rg.Plugins.Popup.Pages;

namespace GallaNix.Infrastructure.Controls.Dialogs.BottomSheets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetDialogDroid : PopupPage
    {
        public BottomSheetDialogDroid(IReadOnlyCollection<BottomSheetItemBase> items, string title)
        {
            InitializeComponent();

            lblTitle.Text = title;

            // Main items are added after the XAML title label and keep their input order.
            foreach (var item in items.Where(x => x.IsSecondary == false))
            {
                if (GetItemView(item) is { } itemView)
                {
                    stkRoot.Children.Add(itemView);
                }
            }

            // This query is deferred, so Any and the loop below each walk the items again.
            var secondaryItems = items.Where(x => x.IsSecondary);

            // The separator is added only when at least one secondary item exists, so it never
            // ends the sheet.
            if (secondaryItems.Any())
            {
                var boxView = new Xamarin.Forms.BoxView();
                boxView.Margin = new Xamarin.Forms.Thickness(0, 4);
                boxView.Style = Styles.SeparatorStyle;
                
                stkRoot.Children.Add(boxView);

                foreach (var item in secondaryItems)
                {
                    if (GetItemView(item) is { } itemView)
                    {
                        stkRoot.Children.Add(itemView);
                    }
                }
            }
            
            CloseWhenBackgroundIsClicked = true;

            // The sheet slides in and out from the bottom edge.
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };
        }

        private static Xamarin.Forms.View GetItemView(BottomSheetItemBase bottomSheetItemBase)
        {
            Xamarin.Forms.View itemView = null;

            // The icon type is tested first, so an item matching both types gets the icon view.
            if (bottomSheetItemBase is BottomSheetItemWithIcon bottomSheetItemWithIcon)
            {
                itemView = new BottomSheetItemWithIconViewDroid { BindingContext = bottomSheetItemWithIcon };
            }
            else if (bottomSheetItemBase is BottomSheetItem bottomSheetItem)
            {
                itemView = new BottomSheetItemViewDroid { BindingContext = bottomSheetItem };
            }

            // Null when the item is neither type; callers skip it, so unknown item kinds add
            // nothing.
            return itemView;
        }
    }
}
