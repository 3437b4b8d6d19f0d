// Stand-in for Xamarin.CommunityToolkit: TouchEffect, IconTintColorEffect and LifecycleEffect.
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// Makes a view tappable: a tap runs Command with CommandParameter. At rest the view's
    /// background is NormalBackgroundColor; the other values style the press.
    /// </summary>
    public static class TouchEffect
    {
        /// <summary>
        /// Nothing in this stub reacts to a tap, so Command never runs. The toolkit's TouchEffect
        /// executes it with CommandParameter when the view is tapped.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty NativeAnimationProperty =
            BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        public static readonly BindableProperty NativeAnimationColorProperty =
            BindableProperty.CreateAttached("NativeAnimationColor", typeof(Color), typeof(TouchEffect), Color.Default);

        public static readonly BindableProperty PulseCountProperty =
            BindableProperty.CreateAttached("PulseCount", typeof(int), typeof(TouchEffect), 0);

        public static readonly BindableProperty PressedBackgroundColorProperty =
            BindableProperty.CreateAttached("PressedBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default);

        public static readonly BindableProperty NormalBackgroundColorProperty =
            BindableProperty.CreateAttached("NormalBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default,
                propertyChanged: OnNormalBackgroundColorChanged);

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);

        public static void SetCommand(BindableObject bindable, ICommand value) => bindable.SetValue(CommandProperty, value);

        public static object GetCommandParameter(BindableObject bindable) => bindable.GetValue(CommandParameterProperty);

        public static bool GetNativeAnimation(BindableObject bindable) => (bool)bindable.GetValue(NativeAnimationProperty);

        public static void SetNativeAnimation(BindableObject bindable, bool value) => bindable.SetValue(NativeAnimationProperty, value);

        public static Color GetNativeAnimationColor(BindableObject bindable) => (Color)bindable.GetValue(NativeAnimationColorProperty);

        public static int GetPulseCount(BindableObject bindable) => (int)bindable.GetValue(PulseCountProperty);

        public static void SetPulseCount(BindableObject bindable, int value) => bindable.SetValue(PulseCountProperty, value);

        public static Color GetPressedBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(PressedBackgroundColorProperty);

        public static Color GetNormalBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(NormalBackgroundColorProperty);

        public static void SetNormalBackgroundColor(BindableObject bindable, Color value) => bindable.SetValue(NormalBackgroundColorProperty, value);

        private static void OnNormalBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is VisualElement view)
            {
                view.BackgroundColor = (Color)newValue;
            }
        }
    }

    /// <summary>
    /// The colour an Image or ImageButton tints its icon with. Nothing is drawn here, so it is held.
    /// </summary>
    public static class IconTintColorEffect
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), Color.Default);

        public static Color GetTintColor(BindableObject bindable) => (Color)bindable.GetValue(TintColorProperty);
    }

    /// <summary>
    /// Raises Loaded when its view joins the running application's element tree and Unloaded when
    /// it leaves it; the sender is the view.
    /// </summary>
    public class LifecycleEffect : RoutingEffect
    {
        private static Application _watched;

        public LifecycleEffect()
            : base("Xamarin.CommunityToolkit.LifecycleEffect")
        {
            Watch(Application.Current);
        }

        public event EventHandler Loaded;

        public event EventHandler Unloaded;

        private static void Watch(Application application)
        {
            if (application == null || application == _watched)
            {
                return;
            }

            if (_watched != null)
            {
                _watched.DescendantAdded -= OnDescendantAdded;
                _watched.DescendantRemoved -= OnDescendantRemoved;
            }

            _watched = application;
            application.DescendantAdded += OnDescendantAdded;
            application.DescendantRemoved += OnDescendantRemoved;
        }

        private static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            foreach (var effect in e.Element.Effects.OfType<LifecycleEffect>().ToList())
            {
                effect.Loaded?.Invoke(e.Element, EventArgs.Empty);
            }
        }

        private static void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            foreach (var effect in e.Element.Effects.OfType<LifecycleEffect>().ToList())
            {
                effect.Unloaded?.Invoke(e.Element, EventArgs.Empty);
            }
        }
    }
}
