using Xamarin.Core.Models;

namespace XamarinForms.Core.ViewModels
{
    /// <summary>
    /// Base of dialog view models; IsConfirmed tells the opener that the dialog saved.
    /// </summary>
    public abstract class PopupViewModelBase : NotifyObject
    {
        public bool IsConfirmed { get; protected set; }
    }
}
