/*
 * Frame-based loading overlay whose bindable IsRunning flag hides or shows the frame and starts or
 * stops the inner ctrlLoading element. The change callback keeps both in step.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Resources;

namespace GallaNix.Infrastructure.Controls
{
  public partial class LoadingControl : Frame
  {
    public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
      nameof(IsRunning),
      typeof(bool),
      typeof(LoadingControl),
      false, BindingMode.OneWay,
      propertyChanged: OnIsRunningChanged);

    public LoadingControl()
    {
      InitializeComponent();
      // The callback runs only when the value changes, so the default false must be applied to
      // visibility here.
      this.IsVisible = IsRunning;
    }

    public bool IsRunning
    {
      get { return (bool)GetValue(IsRunningProperty); }

      set { SetValue(IsRunningProperty, value); }
    }

    private static void OnIsRunningChanged(BindableObject bindable, object oldValue, object newValue)
    {
      // Guards the cast, since the callback is static and receives any bindable object.
      if (!(bindable is LoadingControl control))
      {
        return;
      }

      bool isVisible = (bool)newValue;
      control.IsVisible = isVisible;
      control.ctrlLoading.IsRunning = isVisible;
    }
  }
}
