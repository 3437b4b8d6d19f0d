// Stand-in for Acr.UserDialogs: UserDialogs.Instance and its date and time prompts.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static UserDialogsImpl Instance { get; } = new UserDialogsImpl();

        /// <summary>
        /// Nothing to set up here: the prompts are answered without an activity.
        /// </summary>
        public static void Init(Activity activity)
        {
        }
    }

    /// <summary>
    /// Records each prompt shown and answers it with the next scripted result; with none scripted
    /// the user cancels.
    /// </summary>
    public class UserDialogsImpl
    {
        /// <summary>
        /// Answers for the coming date prompts, in order.
        /// </summary>
        public Queue<DatePromptResult> DatePromptAnswers { get; } = new Queue<DatePromptResult>();

        /// <summary>
        /// The date prompts shown, oldest first.
        /// </summary>
        public List<DatePromptConfig> DatePromptsShown { get; } = new List<DatePromptConfig>();

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config)
        {
            DatePromptsShown.Add(config);
            var result = DatePromptAnswers.Count > 0
                ? DatePromptAnswers.Dequeue()
                : new DatePromptResult(false, config.SelectedDate ?? DateTime.Today);
            return Task.FromResult(result);
        }

        /// <summary>
        /// Answers for the coming time prompts, in order.
        /// </summary>
        public Queue<TimePromptResult> TimePromptAnswers { get; } = new Queue<TimePromptResult>();

        /// <summary>
        /// The time prompts shown, oldest first.
        /// </summary>
        public List<TimePromptConfig> TimePromptsShown { get; } = new List<TimePromptConfig>();

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config)
        {
            TimePromptsShown.Add(config);
            var result = TimePromptAnswers.Count > 0
                ? TimePromptAnswers.Dequeue()
                : new TimePromptResult(false, config.SelectedTime ?? TimeSpan.Zero);
            return Task.FromResult(result);
        }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan selectedTime)
        {
            Ok = ok;
            SelectedTime = selectedTime;
        }

        public bool Ok { get; }

        public TimeSpan SelectedTime { get; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }

        public DateTime SelectedDate { get; }
    }

    public class DatePromptConfig
    {
        public static string DefaultCancelText { get; set; } = "Cancel";

        public static string DefaultOkText { get; set; } = "Ok";

        public static iOSPickerStyle? DefaultiOSDatePickerStyle { get; set; }

        public string Title { get; set; }

        public string OkText { get; set; } = DefaultOkText;

        public string CancelText { get; set; } = DefaultCancelText;

        public DateTime? SelectedDate { get; set; }

        public DateTime? MinimumDate { get; set; }

        public DateTime? MaximumDate { get; set; }
    }

    public class TimePromptConfig
    {
        public static string DefaultCancelText { get; set; } = "Cancel";

        public static string DefaultOkText { get; set; } = "Ok";

        public static bool? DefaultUse24HourClock { get; set; }

        public static iOSPickerStyle? DefaultiOSTimePickerStyle { get; set; }

        public string Title { get; set; }

        public string OkText { get; set; } = DefaultOkText;

        public string CancelText { get; set; } = DefaultCancelText;

        public TimeSpan? SelectedTime { get; set; }
    }

    public enum iOSPickerStyle
    {
        Wheels
    }
}
