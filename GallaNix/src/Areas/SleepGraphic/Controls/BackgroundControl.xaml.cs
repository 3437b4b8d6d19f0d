using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepGraphic.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackgroundControl
    {
        /// <summary>
        /// The three colours all go through ColorChanged, so changing any of them refreshes the
        /// drawing.
        /// </summary>
        public Color NormalColor
        {
            get => (Color)GetValue(NormalColorProperty);
            set => this.SetValue(NormalColorProperty, value);
        }
        public static readonly BindableProperty NormalColorProperty =
            BindableProperty.Create(nameof(NormalColor), typeof(Color), typeof(BackgroundControl),
                propertyChanged: ColorChanged);

        public Color NapColor
        {
            get => (Color)GetValue(NapColorProperty);
            set => this.SetValue(NapColorProperty, value);
        }
        public static readonly BindableProperty NapColorProperty =
            BindableProperty.Create(nameof(NapColor), typeof(Color), typeof(BackgroundControl),
                propertyChanged: ColorChanged);

        public Color NightColor
        {
            get => (Color)GetValue(NightColorProperty);
            set => this.SetValue(NightColorProperty, value);
        }
        public static readonly BindableProperty NightColorProperty =
            BindableProperty.Create(nameof(NightColor), typeof(Color), typeof(BackgroundControl),
                propertyChanged: ColorChanged);

        /// <summary>
        /// The background is made transparent after InitializeComponent, so it replaces any colour
        /// set in the XAML.
        /// </summary>
        public BackgroundControl()
        {
            InitializeComponent();
            this.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// Assigning to a bindable that is not a BackgroundControl has no effect.
        /// </summary>
        static void ColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = bindable as BackgroundControl;
            view?.DataChanged(nameof(ColorChanged));
        }
    }
}
