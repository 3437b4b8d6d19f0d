/*
 * Grid-based control with bindable Text, Detail and Command properties, whose layout is loaded
 * from XAML by InitializeComponent. On iOS only, the constructor also adds a disclosure icon to
 * column 2, tinted with a secondary text color that follows the app's light or dark theme.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Helpers;
using System.Windows.Input;
using GallaNix.Resources;
using Icons = GallaNix.Resources.Icons;
using Xamarin.CommunityToolkit.Effects;

namespace GallaNix.Infrastructure.Controls
{
    public partial class FlatButtonWithDetailControl : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FlatButtonWithDetailControl), null);
        
        public static readonly BindableProperty DetailProperty =
            BindableProperty.Create(nameof(Detail), typeof(string), typeof(FlatButtonWithDetailControl), null);
        
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FlatButtonWithDetailControl), null);
        
        /// <summary>
        /// The wrapper properties go through GetValue and SetValue so that bindings and change
        /// notifications on the bindable properties apply.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        
        public string Detail
        {
            get => (string)GetValue(DetailProperty);
            set => SetValue(DetailProperty, value);
        }
        
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }


        public FlatButtonWithDetailControl()
        {
            // This must run before the icon is added, so the children defined in XAML already
            // exist.
            InitializeComponent();

            // Other platforms get no disclosure image.
            DeviceHelper.OniOs(() =>
            {
                var imageDisclosure = new Image
                {
                    HeightRequest = 25,
                    WidthRequest = 25,
                    VerticalOptions = LayoutOptions.Center,
                    Source = Icons.DisclosureIcon
                };
                // The tint switches between the light and dark colors when the app theme changes.
                imageDisclosure.SetAppThemeColor(IconTintColorEffect.TintColorProperty,
                    Colors.SecondaryTextColorLight,
                    Colors.SecondaryTextColorDark);
                // Column indexes count from zero, so 2 places the icon in the third column.
                SetColumn(imageDisclosure, 2);
                Children.Add(imageDisclosure);
            });
        }
    }
}
