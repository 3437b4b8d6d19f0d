using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.Additional.ViewModels.Items;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Additional.Views
{
	public partial class MiscPage : ShellContentPage
	{
		/// <summary>
		/// Loads the XAML first and only then looks up grdRoot by name; reversing the order would
		/// find nothing and leave grdRoot null.
		/// </summary>
		private void __InitComponentRuntime() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::GallaNix.Areas.Additional.Views.MiscPage));
			grdRoot = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grdRoot");
		}

		/// <summary>
		/// The getters return a (Value, HasValue) pair so that a null view model gives (false,
		/// false) rather than throwing; callers must check HasValue before trusting Value, since a
		/// default bool or null command is otherwise indistinguishable from a real one.
		/// </summary>
		private static (bool Value, bool HasValue) GetInputTransparent(MiscViewModel root) {
			if (root != null)
				return (root.InputTransparent, true);
			return default;
		}
		/// <summary>
		/// Setters do nothing when the view model is null, so a write made before the binding
		/// context is set is dropped, not queued.
		/// </summary>
		private static void SetInputTransparent(MiscViewModel root, bool value) {
			if (root != null)
				root.InputTransparent = value;
		}
		/// <summary>
		/// The Root accessors hand back the object that owns the property, so a binding can watch
		/// that object for change notifications; they return null when no view model is attached.
		/// </summary>
		private static object GetInputTransparentRoot(MiscViewModel root) {
			return root;
		}
		private static (ObservableCollection<ChildItemViewModel> Value, bool HasValue) GetChildren(MiscViewModel root) {
			if (root != null)
				return (root.Children, true);
			return default;
		}
		private static void SetChildren(MiscViewModel root, ObservableCollection<ChildItemViewModel> value) {
			if (root != null)
				root.Children = value;
		}
		private static object GetChildrenRoot(MiscViewModel root) {
			return root;
		}
		/// <summary>
		/// Command getters have no setters, so these bindings only read from the view model and
		/// never write a command back.
		/// </summary>
		private static (ICommand Value, bool HasValue) GetAddProfileCommand(MiscViewModel root) {
			if (root != null)
				return (root.AddProfileCommand, true);
			return default;
		}
		private static (bool Value, bool HasValue) GetIsBillingVisible(MiscViewModel root) {
			if (root != null)
				return (root.IsBillingVisible, true);
			return default;
		}
		private static void SetIsBillingVisible(MiscViewModel root, bool value) {
			if (root != null)
				root.IsBillingVisible = value;
		}
		private static object GetIsBillingVisibleRoot(MiscViewModel root) {
			return root;
		}
		private static (ICommand Value, bool HasValue) GetGoToBillingCommand(MiscViewModel root) {
			if (root != null)
				return (root.GoToBillingCommand, true);
			return default;
		}
		/// <summary>
		/// IsSupportVisible has no setter here, so support visibility flows only from the model to
		/// the page.
		/// </summary>
		private static (bool Value, bool HasValue) GetIsSupportVisible(MiscViewModel root) {
			if (root != null)
				return (root.IsSupportVisible, true);
			return default;
		}
		private static object GetIsSupportVisibleRoot(MiscViewModel root) {
			return root;
		}
		private static (ICommand Value, bool HasValue) GetGoToAdvisersCommand(MiscViewModel root) {
			if (root != null)
				return (root.GoToAdvisersCommand, true);
			return default;
		}
		private static (ICommand Value, bool HasValue) GetGoToSettingsCommand(MiscViewModel root) {
			if (root != null)
				return (root.GoToSettingsCommand, true);
			return default;
		}
		private static (ICommand Value, bool HasValue) GetShowTimeCalcCommand(MiscViewModel root) {
			if (root != null)
				return (root.ShowTimeCalcCommand, true);
			return default;
		}
		private static (ICommand Value, bool HasValue) GetGoToBackupCommand(MiscViewModel root) {
			if (root != null)
				return (root.GoToBackupCommand, true);
			return default;
		}
		private static (ICommand Value, bool HasValue) GetGoToIndicatorsCommand(MiscViewModel root) {
			if (root != null)
				return (root.GoToIndicatorsCommand, true);
			return default;
		}
		private static (ICommand Value, bool HasValue) GetGoToAboutCommand(MiscViewModel root) {
			if (root != null)
				return (root.GoToAboutCommand, true);
			return default;
		}
		private static (bool Value, bool HasValue) GetIsAnimationVisible(MiscViewModel root) {
			if (root != null)
				return (root.IsAnimationVisible, true);
			return default;
		}
		private static void SetIsAnimationVisible(MiscViewModel root, bool value) {
			if (root != null)
				root.IsAnimationVisible = value;
		}
		private static object GetIsAnimationVisibleRoot(MiscViewModel root) {
			return root;
		}
	}
}
