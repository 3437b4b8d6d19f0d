/*
 * Wraps one store product as a bindable row. It copies the product's display and pricing fields
 * once at construction and keeps the purchase type and tap command given by the caller.
 */
using System.Windows.Input;
using GallaNix.Resources;
using Plugin.InAppBilling;
using Xamarin.Core.Models;

namespace GallaNix.Areas.Billing.ViewModels.Items
{
    public sealed class BillingItemViewModel : NotifyObject
    {
        public BillingItemViewModel(InAppBillingProduct product, ItemType purchaseType, ICommand tapCommand)
        {
            // Removes the app title in parentheses from the store name. For example, with title X,
            // "Pro (X)" becomes "Pro ", keeping the trailing space.
            Name = product.Name.Replace("(" + LocalizedResources.Common_AppTitle + ")", "");
            Description = product.Description;
            ProductId = product.ProductId;
            LocalizedPrice = product.LocalizedPrice;
            CurrencyCode = product.CurrencyCode;
            PurchaseType = purchaseType;
            TapCommand = tapCommand;
        }

        public string Name { get; set; }

        public string Description { get; }

        public string ProductId { get; }

        public string LocalizedPrice { get; }

        public string CurrencyCode { get; }

        public ItemType PurchaseType { get; }

        private bool _isActive;

        /// <summary>
        /// Set by the owning view model from the facade's IsActive check. It raises a change
        /// notification through SetProperty.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public ICommand TapCommand { get; }
    }
}
