/*
 * Lets the user drag a popup bottom sheet downward by this header and dismisses the popup once it
 * has been dragged past half its height. InitRootControl or the PopupRootView setter must be
 * called before any pan, because the gesture handler moves that view. The last downward offset is
 * kept between the Running and Completed updates. On iOS, a touch command on the close frame pops
 * the top popup.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Dialogs.BottomSheets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetHeaderView : Grid
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(propertyName: nameof(Title), returnType: typeof(string), declaringType: typeof(BottomSheetHeaderView), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public void InitRootControl(View container) => PopupRootView = container;
        public View PopupRootView { private get; set; }

        public BottomSheetHeaderView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                Xamarin.CommunityToolkit.Effects.TouchEffect.SetCommand(frameClose, new Command(() =>
                {
                    PopupNavigation.Instance.PopAsync();
                }));
            }
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        private async void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Only downward drags (positive TotalY) move the sheet, so upward movement
                    // leaves it where it is.
                    if (e.TotalY > 0)
                    {
                        await PopupRootView.TranslateTo(0, e.TotalY, 50);
                        LastVerticalPosition = e.TotalY;
                    }
                    break;
                case GestureStatus.Completed:
                    // For example, with a root 600 units tall, a last offset of 350 exceeds 300,
                    // so the sheet slides fully off and the popup closes. An offset of 200 does
                    // not.
                    if (LastVerticalPosition > PopupRootView.Height / 2)
                    {
                        await PopupRootView.TranslateTo(0, PopupRootView.Height, 100);
                        // The pop is attempted only while at least one popup is on the navigation
                        // stack.
                        if (PopupNavigation.Instance.PopupStack.Any())
                        {
                            await PopupNavigation.Instance.PopAsync();
                        }

                    }
                    else
                    {
                        await PopupRootView.TranslateTo(0, e.TotalY, 250);
                    }
                    break;
            }
        }
        /// <summary>
        /// Holds the latest positive TotalY seen while Running. It is never reset, so a later
        /// gesture compares against it until a new downward drag overwrites it.
        /// </summary>
        private double LastVerticalPosition { get; set; }
    }
}
