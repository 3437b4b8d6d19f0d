using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.PlatformServices;

namespace GallaNix.Areas.Dialogs
{
    public partial class EventEditorDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        public EventEditorDialog(int sleepId, DAL.Models.Events.SleepFoodDb eventDb, string presentationId, DateTime sleepStart, DateTime? sleepEnd)
        {
            InitializeComponent();
            // An Id of 0 marks a new event.
            lblTitle.Text = eventDb.Id == 0
                ? GallaNix.Resources.LocalizedResources.SleepEventsEditor_Title_New
                : GallaNix.Resources.LocalizedResources.SleepEventsEditor_Title_Edit;

            // This must run after InitializeComponent. The cast throws if BindingContext is not an
            // EventEditorDialogViewModel.
            var vm = (EventEditorDialogViewModel) BindingContext;
            vm.InitSleepBounds(sleepStart, sleepEnd);
            vm.InitEvent(sleepId, eventDb, presentationId);

            DeviceHelper.OniOs(() =>
            {
                var service = DependencyService.Get<IExtendedDevicePlatformService>();
                if (service.IsDeviceWithSafeArea)
                {
                    grdRoot.Padding = new Thickness(16, 12, 16, 40);
                    // The negative margin mirrors the padding exactly, so the background still
                    // reaches the screen edges behind the safe-area insets.
                    bxBackground.Margin = new Thickness(-16, -12, -16, -40);
                }
            });

            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
            };
        }
    }
}
