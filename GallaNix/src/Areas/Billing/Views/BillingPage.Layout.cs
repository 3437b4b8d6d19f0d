/*
 * Builds the billing page in code: a four-row grid with a bound description, a state container
 * switching between item lists, a retry frame and a lifetime-license notice, then links and a
 * restore button, with a loading control overlaid on the state row.
 */
namespace GallaNix.Areas.Billing.Views {
    using GallaNix.Areas.Billing.Controls;
    using GallaNix.Areas.Billing.ViewModels;
    using GallaNix.Infrastructure.Controls;
    using GallaNix.Resources;
    using Xamarin.CommunityToolkit.Effects;
    using Xamarin.Forms;
    using XamarinForms.Core.Controls;
    
    
    /// <summary>
    ///<para>Represents the <c>BillingPage</c> view.</para>
    ///</summary>
    public partial class BillingPage : global::XamarinForms.Core.Views.ShellContentPage {
        
        /// <summary>
        /// Builds the page in code; the state container shows the condition named by CurrentState.
        /// </summary>
        private void InitializeComponent() {
            SetBinding(VisualElement.InputTransparentProperty, new Binding("InputTransparent"));
            Style = (Style)FindResource("WhitePageStyle");
            Title = LocalizedResources.Purchases;
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = new BillingViewModel();

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var fullVersionLabel = new Label { Margin = new Thickness(16) };
            Grid.SetRow(fullVersionLabel, 0);
            fullVersionLabel.SetBinding(Label.FormattedTextProperty, new Binding("FullVersionDescription"));
            grid.Children.Add(fullVersionLabel);

            var stateContainer = new StateContainer();
            Grid.SetRow(stateContainer, 1);
            stateContainer.SetBinding(StateContainer.StateProperty, new Binding("CurrentState"));

            // Default state: subscriptions and purchases
            var defaultCondition = new StateCondition { State = "Default" };
            var defaultLayout = new StackLayout { Spacing = 0 };

            var subscriptionsHeader = new Label {
                Text = LocalizedResources.Subscriptions,
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindResource("BodyFontSize"),
                TextTransform = TextTransform.Uppercase,
                Margin = new Thickness(16, 0)
            };
            SetThemeTextColor(subscriptionsHeader, "PrimaryTextColorLight", "PrimaryTextColorDark");
            defaultLayout.Children.Add(subscriptionsHeader);

            var subscriptionsLayout = new StackLayout {
                Margin = new Thickness(16, 6, 16, 0),
                Spacing = 12
            };
            subscriptionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Subscriptions"));
            BindableLayout.SetItemTemplate(subscriptionsLayout, new DataTemplate(typeof(BillingItemControl)));
            defaultLayout.Children.Add(subscriptionsLayout);

            var purchasesHeader = new Label {
                Text = LocalizedResources.Purchases,
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindResource("BodyFontSize"),
                TextTransform = TextTransform.Uppercase,
                Margin = new Thickness(16, 16, 0, 0)
            };
            SetThemeTextColor(purchasesHeader, "PrimaryTextColorLight", "PrimaryTextColorDark");
            defaultLayout.Children.Add(purchasesHeader);

            var purchasesLayout = new StackLayout {
                Margin = new Thickness(16, 6, 16, 0),
                Spacing = 12
            };
            purchasesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Purchases"));
            BindableLayout.SetItemTemplate(purchasesLayout, new DataTemplate(typeof(BillingItemControl)));
            defaultLayout.Children.Add(purchasesLayout);

            defaultCondition.Content = defaultLayout;
            stateContainer.Conditions.Add(defaultCondition);

            // NoItems state: error with retry
            var noItemsCondition = new StateCondition { State = "NoItems" };
            var noItemsFrame = new Frame {
                Style = (Style)FindResource("InputFrameStyle"),
                Margin = new Thickness(16, 0),
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(8, 6)
            };
            noItemsFrame.SetBinding(TouchEffect.CommandProperty, new Binding("RefreshCommand", BindingMode.OneTime));
            var noItemsLayout = new StackLayout { Spacing = 12 };

            var errorLabel = new Label {
                Text = LocalizedResources.Error_Data,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = (double)FindResource("CaptionFontSize")
            };
            SetThemeTextColor(errorLabel, "PrimaryTextColorLight", "PrimaryTextColorDark");
            noItemsLayout.Children.Add(errorLabel);

            var tryAgainLabel = new Label {
                Text = LocalizedResources.TryAgain,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = (double)FindResource("BodyFontSize"),
                FontAttributes = FontAttributes.Bold
            };
            SetThemeTextColor(tryAgainLabel, "PrimaryTextColorLight", "PrimaryTextColorDark");
            noItemsLayout.Children.Add(tryAgainLabel);

            noItemsFrame.Content = noItemsLayout;
            noItemsCondition.Content = noItemsFrame;
            stateContainer.Conditions.Add(noItemsCondition);

            // LifetimeLicense state: full version owner notice
            var lifetimeCondition = new StateCondition { State = "LifetimeLicense" };
            var lifetimeFrame = new Frame {
                Style = (Style)FindResource("InputFrameStyle"),
                Margin = new Thickness(16, 0),
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(8, 6)
            };
            var ownerLabel = new Label {
                Text = LocalizedResources.Billing_FullVersionOwner,
                FontSize = (double)FindResource("CaptionFontSize")
            };
            SetThemeTextColor(ownerLabel, "PrimaryTextColorLight", "PrimaryTextColorDark");
            lifetimeFrame.Content = ownerLabel;
            lifetimeCondition.Content = lifetimeFrame;
            stateContainer.Conditions.Add(lifetimeCondition);

            grid.Children.Add(stateContainer);

            // Terms, privacy and restore hint
            var linksLayout = new StackLayout {
                Spacing = 0,
                Padding = new Thickness(16, 16, 16, 8),
                IsVisible = Device.RuntimePlatform != Device.Android
            };
            Grid.SetRow(linksLayout, 2);

            var termsLabel = new Label {
                Text = LocalizedResources.TermsOfUse,
                HeightRequest = (double)FindResource("SelectorHeight"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = (double)FindResource("BodyFontSize"),
                FontAttributes = FontAttributes.Bold
            };
            SetThemeTextColor(termsLabel, "PrimaryLight", "PrimaryDark");
            termsLabel.SetBinding(TouchEffect.CommandProperty, new Binding("ShowTermsOfUseCommand", BindingMode.OneTime));
            linksLayout.Children.Add(termsLabel);

            var privacyLabel = new Label {
                Text = LocalizedResources.Privacy,
                HeightRequest = (double)FindResource("SelectorHeight"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = (double)FindResource("BodyFontSize"),
                FontAttributes = FontAttributes.Bold
            };
            SetThemeTextColor(privacyLabel, "PrimaryLight", "PrimaryDark");
            privacyLabel.SetBinding(TouchEffect.CommandProperty, new Binding("ShowPrivacyCommand", BindingMode.OneTime));
            linksLayout.Children.Add(privacyLabel);

            var restoreHintLabel = new Label {
                Text = LocalizedResources.Billing_Restore_Hint,
                FontSize = (double)FindResource("BodyFontSize")
            };
            SetThemeTextColor(restoreHintLabel, "SecondaryTextColorLight", "SecondaryTextColorDark");
            linksLayout.Children.Add(restoreHintLabel);

            grid.Children.Add(linksLayout);

            var restoreLabel = new Label {
                Text = LocalizedResources.Common_RestorePurchases,
                HeightRequest = (double)FindResource("SelectorHeight"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = (double)FindResource("BodyFontSize"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 16)
            };
            Grid.SetRow(restoreLabel, 3);
            SetThemeTextColor(restoreLabel, "PrimaryLight", "PrimaryDark");
            restoreLabel.SetBinding(TouchEffect.CommandProperty, new Binding("RestoreCommand", BindingMode.OneTime));
            grid.Children.Add(restoreLabel);

            var loadingControl = new LoadingControl();
            Grid.SetRow(loadingControl, 1);
            loadingControl.SetBinding(LoadingControl.IsRunningProperty, new Binding("IsAnimationVisible"));
            grid.Children.Add(loadingControl);

            Content = grid;
        }

        private object FindResource(string key) {
            // A key found in the page's own resources wins over the application-wide one.
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private void SetThemeTextColor(Label label, string lightKey, string darkKey) {
            // Both keys must resolve to Color values, or the casts fail.
            label.SetAppThemeColor(Label.TextColorProperty, (Color)FindResource(lightKey), (Color)FindResource(darkKey));
        }
    }
}
