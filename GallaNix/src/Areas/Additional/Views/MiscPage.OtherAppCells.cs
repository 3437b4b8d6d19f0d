using GallaNix.Areas.Views;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Views;
using InAppBillingVM = garriTia.ViewModels.InAppBillingStoreViewModel;
using GallaNix.Areas.Additional.ViewModels.Items;
using static GallaNix.Constants;
using InAppPurchases = GallaNix.Managers.InAppPurchasesManager;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Data.Storage;

namespace GallaNix.Areas.Additional.Views
{
    public partial class MiscPage : ShellContentPage
    {
        public MiscPage()
        {
            InitializeComponent();

            // Tapping the cell starts a restore of earlier in-app purchases; the command awaits it
            // inside an async lambda, so the tap handler returns at once and any exception
            // surfaces on the UI context.
            RestoreCell.TapCommand = new Command<object?>(async o => await InAppPurchases.Instance.TryRestore());
            // Tapping anywhere on the row flips the switch, so it behaves like toggling the switch
            // itself.
            AllowEditCell.TapCommand = new Command<object?>(_ => AllowEditCell.AssociatedSwitchChecked = !AllowEditCell.AssociatedSwitchChecked);
        }
    }
}
