using GallaNix.Areas.Onboarding.ViewModels.Items;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Onboarding.ViewModels
{
  /// <summary>
  /// Drives the first-run screens: Position is the current screen index, and one command either
  /// advances it or leaves onboarding on the last screen.
  /// </summary>
  public sealed class OnboardingViewModel : ViewModelBase
  {
    private ObservableCollection<OnboardingItemViewModel> _items;
    private int _position;

    public ObservableCollection<OnboardingItemViewModel> Items
    {
      get => _items;
      private set => SetProperty(ref _items, value);
    }
    public int Position
    {
      get => _position;
      set
      {
        SetProperty(ref _position, value);
        // IsLastScreen and ButtonText are computed from Position, so binding targets only refresh
        // when these notifications are raised here.
        OnPropertyChanged(nameof(IsLastScreen));
        OnPropertyChanged(nameof(ButtonText));
      }
    }
    /// <summary>
    /// With four items the last index is 3; an empty list would compare against -1.
    /// </summary>
    public bool IsLastScreen => Position == Items.Count - 1;
    public string ButtonText
    {
      get
      {
        if (IsLastScreen) return LocalizedResources.Onboarding_Begin;
        else return LocalizedResources.Onboarding_Next;
      }
    }

    public OnboardingViewModel()
    {
      Items = new ObservableCollection<OnboardingItemViewModel>
      {
        new OnboardingItemViewModel(title: LocalizedResources.Onboarding_Caption_1, text: LocalizedResources.Onboarding_Text_1, image: "img_onboarding_0"),
        new OnboardingItemViewModel(title: LocalizedResources.Onboarding_Caption_2, text: LocalizedResources.Onboarding_Text_2, image: "img_onboarding_1"),
        new OnboardingItemViewModel(title: LocalizedResources.Onboarding_Caption_3, text: LocalizedResources.Onboarding_Text_3, image: "img_onboarding_2"),
        new OnboardingItemViewModel(title: LocalizedResources.Onboarding_Caption_5, text: LocalizedResources.Onboarding_Text_5, image: "img_onboarding_4")
      };
    }

    /// <summary>
    /// Each read returns a new Command instance.
    /// </summary>
    public ICommand BeginWorkCommand => new Command(OnBeginWork);

    private void OnBeginWork()
    {
      // Below the last index the tap moves one screen on; on the last screen it replaces MainPage,
      // ending onboarding.
      if (Position != Items.Count - 1) Position++;
      else Application.Current.MainPage = NavigationRouteHelper.GetFirstAppPage();
    }
  }
}
