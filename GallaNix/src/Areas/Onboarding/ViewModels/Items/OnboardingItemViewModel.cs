using Xamarin.Forms;

namespace GallaNix.Areas.Onboarding.ViewModels.Items
{
  /// <summary>
  /// One immutable screen: caption, body text and illustration.
  /// </summary>
  public sealed class OnboardingItemViewModel
  {
    public string Title { get; }
    public string Text { get; }
    public FileImageSource Image { get; }

    /// <summary>
    /// The image parameter accepts a file name string through FileImageSource's implicit
    /// conversion.
    /// </summary>
    public OnboardingItemViewModel(string title, string text, FileImageSource image)
    {
      Title = title;
      Text = text;
      Image = image;
    }
  }
}
