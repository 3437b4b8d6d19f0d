/*
 * Backs the billing screen. It loads one lifetime in-app product and one monthly subscription
 * through the billing facade, wraps each as an item view model, and derives a screen state from
 * them. InitAsync is the only loading path. It runs on first appearance or on request, and again
 * after a purchase, a restore or a manual refresh, so each of these actions ends by rebuilding
 * both collections and CurrentState. Each item gets the private purchase command as its tap
 * command, so tapping a row routes back into OnMakePurchase with that row as the parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Billing.ViewModels.Items;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Plugin.InAppBilling;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Builders;

namespace GallaNix.Areas.Billing.ViewModels
{
    public sealed class BillingViewModel : XamarinForms.Core.ViewModels.ViewModelBase
    {
        private readonly IBillingFacade _billingFacade;

        public BillingViewModel()
        {
            // The facade is resolved from the container at construction, so an IBillingFacade
            // registration must exist before this view model is created.
            _billingFacade = FastContainer.Resolve<IBillingFacade>();
        }

        public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            // Only the presence of the NeedRefreshData key matters, and its value is never read.
            // Without that key, loading runs only while IsInitCompleted is false.
            if (navigationParameters.ContainsKey("NeedRefreshData") || !IsInitCompleted)
            {
                ShowAnimation();
                await InitAsync();
                HideAnimation();
                // The flag is set only after loading finishes. If InitAsync throws, the flag stays
                // false and the next appearance tries again.
                IsInitCompleted = true;
            }
        }

        private StateEnum _currentState;
        private ObservableCollection<BillingItemViewModel> _purchases = new ObservableCollection<BillingItemViewModel>();

        private ObservableCollection<BillingItemViewModel> _subscriptions =
            new ObservableCollection<BillingItemViewModel>();

        /// <summary>
        /// Default means at least one item loaded and the lifetime product is not active. NoItems
        /// means both store queries came back empty. LifetimeLicense means the lifetime purchase is
        /// active.
        /// </summary>
        public enum StateEnum
        {
            Default,
            NoItems,
            LifetimeLicense
        }

        public StateEnum CurrentState
        {
            get => _currentState;
            private set => SetProperty(ref _currentState, value);
        }

        /// <summary>
        /// Rebuilt on every read: a caption paragraph followed by bullet lines, each preceded by
        /// two NewLine(5) spans. Light and dark text colours are passed to every builder.
        /// </summary>
        public FormattedString FullVersionDescription
        {
            get
            {
                var formattedString = new FormattedString();
                formattedString.Spans.Add(
                    new SpanBuilder(LocalizedResources.Billing_Description)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .SetFontSize(FontSizes.CaptionFontSize)
                        .GetSpan());
                formattedString.Spans.Add(SpanBuilder.NewLine(5));
                formattedString.Spans.Add(SpanBuilder.NewLine(5));
                formattedString.Spans.Add(
                    new SpanBuilder("- " + LocalizedResources.Billing_Description_1)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .SetFontSize(FontSizes.BodyFontSize)
                        .GetSpan());
                formattedString.Spans.Add(SpanBuilder.NewLine(5));
                formattedString.Spans.Add(SpanBuilder.NewLine(5));
                formattedString.Spans.Add(
                    new SpanBuilder("- " + LocalizedResources.WithoutAdvertising)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .SetFontSize(FontSizes.BodyFontSize)
                        .GetSpan());
                // The widget bullet is added only on Android.
                if (Device.RuntimePlatform == Device.Android)
                {
                    formattedString.Spans.Add(SpanBuilder.NewLine(5));
                    formattedString.Spans.Add(SpanBuilder.NewLine(5));
                    formattedString.Spans.Add(
                        new SpanBuilder("- " + LocalizedResources.Widget)
                            .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                            .SetFontSize(FontSizes.BodyFontSize)
                            .GetSpan());
                }

                return formattedString;
            }
        }

        public ObservableCollection<BillingItemViewModel> Purchases
        {
            get => _purchases;

            private set => SetProperty(ref _purchases, value);
        }

        public ObservableCollection<BillingItemViewModel> Subscriptions
        {
            get => _subscriptions;
            private set => SetProperty(ref _subscriptions, value);
        }

        /// <summary>
        /// Each read of these command properties returns a new AsyncCommand over the same handler.
        /// </summary>
        public ICommand RestoreCommand => new AsyncCommand(OnRestore);

        /// <summary>
        /// Private, so it reaches the view only through each item's TapCommand, which InitAsync
        /// sets.
        /// </summary>
        private ICommand MakePurchaseCommand => new AsyncCommand<BillingItemViewModel>(OnMakePurchase);

        public ICommand RefreshCommand => new AsyncCommand(OnRefresh);

        public ICommand ShowTermsOfUseCommand => new AsyncCommand(OnShowTermsOfUse);

        public ICommand ShowPrivacyCommand => new AsyncCommand(OnShowPrivacy);


        /// <summary>
        /// Items are gathered in temporary lists, then each collection is replaced in one
        /// assignment. Bindings therefore see one replacement per collection instead of one notice
        /// per added item.
        /// </summary>
        private async Task InitAsync()
        {
            var tempPurchases = new List<BillingItemViewModel>();
            var products = await _billingFacade.GetProductsList(ItemType.InAppPurchase, new[]
            {
                BillingNames.SleepTrackerFullVersionNew
            });
            foreach (var inAppBillingProduct in products)
            {
                var active = _billingFacade.IsActive(inAppBillingProduct.ProductId);
                var purchase =
                    new BillingItemViewModel(inAppBillingProduct, ItemType.InAppPurchase, MakePurchaseCommand)
                    {
                        IsActive = active
                    };
                // The localized label overwrites the name that the item constructor cleaned from
                // the store product.
                purchase.Name = LocalizedResources.Forever;
                tempPurchases.Add(purchase);
            }

            Purchases = new ObservableCollection<BillingItemViewModel>(tempPurchases);

            var tempSubscriptions = new List<BillingItemViewModel>();
            var subscriptions = await _billingFacade.GetProductsList(ItemType.Subscription, new[]
            {
                BillingNames.SubscriptionMonth1
            });
            foreach (var inAppBillingProduct in subscriptions)
            {
                var active = _billingFacade.IsActive(inAppBillingProduct.ProductId);
                var subscription =
                    new BillingItemViewModel(inAppBillingProduct, ItemType.Subscription, MakePurchaseCommand)
                    {
                        IsActive = active
                    };
                subscription.Name = LocalizedResources.Subcription1Month;

                tempSubscriptions.Add(subscription);
            }

            Subscriptions = new ObservableCollection<BillingItemViewModel>(tempSubscriptions);

            // This runs on the collections just assigned. If the lifetime product is returned and
            // active, the state is LifetimeLicense. If only an active subscription is loaded, the
            // state is Default. If both queries are empty, it is NoItems.
            if (Purchases.Any(x => x.ProductId == BillingNames.SleepTrackerFullVersionNew && x.IsActive))
            {
                CurrentState = StateEnum.LifetimeLicense;
            }
            else
            {
                CurrentState = Subscriptions.Any() || Purchases.Any()
                    ? StateEnum.Default
                    : StateEnum.NoItems;
            }
        }

        private async Task OnMakePurchase(BillingItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // Taps are ignored while InputTransparent is set, which the link handlers below hold
            // during their launches.
            if (InputTransparent)
            {
                return;
            }

            // The network check comes before ShowAnimation, so this early return needs no
            // HideAnimation.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.Error_NoNetwork);
                return;
            }

            ShowAnimation();
            // Tapping an item that is already active only shows and hides the animation; nothing
            // is bought.
            if (!item.IsActive)
            {
                var activePurchase = Subscriptions.FirstOrDefault(x => x.IsActive);
                // The notice appears only when a subscription is active and the lifetime purchase
                // is tapped. After it is dismissed, the flow still goes on to the confirmation
                // below.
                if (activePurchase != null && item.PurchaseType == ItemType.InAppPurchase && activePurchase.PurchaseType == ItemType.Subscription)
                {
                    // if user had subscription, but he try to buy forever purchase dialog box
                    await DisplayAlert(LocalizedResources.Error,
                        LocalizedResources.Billing_CancelSubscription_Notification,
                        LocalizedResources.Ok);
                }

                if (await DisplayAlert(LocalizedResources.Warning,
                    LocalizedResources.Billing_MakePurchase,
                    LocalizedResources.Yes, LocalizedResources.No))
                {
                    // After the purchase, InitAsync reloads both lists so the IsActive flags and
                    // CurrentState reflect the new ownership. Declining the prompt skips both
                    // steps.
                    await _billingFacade.BuyAsync(item.PurchaseType, item.ProductId);
                    await InitAsync();
                }
            }

            HideAnimation();
        }

        private async Task OnRestore()
        {
            if (InputTransparent)
            {
                return;
            }

            // Same network guard as for purchases, checked before the animation starts.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.Error_NoNetwork);
                return;
            }

            ShowAnimation();
            // A restore is followed by a full reload, as after a purchase.
            await _billingFacade.RestoreAsync();
            await InitAsync();
            HideAnimation();
        }

        private async Task OnRefresh()
        {
            if (InputTransparent)
            {
                return;
            }

            // Unlike purchase and restore, refresh has no network check and reloads straight away.
            ShowAnimation();
            await InitAsync();
            HideAnimation();
        }

        private async Task OnShowTermsOfUse()
        {
            if (InputTransparent)
            {
                return;
            }

            // InputTransparent is raised for the duration of the launch, so purchase, restore,
            // refresh and repeated link taps return early until the launch completes.
            InputTransparent = true;
            await Launcher.OpenAsync("https://www.apple.com/legal/internet-services/itunes/dev/stdeula/");
            InputTransparent = false;
        }

        private async Task OnShowPrivacy()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            // The Russian language setting selects the Russian privacy page; every other language
            // gets the English one.
            if (LanguageSettings.SelectedLanguage == "ru")
            {
                await Launcher.OpenAsync("https://privacy.example/GallaNixPrivacy");
            }
            else
            {
                await Launcher.OpenAsync("https://privacy.example/GallaNixPrivacy_en");
            }

            InputTransparent = false;
        }
    }
}
