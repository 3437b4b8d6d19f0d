using GallaNix.Areas.SleepEditor.ViewModels;
using GallaNix.Areas.SleepEditor.ViewModels.Items;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Controls.Pickers;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls;

namespace GallaNix.Areas.SleepEditor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepEditorCommonControl : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(object),
                typeof(SleepEditorCommonControl),
                propertyChanged: ItemsSourcePropertyChanged);

        /// <summary>
        /// Defaults to the checkbox template built in LoadDataTemplate; it is read each time the
        /// row is rebuilt.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(
                nameof(ItemTemplate),
                typeof(DataTemplate),
                typeof(SleepEditorCommonControl),
                defaultValueCreator: LoadDataTemplate,
                defaultBindingMode: BindingMode.OneTime);

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public SleepEditorCommonControl()
        {
            InitializeComponent();

            // Setting the source here runs ItemsSourcePropertyChanged, which builds the row at
            // once. Only the first entry has IsFirst and only the last has IsLast, which gives the
            // two ends their outer spacing.
            ItemsSource = new[]
            {
                new SelectorItemModel { IsFirst = true, Title = GallaNix.Resources.Resources.NoComments },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.GoodSleepPlace },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Bath },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Pram },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Pacifier },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Sora },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.PoorSleepPlace },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.SwingingAndRocking },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Hull },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Lactation },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.CarryingInArms },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.SwingingWhileInHands },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.WalkingInThePram },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.CarInSeat },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.Shell },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.ClippedToMum },
                new SelectorItemModel { Title = GallaNix.Resources.Resources.ImWearingIt },
                new SelectorItemModel() { IsLast = true, Title = GallaNix.Resources.Resources.Other }
            };
        }

        private static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SleepEditorCommonControl) bindable;
            control.ClearAndRebuildTemplate();
        }

        private void ClearAndRebuildTemplate()
        {
            // Clearing first keeps views from an older source from staying next to the new ones.
            CommonControlContent.Children.Clear();

            foreach (var content in BuildTemplates())
                CommonControlContent.Children.Add(content);
        }

        private System.Collections.Generic.IEnumerable<View> BuildTemplates()
        {
            // Anything that is not an IEnumerable, null included, leaves the row empty because the
            // children were already cleared.
            var itemSource = ItemsSource as System.Collections.IEnumerable;
            if (itemSource == null)
                yield break;

            foreach (var item in itemSource)
            {
                // A fresh view per item, so each checkbox keeps its own bindings and triggers; the
                // view is never shared between items.
                var content = (View) ItemTemplate.CreateContent();

                // Each view gets its own name scope so names inside one template instance cannot
                // clash with another's.
                var nameScope = new NameScope();
                NameScope.SetNameScope(content, nameScope);

                content.BindingContext = item;

                yield return content;
            }
        }

        private static object LoadDataTemplate(BindableObject bindable)
        {
            return new DataTemplate(() =>
            {
                var content = new FlatCheckBox()
                {
                    Margin = new Thickness(0),
                    HeightRequest = (double) App.Current.Resources["SelectorHeight"],
                };

                // Binds by the name "IsSelected" taken from SleepPlaceItemViewModel; the built-in
                // SelectorItemModel list only gets this binding if that type has a property of the
                // same name.
                content.SetBinding(FlatCheckBox.IsCheckedProperty, new Binding(nameof(SleepPlaceItemViewModel.IsSelected), BindingMode.TwoWay));

                // OneTime, as the label does not change after the view is created.
                content.SetBinding(FlatCheckBox.TextProperty, new Binding(nameof(SleepPlaceItemViewModel.Header), BindingMode.OneTime));

                content.SetAppThemeColor(FlatCheckBox.UnselectedColorProperty, (Color) App.Current.Resources["InputControlLight"], (Color) App.Current.Resources["InputControlDark"]);

                // A last item gets 16 units on the right so the row does not end flush against the
                // edge.
                var triggerSelected = new DataTrigger(typeof(FlatCheckBox))
                {
                    Binding = new Binding(nameof(SelectorItemModel.IsLast)),
                    Value = (bool) App.Current.Resources["BoolTrue"]
                };

                triggerSelected.Setters.Add(new Setter
                {
                    Property = Grid.MarginProperty,
                    Value = new Thickness(0, 0, 16, 0)
                });

                content.Triggers.Add(triggerSelected);

                // Added after the IsLast trigger; an item that is both first and last ends up with
                // left spacing only, as the later trigger's margin wins.
                var triggerFirst = new DataTrigger(typeof(FlatCheckBox))
                {
                    Binding = new Binding(nameof(SelectorItemModel.IsFirst)),
                    Value = (bool) App.Current.Resources["BoolTrue"]
                };

                triggerFirst.Setters.Add(new Setter
                {
                    Property = Grid.MarginProperty,
                    Value = new Thickness(16, 0, 0, 0)
                });

                content.Triggers.Add(triggerFirst);

                return content;
            });
        }
    }
}
