using GallaNix.Areas.Notifications.Views.Dialogs;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Pickers;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Areas.Notifications.Views.Dialogs
{
    public partial class NotificationEditorDialogView : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// These fields are set only by InitializeComponent, so they stay null until it has run;
        /// bxBackground spans all three rows behind the content.
        /// </summary>
        private Grid grdRoot;
        private BoxView bxBackground;
        private GallaNix.Infrastructure.Controls.Dialogs.BottomSheets.BottomSheetHeaderView ctrlTitle;

        /// <summary>
        /// Builds the whole popup in code; the view model is created here, so every binding below
        /// resolves against it. Wake and Timer use the inverted converter, so each pair shows
        /// exactly one checked box.
        /// </summary>
        private void InitializeComponent()
        {
            BindingContext = new NotificationEditorDialogViewModel();

            grdRoot = new Grid();
            bxBackground = new BoxView();
            ctrlTitle = new GallaNix.Infrastructure.Controls.Dialogs.BottomSheets.BottomSheetHeaderView();

            grdRoot.RowSpacing = 0;
            grdRoot.VerticalOptions = LayoutOptions.End;

            grdRoot.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")});
            grdRoot.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            grdRoot.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

            bxBackground.SetValue(Grid.RowProperty, 0);
            bxBackground.SetValue(Grid.RowSpanProperty, 3);
            grdRoot.Children.Add(bxBackground);

            ctrlTitle.SetValue(Grid.RowProperty, 0);
            ctrlTitle.SetValue(GallaNix.Infrastructure.Controls.Dialogs.BottomSheets.BottomSheetHeaderView.TitleProperty, LocalizedResources.NotificationEditor_Title);
            grdRoot.Children.Add(ctrlTitle);

            StackLayout stackLayout = new StackLayout
            {
                Spacing = 0,
            };
            stackLayout.SetValue(Grid.RowProperty, 1);
            {
                stackLayout.Children.Add(new GallaNix.Infrastructure.Controls.SettingsLabel()
                {
                    Text = LocalizedResources.NotificationEditor_NotificationType
                });

                Grid grdEditorTypeCheckboxes= new Grid
                {
                    Margin = new Thickness(16, 0),
                    ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
                };
                {
                    XamarinForms.Core.Controls.FlatCheckBox flatCheckWake = new XamarinForms.Core.Controls.FlatCheckBox
                    {
                        HeightRequest = (double)Application.Current.Resources["SelectorHeight"]
                    };
                    flatCheckWake.SetValue(Grid.ColumnProperty, 1);
                    flatCheckWake.SetBinding(XamarinForms.Core.Controls.FlatCheckBox.IsCheckedProperty, "ForSleep", converter: (IValueConverter)Application.Current.Resources["BoolInvertedConverter"]);
                    flatCheckWake.TextTransform = Xamarin.Forms.TextTransform.Uppercase;
                    flatCheckWake.Text = LocalizedResources.NotificationEditor_Wake;
                    flatCheckWake.SetAppThemeColor(XamarinForms.Core.Controls.FlatCheckBox.UnselectedColorProperty, (Color)Application.Current.Resources["InputControlLight"], (Color)Application.Current.Resources["InputControlDark"]);

                    grdEditorTypeCheckboxes.Children.Add(flatCheckWake);

                    XamarinForms.Core.Controls.FlatCheckBox flatCheckSleep = new XamarinForms.Core.Controls.FlatCheckBox
                    {    
                        HeightRequest = (double)Application.Current.Resources["SelectorHeight"]
                    };
                    flatCheckSleep.SetValue(Grid.ColumnProperty, 0);
                    flatCheckSleep.SetBinding(XamarinForms.Core.Controls.FlatCheckBox.IsCheckedProperty, "ForSleep");
                    flatCheckSleep.TextTransform = Xamarin.Forms.TextTransform.Uppercase;
                    flatCheckSleep.Text = LocalizedResources.NotificationEditor_Sleep;
                    flatCheckSleep.SetAppThemeColor(XamarinForms.Core.Controls.FlatCheckBox.UnselectedColorProperty, (Color)Application.Current.Resources["InputControlLight"], (Color)Application.Current.Resources["InputControlDark"]);

                    grdEditorTypeCheckboxes.Children.Add(flatCheckSleep);
                }

                stackLayout.Children.Add(grdEditorTypeCheckboxes);

                stackLayout.Children.Add(new GallaNix.Infrastructure.Controls.SettingsLabel
                {
                    Text = LocalizedResources.NotificationEditor_AlarmType,
                    Margin = new Thickness(0, 8, 0, 0)
                });
                Grid grdAlarmTypeCheckboxes = new Grid
                {
                    Margin = new Thickness(16, 0),
                    ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
                };
                {
                    XamarinForms.Core.Controls.FlatCheckBox flatCheckInterval = new XamarinForms.Core.Controls.FlatCheckBox
                    {
                        HeightRequest = (double)Application.Current.Resources["SelectorHeight"]
                    };
                    flatCheckInterval.SetValue(Grid.ColumnProperty, 0);
                    flatCheckInterval.SetBinding(XamarinForms.Core.Controls.FlatCheckBox.IsCheckedProperty, "IsInterval");
                    flatCheckInterval.TextTransform = Xamarin.Forms.TextTransform.Uppercase;
                    flatCheckInterval.Text = LocalizedResources.Interval;
                    flatCheckInterval.SetAppThemeColor(XamarinForms.Core.Controls.FlatCheckBox.UnselectedColorProperty, (Color)Application.Current.Resources["InputControlLight"], (Color)Application.Current.Resources["InputControlDark"]);

                    grdAlarmTypeCheckboxes.Children.Add(flatCheckInterval);

                    XamarinForms.Core.Controls.FlatCheckBox flatCheckTimer = new XamarinForms.Core.Controls.FlatCheckBox
                    {
                        HeightRequest = (double)Application.Current.Resources["SelectorHeight"]
                    };
                    flatCheckTimer.SetValue(Grid.ColumnProperty, 1);
                    flatCheckTimer.SetBinding(XamarinForms.Core.Controls.FlatCheckBox.IsCheckedProperty, "IsInterval", converter: (IValueConverter)Application.Current.Resources["BoolInvertedConverter"]);
                    flatCheckTimer.TextTransform = Xamarin.Forms.TextTransform.Uppercase;
                    flatCheckTimer.Text = LocalizedResources.Time;
                    flatCheckTimer.SetAppThemeColor(XamarinForms.Core.Controls.FlatCheckBox.UnselectedColorProperty, (Color)Application.Current.Resources["InputControlLight"], (Color)Application.Current.Resources["InputControlDark"]);

                    grdAlarmTypeCheckboxes.Children.Add(flatCheckTimer);
                }

                stackLayout.Children.Add(grdAlarmTypeCheckboxes);

                GallaNix.Infrastructure.Controls.SettingsLabel labelIntervalTime = new GallaNix.Infrastructure.Controls.SettingsLabel
                {
                    Text = LocalizedResources.NotificationEditor_Section_Time,
                    Margin = new Thickness(0, 8, 0, 0)
                };
                labelIntervalTime.SetBinding(Label.IsVisibleProperty, nameof(NotificationEditorDialogViewModel.IsInterval));
                stackLayout.Children.Add(labelIntervalTime);

                Frame iframInterval = new Frame
                {
                    Margin = new Thickness(16, 0),
                    Style = (Style)Application.Current.Resources["InputFrameStyle"]
                };
                iframInterval.SetBinding(IsVisibleProperty, nameof(NotificationEditorDialogViewModel.IsInterval));
                {
                    TimePickerControl timeIntervalTime = new TimePickerControl
                    {
                        HeightRequest = (double)Application.Current.Resources["DateInputHeight"]
                    };
                    timeIntervalTime.SetBinding(TimePickerControl.SelectedTimeProperty, nameof(NotificationEditorDialogViewModel.Interval), BindingMode.TwoWay);
                    timeIntervalTime.Title = LocalizedResources.NotificationEditor_Section_Time;
                    Label labelInterval = new Label
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    labelInterval.SetBinding(Label.FormattedTextProperty, nameof(NotificationEditorDialogViewModel.IntervalText));
                    timeIntervalTime.ContentView = labelInterval;

                    iframInterval.Content = timeIntervalTime;
                }
                stackLayout.Children.Add(iframInterval);

                GallaNix.Infrastructure.Controls.SettingsLabel labelIntervalDate = new GallaNix.Infrastructure.Controls.SettingsLabel
                {
                    Text = LocalizedResources.NotificationEditor_ResultTime,
                    Margin = new Thickness(0, 8, 0, 0)
                };
                labelIntervalDate.SetBinding(Label.IsVisibleProperty, new Binding(nameof(NotificationEditorDialogViewModel.IsInterval), converter: (IValueConverter)Application.Current.Resources["ToVisibilityConverter"], converterParameter: "i"));
                stackLayout.Children.Add(labelIntervalDate);

                Grid grdIntervalTime = new Grid
                {
                    Padding = new Thickness(16, 0),
                    ColumnSpacing = 8,
                    ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
                };
                grdIntervalTime.SetBinding(IsVisibleProperty, new Binding(nameof(NotificationEditorDialogViewModel.IsInterval), converter: (IValueConverter)Application.Current.Resources["ToVisibilityConverter"], converterParameter: "i"));
                {
                    Frame iframIntervalTime = new Frame
                    {
                        Style = (Style)Application.Current.Resources["InputFrameStyle"],
                    };
                    iframIntervalTime.SetValue(Grid.ColumnProperty, 0);
                    {
                        TimePickerControl timeIntervalDateTime = new TimePickerControl()
                        {
                            Title = LocalizedResources.NotificationEditor_Time_Header,
                            HeightRequest = (double)Application.Current.Resources["DateInputHeight"]
                        };
                        timeIntervalDateTime.SetBinding(TimePickerControl.SelectedTimeProperty, nameof(NotificationEditorDialogViewModel.Time), BindingMode.TwoWay);
                        timeIntervalDateTime.SetBinding(TimePickerControl.MinimumTimeProperty, nameof(NotificationEditorDialogViewModel.MinimumTime), BindingMode.OneWay);
                        Label labelTime = new Label
                        {
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center
                        };
                        labelTime.SetBinding(Label.FormattedTextProperty, nameof(NotificationEditorDialogViewModel.TimeText));
                        timeIntervalDateTime.ContentView = labelTime;

                        iframIntervalTime.Content = timeIntervalDateTime;
                    }
                    grdIntervalTime.Children.Add(iframIntervalTime);

                    Frame iframIntervalDate = new Frame
                    {
                        Style = (Style)Application.Current.Resources["InputFrameStyle"],
                    };
                    iframIntervalDate.SetValue(Grid.ColumnProperty, 1);
                    {
                        DatePickerControl datetimeIntervalDate = new DatePickerControl()
                        {
                            Title = LocalizedResources.NotificationEditor_Date_Header,
                            HeightRequest = (double)Application.Current.Resources["DateInputHeight"]
                        };
                        datetimeIntervalDate.SetBinding(DatePickerControl.SelectedDateProperty, nameof(NotificationEditorDialogViewModel.Date), BindingMode.TwoWay);
                        datetimeIntervalDate.SetBinding(DatePickerControl.MinimumDateProperty, nameof(NotificationEditorDialogViewModel.MinimumDate), BindingMode.OneWay);
                        Label labelDate = new Label
                        {
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center
                        };
                        labelDate.SetBinding(Label.FormattedTextProperty, nameof(NotificationEditorDialogViewModel.DateText));
                        datetimeIntervalDate.ContentView = labelDate;

                        iframIntervalDate.Content = datetimeIntervalDate;
                    }
                    grdIntervalTime.Children.Add(iframIntervalDate);
                }
                stackLayout.Children.Add(grdIntervalTime);
                grdRoot.Children.Add(stackLayout);
            }

            Button buttSave = new Button
            {
                Style = (Style)Application.Current.Resources["PrimaryButtonStyle"],
                Margin = new Thickness(16, 24, 16, 0),
                Text = LocalizedResources.Add_Verb
            };
            buttSave.SetValue(Grid.RowProperty, 2);
            buttSave.SetBinding(Xamarin.Forms.Button.CommandProperty, "SaveCommand", BindingMode.OneTime);
            {
                buttSave.Triggers.Add(new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsValid"),
                    Value = (bool)Application.Current.Resources["BoolTrue"],
                    Setters =
                    {
                        new Setter
                        {
                            Property = Button.BackgroundColorProperty,
                            Value = (Color)Application.Current.Resources[Application.Current.RequestedTheme == OSAppTheme.Dark ? "PrimaryDark" : "PrimaryLight"]
                        },
                        new Setter
                        {
                            Property = Button.TextColorProperty,
                            Value = (Color)Application.Current.Resources[Application.Current.RequestedTheme == OSAppTheme.Dark ? "PrimaryTextColorDark" : "PrimaryInverseTextColorLight"]
                        }
                    }
                });

                buttSave.Triggers.Add(new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsValid"),
                    Value = (bool)Application.Current.Resources["BoolFalse"],
                    Setters =
                    {
                        new Setter
                        {
                            Property = Button.BackgroundColorProperty,
                            Value = (Color)Application.Current.Resources[Application.Current.RequestedTheme == OSAppTheme.Dark ? "BottomSheetBackgroundDark" : "BottomSheetBackgroundLight"]
                        },
                        new Setter
                        {
                            Property = Button.TextColorProperty,
                            Value = (Color)Application.Current.Resources[Application.Current.RequestedTheme == OSAppTheme.Dark ? "PrimaryTextColorDark" : "PrimaryTextColorLight"]
                        }
                    }
                });
            }

            grdRoot.Children.Add(buttSave);

            this.Content = grdRoot;
        }
    }
}
