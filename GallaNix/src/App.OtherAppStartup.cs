using GallaNix.Managers;
using Plugin.InAppBilling;
using SQLite;
using System.Reflection;
using XamarinForms.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace GallaNix
{
    public partial class App : Application
    {
        public static int ScreenHeight;
        public static int ScreenWidth;
        public static bool IsDebugMode = false;
        public static bool Premium = false;
        public static string SkuId = "Premium";

        public App()
        {
            InitializeComponent();

            // CreateTabTemplate runs before MainPage is constructed, so "TabTemplate" is in
            // Resources when the page is built.
            SetupAnalytics();
            SetupDatabase();
            CreateTabTemplate();

            MainPage = new Pages.MainPage();

            TabControl.Settings = new TabControl.TabSettings
            {
                IconWidth = 18,
                IconHeight = 18,
                IconColumnWidth = 24,
                TextFontSize = 12,
                BoxHeight = 7,
            };
        }

        private void CreateTabTemplate()
        {
            // The factory runs once per tab, so each tab gets its own grid, label, bar and
            // triggers.
            Resources.Add("TabTemplate", new DataTemplate(() =>
            {
                // Row 0 holds the 40-high label and row 1 the 3-high selection bar; zero spacing
                // keeps the bar directly under the text.
                var grid = new Grid()
                {
                    RowDefinitions =
                    {
                        new RowDefinition() { Height = new GridLength(40) },
                        new RowDefinition() { Height = new GridLength(3) },
                    },
                    RowSpacing = 0,
                };

                var label = new Label
                {
                    Margin = new Thickness(4, 0),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                // OneTime reads Name once when the template is applied; later changes to Name
                // don't update the label.
                label.SetBinding(Label.TextProperty, new Binding(nameof(XamarinForms.Core.Controls.Tabs.TabOption.Name), BindingMode.OneTime));

                var unselectedTextSetter = new Setter { Property = Label.TextColorProperty };
                // The setter is created first because it must be passed in as the target of its
                // own theme binding.
                unselectedTextSetter.Value = CreateThemeBinding(unselectedTextSetter, Resources["SecondaryTextColorLight"], Resources["SecondaryTextColorDark"]);
                // The triggers compare IsSelected with the BoolFalse and BoolTrue resources, one
                // trigger per state.
                label.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(nameof(XamarinForms.Core.Controls.Tabs.TabOption.IsSelected)),
                    Value = Resources["BoolFalse"],
                    Setters =
                    {
                        unselectedTextSetter,
                    },
                });

                var selectedTextSetter = new Setter { Property = Label.TextColorProperty };
                selectedTextSetter.Value = CreateThemeBinding(selectedTextSetter, Resources["PrimaryLight"], Resources["PrimaryDark"]);
                label.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(nameof(XamarinForms.Core.Controls.Tabs.TabOption.IsSelected)),
                    Value = Resources["BoolTrue"],
                    Setters =
                    {
                        selectedTextSetter,
                    },
                });
                grid.Children.Add(label);

                // Only the top corners are rounded, and the margin matches the label's so the bar
                // spans the same width.
                var box = new BoxView
                {
                    CornerRadius = new CornerRadius(3, 3, 0, 0),
                    Margin = new Thickness(4, 0),
                };
                Grid.SetRow(box, 1);
                // An unselected tab keeps its bar but draws it transparent.
                box.Triggers.Add(new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding(nameof(XamarinForms.Core.Controls.Tabs.TabOption.IsSelected)),
                    Value = Resources["BoolFalse"],
                    Setters =
                    {
                        new Setter
                        {
                            Property = BoxView.ColorProperty,
                            Value = Color.Transparent,
                        },
                    },
                });

                var selectedBoxSetter = new Setter { Property = BoxView.ColorProperty };
                selectedBoxSetter.Value = CreateThemeBinding(selectedBoxSetter, Resources["PrimaryLight"], Resources["PrimaryDark"]);
                box.Triggers.Add(new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding(nameof(XamarinForms.Core.Controls.Tabs.TabOption.IsSelected)),
                    Value = Resources["BoolTrue"],
                    Setters =
                    {
                        selectedBoxSetter,
                    },
                });
                grid.Children.Add(box);

                return grid;
            }));
        }

        /// <summary>
        /// Builds an AppThemeBinding in code as XAML would, so the value follows the system light
        /// or dark theme.
        /// </summary>
        private static BindingBase CreateThemeBinding(Setter setter, object light, object dark)
        {
            var extension = new AppThemeBindingExtension
            {
                Light = light,
                Dark = dark,
            };

            var serviceProvider = new XamlServiceProvider();
            // ProvideValue reads its target from IProvideValueTarget; passing the setter and its
            // Value property makes the binding target Setter.Value.
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { setter }, typeof(Setter).GetRuntimeProperty(nameof(Setter.Value)), null));

            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider);
        }

        void SetupAnalytics()
        {
            Microsoft.AppCenter.AppCenter.Start(
                Keys.Debug.AnalyticsAppSecretKey,
                typeof(Microsoft.AppCenter.Analytics.Analytics),
                typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        void SetupDatabase()
        {
            // The connection is disposed once setup ends. CreateTable creates a table only when it
            // does not exist yet.
            using (SQLiteConnection connection = new SQLiteConnection(Schema.DB_FILE_PATH))
            {
                //Create tables
                connection.CreateTable<Models.Baby>();
                connection.CreateTable<Models.Category>();
                connection.CreateTable<Models.Event>();
                connection.CreateTable<Models.Reminder>();
                connection.CreateTable<Models.QuickEvent>();
                connection.CreateTable<Models.Feedback>();
                connection.CreateTable<Models.Photo>();
                connection.CreateTable<Models.Achievement>();

                //Insert default values
                Data.InsertDefaultValues(connection);
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
