using System;
using System.Linq;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Dialogs.BottomSheets;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;

namespace GallaNix.Areas.SleepStats.Views.Dialogs
{
	public partial class SleepDiagramSleepInfoDialog : PopupPage
    {
        #region Construcrors

        public SleepDiagramSleepInfoDialog(SleepItemDb sleep, SleepPlaceDb place
            , IEnumerable<SleepFoodDb> foods, IEnumerable<SleepTagDb> tags)
        {
            InitializeComponent();
            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);

            this.ctrlHeader.PopupRootView = this.grdRoot;
            this.ctrlHeader.Title = sleep.IsNight ? LocalizedResources.NightSleep : LocalizedResources.DaySleep;

            var itemViewModel = new SleepItemViewModel(sleep);
            this.lblInterval.Text = GetDuration(itemViewModel);
            this.lblDuration.Text = $"({itemViewModel.ShortDurationString})";

            // Without a place, the control is hidden instead of showing an empty header.
            if (place != null)
                this.sleepPlaceControl.Header = place.Header;
            else
                this.sleepPlaceControl.IsVisible = false;

            // A sleep still in progress has no EndTime, so each food event is placed against an
            // interval ending at the current time. A null foods sequence leaves Items null rather
            // than empty.
            this.foodsControl.Items = foods?.Select(x => new EventBlockControl.PresentationEventModel(x.StartDate
                , x.Type
                , x.Comment) { ParentStartDate = sleep.StartTime, ParentEndDate = sleep.EndTime ?? DateTime.Now}).ToArray();
            this.tagsControl.Tags = tags?.ToArray();
            this.commentControl.Text = sleep.Comment;

            // Sliding in and out from the bottom matches the bottom-sheet layout set above.
            this.Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Bottom, PositionOut = MoveAnimationOptions.Bottom };
        }

        #endregion

        #region Private methods

        private static string GetDuration(SleepItemViewModel itemViewModel)
        {
            // An unfinished sleep shows an asterisk in place of the end time, so the label reads
            // like "22:10 - *".
            var endTime = itemViewModel.EndTime.HasValue ?
                itemViewModel.EndTimeString : "*";
            return $"{itemViewModel.StartTimeString} - {endTime}";
        }

        #endregion
    }
}
