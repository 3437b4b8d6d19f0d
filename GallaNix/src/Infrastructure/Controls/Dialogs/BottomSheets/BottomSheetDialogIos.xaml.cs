using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls.BottomSheets;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.PlatformServices;

namespace GallaNix.Infrastructure.Controls.Dialogs.BottomSheets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetDialogIos
    {
        /// <summary>
        /// Builds the sheet from items in one pass. Items that are neither BottomSheetItemWithIcon
        /// nor BottomSheetItem get no view and are skipped. With no items, both boxes stay empty
        /// and only the secondary box is hidden.
        /// </summary>
        public BottomSheetDialogIos(IEnumerable<BottomSheetItemBase> items, string title)
        {
            InitializeComponent();
            DeviceHelper.OniOs(() =>
            {
                if (DependencyService.Get<IExtendedDevicePlatformService>().IsDeviceWithSafeArea)
                {
                    // The bottom padding and the background's negative margin must change
                    // together. The negative margin lets the background reach below the padding to
                    // the screen edge, replacing the XAML values of 16 and -16.
                    grdRoot.Padding = new Thickness(0, 0, 0, 40);
                    bxBackground.Margin = new Thickness(0, 0, 0, -40);
                }
            });

            lblTitle.Text = title;

            // Primary and secondary items are split into separate arrays so first/last flags are
            // set within each box, not across the whole list.
            var items1 = items.Where(x => !x.IsSecondary).ToArray();
            UiListHelper.SetFirstAndLast(items1);
            foreach (var item in items1)
            {
                View? view = null;
                if (item is BottomSheetItemWithIcon itemWithIcon)
                {
                    view = new BottomSheetItemWithIconViewIos
                    {
                        BindingContext = itemWithIcon
                    };
                }
                else if (item is BottomSheetItem itemWithoutIcon)
                {
                    view = new BottomSheetItemViewIos
                    {
                        BindingContext = itemWithoutIcon
                    };
                }

                if (view != null)
                {
                    layout.Children.Add(view);
                }
            }

            // The items sequence is enumerated a second time here, so it must give the same items
            // when read twice.
            var itemsSecondary = items.Where(x => x.IsSecondary).ToArray();
            if (itemsSecondary.Any())
            {
                UiListHelper.SetFirstAndLast(itemsSecondary);
                foreach (var item in itemsSecondary)
                {
                    View? view = null;
                    if (item is BottomSheetItemWithIcon itemWithIcon)
                    {
                        view = new BottomSheetItemWithIconViewIos
                        {
                            BindingContext = itemWithIcon
                        };
                    }
                    else if (item is BottomSheetItem itemWithoutIcon)
                    {
                        view = new BottomSheetItemViewIos
                        {
                            BindingContext = itemWithoutIcon
                        };
                    }

                    if (view != null)
                    {
                        layoutSecondary.Children.Add(view);
                    }
                }
            }
            else
            {
                // Hiding the frame keeps an empty box with its 16-unit top margin out of the
                // layout.
                frmSecondary.IsVisible = false;
            }

            TouchEffect.SetCommand(frameClose, CloseCommand);

            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };
        }

        /// <summary>
        /// A new command is created on each read. Closing pops the topmost popup.
        /// </summary>
        private ICommand CloseCommand => new AsyncCommand(() => PopupNavigation.Instance.PopAsync());
    }
}
